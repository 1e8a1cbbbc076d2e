using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;

namespace BtnMgr
{
    /// <summary>
    /// Interaction logic for ScanWindow.xaml: the job of one scan button or scanner key. It loads
    /// the button file, prepares BelleRex's job, scans through CSpicall and shows what the
    /// scanner reports, then waits for BelleRex in CProcessingWnd and hands the output on.
    /// </summary>
    public partial class ScanWindow : Window
    {
        // Variables
        private string m_strButtonIni;
        private CScanJob m_ScanJob;
        private CSpicall m_Spicall;
        /// <summary>
        /// True while a scan pass runs. The driver calls back into this window until the pass
        /// ends, so the window cannot be closed before that.
        /// </summary>
        private bool m_bScanning;
        private bool m_bCancelled;
        /// <summary>
        /// Set once BelleRex has been told that the scan is over.
        /// </summary>
        private bool m_bJobEnded;

        // ScanWindow
        public ScanWindow(string strButtonIni)
        {
            InitializeComponent();

            m_strButtonIni = strButtonIni;
        }

        // Functions
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CScanGlobal.scanWindow = this;

            CProcessingWnd.LoadLanguage(Resources);

            m_ScanJob = new CScanJob();
            m_ScanJob.LoadButtonIni(m_strButtonIni);

            Title = (string)FindResource("Str_Scan_to") + " " + CScanGlobal.m_strScanTo_Title;
            Button_Continue.Content = (string)FindResource("Str_ContinueScan");
            Button_Finish.Content = (string)FindResource("Str_Finish");
            Button_Cancel.Content = (string)FindResource("Str_Cancel");

            try
            {
                m_ScanJob.StartJob();
            }
            catch (Exception ex)
            {
                // Without BelleRex nothing would take the pages, so no scan starts.
                Debug.WriteLine(ex.Message);
                System.Windows.Forms.MessageBox.Show(ex.Message);
                m_bJobEnded = true;
                Close();
                return;
            }

            m_Spicall = new CSpicall();
            StartScan();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_bScanning == true)
                e.Cancel = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // A job left before its end makes BelleRex end without output.
            if (m_bJobEnded == false)
                m_ScanJob.EndScan(false);

            CScanGlobal.scanWindow = null;

            CScanGlobal.mainWindow.m_bIgnore1stTimerButton = true;
            CScanGlobal.mainWindow.m_timer_Main_Create();
        }

        /// <summary>
        /// Starts one scan pass. SpiStartScan retries the open for up to 5 seconds, so it runs
        /// off the UI thread; the pages come back through UpdateScanningCompletedMessage.
        /// </summary>
        private void StartScan()
        {
            m_bScanning = true;
            Button_Continue.Visibility = Visibility.Collapsed;
            Button_Finish.Visibility = Visibility.Collapsed;
            ShowStatus((string)FindResource("Str_Scanning") + "...");

            Thread thread = new Thread(() =>
            {
                m_Spicall.SpiStartScan();
                if (CScanGlobal.m_nSpiOpenResult == 0)
                    Dispatcher.BeginInvoke(new Action(() => EndScanPass((string)FindResource("Str_ScannerNotFound"), true)));
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Called by CSpicall.ScanImgCallback, on the driver's thread, for every status.
        /// </summary>
        public void UpdateScanningCompletedMessage(int nStatus)
        {
            Dispatcher.BeginInvoke(new Action(() => ShowScanningStatus(nStatus)));
        }

        private void ShowScanningStatus(int nStatus)
        {
            // A status after the pass has ended changes nothing.
            if (m_bScanning == false)
                return;

            string strMessage = (string)FindResource(GetStatusMessageKey(nStatus));

            if (nStatus == (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_ONESHEET_COMPLETED)
            {
                ShowStatus(strMessage + "...");
                return;
            }

            // Every other status ends the pass.
            m_Spicall.SpiStopScan();
            m_Spicall.SpiClose();

            if (nStatus == (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_CANCELED)
                m_bCancelled = true;

            // The errors are also shown in a message box; a multi-feed only with MultiFeedAlarmOn.
            bool bAlert = nStatus != (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_COMPLETED &&
                          nStatus != (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_FEEDERISEMPTY &&
                          nStatus != (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_CANCELED &&
                          (nStatus != (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_MULTIPAGE || CScanGlobal.m_nMultiFeedAlarmOn == 1);
            EndScanPass(strMessage, bAlert);
        }

        private static string GetStatusMessageKey(int nStatus)
        {
            switch (nStatus)
            {
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_ONESHEET_COMPLETED: return "Str_Scanning";
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_COMPLETED: return "Str_ScanCompleted";
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_FEEDERISEMPTY: return "Str_FeederEmpty";
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_NOPAPERINFEEDER: return "Str_NoPaperInFeeder";
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_PAGEJAM: return "Str_PaperJam";
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_MULTIPAGE: return "Str_MultiFeed";
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_DEVICEBUSY: return "Str_ScannerBusyTryLater";
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_CANCELED: return "Str_ScanCancelled";
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_UNSUPPORT_PAPER: return "Str_UnsupportedPaper";
                default: return "Str_ImageProcessError";
            }
        }

        private void ShowStatus(string strMessage)
        {
            TextBlock_Status.Text = strMessage + "\r\n" + (string)FindResource("Str_ScannedPages") + " " + CScanGlobal.m_strSpiScanFileList.Count.ToString();
        }

        /// <summary>
        /// With ContinueScanAfterLastPage the user may scan more pages into this job before it
        /// ends; otherwise the job ends here.
        /// </summary>
        private void EndScanPass(string strMessage, bool bAlert)
        {
            m_bScanning = false;
            ShowStatus(strMessage);

            if (bAlert == true)
                System.Windows.Forms.MessageBox.Show(strMessage);

            if (CScanGlobal.m_nContinueScanAfterLastPage == 1 && m_bCancelled == false)
            {
                Button_Continue.Visibility = Visibility.Visible;
                Button_Finish.Visibility = Visibility.Visible;
                return;
            }

            FinishJob();
        }

        /// <summary>
        /// Tells BelleRex the scan is over, waits for its output in CProcessingWnd (it closes
        /// itself at OutDone=1) and hands the output on.
        /// </summary>
        private void FinishJob()
        {
            bool bDoOut = CScanJob.IsOutputWanted(m_bCancelled, CScanGlobal.m_strSpiScanFileList.Count);
            Process bcr = null;

            m_ScanJob.EndScan(bDoOut);
            m_bJobEnded = true;

            if (bDoOut == true)
            {
                this.Visibility = Visibility.Hidden;
                CProcessingWnd dlg = new CProcessingWnd(CScanGlobal.m_strScanTo_Title, CScanGlobal.m_strProcIniDst);
                dlg.ShowDialog();

                m_ScanJob.ReadOutFiles(m_strButtonIni);
                try
                {
                    bcr = m_ScanJob.HandOn();
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
            }

            // Without CloseBCR1st the job lasts until the card reader program is closed.
            if (bcr != null && CScanGlobal.m_nCloseBCR1st == 0)
            {
                bcr.EnableRaisingEvents = true;
                bcr.Exited += (s, args) => Dispatcher.BeginInvoke(new Action(() => Close()));
                return;
            }

            Close();
        }

        private void Button_Continue_Click(object sender, RoutedEventArgs e)
        {
            // The next pass adds its pages to this job.
            CScanGlobal.m_bContinueScan = true;
            StartScan();
        }

        private void Button_Finish_Click(object sender, RoutedEventArgs e)
        {
            FinishJob();
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            m_bCancelled = true;

            // The driver answers a cancel with SCAN_STATUS_CANCELED, which ends the pass.
            if (m_bScanning == true)
            {
                m_Spicall.SpiCancelScan();
                return;
            }

            FinishJob();
        }
    }
}
