/*
 * Drives a document scanner through the native ADFSpi.dll library and turns the page images it
 * writes into finished BMP files. StartPreview and StartScan each retry opening the driver, fill
 * an ADF_SETPARAMETERS block from the settings held by Prescan.scanUI, load a gamma table and pass
 * ScanImgCallback to ADF_StartScan. The driver reports pages, completion and faults through that
 * callback. The callback counts expected outputs in m_nADFScanCount, sets m_bIsFinishScan and
 * drives the scanning dialog. For ADF scans it also starts a worker thread running DoImageProcess;
 * flatbed scans run DoImageProcess inline. The worker polls the temp folder, processes and
 * converts each finished page, saves it and reports progress through ScanImageReady until its own
 * count reaches the callback's count after the scan has finished.
 */
namespace WpfPanel3
{
    using System;
	using System.Diagnostics;
	using System.IO;
	using System.Windows;
	using System.Runtime.InteropServices;
	using System.Linq;
	using System.Text;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Threading;
    using ScannerImage;
	using PanelScanApp.Module;
	
    /// <summary>
    /// One instance owns the temp folder, the page counter, the finish flag and the callback
    /// delegate. The image-processing switches declared further down are static, so every instance
    /// reads and writes the same values.
    /// </summary>
    public class CSpiScan
    {
		private const int NS_UNKNOWN = -1;
		private const int NS_TO_TOP = 0;
		private const int NS_TO_BOTTOM = 1;
		private const int NS_TO_LEFT = 2;
		private const int NS_TO_RIGHT = 3;

		private const int SCANERROR = 0;
		private const int SCANNEXT = 1;
		private const int SCANFINISH = 2;
		private const int SCANCANCEL = 3;
		
        // common scanner task
        [StructLayout(LayoutKind.Sequential)]
        public struct ADF_SETPARAMETERS
        {
            // scan mode: 0 - black and white 1 - gray 2 - color
            public int nScanMode;
            // scan dpi
            public int nScanDPI;
            // scan source:
            // 0 - Flatbed
            // 4 - ADF simplex
            // 5 - ADF duplex
            public int nScanSource;
            // scan rect area:
            // ptscan_area_t1 - start corner
            // ptscan_area_t2 - end corner
            public int nScanArea_x1;
            /// <summary>
            /// StartScan fills these in pixels at nScanDPI. x2 and y2 are absolute end coordinates
            /// (x1 plus the width or height), not sizes, so a region starting at 60 with width 600
            /// is sent as 60 and 660.
            /// </summary>
            public int nScanArea_y1;
            public int nScanArea_x2;
            public int nScanArea_y2;
            // brightness
            public int nBrightness;
            // contrast
            public int nContrast;
            // automode
            public bool bAutoBrightnessContrast;
            // detect multi feed JetStream
            public bool bUltrasonicDetect;
            // detect multi feed overlap
            public bool bStopScanOverlap;
            // blank page removal
            public bool bBlankPageRemoval;
            // preview scan
            public bool bPreviewScan;
            // scan file format
            public int nFileFormat;
        };

        /// <summary>
        /// Win32 GetLocalTime, which fills the SYSTEMTIME struct declared at the end of this class.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetLocalTime")]
        private static extern void GetLocalTime(ref SYSTEMTIME lpSystemTime);

        // Open ADF driver.
        //
        [DllImport("ADFSpi.dll", EntryPoint = "ADF_Open", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int ADF_Open();

        // Close ADF driver.
        //
        [DllImport("ADFSpi.dll", EntryPoint = "ADF_Close", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int ADF_Close();

        // Set Scanner Parameter.
        //
        // Parameter:
        // strSavePath    - Directory path of save image.
        // strSaveFileName- Saved Filename of save image.
        // param          - Scanner init parameters
        //
        [DllImport("ADFSpi.dll", EntryPoint = "ADF_SetParameters", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int ADF_SetParameters(string strSaveParh, string strSaveFilename, ADF_SETPARAMETERS param);


        // Scanning Images for ADF Duplex or ADF Simplex.
        //
        // Parameter:
        // pfScanningCallback - Scanning callback function.
        //
        [DllImport("ADFSpi.dll", EntryPoint = "ADF_StartScan", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int ADF_StartScan(PFSCANNINGCALLBACK pfScanningCallback);

        // Stop ADF scan.
        //
        [DllImport("ADFSpi.dll", EntryPoint = "ADF_StopScan", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int ADF_StopScan();

        // Set Gama Table.
        //
        // Parameter:
        // nGama - Address of gamma array
        //         Gamma array should be pixel-wise values R0G0B0 R1G1B1 Ru G256B256 each element is unsigned int
        //
        [DllImport("ADFSpi.dll", EntryPoint = "ADF_SetGamma", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int ADF_SetGamma(IntPtr nGamma);

        [DllImport("ADFSpi.dll", EntryPoint = "EjectPaper", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int EjectPaper();

        // Set Shading Table file.
        //
        // Parameter:
        // strShadingParh - Table file path.
        //
        [DllImport("ADFSpi.dll", EntryPoint = "ADF_SetShadingPath", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern int ADF_SetShadingPath(string strShadingParh);

        // Scanner Callback function.
        public delegate bool PFSCANNINGCALLBACK(int nStatus, string strFile);

        // application defined data
        private int m_nADFScanCount = 0;
        /// <summary>
        /// Set by the constructor to a per-user folder ending in a backslash, so a bare file name
        /// can be appended directly. DoImageProcess reads page images from this folder, and
        /// StartScan empties it before each run.
        /// </summary>
        private String m_strTempPath = String.Empty;

        /// <summary>
        /// The output bit type that StartScan picks from the scan-mode setting and that every
        /// ScanImageReady call reports. StartPreview does not change it, so a preview reports the
        /// mode of the last full scan, or colour before any scan.
        /// </summary>
        private int m_ScanMode = (int)UIImageBitType.ImgColor; 
        /// <summary>
        /// The 1-bit threshold that StartScan works out from brightness and original type, clamped
        /// to 0..255. It is passed to the 1-bit conversions and reported to the UI.
        /// </summary>
        private int m_nThreshold = 128;
        /// <summary>
        /// Threshold for the filtered colour-dropout conversions. Only StartPreview reloads it from
        /// the settings, so a full scan uses the value loaded by the last preview, or 40 if there
        /// has been none.
        /// </summary>
        private int m_nFilterThreshold = 40;
		/// <summary>
		/// The DPI the user asked for. It can exceed the DPI actually sent to the driver, and it is
		/// written into every saved bitmap and reported to the UI.
		/// </summary>
		private int m_nResolution=200;
		
        // Scanner Start Scan Callback.
        private PFSCANNINGCALLBACK m_fScanningCallback;
        // Is pure flatbed scan?
        private bool m_bPreviewScan = false;
        // Scanning busying?
        private bool m_bScanBusy = false;
        // Is ADF feeding finished?
        private bool m_bIsFinishScan = true;
        // A4 crop to smaller paper sizes
        private bool bA4CropA5 = false;
        /// <summary>
        /// StartScan clears all four flags and then sets at most one of them, for scan sizes 2 to 5
        /// at 100 dpi. The worker crops each page with the matching A4Cropto method.
        /// </summary>
        private bool bA4CropA6 = false;
        private bool bA4CropB5 = false;
        private bool bA4CropB6 = false;

        // multi-color
        private bool m_bIsMultiColor = false;

        /// <summary>
        /// Source of every localized message and dialog string shown by this class.
        /// </summary>
        private PanelScanApp.Localization local;

        /// <summary>
        /// The worker running DoImageProcess for ADF scans. Only the first page event starts it. It
        /// stays referenced until the next StartPreview or StartScan aborts it and sets the field
        /// back to null.
        /// </summary>
        System.Threading.Thread imgProcessThread = null;

        // Constructor
        public CSpiScan()
        {
            // These resets leave a fresh instance idle: not previewing, with no pages counted and
            // not busy.
            m_bPreviewScan = false;
            m_nADFScanCount = 0;
            m_bScanBusy = false;											
			
			// Created once per instance; every message box below takes its text from this object.
			local = new PanelScanApp.Localization();


            // The folder sits under the user's local application data, not the system temp path,
            // and is cleared of files so no stale page is picked up by the worker.
            m_strTempPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\ADFtemp\\";
            Console.WriteLine("User local temp: {0}", m_strTempPath);
            // check temp folder exist
            if (!Directory.Exists(m_strTempPath))
            {
                // create temp folder for save images
                Directory.CreateDirectory(m_strTempPath);
            }
            else
            {
                // Only files are deleted. Subfolders and their contents stay.
                DirectoryInfo directory = new DirectoryInfo(m_strTempPath);
                foreach (FileInfo file in directory.GetFiles())
                {
                    file.Delete();
                }
            }

            // callback function
            m_fScanningCallback = ScanImgCallback;
        }

        // Scanner Callback function process
        private bool ScanImgCallback(int nStatus, string strFile)
        {
            // Holds the "scanned pages" message built from the running count, despite its name.
            string strError = "";
            string strUItitle = "";
            // Only the calibration case reads this result, to decide whether to launch the
            // utility.
            System.Windows.MessageBoxResult resultMsgBox;
			
            System.Diagnostics.Debug.WriteLine("Check Scanner status:" + nStatus + " , File Name = " + strFile);

            // Every message box shown by the callback uses the UI's title.
            strUItitle = Prescan.scanUI.getUiTitle();
            // Becomes true only when the current page is the first counted in this scan. It
            // decides between the SCANNING_START and SCANNING_NEXT reports.
            bool bStart = false;
            // Remains empty when the driver passes an empty file name. In that case mixed mode
            // counts no outputs for this event.
            string strPageFrontBack = string.Empty;

            
            // A status that matches no case changes no state and still returns true. The single
            // return at the end means the driver always receives true.
            switch(nStatus)
            {
                // Completion: the driver is closed first, then the path taken depends on preview
                // versus full scan and on the scan-source label.
                case (int)ADF_RET_STATUS.ADF_SCANNING_SUCCESS:
                    {
                        // scanner finished, close driver
                        ADF_Close();
                        // Takes the character before a four-character extension as the side
                        // letter. For example, a name ending in "A.bmp" gives "A". Names shorter
                        // than five characters would throw here.
                        if (strFile != "")
                            strPageFrontBack = strFile.Substring(strFile.Length - 5, 1);
                        // Is pure flatbed scan?
                        if ( m_bPreviewScan && Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
                        {
                            // A flatbed preview ends the scan at once: the flags are cleared and
                            // nothing is queued for the worker.
                            m_bIsFinishScan = true;
                            m_bPreviewScan = false;
                            // image quantization 
                            int nBitType = (int)UIImageBitType.ImgColor; // Color
                            // These labels pick the preview's bit type; a label that matches none,
                            // or none listed for the mode (multi-colour, 3), keeps 2.
                            if (Prescan.scanUI.m_strScanUI_ScanMode.ElementAtOrDefault(Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode) == "Color")
                                nBitType = (int)UIImageBitType.ImgColor;
                            if (Prescan.scanUI.m_strScanUI_ScanMode.ElementAtOrDefault(Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode) == "Gray")
                                nBitType = (int)UIImageBitType.ImgGray;
                            if (Prescan.scanUI.m_strScanUI_ScanMode.ElementAtOrDefault(Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode) == "B&W")
                                nBitType = (int)UIImageBitType.ImgBlackWhite;

                            // show preview image
                            Prescan.previewUI.DisplayPreviewImage(nBitType);

                            // wait scanner thread close
                            System.Threading.Thread.Sleep(500);

                            // The dialog is closed and the UI thread stopped only when a dialog
                            // exists. The STOPPED report below is sent either way, with a page
                            // count of 0.
                            if (Prescan.scanningDlg != null)
                            {
                                Prescan.scanningDlg.ScanningDlgClose();
                                Prescan.scanUI.TerminateThread();
                            }
                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_STOPED, (int)m_ScanMode, m_nThreshold, 0, m_nResolution);
                        }
                        // Is pure flatbed scan?
                        else if (!m_bPreviewScan && Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
                        {
                            // The finish flag is set before DoImageProcess runs. StartScan zeroed
                            // m_nADFScanCount and flatbed never raises it, so the worker's loop
                            // condition is already false and it handles only what one listing pass
                            // finds.
                            m_bIsFinishScan = true;
                            // waiting image process finished
                            if (Prescan.scanningDlg != null)
                            {
                                // The flatbed pages are processed inline on the callback's thread,
                                // and only when a scanning dialog exists. Without a dialog, the
                                // flatbed images stay in the temp folder.
                                String strMsg = local.GetString("strImageProcessing");
                                Prescan.scanningDlg.DisplayMessage(strMsg);
                            
                                DoImageProcess();
                                // wait scanner thread close
                                System.Threading.Thread.Sleep(500);
                                Prescan.scanUI.TerminateThread();
                            }
                        }
                        // Is ADF scan
                        else if(Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Simplex)" ||
                                Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Duplex)")
                        {
                            // This temporary increment and the decrement below test whether the
                            // count was 0. For example, count 0 becomes 1, so bStart is true, and
                            // the count goes back to 0; count 3 becomes 4, so bStart is false, and
                            // the count goes back to 3.
                            m_nADFScanCount++;

                            if (m_nADFScanCount == 1)
                                bStart = true;
                            else
                                bStart = false;
                            m_nADFScanCount--;

                            //CS600 auto detect the duplex function.
                            if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode != (int)UISettingIniScanMode.ScanMode_Mixmode)
                                m_nADFScanCount++;
                            else
                            {
                                // In mixed mode a page adds one for each output toggle on its side
                                // that equals the Color member. For example, a front page with the
                                // colour and black-and-white toggles enabled adds 2. A letter
                                // other than "A" or "B" adds nothing.
                                if (strPageFrontBack == "A" && Prescan.scanUI.m_nRentelixIni_SettingSection_FrontColor == (int)UIFrontSideIniColorSetting.Color)
                                    m_nADFScanCount++;
                                if (strPageFrontBack == "A" && Prescan.scanUI.m_nRentelixIni_SettingSection_FrontGray == (int)UIFrontSideIniColorSetting.Color)
                                    m_nADFScanCount++;
                                if (strPageFrontBack == "A" && Prescan.scanUI.m_nRentelixIni_SettingSection_FrontBnW == (int)UIFrontSideIniColorSetting.Color)
                                    m_nADFScanCount++;

                                if (strPageFrontBack == "B" && Prescan.scanUI.m_nRentelixIni_SettingSection_BackColor == (int)UIBackSideIniColorSetting.Color)
                                    m_nADFScanCount++;
                                if (strPageFrontBack == "B" && Prescan.scanUI.m_nRentelixIni_SettingSection_BackGray == (int)UIBackSideIniColorSetting.Color)
                                    m_nADFScanCount++;
                                if (strPageFrontBack == "B" && Prescan.scanUI.m_nRentelixIni_SettingSection_BackBnW == (int)UIBackSideIniColorSetting.Color)
                                    m_nADFScanCount++;
                            }


                            // waiting image process finished
                            strError = local.GetString("strScannedPages") + m_nADFScanCount.ToString();
                            // The page-count message and the processing message go to the dialog
                            // in turn, so the second one replaces the first if the dialog shows
                            // one line.
                            if (Prescan.scanningDlg != null)
                            {
                                Prescan.scanningDlg.DisplayMessage(strError);

                                String strMsg = local.GetString("strImageProcessing");
                                Prescan.scanningDlg.DisplayMessage(strMsg);
                            
                                // On completion a start report is sent only if this event supplied
                                // the first page. Later pages are reported by the worker, not
                                // here.
                                if (bStart)
                                    Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_START, (int)m_ScanMode, m_nThreshold, m_nADFScanCount, m_nResolution);
                                System.Diagnostics.Debug.WriteLine("Auto Crop || AutoRemoveBlank= true.");
                                // Starts the worker only if none is running. An ADF scan whose
                                // pages all arrived as page events already has one, so this only
                                // starts it when completion brings the first page.
                                if(imgProcessThread==null){
                                    // image processing runs in its own thread so it can be cancelled
                                    imgProcessThread = new System.Threading.Thread(DoImageProcess);
                                    imgProcessThread.Start();
                                }
                                // wait scanner thread close
                                System.Threading.Thread.Sleep(500);

                                // The callback sleeps 500 ms before stopping the UI thread.
                                // Meanwhile the worker keeps running independently.
                                Prescan.scanUI.TerminateThread();
                            }

                            // Set last, after the count is final. This lets the worker, which
                            // loops while the scan is unfinished, see the final total before it is
                            // allowed to stop.
                            m_bIsFinishScan = true;
                        }
                        break;
                    }
                // next page scanned
                case (int)ADF_RET_STATUS.ADF_PAGE_SCANNED:
                    {
                        // A page arriving means more may follow. Clearing the flag keeps the
                        // worker polling even when its count has caught up.
                        m_bIsFinishScan = false;
                        if (strFile != "")
                            strPageFrontBack = strFile.Substring(strFile.Length - 5, 1);
                        if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Simplex)" ||
                            Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Duplex)")
                        {

                            // The same first-page test as in the completion case, applied to each
                            // page as it arrives.
                            m_nADFScanCount++;

                            if (m_nADFScanCount == 1)
                                bStart = true;
                            else
                                bStart = false;
                            m_nADFScanCount--;

                            //CS600 auto detect the duplex function.
                            if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode != (int)UISettingIniScanMode.ScanMode_Mixmode)
                                m_nADFScanCount++;
                            else
                            {
                                if (strPageFrontBack == "A" && Prescan.scanUI.m_nRentelixIni_SettingSection_FrontColor == (int)UIFrontSideIniColorSetting.Color)
                                    m_nADFScanCount++;
                                if (strPageFrontBack == "A" && Prescan.scanUI.m_nRentelixIni_SettingSection_FrontGray == (int)UIFrontSideIniColorSetting.Color)
                                    m_nADFScanCount++;
                                if (strPageFrontBack == "A" && Prescan.scanUI.m_nRentelixIni_SettingSection_FrontBnW == (int)UIFrontSideIniColorSetting.Color)
                                    m_nADFScanCount++;

                                if (strPageFrontBack == "B" && Prescan.scanUI.m_nRentelixIni_SettingSection_BackColor == (int)UIBackSideIniColorSetting.Color)
                                    m_nADFScanCount++;
                                if (strPageFrontBack == "B" && Prescan.scanUI.m_nRentelixIni_SettingSection_BackGray == (int)UIBackSideIniColorSetting.Color)
                                    m_nADFScanCount++;
                                if (strPageFrontBack == "B" && Prescan.scanUI.m_nRentelixIni_SettingSection_BackBnW == (int)UIBackSideIniColorSetting.Color)
                                    m_nADFScanCount++;
                            }

                            // The dialog shows the count after this page has been added, in
                            // expected outputs rather than sheets when mixed mode is on.
                            strError = local.GetString("strScannedPages") + m_nADFScanCount.ToString();
                            if (Prescan.scanningDlg != null)
                            {
                                Prescan.scanningDlg.DisplayMessage(strError);
                            }
                                // The worker must be running before the first START report goes
                                // out, so pages saved to the temp folder start being picked up
                                // straight away.
                                System.Diagnostics.Debug.WriteLine("Auto Crop = true.");
                                if(imgProcessThread==null){
                                    // image processing runs in its own thread so it can be cancelled
                                    imgProcessThread = new System.Threading.Thread(DoImageProcess);
                                    imgProcessThread.Start();
                                }
                                // The count passed here already includes this page, so the first
                                // report carries 1 outside mixed mode.
                                if (bStart)
                                    Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_START, (int)m_ScanMode, m_nThreshold, m_nADFScanCount, m_nResolution);
                                else
                                    Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_NEXT, (int)m_ScanMode, m_nThreshold, m_nADFScanCount, m_nResolution);
                            
                        }
                        break;
                    }
                // double feed occurred
                case (int)ADF_RET_STATUS.ADF_DOUBLE_SHEETS_FEEDED:
                    {
                        // scanner finished, close driver
                        ADF_Close();
                        // Marking the scan finished lets an already-running worker drain the pages
                        // it has and then stop.
                        m_bIsFinishScan = true;

                        // With no page counted there is nothing to process, so the dialog is
                        // closed and the UI is told the scan stopped.
                        if (m_nADFScanCount == 0)
                        {
                            if (Prescan.scanningDlg != null)
                            {
                                Prescan.scanningDlg.ScanningDlgClose();
                                Prescan.scanUI.TerminateThread();
                            }
                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_STOPED, (int)m_ScanMode, m_nThreshold, 0, m_nResolution);
                        }
                        // IsImageProcessNeeded also rewrites the static processing switches from
                        // the current settings. When processing is needed and pages exist, the
                        // worker sends the FINISHED report itself once it drains, so this report
                        // covers only the case with no worker output.
                        if (false == IsImageProcessNeeded() && m_nADFScanCount != 0)
                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_FINISHED, (int)m_ScanMode, m_nThreshold, m_nADFScanCount, m_nResolution);
                        // The double-feed message is shown after the reports, so the UI has
                        // already been updated when the modal box blocks this thread.
                        MessageBox.Show(local.GetString("strDoubleFeedOccurred"), strUItitle, MessageBoxButton.OK, MessageBoxImage.Information);
                        break;
                    }
                 // Out of paper always stops with a count of 0, whatever pages were counted
                 // before, and never sends a FINISHED report.
                 case (int)ADF_RET_STATUS.ADF_CHECK_PAPER://no paper
                     {
                        // scanner finished, close driver
                        ADF_Close();
                        m_bIsFinishScan = true;

                        if (Prescan.scanningDlg != null)
                        {
                            Prescan.scanningDlg.ScanningDlgClose();
                            Prescan.scanUI.TerminateThread();
                        }

                        Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_STOPED, m_ScanMode, m_nThreshold, 0, m_nResolution);

                        MessageBox.Show(local.GetString("strNoPaper"), strUItitle, MessageBoxButton.OK, MessageBoxImage.Information);
                         break;
                     }
                 // A skewed sheet follows the same pattern as a double feed: a STOPPED report only
                 // when nothing was counted, and a FINISHED report only when pages exist but no
                 // processing runs.
                 case (int)ADF_RET_STATUS.ADF_SKEW_PAPER://skew paper
                     {
                        // scanner finished, close driver
                        ADF_Close();
                        m_bIsFinishScan = true;
                        if (m_nADFScanCount == 0)
                        {
                            if (Prescan.scanningDlg != null)
                            {
                                Prescan.scanningDlg.ScanningDlgClose();
                                Prescan.scanUI.TerminateThread();
                            }
                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_STOPED, (int)m_ScanMode, m_nThreshold, 0, m_nResolution);
                        }
                        if (false == IsImageProcessNeeded() && m_nADFScanCount != 0)
                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_FINISHED, (int)m_ScanMode, m_nThreshold, m_nADFScanCount, m_nResolution);
                        MessageBox.Show(local.GetString("strPaperSkew"), strUItitle, MessageBoxButton.OK, MessageBoxImage.Information);
                         break;
                     }
                 // A paper jam is handled in the same order as a skewed sheet, and the count is
                 // logged first.
                 case (int)ADF_RET_STATUS.ADF_JAM_PAPER://jam paper
                     { 
                        // scanner paper jam
                        ADF_Close();
                        m_bIsFinishScan = true;
                        System.Diagnostics.Debug.WriteLine("Paper Jam m_nADFScanCount = {0}", m_nADFScanCount);
                        if (m_nADFScanCount == 0)
                        {
                            if (Prescan.scanningDlg != null)
                            {
                                Prescan.scanningDlg.ScanningDlgClose();
                                Prescan.scanUI.TerminateThread();
                            }
                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_STOPED, (int)m_ScanMode, m_nThreshold, 0, m_nResolution);
                        }
                        if (false == IsImageProcessNeeded() && m_nADFScanCount != 0)
                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_FINISHED, (int)m_ScanMode, m_nThreshold, m_nADFScanCount, m_nResolution);
                        MessageBox.Show(local.GetString("strPaperJam"), strUItitle, MessageBoxButton.OK, MessageBoxImage.Information);
                        break;
                     }
                 // Unlike the other faults, the modal message comes first. The thread then waits
                 // one second before the dialog and UI reports.
                 case (int)ADF_RET_STATUS.ADF_COVER_OPEN://cover open
                     { 
                        ADF_Close();

                        m_bIsFinishScan = true;

                        MessageBox.Show(local.GetString("strCoverOpen"), strUItitle, MessageBoxButton.OK, MessageBoxImage.Information);
                        System.Threading.Thread.Sleep(1000);
                        if (m_nADFScanCount == 0)
                        {
                            if (Prescan.scanningDlg != null)
                            {
                                Prescan.scanningDlg.ScanningDlgClose();
                                Prescan.scanUI.TerminateThread();
                            }
                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_STOPED, (int)m_ScanMode, m_nThreshold, 0, m_nResolution);
                        }
                        if (false == IsImageProcessNeeded() && m_nADFScanCount != 0)
                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_FINISHED, (int)m_ScanMode, m_nThreshold, m_nADFScanCount, m_nResolution);
                        break;
                     }
                 // A position error asks for calibration. The driver is closed and the scan marked
                 // finished before the modal box appears.
                 case (int)ADF_RET_STATUS.ADF_NOTALLOW_BOTHSIDES://position error
                     { 
                        ADF_Close();

                        m_bIsFinishScan = true;

                        // With only an OK button the box returns OK when the user accepts it,
                        // which launches the utility below.
                        resultMsgBox = MessageBox.Show(local.GetString("strCalibrationRequired"), strUItitle, MessageBoxButton.OK, MessageBoxImage.Information);

                        if (Prescan.scanningDlg != null)
                        {
                            Prescan.scanningDlg.ScanningDlgClose();
                            Prescan.scanUI.TerminateThread();
                        }

                        if (resultMsgBox == MessageBoxResult.OK)
                        {
                            // The utility is expected in the same directory as the running
                            // executable, under the name "Calibration Utility" with no extension
                            // added.
                            string strPath = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
                            string strApp = strPath + "\\Calibration Utility";
                            // Launch the program
                            Process.Start(strApp);
                        }

                        // The UI is told the scan stopped only after the utility has been
                        // launched.
                        Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_STOPED, (int)m_ScanMode, m_nThreshold, 0, m_nResolution);

                        break;
                     }
                 // Device not found ends the scan with a count of 0 and shows its message only
                 // after the UI report.
                 case (int)ADF_RET_STATUS.DEVICE_NOT_FOUND://device not found
                     {
                         ADF_Close();

                         m_bIsFinishScan = true;

                        if (Prescan.scanningDlg != null)
                        {
                            Prescan.scanningDlg.ScanningDlgClose();
                            Prescan.scanUI.TerminateThread();
                        }

                        Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_STOPED, (int)m_ScanMode, m_nThreshold, 0, m_nResolution);

                        MessageBox.Show(local.GetString("strScannerNotFound"), strUItitle, MessageBoxButton.OK, MessageBoxImage.Information);

                         break;
                     }

            }
            // The driver always receives true, whatever the status was.
            return true;
        }

        /// <summary>
        /// Deletes a page file and its back-side partner from the temp folder. It assumes the side
        /// letter sits at index 17 of the name and that a four-character extension follows it at
        /// index 18.
        /// </summary>
        private void DeleteLastErrorImage(string strFile)
        {
            // delete last A or B image
            string strSaveFileName = m_strTempPath + strFile;
            if (File.Exists(strSaveFileName))
                File.Delete(strSaveFileName);

            // replace A <->B char
            string strScanPageA = strFile.Substring(0, 17);
            // Rebuilds the partner name with "B" at index 17. For a front-side name this gives the
            // back side; for a back-side name it deletes the same file again, and File.Exists
            // makes that a no-op.
            string ext = strFile.Substring(18, 4);
            strSaveFileName = m_strTempPath + strScanPageA + "B" + ext;
            if (File.Exists(strSaveFileName))
                File.Delete(strSaveFileName);
        }
		
        /// <summary>
        /// Static, so all instances share these switches. IsImageProcessNeeded reloads most of them
        /// from the settings, and the worker reads them when it builds its ImageProcess settings.
        /// </summary>
        private static bool m_AutoCrop = false;
        private static bool m_AutoDeskew = false;
        private static bool m_AutoRemoveBlank = false;
        private static bool m_TextEnhanced = false;
        /// <summary>
        /// StartScan sets this when the requested DPI exceeds the optical limit.
        /// IsImageProcessNeeded does not reload it, but it does count towards the result.
        /// </summary>
        private static bool m_HighResolutionConvert = false;
        private static bool m_bIsAutoCropOnFlatbed = false;
        private static bool m_bIsAutoRotation = false;
        private static bool m_bIsUnsharpMask = false;
        private static bool m_bIsDescreen = false;
        private static bool m_bIsRemovePunchHole = false;
        private static bool m_bIsThickMedia = false;
        /// <summary>
        /// Passed unchanged to ImageProcessSetting as its language argument.
        /// </summary>
        private static int m_nLang=0x0f0f;
        /// <summary>
        /// Refreshes the static switches from the current settings and returns whether any
        /// processing step is on. It is called for this side effect too, since StartPreview and
        /// StartScan ignore the result.
        /// </summary>
        public bool IsImageProcessNeeded()
        {
            // Scan size 0 is the first entry, "Auto", in StartScan's paper-size list, and it turns
            // on auto crop.
            if(Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize == 0)
                m_AutoCrop = true;
            else
                m_AutoCrop = false;
            
            if (Prescan.scanUI.m_nRentelixIni_SettingSection_Orientation == (int)OrientationType.Auto)
                m_bIsAutoRotation = true;
            else
                m_bIsAutoRotation = false;

            if (Prescan.scanUI.m_nRentelixIni_SettingSection_BlankPageRemoval == 1)
                m_AutoRemoveBlank = true;
            else
                m_AutoRemoveBlank = false;

            if (Prescan.scanUI.m_nRentelixIni_SettingSection_AutoDeSkew == 1)
                m_AutoDeskew = true;
            else
                m_AutoDeskew = false;

            if (Prescan.scanUI.m_nRentelixIni_SettingSection_TextEnhanced == 1)
                m_TextEnhanced = true;
            else
                m_TextEnhanced = false;

            if (Prescan.scanUI.m_nRentelixIni_SettingSection_UnsharpMask == 1)
                m_bIsUnsharpMask = true;
            else
                m_bIsUnsharpMask = false;

            if (Prescan.scanUI.m_nRentelixIni_SettingSection_Descreen == 1)
                m_bIsDescreen = true;
            else
                m_bIsDescreen = false;

            if (Prescan.scanUI.m_nRentelixIni_SettingSection_PunchHoleRemoval == 1)
                m_bIsRemovePunchHole = true;
            else
                m_bIsRemovePunchHole = false;
            
            // Thick media is reloaded here but does not count towards the result. StartScan uses
            // it to pick the driver's scan-source value.
            if (Prescan.scanUI.m_nRentelixIni_SettingSection_ThickMedia == 1)
                m_bIsThickMedia = true;
            else
                m_bIsThickMedia = false;

            // m_HighResolutionConvert and m_bIsAutoCropOnFlatbed are not reloaded above, so they
            // count with whatever value they last held.
            if (m_AutoCrop || m_AutoDeskew || m_AutoRemoveBlank || m_HighResolutionConvert || m_bIsAutoCropOnFlatbed
                || m_bIsUnsharpMask || m_bIsDescreen || m_bIsRemovePunchHole || m_TextEnhanced || m_bIsAutoRotation)
                return true;
            else
                return false;
        }

        // do Preview Scan
        public void StartPreview()
        {
            // stop image process
            if (imgProcessThread != null)
            {
                // A worker still processing a previous scan is aborted before the preview reuses
                // the driver and the temp folder. The abort reaches it as a ThreadAbortException.
                imgProcessThread.Abort();
                imgProcessThread = null;
            }
            
            // The preview flag lets the completion callback show the preview and stop instead of
            // queueing images.
            m_bPreviewScan = true;
            m_bScanBusy = true;
			
            // Fields left unset stay zero or false, including bBlankPageRemoval and
            // bAutoBrightnessContrast until they are assigned below.
            ADF_SETPARAMETERS scantask = new ADF_SETPARAMETERS();
			
			// check ADF Driver Busy
            int errortimes = 0;
            // ADF_Open returning 0 counts as busy. Each failure closes the driver and waits 300
            // ms. After the fifth failure, about 1.5 s in, the scan is abandoned; any non-zero
            // result leaves the loop with the driver open.
            for (int i = 0; i < 5; i++)
            {
                if (ADF_Open() == 0)
                {
                    ADF_Close();
                    errortimes++;
                    Thread.Sleep(300);
                    // On the fifth failure the user is told the scanner is busy, the dialog and UI
                    // thread are shut, and the UI gets a STOPPED report with 0 pages before
                    // returning.
                    if (errortimes == 5)
                    {
                        MessageBox.Show(local.GetString("strScannerBusy"));

                        // close scan dlg
                        if (Prescan.scanningDlg != null)
                        {
                            Prescan.scanningDlg.ScanningDlgClose();
                            Prescan.scanUI.TerminateThread();
                        }

                        ADF_Close();

                        m_bIsFinishScan = true;

                        Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_STOPED, (int)m_ScanMode, m_nThreshold, 0, m_nResolution);

                        return;
                    }
                }
                else
                    break;
            }

            // Set scan mode
            // Mixed mode use color mode to scan
            scantask.nScanMode = (int)ScanModeType.COLOR;

            // The filter threshold is only refreshed here, so the next full scan uses this value.
            m_nFilterThreshold = Prescan.scanUI.m_nRentelixIni_SettingSection_FilterThreshold;

            // check needed image processing
            IsImageProcessNeeded();

            // The preview uses its own DPI setting, not the scan-resolution list.
            scantask.nScanDPI = Prescan.scanUI.m_nRentelixIni_PreScanDpi;

            // Scan source type ADF(Simplex or Duplex) or Flatbed?
            scantask.nScanSource = (int)ScanSourceType.FLATBED;
            // Each check overwrites the one before. A label matching none of the three leaves the
            // flatbed default.
            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
                scantask.nScanSource = (int)ScanSourceType.FLATBED;
            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Simplex)")
                scantask.nScanSource = (int)ScanSourceType.ADF_SIMPLEX;
            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Duplex)")
                scantask.nScanSource = (int)ScanSourceType.ADF_DUPLEX;

            // Pre-scan area
            scantask.nScanArea_x1 = 0;
            scantask.nScanArea_y1 = 0;
            // The preview always covers the whole pre-scan area from the origin. Any region picked
            // in the preview UI is ignored here.
            scantask.nScanArea_x2 = Prescan.scanUI.m_nRentelixIni_PreScanWidth;
            scantask.nScanArea_y2 = Prescan.scanUI.m_nRentelixIni_PreScanHeight;

            // Image quanlity
            scantask.nBrightness = Prescan.scanUI.m_nRentelixIni_SettingSection_Brightness;
            // The user contrast is read here, but it is moved into the gamma table below and the
            // driver receives 0.
            scantask.nContrast = Prescan.scanUI.m_nRentelixIni_SettingSection_Contrast;

            // StopScanAfterUltrasonic
            // scan setting -> SettingIni -> StopScanAfterUltrasonic
            if (Prescan.scanUI.m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection == (int)UIStopScanAfterUltrasonicSetting.Enable)
                scantask.bUltrasonicDetect = true;
            else
                scantask.bUltrasonicDetect = false;

            // StopScanAfterOverlap
            // scan setting -> SettingIni -> StopScanAfterOverlap
            if (Prescan.scanUI.m_nRentelixIni_SettingSection_StopScanWhenOverlap == (int)UIStopScanAfterOverlapSetting.Enabled)
                scantask.bStopScanOverlap = true;
            else
                scantask.bStopScanOverlap = false;


            // BlankPageRemoval
            scantask.bBlankPageRemoval = false;

            // Preview Scan
            scantask.bPreviewScan = true;

            // file format
            scantask.nFileFormat = (int)ScanFileFormat.FILE_BMP;

            // Shading file path
            string strShadingPath = System.IO.Path.GetTempPath();

            // Gamma
            double valueShadow = 1.8;
            // With adjust_key 0 the contrast is unchanged, so the preview's gamma table uses the
            // user's contrast and brightness with shadow 1.8.
            int adjust_key = 0;
            scantask.bAutoBrightnessContrast = false;


            scantask.nContrast = scantask.nContrast + adjust_key;
			int ncontrast =scantask.nContrast;
			// Zeroing the driver contrast after copying it means contrast is applied only once,
			// through the gamma table.
			scantask.nContrast = 0;

            // 768 entries, one uint each, as the ADF_SetGamma comment describes: three values per
            // pixel level.
            uint[] uGamaArray = new uint[768];
            ImageProcess imgprocess = new ImageProcess();
            imgprocess.GetGammaTable(ref uGamaArray, ncontrast, scantask.nBrightness, valueShadow);

            byte[] arraySources = new byte[uGamaArray.Length * 4];
            // The uint table is copied into 3072 bytes in memory order, so the native side sees
            // the same 32-bit values.
            System.Buffer.BlockCopy(uGamaArray, 0, arraySources, 0, arraySources.Length);

            int size = System.Runtime.InteropServices.Marshal.SizeOf(arraySources[0]) * arraySources.Length;
            // The unmanaged block holds the table only for the duration of ADF_SetGamma. It is
            // freed as soon as the call returns.
            IntPtr sourcesPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            System.Runtime.InteropServices.Marshal.Copy(arraySources, 0, sourcesPtr, arraySources.Length);
            ADF_SetGamma(sourcesPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(sourcesPtr);

            // The shading path is the system temp folder, the same for preview and full scans.
            ADF_SetShadingPath(strShadingPath);

            // scan task params
            int ret = ADF_SetParameters(Prescan.scanUI.m_strLocalAppDataScannerDir, Prescan.scanUI.m_strRentelixIni_PreScanFile, scantask);

            // Do Pre scan preview scan
            ret = ADF_StartScan(m_fScanningCallback);
            // StopScan runs as soon as ADF_StartScan returns. It clears the busy flag and asks the
            // driver to stop; both return codes are ignored.
            StopScan();

        }

        // Do ADF scan input color, brightness, contrast, threshold, gamma, shading to UI engine
        public void StartScan()
        {
            // The A4 crop flags are cleared first, so a previous scan's crop never applies to this
            // one.
            bA4CropA5 = false;
            bA4CropA6 = false;
            bA4CropB5 = false;
            bA4CropB6 = false;
            // cancel running image processing
            if (imgProcessThread != null)
            {
                // A worker left from a previous scan is aborted before the temp folder is emptied
                // underneath it.
                imgProcessThread.Abort();
                imgProcessThread = null;
            }
			
            // Temp folder create
            if (!Directory.Exists(m_strTempPath))
            {
                // After creating the folder the method waits 500 ms before checking it exists. If
                // it still does not exist, the scan returns silently with no report.
                Directory.CreateDirectory(m_strTempPath);
                System.Threading.Thread.Sleep(500);
            }
            else
            {
                DirectoryInfo directory = new DirectoryInfo(m_strTempPath);
                foreach (FileInfo file in directory.GetFiles())
                {
                    file.Delete();
                }
            }

            if (!Directory.Exists(m_strTempPath))
                return;

			// maximum size for cropping
            int iXmax = 425;
            int iYmax = 592;
            // The origin stays 0,0. Only the width and height are set below, which the flatbed
            // Auto check relies on.
            System.Windows.Rect CropRect = new System.Windows.Rect(0,0,0,0);

            m_bScanBusy = true;

            // The page count must start at 0, because the callback's first-page test and the
            // worker's loop both depend on it.
            m_nADFScanCount = 0;
            m_nThreshold = 0;

            // Reloads the static switches before the driver is opened, so the callbacks of this
            // scan see the current settings.
            IsImageProcessNeeded();
            ADF_SETPARAMETERS scantask = new ADF_SETPARAMETERS();
            // check ADF driver busy
            int errortimes = 0;
            // The same five-try busy check as in StartPreview, with the same abandon path.
            for (int i = 0; i < 5; i++)
            {
                if (ADF_Open() == 0)
                {
                    ADF_Close();
                    errortimes++;
                    Thread.Sleep(300);
                    if (errortimes == 5)
                    {
                        MessageBox.Show(local.GetString("strScannerBusy"));

                        // close scan dlg
                        if (Prescan.scanningDlg != null)
                        {
                            Prescan.scanningDlg.ScanningDlgClose();
                            Prescan.scanUI.TerminateThread();
                        }

                        ADF_Close();

                        m_bIsFinishScan = true;

                        Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_STOPED, (int)m_ScanMode, m_nThreshold, 0, m_nResolution);

                        return;
                    }
                }
                else
                    break;
            }

            // save file name: scan start time MMddyy-HHmmss
            string strSaveFileName = DateTime.Now.ToString("MMddyy-HHmmss");

            // Each check overwrites the one before. An unknown label leaves flatbed.
            scantask.nScanSource = (int)ScanSourceType.FLATBED;
            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
                scantask.nScanSource = (int)ScanSourceType.FLATBED;
            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Simplex)")
                scantask.nScanSource = (int)ScanSourceType.ADF_SIMPLEX;
            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Duplex)")
                scantask.nScanSource = (int)ScanSourceType.ADF_DUPLEX;

            // by image setting
            scantask.nBrightness = Prescan.scanUI.m_nRentelixIni_SettingSection_Brightness;
            scantask.nContrast = Prescan.scanUI.m_nRentelixIni_SettingSection_Contrast;

            // The threshold midpoint is raised by 50 for line art and left at 127 for other
            // originals.
            int nOriginalType = 50;
            if (Prescan.scanUI.m_nRentelixIni_SettingSection_OriginalType == (int)OriginalImageType.LineArt)
                nOriginalType = 50;
            else
                nOriginalType =0;

            // Positive brightness moves the threshold towards 0 and negative brightness towards
            // 255. Examples: line art at brightness 0 gives 177, at 127 gives 0, and at -127 gives
            // 177 + 78 = 255. A non-line-art original at -64 gives 127 + 64.5, truncated to 191.
            if (scantask.nBrightness >= 0)
                m_nThreshold = (int)((127 + nOriginalType) - scantask.nBrightness / 127.0 * (127 + nOriginalType));
            else if (scantask.nBrightness < 0)
                m_nThreshold = (int)((127 + nOriginalType) - scantask.nBrightness / 127.0 * (255 - (127 + nOriginalType)));
            // The clamp keeps the value inside the byte range the 1-bit conversions compare
            // against.
            if (m_nThreshold < 0)
                m_nThreshold = 0;
            if (m_nThreshold > 255)
                m_nThreshold = 255;

            // mix mode threshold
            if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode == (int)UISettingIniScanMode.ScanMode_Mixmode)
            {
                // In mixed mode line art keeps its threshold between 127 and 177. Both signs of
                // brightness lower it, so 64 and -64 each give 177 - 25.2, truncated to 151. Other
                // originals use 127.
                if (Prescan.scanUI.m_nRentelixIni_SettingSection_OriginalType == (int)OriginalImageType.LineArt)
                {
                    if (scantask.nBrightness >= 0)
                        m_nThreshold = (int)((127 + nOriginalType) - scantask.nBrightness / 127.0 * nOriginalType);
                    else if (scantask.nBrightness < 0)
                        m_nThreshold = (int)((127 + nOriginalType) + scantask.nBrightness / 127.0 * nOriginalType);
                }
                else
                    m_nThreshold = 127;
            }

            // Colour is the fallback capture if the mode setting matches none of the cases.
            scantask.nScanMode = (int)ScanModeType.COLOR;
            switch (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode)
            {
                case (int)UISettingIniScanMode.ScanMode_BlackWhite:
                    {
                        m_ScanMode = (int)UIImageBitType.ImgBlackWhite;
                        // For black-and-white and grayscale output the driver captures gray, or a
                        // green or blue filtered channel when that dropout is chosen. Thresholding
                        // to 1 bit happens later in the worker.
                        if (Prescan.scanUI.m_nRentelixIni_SettingSection_ColorDropout == (int)UIDropoutColor.Green)
                            scantask.nScanMode = (int)ScanModeType.FILTER_GREEN;
                        else if (Prescan.scanUI.m_nRentelixIni_SettingSection_ColorDropout == (int)UIDropoutColor.Blue)
                            scantask.nScanMode = (int)ScanModeType.FILTER_BLUE;
                        else
                            scantask.nScanMode = (int)ScanModeType.GRAY;
                        // Only mixed mode sets the multi-colour flag. That flag makes the worker
                        // save several outputs per page.
                        m_bIsMultiColor = false;
                        break;
                    }
                case (int)UISettingIniScanMode.ScanMode_Grayscale:
                    {
                        m_ScanMode = (int)UIImageBitType.ImgGray;
                        if (Prescan.scanUI.m_nRentelixIni_SettingSection_ColorDropout == (int)UIDropoutColor.Green)
                            scantask.nScanMode = (int)ScanModeType.FILTER_GREEN;
                        else if (Prescan.scanUI.m_nRentelixIni_SettingSection_ColorDropout == (int)UIDropoutColor.Blue)
                            scantask.nScanMode = (int)ScanModeType.FILTER_BLUE;
                        else
                            scantask.nScanMode = (int)ScanModeType.GRAY;
                        m_bIsMultiColor = false;
                        break;
                    }
                case (int)UISettingIniScanMode.ScanMode_Color:
                    {
                        m_ScanMode = (int)UIImageBitType.ImgColor;
                        scantask.nScanMode = (int)ScanModeType.COLOR;
                        m_bIsMultiColor = false;
                        break;
                    }
                // mix mode
                case (int)UISettingIniScanMode.ScanMode_Mixmode:
                    {
                        m_ScanMode = (int)UIImageBitType.ImgColor;
                        scantask.nScanMode = (int)ScanModeType.COLOR;

                        // Mixed mode captures in colour so that the worker can derive the colour,
                        // gray and 1-bit outputs from one image.
                        m_bIsMultiColor = true;
                        break;
                    }
            }

            // Advanced settings always capture in colour, overriding the dropout capture chosen
            // above. The worker then applies the filtered conversions itself.
            if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                scantask.nScanMode = (int)ScanModeType.COLOR;

            // Scan DPI or convert dpi
            scantask.nScanDPI = 300;
            // The DPI comes from the resolution list entry the setting selects. It must parse as
            // an integer, and the 300 above is replaced straight away.
            scantask.nScanDPI = Convert.ToInt32(Prescan.scanUI.m_strScanUI_ScanResolution[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanResolution]);
            m_HighResolutionConvert = false;
			 
            // m_nResolution keeps the requested value even when the driver is limited below.
            m_nResolution=scantask.nScanDPI;
			
            // A request above the optical limit is scanned at the optical limit, and
            // m_HighResolutionConvert is set so processing is reported as needed.
            if (scantask.nScanDPI > (int)ADF_SCANNER_RESOLUTION.ADF_OPTICAL_RESOLUTION)
            {
                m_HighResolutionConvert = true;
                scantask.nScanDPI = (int)ADF_SCANNER_RESOLUTION.ADF_OPTICAL_RESOLUTION;
            }

            
            // cropping
            CScanSize ProCrop = new CScanSize(scantask.nScanDPI, Prescan.scanUI.m_nRentelixIni_PreScanWidth, Prescan.scanUI.m_nRentelixIni_PreScanHeight, iXmax, iYmax);

            // Full pre-scan area at the scan DPI, multiplied before the division by 100 so 250 dpi
            // scales by 2.5, and rounded down to a multiple of 8. Example: width 850 at 300 dpi
            // gives 2550, then 2544. The flatbed Auto check below treats an area equal
            // to this as "no selection".
            CropRect.Width = Prescan.scanUI.m_nRentelixIni_PreScanWidth * scantask.nScanDPI / 100 / 8 * 8;
            CropRect.Height = Prescan.scanUI.m_nRentelixIni_PreScanHeight * scantask.nScanDPI / 100 / 8 * 8;

                // The area is reset to zero so the flatbed branch can tell an empty preview
                // selection from a real one.
                scantask.nScanArea_x1 = 0;
                scantask.nScanArea_y1 = 0;
            scantask.nScanArea_x2 = 0;
            scantask.nScanArea_y2 = 0;
            // Flatbed scan source  
            if (scantask.nScanSource == (int)ScanSourceType.FLATBED)
            {
                // Without a preview window the area stays all zero.
                if (Prescan.previewUI != null)
                {
                    // The preview reports the selection as x, y, width and height in its own
                    // coordinates.
                    Rect rectCrop = Prescan.previewUI.GetCropRegion();//pack of x,y,width,height
                    // Preview coordinates scale by 2 × nScanDPI / 100, and the int cast drops
                    // the fraction of the preview value first. Only width and height are rounded
                    // to 8; the origin is not. Example at 300 dpi: Left 10 and Width 100 give x1
                    // 60 and x2 660.
                    int srcUIW= (int)rectCrop.Width * 2 * scantask.nScanDPI / 100 / 8 * 8;
                    int srcUIH= (int)rectCrop.Height * 2 * scantask.nScanDPI / 100 / 8 * 8;

                    // set scan area
                    scantask.nScanArea_x1 = (int)rectCrop.Left * 2 * scantask.nScanDPI / 100;
                    scantask.nScanArea_y1 = (int)rectCrop.Top * 2 * scantask.nScanDPI / 100;
                    scantask.nScanArea_x2 = scantask.nScanArea_x1 + srcUIW;
                    scantask.nScanArea_y2 = scantask.nScanArea_y1 + srcUIH;
                    // An all-zero result means nothing was selected, so the full pre-scan area is
                    // used.
                    if (scantask.nScanArea_x1 == 0 && scantask.nScanArea_y1 == 0 && scantask.nScanArea_x2 == 0 && scantask.nScanArea_y2 == 0)
                    {
                        scantask.nScanArea_x2 = (int)CropRect.Width;
                        scantask.nScanArea_y2 = (int)CropRect.Height;
                    }
                    // A selection with a non-zero origin but a zero end coordinate is discarded in
                    // favour of the full area.
                    if ((scantask.nScanArea_x1 != 0 || scantask.nScanArea_y1 != 0) && (scantask.nScanArea_x2 == 0 || scantask.nScanArea_y2 == 0))
                    {
                        scantask.nScanArea_x1 = 0;
                        scantask.nScanArea_y1 = 0;
                        scantask.nScanArea_x2 = (int)CropRect.Width;
                        scantask.nScanArea_y2 = (int)CropRect.Height;
                    }
                }
            }
            else//In ADF mode scanning
            {
                // The size setting is used as the index into the paper-size list below.
                int tempCrop = Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize;//default 'auto' setting
                // At 100 dpi the sizes A5, A6, B5 and B6 (indices 2 to 5) are scanned as A4 (index
                // 1). The page is then cropped in software by the matching A4Cropto method.
                if((Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize == 2) && (scantask.nScanDPI == 100))
                {
                	bA4CropA5 = true;
                	tempCrop = 1;
                }
                if((Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize == 3) && (scantask.nScanDPI == 100))
                {
                	bA4CropA6 = true;
                	tempCrop = 1;
                }
                if((Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize == 4) && (scantask.nScanDPI == 100))
                {
                	bA4CropB5 = true;
                	tempCrop = 1;
                }
                if((Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize == 5) && (scantask.nScanDPI == 100))
                {
                	bA4CropB6 = true;
                	tempCrop = 1;
                }
                // The scan-size index selects from this list. The setting must stay within 0..8,
                // or the lookup throws.
                String[] papersize = new String[]{"Auto", "A4", "A5", "A6", "B5", "B6", "Letter", "Legal", "LongSheet"};
                // cropping
                System.Windows.Rect cutsize = ProCrop.ToCrop(papersize[tempCrop]);

                scantask.nScanArea_x1 = 0;
                scantask.nScanArea_y1 = 0;
                // The crop size is doubled, scaled by DPI over 100 and rounded down to a multiple
                // of 8. Example: a width of 425 at 300 dpi gives 2550, then 2544.
                scantask.nScanArea_x2 = (int)(cutsize.Width * 2 * scantask.nScanDPI / 100) / 8 * 8;
                scantask.nScanArea_y2 = (int)(cutsize.Height * 2 * scantask.nScanDPI / 100) / 8 * 8;
            }

            // Auto crop
            if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize == 0)
                m_AutoCrop = true;
            else
                m_AutoCrop = false;

            // StopScanAfterUltrasonic
            // scan setting -> SettingIni -> StopScanAfterUltrasonic
            if (Prescan.scanUI.m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection == (int)UIStopScanAfterUltrasonicSetting.Enable)
                scantask.bUltrasonicDetect = true;
            else
                scantask.bUltrasonicDetect = false;

            // StopScanAfterOverlap
            // scan setting -> SettingIni -> StopScanAfterOverlap
            if (Prescan.scanUI.m_nRentelixIni_SettingSection_StopScanWhenOverlap == (int)UIStopScanAfterOverlapSetting.Enabled)
                scantask.bStopScanOverlap = true;
            else
                scantask.bStopScanOverlap = false;


            // BlankPageRemoval
            scantask.bBlankPageRemoval = false;

            // Preview Scan
            scantask.bPreviewScan = false;

            // file format
            scantask.nFileFormat = (int)ScanFileFormat.FILE_BMP;
            // Logs the final driver parameters, after source, mode, DPI and area have been chosen.
            System.Diagnostics.Debug.WriteLine("Scan Source: {0:G}", scantask.nScanSource);
            System.Diagnostics.Debug.WriteLine("Scan Mode: {0:G}", scantask.nScanMode);
            System.Diagnostics.Debug.WriteLine("Scan Size: {0:G}", Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize);
            System.Diagnostics.Debug.WriteLine("Scan DPI: {0:G}", scantask.nScanDPI);
            System.Diagnostics.Debug.WriteLine("Scan X1: {0:G}", scantask.nScanArea_x1);
            System.Diagnostics.Debug.WriteLine("Scan, Y1: {0:G}", scantask.nScanArea_y1);
            System.Diagnostics.Debug.WriteLine("Scan, X2: {0:G}", scantask.nScanArea_x2);
            System.Diagnostics.Debug.WriteLine("Scan, Y2: {0:G}", scantask.nScanArea_y2);
            System.Diagnostics.Debug.WriteLine("Scan File Format: {0:G}", scantask.nFileFormat);

            // Shading file path
            string strShadingPath = System.IO.Path.GetTempPath();

            // Gamma
            double valueShadow = 1.8;
            int adjust_key = 0;
            // Gamma presets depend on scan source and original type. A type outside line art,
            // photo and custom keeps shadow 1.8, adjust 0 and the user's brightness.
            if (scantask.nScanSource == (int)ScanSourceType.FLATBED)
            {
                if (Prescan.scanUI.m_nRentelixIni_SettingSection_OriginalType == (int)OriginalImageType.LineArt)//line-art
                {
                    // enhance tiny dot scanning, be more gray.
                    if (m_bIsRemovePunchHole == true)
                    {
                        // With punch-hole removal on, line art on the flatbed uses a milder
                        // contrast and brightness shift than without it.
                        valueShadow = 2.0;
                        adjust_key = 22;
                        scantask.nBrightness = -4;
                    }
                    else
                    {
                        valueShadow = 2.0;
                        adjust_key = 33;
                        scantask.nBrightness = -15;
                    }
                }
                else if (Prescan.scanUI.m_nRentelixIni_SettingSection_OriginalType == (int)OriginalImageType.Photo)//Photo
                {
                    valueShadow = 2.2;
                    adjust_key = 14;
                    scantask.nBrightness = -8;
                }
                else if (Prescan.scanUI.m_nRentelixIni_SettingSection_OriginalType == (int)OriginalImageType.Custom)//Custom
                {
                    valueShadow = 2.0;
                    adjust_key = 22;
                    scantask.nBrightness = -4;
                }
            }
            else
            {
                if (Prescan.scanUI.m_nRentelixIni_SettingSection_OriginalType == (int)OriginalImageType.LineArt)//line-art
                {
                    // enhance tiny dot scanning, be more gray.
                    if (true == m_bIsRemovePunchHole)
                    {
                        // The ADF presets mirror the flatbed ones but shift brightness further
                        // down.
                        valueShadow = 2.2;
                        adjust_key = 24;
                        scantask.nBrightness = -12;
                    }
                    else
                    {
                        valueShadow = 2.0;
                        adjust_key = 33;
                        scantask.nBrightness = -17;
                    }
                }
                else if (Prescan.scanUI.m_nRentelixIni_SettingSection_OriginalType == (int)OriginalImageType.Photo)//Photo
                {
                    valueShadow = 2.2;
                    adjust_key = 15;
                    scantask.nBrightness = -11;
                }
                else if (Prescan.scanUI.m_nRentelixIni_SettingSection_OriginalType == (int)OriginalImageType.Custom)//Custom
                {
                    valueShadow = 2.2;
                    adjust_key = 24;
                    scantask.nBrightness = -12;
                }
            }
            // From here on nContrast no longer carries the user contrast. It becomes 1 with auto
            // crop and 0 without, and the flatbed Auto case forces it to 0 below.
            scantask.bAutoBrightnessContrast = true;

            if (m_AutoCrop)
                scantask.nContrast = 1;
            else
                scantask.nContrast = 0;

            uint[] uGamaArray = new uint[768];
            ImageProcess imgprocess = new ImageProcess();

            // The preset adjust_key goes where StartPreview passes the user contrast, so the full
            // scan's table ignores the contrast setting.
            imgprocess.GetGammaTable(ref uGamaArray, adjust_key, scantask.nBrightness, valueShadow);

            byte[] arraySources = new byte[uGamaArray.Length * 4];
            System.Buffer.BlockCopy(uGamaArray, 0, arraySources, 0, arraySources.Length);

            int size = System.Runtime.InteropServices.Marshal.SizeOf(arraySources[0]) * arraySources.Length;
            IntPtr sourcesPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            System.Runtime.InteropServices.Marshal.Copy(arraySources, 0, sourcesPtr, arraySources.Length);
            ADF_SetGamma(sourcesPtr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(sourcesPtr);

            // The flatbed checks run after the gamma table has been loaded but before the
            // parameters are sent.
            if (scantask.nScanSource == (int)ScanSourceType.FLATBED)
            {
                //in auto crop mode, scan plus size and disable image processing
                if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize == 0)// Auto
                {
                    // CropRect's Left and Top are 0, so any selection that does not start at the
                    // origin or does not span the full rounded area turns off auto crop and deskew
                    // for this scan.
                    if ((scantask.nScanArea_x1 != CropRect.Left) ||
                        (scantask.nScanArea_y1 != CropRect.Top) ||
                        (scantask.nScanArea_x2 != CropRect.Width) ||
                        (scantask.nScanArea_y2 != CropRect.Height))
                    {
                        m_AutoCrop = false;
                        m_AutoDeskew = false;
                        Console.WriteLine("Disable Image Processing function");
                    }

                    // Whatever the comparison found, flatbed Auto sends contrast 0.
                    scantask.nContrast = 0;
                }

                // Integer division. Example: 600 requested and scanned at 300 gives 2, so the area
                // counts four times; 450 at 300 gives 1.
                int multi_res = m_nResolution / scantask.nScanDPI;
                // The area is width times height at the scan DPI, scaled by multi_res squared.
                // Example: 2544 by 3504 at multi_res 1 is 8,914,176.
                ulong required_mem = (ulong)((scantask.nScanArea_x2 - scantask.nScanArea_x1) * (scantask.nScanArea_y2 - scantask.nScanArea_y1) * multi_res * multi_res);
                // multi color must consider memory space issue
                if (required_mem > 279969792)//
                {
                    // Above the limit the scan is abandoned before any parameters are sent. The
                    // dialog closes, the UI gets a STOPPED report with 0 pages, and the memory
                    // message is shown.
                    if (Prescan.scanningDlg != null)
                    {
                        Prescan.scanningDlg.ScanningDlgClose();
                        Prescan.scanUI.TerminateThread();
                    }

                    ADF_Close();

                    m_bIsFinishScan = true;

                    Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_STOPED, (int)m_ScanMode, m_nThreshold, 0, m_nResolution);

                    MessageBox.Show(local.GetString("strInsufficientMemory"));

                    return;
                }
            }

            // A4 preset
            if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSize == 8)
            {
                // Index 8, the last entry ("LongSheet") in the paper-size list, adds 32 to any ADF
                // source value. Otherwise thick media adds 16. Flatbed is sent unchanged in both
                // cases.
                if (scantask.nScanSource != (int)ScanSourceType.FLATBED)
                    scantask.nScanSource = scantask.nScanSource + 32;
            }
            else if (m_bIsThickMedia == true)
            {
                if (scantask.nScanSource != (int)ScanSourceType.FLATBED)
                    scantask.nScanSource = scantask.nScanSource + 16;
            }

            // The shading path and parameters must be set before ADF_StartScan. The save name is
            // the scan start time, and the driver adds its own suffix.
            ADF_SetShadingPath(strShadingPath);

            // scan task params
            int ret = ADF_SetParameters(Prescan.scanUI.m_strTempPath, strSaveFileName, scantask);

            // start scan task
            ret = ADF_StartScan(m_fScanningCallback);
            // As in the preview, StopScan follows ADF_StartScan directly. Page processing
            // continues through the callback and the worker.
            StopScan();
        }

        // Stop Scan Immediately
        public void StopScan()
        {
            // The busy flag is cleared before the driver is asked to stop, and the driver's result
            // is not examined.
            m_bScanBusy = false;
            int ret = ADF_StopScan();
        }

        // Is Scan task busy?
        public bool bIsScanBusy()
        {
            // Reports the flag set by StartPreview and StartScan and cleared by StopScan. It does
            // not query the driver.
            return m_bScanBusy;
        }

        /// <summary>
        /// Deletes every file directly in the folder and leaves subfolders. A missing folder is
        /// silently skipped.
        /// </summary>
        private void CleanFolderFiles(string strTempPath)
        {
            if (!Directory.Exists(strTempPath))
                return;

            DirectoryInfo directory = new DirectoryInfo(strTempPath);
            FileInfo[] fileInfo = directory.GetFiles("*.*");
            foreach (FileInfo file in fileInfo)
            {
                file.Delete();
            }
        }

        //do image process and crop, save to temp folder, crop all images
        private void DoImageProcess()
        {
            // Logs the static switches and then processes pages from this instance's temp folder
            // into the UI's save path.
            System.Diagnostics.Debug.WriteLine("Do Image Process.");
            System.Diagnostics.Debug.WriteLine("Auto Crop = " + m_AutoCrop);
            System.Diagnostics.Debug.WriteLine("Auto Deskew = " + m_AutoDeskew);
            System.Diagnostics.Debug.WriteLine("Auto RemovalBlank = " + m_AutoRemoveBlank);
            System.Diagnostics.Debug.WriteLine("Auto Rotation = " + m_bIsAutoRotation);
            System.Diagnostics.Debug.WriteLine("TextEnhance = " + m_TextEnhanced);
            System.Diagnostics.Debug.WriteLine("UnsharpMask = " + m_bIsUnsharpMask);
            System.Diagnostics.Debug.WriteLine("Descreen = " + m_bIsDescreen);
            System.Diagnostics.Debug.WriteLine("PunchHoleRemoval = " + m_bIsRemovePunchHole);

            // The destination is concatenated with bare file names, so the save path must end with
            // a directory separator.
            ImageProcessing(m_strTempPath, Prescan.scanUI.m_strSavePath);
        }

        // batch image process
        private void ImageProcessing(string strSrcFilePath, string strDesFilePath)
        {
            System.IO.MemoryStream ms = null;
            Bitmap srcBmp;
            // Black-and-white output passes brightness and contrast 0 to the processing library.
            // Brightness still reaches those pages through m_nThreshold.
            int nBrightness = Prescan.scanUI.m_nRentelixIni_SettingSection_Brightness;
            int nContrast = Prescan.scanUI.m_nRentelixIni_SettingSection_Contrast;
            if (m_ScanMode == (int)UIImageBitType.ImgBlackWhite)
            {
                nBrightness = 0;
                nContrast = 0;
            }

			int nScanSource;
			// The processing library gets 0 for the flatbed label and 1 for any other source.
			if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
                nScanSource= 0;
            else
                nScanSource= 1;

            // init image process
			ImageProcess imageProcess = new ImageProcess(m_nResolution, m_ScanMode, 0, Prescan.scanUI.m_nRentelixIni_SettingSection_OriginalType,false);
            // ImageProcess and ConvertImage are created once per batch at the requested DPI and
            // bit type, not at the driver's DPI.
            ConvertImage convertImage = new ConvertImage(m_nResolution, m_ScanMode);
			
			//scan source is for removal function.
            imageProcess.ImageProcessSetting(m_AutoCrop, m_AutoDeskew, m_AutoRemoveBlank, m_bIsAutoRotation,
                m_TextEnhanced, m_bIsUnsharpMask, m_bIsDescreen, m_bIsRemovePunchHole, m_nLang, nScanSource, nBrightness, nContrast);

            // nCountFile is measured in the same units as m_nADFScanCount, so the loop can tell
            // when every expected output is accounted for. nSavedFiles counts only files actually
            // written.
            int nCountFile = 0;     // process count
            int nSavedFiles = 0;    // ouput file count
            int nRetError = 0;

            // Any exception inside this block, including an abort from StartScan or StartPreview,
            // ends the batch in the catch below.
            try
            {
                // Counts consecutive passes that stopped at a file of 64 bytes or less. A page
                // that is processed resets it.
                int nNotFinish = 0;

                // Each pass waits 200 ms and lists the folder again, so files written by the
                // driver in the meantime are picked up.
                do
                {
                    // wait image file saved
                    Thread.Sleep(200);

                    // get all image files in folder
                    var directory = new DirectoryInfo(strSrcFilePath);
                    FileInfo[] files;
                    Console.WriteLine("Do image crop .....foreach file....");
                    var extensions = new[] { ".jpg", ".bmp" };
                    // Only .jpg and .bmp files are taken, with the extension compared in lower
                    // case. They come in the order the file system lists them; nothing here sorts
                    // them.
                    files = directory.EnumerateFiles().Where(f => extensions.Contains(f.Extension.ToLower())).ToArray();

                    foreach (var file in files)
                    {
                        // check if image file fsize == 0, wait scanner module finished
                        if (file.Length <= 64)
                        {
                            // if file size still 0, delete it
                            System.Diagnostics.Debug.WriteLine(file.Name + " image size <= 0.....");
                            // file.Length is the size captured when the folder was listed. A file
                            // of 64 bytes or less is taken as still being written. nNotFinish
                            // counts such passes until a page is ready. Once the scan is finished
                            // and it has reached 5, the file is deleted and counted as handled;
                            // otherwise the worker waits 500 ms. Either way the pass stops and the
                            // folder is listed again.
                            nNotFinish++;
                            if (m_bIsFinishScan && nNotFinish>=5)
                            {
                                File.Delete(file.FullName);
                                System.Diagnostics.Debug.WriteLine("File Delete ... " + file.Name + ", image size = " + file.Length);
                                nCountFile++;
                            }
                            else
                            {
                                Thread.Sleep(500);
                            }
                            break;
                        }

                        // check image file is saved and closed by scanner module
                        if (CheckFileBeingUsed(file))
                        {
                            // A file the driver still holds open stops this pass. The worker waits
                            // a second and lists the folder again, without touching nNotFinish.
                            Thread.Sleep(1000);
                            break;
                        }

                        // A page that is ready resets the counter, so the five-pass limit applies
                        // only to consecutive waits.
                        nNotFinish = 0;
                        // get file A and B front/back side
                        String strFrontBackSide = file.Name.Substring(17, 1);

                        // load image 
                        ms = new System.IO.MemoryStream(File.ReadAllBytes(file.FullName));
                        // Reading the bytes first leaves the file closed so it can be deleted
                        // later. The stream stays open while the bitmap uses it, which GDI+
                        // requires, and is closed only after srcBmp is disposed.
                        srcBmp = new Bitmap(ms);

						// distBmp starts as the loaded bitmap and is handed to OneImageProcess by
						// reference to receive the processed result.
						Bitmap distBmp = srcBmp;

                        // crop A4 to smaller paper size
                        if (bA4CropA5 == true)
                            srcBmp = A4CroptoA5(srcBmp, srcBmp.HorizontalResolution);
                        // Each crop disposes the bitmap it receives and returns a new one, which
                        // is why srcBmp is reassigned. At most one flag is set, so only one crop
                        // runs.
                        if (bA4CropA6 == true)
                            srcBmp = A4CroptoA6(srcBmp, srcBmp.HorizontalResolution);
                        if (bA4CropB5 == true)
                            srcBmp = A4CroptoB5(srcBmp, srcBmp.HorizontalResolution);
                        if (bA4CropB6 == true)
                            srcBmp = A4CroptoB6(srcBmp, srcBmp.HorizontalResolution);

                        System.Diagnostics.Debug.WriteLine("Image Process after scan, m_bIsMultiColor  = " + m_bIsMultiColor);
                            // image process
                        nRetError = imageProcess.OneImageProcess(srcBmp, ref distBmp);
						
                        System.Diagnostics.Debug.WriteLine("Image Process after scan, retError  = " + nRetError);
						
                        // A page with no scan content is neither saved nor rotated. It is only
                        // counted below, so the loop still reaches its target.
                        if (nRetError != (int)UIImageProcessLibCropReturnCode.ODF_RET_NO_SCAN_CONTENT)
                        {
                            if (nRetError == (int)UIImageProcessLibCropReturnCode.ODF_RET_SUCCESS)
                            {


                                // The rotation code depends on the orientation setting. Portrait,
                                // and any value not listed, leaves the image as processed.
                                switch (Prescan.scanUI.m_nRentelixIni_SettingSection_Orientation) 
                                {
                                    case (int)OrientationType.Portrait:
                                        break;
                                    case (int)OrientationType.Landscape:
                                        // Back-side pages of a landscape scan get the other
                                        // rotation code, because they lie the other way round in
                                        // the feeder.
                                        if(strFrontBackSide != "B")
                                            distBmp = imageProcess.RotateImage(distBmp, 2);
                                        else
                                            distBmp = imageProcess.RotateImage(distBmp, 3);
                                        break;
                                    case (int)OrientationType.upsidedown:
                                        if(strFrontBackSide != "B")
                                            distBmp = imageProcess.RotateImage(distBmp, 3);
                                        else
                                            distBmp = imageProcess.RotateImage(distBmp, 2);
                                        break;
									// Rotation by 90 degrees clockwise uses the same code for both
									// sides.
									case (int)OrientationType.Rotate90Clockwise:
										Debug.WriteLine("Image Orientation => {0}", Prescan.scanUI.m_nRentelixIni_SettingSection_Orientation);
										distBmp = imageProcess.RotateImage(distBmp, 1);
										break;
                                    // Auto leaves the choice of rotation to the processing
                                    // library.
                                    case (int)OrientationType.Auto:
										Debug.WriteLine("Image Orientation => {0}", Prescan.scanUI.m_nRentelixIni_SettingSection_Orientation);
										distBmp = imageProcess.AutoRotation(distBmp);
                                        break;
                                }

                                System.Diagnostics.Debug.WriteLine("Image Process after scan, Convert Image ... m_ScanMode = {0}, m_bIsMultiColor = {1}, AdvancedSetting = {2}", m_ScanMode, m_bIsMultiColor, Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting);



                                // Only single-mode gray or black-and-white output is converted
                                // here. Colour pages, and all mixed-mode pages, keep the processed
                                // colour image at this point.
                                if (m_ScanMode != (int)UIImageBitType.ImgColor && !m_bIsMultiColor)
                                {
                                    // Advanced settings use the filtered conversions chosen by the
                                    // dropout setting, here compared against the UIConvert1BitGray
                                    // values.
                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                    {
                                        if (m_ScanMode == (int)UIImageBitType.ImgBlackWhite)
                                        {
                                            // A dropout value matching none of the cases leaves
                                            // distBmp as OneImageProcess returned it, without any
                                            // 1-bit conversion.
                                            switch (Prescan.scanUI.m_nRentelixIni_SettingSection_ColorDropout)
                                            {
                                                case (int)UIConvert1BitGray.UIConvert1BitColorGreenFilter:
                                                    distBmp = convertImage.ColorConvertTo1BitByGreenWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    break;
                                                case (int)UIConvert1BitGray.UIConvert1BitColorRedFilter:
                                                    distBmp = convertImage.ColorConvertTo1BitByRedWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    break;
                                                case (int)UIConvert1BitGray.UIConvert1BitColorGreenFilterLuminance:
                                                    distBmp = convertImage.ColorConvertTo1BitByGreenWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    break;
                                                case (int)UIConvert1BitGray.UIConvert1BitColorBlueFilter:
                                                    distBmp = convertImage.ColorConvertTo1BitByBlueWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    break;
                                            }
                                        }
                                        else if (m_ScanMode == (int)UIImageBitType.ImgGray)
                                        {
                                            // The gray conversions take only the filter threshold.
                                            // The 1-bit threshold is not involved.
                                            switch (Prescan.scanUI.m_nRentelixIni_SettingSection_ColorDropout)
                                            {
                                                case (int)UIConvert1BitGray.UIConvert1BitColorGreenFilter:
                                                    distBmp = convertImage.ColorConvertToGrayByGreenWithFilter(distBmp, m_nFilterThreshold);
                                                    break;
                                                case (int)UIConvert1BitGray.UIConvert1BitColorRedFilter:
                                                    distBmp = convertImage.ColorConvertToGrayByRedWithFilter(distBmp, m_nFilterThreshold);
                                                    break;
                                                case (int)UIConvert1BitGray.UIConvert1BitColorGreenFilterLuminance:
                                                    distBmp = convertImage.ColorConvertToGrayByGreenWithFilter(distBmp, m_nFilterThreshold);
                                                    break;
                                                case (int)UIConvert1BitGray.UIConvert1BitColorBlueFilter:
                                                    distBmp = convertImage.ColorConvertToGrayByBlueWithFilter(distBmp, m_nFilterThreshold);
                                                    break;
                                            }

                                        }
                                    }
                                    else // default use 'green' to convert to 1 bit
                                    {
                                        // Without advanced settings, 24-bit pages are thresholded
                                        // on green. Any other format goes through ConvertImage's
                                        // gray-to-1-bit routine.
                                        if (m_ScanMode == (int)UIImageBitType.ImgBlackWhite)
                                        {
                                            if (distBmp.PixelFormat == PixelFormat.Format24bppRgb)
                                                distBmp = convertImage.ColorConvertTo1BitByGreen(distBmp, m_nThreshold);
                                            else
                                                distBmp = convertImage.GrayConvertTo1Bit(distBmp, m_nThreshold);
                                        }
                                        else if (m_ScanMode == (int)UIImageBitType.ImgGray)
                                        {
                                            // A gray page not in 24-bit format is saved as it is.
                                            if (distBmp.PixelFormat == PixelFormat.Format24bppRgb)
                                            {
                                                distBmp = convertImage.ColorConvertToGrayByGreen(distBmp);
                                            }
                                        }
                                    }
                                }


                                // The output name keeps the page's name and takes the .bmp
                                // extension. For example, a page.jpg file is saved as page.bmp.
                                String strSaveAs = strDesFilePath + Path.ChangeExtension(file.Name, ".bmp");


                                // Single mode writes one file per page. Each file counts once in
                                // nCountFile, matching the one expected output the callback added.
                                if(!m_bIsMultiColor)
                                {
                                    // SetResolution changes only the DPI stored in the file, not
                                    // the pixel count, so the BMP records the requested DPI.
                                    distBmp.SetResolution(m_nResolution, m_nResolution);
                                    distBmp.Save(strDesFilePath + Path.ChangeExtension(file.Name, ".bmp"), ImageFormat.Bmp);
                                    nSavedFiles++;
                                    nCountFile++;
                                    Prescan.scanUI.ScanImageReady((int)UIScanStatus.IS_SCANNING, m_ScanMode, m_nThreshold, nSavedFiles, m_nResolution);
                                }
                                else //m_bIsMultiColor
                                {

                                    // The resolution is set once, so every output derived from
                                    // distBmp below starts from it.
                                    distBmp.SetResolution(m_nResolution, m_nResolution);
                                    // All three outputs start as the processed image. The colour
                                    // output is distBmp itself, and gray or 1-bit is replaced only
                                    // when its toggle is on.
                                    Bitmap tmpBmpColor = distBmp, tmpBmpGray = distBmp, tmpBmp1bit = distBmp;
                                    // Any side letter other than "B", including an empty one, uses
                                    // the front-side toggles.
                                    if (strFrontBackSide != "B") //strFrontBackSide == "A" or strFrontBackSide == ""
                                    {
                                        if (Prescan.scanUI.m_nRentelixIni_SettingSection_FrontColor == (int)UIFrontSideIniColorSetting.Color)
                                        {
                                            // Inserting before the last four characters puts the
                                            // digit in front of ".bmp", so page.bmp becomes
                                            // page0.bmp. 0 is colour, 1 gray and 2
                                            // black-and-white.
                                            tmpBmpColor.Save(strSaveAs.Insert(strSaveAs.Length - 4, "0"), ImageFormat.Bmp);
                                            Thread.Sleep(200);
                                            nSavedFiles++;
                                            nCountFile++;
                                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.IS_SCANNING, m_ScanMode, m_nThreshold, nSavedFiles, m_nResolution);
                                        }

                                        // Mixed mode compares the dropout setting against the
                                        // UIConvert1BitColor values. A value matching no case
                                        // leaves tmpBmpGray as the colour image, which is then
                                        // saved as the "1" file.
                                        if (Prescan.scanUI.m_nRentelixIni_SettingSection_FrontGray == (int)UIFrontSideIniColorSetting.Color)
                                        {
                                            switch (Prescan.scanUI.m_nRentelixIni_SettingSection_ColorDropout)
                                            {
                                                case (int)UIConvert1BitColor.UIConvert1BitColorGreen:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByGreenWithFilter(distBmp, m_nFilterThreshold);
                                                    else
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByGreen(distBmp);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorRed:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByRedWithFilter(distBmp, m_nFilterThreshold);
                                                    else
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByRed(distBmp);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorGreenFilterLuminance:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByGreenWithFilter(distBmp, m_nFilterThreshold);
                                                    else
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByGreen(distBmp);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorBlue:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByBlueWithFilter(distBmp, m_nFilterThreshold);
                                                    else
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByBlue(distBmp);
                                                    break;
                                            }
                                            // Each saved output increments both counters. This
                                            // matches the callback, which adds one expected output
                                            // for each toggle that is on.
                                            tmpBmpGray.Save(strSaveAs.Insert(strSaveAs.Length - 4, "1"), ImageFormat.Bmp);
                                            Thread.Sleep(200);
                                            nSavedFiles++;
                                            nCountFile++;
                                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.IS_SCANNING, m_ScanMode, m_nThreshold, nSavedFiles, m_nResolution);
                                        }

                                        // The 1-bit conversions use both the filter threshold and
                                        // m_nThreshold under advanced settings, and m_nThreshold
                                        // alone otherwise.
                                        if (Prescan.scanUI.m_nRentelixIni_SettingSection_FrontBnW == (int)UIFrontSideIniColorSetting.Color)
                                        {
                                            switch (Prescan.scanUI.m_nRentelixIni_SettingSection_ColorDropout)
                                            {
                                                case (int)UIConvert1BitColor.UIConvert1BitColorGreen:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByGreenWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    else
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByGreen(distBmp, m_nThreshold);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorRed:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByRedWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    else
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByRed(distBmp, m_nThreshold);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorGreenFilterLuminance:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByGreenWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    else
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByGreen(distBmp, m_nThreshold);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorBlue:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByBlueWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    else
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByBlue(distBmp, m_nThreshold);
                                                    break;
                                            }
                                            // A 200 ms pause follows each save before the UI is
                                            // told the new saved count.
                                            tmpBmp1bit.Save(strSaveAs.Insert(strSaveAs.Length - 4, "2"), ImageFormat.Bmp);
                                            Thread.Sleep(200);
                                            nSavedFiles++;
                                            nCountFile++;
                                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.IS_SCANNING, m_ScanMode, m_nThreshold, nSavedFiles, m_nResolution);
                                        }
                                    }
                                    else //strFrontBackSide == "B"
                                    {

                                        // Back-side pages apply the same three outputs, using the
                                        // back-side toggles.
                                        if (Prescan.scanUI.m_nRentelixIni_SettingSection_BackColor == (int)UIBackSideIniColorSetting.Color)
                                        {
                                            tmpBmpColor.Save(strSaveAs.Insert(strSaveAs.Length - 4, "0"), ImageFormat.Bmp);
                                            Thread.Sleep(200);
                                            nSavedFiles++;
                                            nCountFile++;
                                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.IS_SCANNING, m_ScanMode, m_nThreshold, nSavedFiles, m_nResolution);
                                        }

                                        // The gray mapping repeats the front-side one exactly,
                                        // including the fallback to the colour image.
                                        if (Prescan.scanUI.m_nRentelixIni_SettingSection_BackGray == (int)UIBackSideIniColorSetting.Color)
                                        {
                                            switch (Prescan.scanUI.m_nRentelixIni_SettingSection_ColorDropout)
                                            {
                                                case (int)UIConvert1BitColor.UIConvert1BitColorGreen:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByGreenWithFilter(distBmp, m_nFilterThreshold);
                                                    else
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByGreen(distBmp);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorRed:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByRedWithFilter(distBmp, m_nFilterThreshold);
                                                    else
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByRed(distBmp);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorGreenFilterLuminance:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByGreenWithFilter(distBmp, m_nFilterThreshold);
                                                    else
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByGreen(distBmp);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorBlue:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByBlueWithFilter(distBmp, m_nFilterThreshold);
                                                    else
                                                        tmpBmpGray = convertImage.ColorConvertToGrayByBlue(distBmp);
                                                    break;
                                            }
                                            tmpBmpGray.Save(strSaveAs.Insert(strSaveAs.Length - 4, "1"), ImageFormat.Bmp);
                                            Thread.Sleep(200);
                                            nSavedFiles++;
                                            nCountFile++;
                                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.IS_SCANNING, m_ScanMode, m_nThreshold, nSavedFiles, m_nResolution);
                                        }

                                        // The 1-bit mapping also repeats the front-side one; only
                                        // the toggle differs.
                                        if (Prescan.scanUI.m_nRentelixIni_SettingSection_BackBnW == (int)UIBackSideIniColorSetting.Color)
                                        {
                                            switch (Prescan.scanUI.m_nRentelixIni_SettingSection_ColorDropout)
                                            {
                                                case (int)UIConvert1BitColor.UIConvert1BitColorGreen:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByGreenWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    else
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByGreen(distBmp, m_nThreshold);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorRed:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByRedWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    else
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByRed(distBmp, m_nThreshold);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorGreenFilterLuminance:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByGreenWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    else
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByGreen(distBmp, m_nThreshold);
                                                    break;
                                                case (int)UIConvert1BitColor.UIConvert1BitColorBlue:
                                                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_AdvancedSetting == (int)UIAdvancedSetting.Enable)
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByBlueWithFilter(distBmp, m_nFilterThreshold, m_nThreshold);
                                                    else
                                                        tmpBmp1bit = convertImage.ColorConvertTo1BitByBlue(distBmp, m_nThreshold);
                                                    break;
                                            }
                                            tmpBmp1bit.Save(strSaveAs.Insert(strSaveAs.Length - 4, "2"), ImageFormat.Bmp);
                                            Thread.Sleep(200);
                                            nSavedFiles++;
                                            nCountFile++;
                                            Prescan.scanUI.ScanImageReady((int)UIScanStatus.IS_SCANNING, m_ScanMode, m_nThreshold, nSavedFiles, m_nResolution);
                                        }
                                    }
                                }//if(m_bIsMultiColor == false)/if(m_bIsMultiColor == true)
                            }

                            // destroy bmp
                            distBmp.Dispose();

                            // Both out-of-memory codes raise an exception, handled by the catch
                            // below, which ends the batch. The source page is not deleted in that
                            // case.
                            if (nRetError == (int)UIImageProcessLibCropReturnCode.ODF_RET_INSUFFICIENT_MEMORY || nRetError == (int)UIImageProcessLibCropReturnCode.ODF_RET_NG_OUT_OF_MEMORY)
                            {
                                throw new Exception(local.GetString("strInsufficientMemory"));
                            }
                        }
                        // The bitmap is disposed before its stream is closed, keeping the stream
                        // alive for as long as GDI+ may read it.
                        srcBmp.Dispose();
                        ms.Close();
                        ms.Dispose();
                        // delete temp image crop
                        File.Delete(file.FullName);

                        // process page count of skipped pages
                        if (nRetError == (int)UIImageProcessLibCropReturnCode.ODF_RET_NO_SCAN_CONTENT)
                        {
                            //CS600 auto detect the duplex function.
                            if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode != (int)UISettingIniScanMode.ScanMode_Mixmode)
                                nCountFile++;
                            else
                            {
                                // Mixed mode counts a blank page once for each enabled output on
                                // its side, matching the callback. Only the letters "A" and "B"
                                // count here.
                                if (strFrontBackSide == "A" && Prescan.scanUI.m_nRentelixIni_SettingSection_FrontColor == (int)UIFrontSideIniColorSetting.Color)
                                    nCountFile++;
                                if (strFrontBackSide == "A" && Prescan.scanUI.m_nRentelixIni_SettingSection_FrontGray == (int)UIFrontSideIniColorSetting.Color)
                                    nCountFile++;
                                if (strFrontBackSide == "A" && Prescan.scanUI.m_nRentelixIni_SettingSection_FrontBnW == (int)UIFrontSideIniColorSetting.Color)
                                    nCountFile++;

                                if (strFrontBackSide == "B" && Prescan.scanUI.m_nRentelixIni_SettingSection_BackColor == (int)UIBackSideIniColorSetting.Color)
                                    nCountFile++;
                                if (strFrontBackSide == "B" && Prescan.scanUI.m_nRentelixIni_SettingSection_BackGray == (int)UIBackSideIniColorSetting.Color)
                                    nCountFile++;
                                if (strFrontBackSide == "B" && Prescan.scanUI.m_nRentelixIni_SettingSection_BackBnW == (int)UIBackSideIniColorSetting.Color)
                                    nCountFile++;
                            }
                        }

                        Debug.WriteLine("Image Processing : m_nADFScanCount = " + m_nADFScanCount + ", nCountFile = " + nCountFile + ", nSavedFiles = " + nSavedFiles);
                    } // end foreach

                    // Each pass ends here. The loop repeats while fewer outputs have been handled
                    // than the callback expects, or while the scan is still unfinished.
                    Debug.WriteLine("Auto Crop m_nADFScanCount = " + m_nADFScanCount + ", nCountFile = " + nCountFile + ", nSavedFiles" + nSavedFiles + ", m_bIsFinishScan = " + m_bIsFinishScan);
                }
                while ((nCountFile < m_nADFScanCount) || m_bIsFinishScan == false); // end while

                // The library is told the batch is over on both the normal exit and the exception
                // exit.
                imageProcess.ImageProcessFinished();

                System.Diagnostics.Debug.WriteLine("Image Process is finished.");
                // The final report carries the number of files actually written, which can be less
                // than the pages scanned when pages were blank.
                Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_FINISHED, m_ScanMode, m_nThreshold, nSavedFiles, m_nResolution);
            }
            catch (Exception ex)
            {
                // Any exception in the loop ends here, before the first page too (ms is then
                // null). The batch stops, unhandled pages stay in the temp folder, and the UI gets
                // SCANNING_FINISHED with the count saved so far, followed by the memory message
                // unless a new scan or preview aborted the worker.
                ms?.Close();
                ms?.Dispose();
                // The FINISHED report is also sent after an abort, so the UI is told even when a
                // new scan has replaced this worker.
                imageProcess.ImageProcessFinished();
                Prescan.scanUI.ScanImageReady((int)UIScanStatus.SCANNING_FINISHED, m_ScanMode, m_nThreshold, nSavedFiles, m_nResolution);
                if (!(ex is ThreadAbortException))
                    MessageBox.Show(local.GetString("strInsufficientMemory"));
            }
        }


        /// <summary>
        /// Reports whether another handle still holds the file, by trying to open it for reading
        /// with no sharing. Any IOException counts as in use, including FileNotFoundException for a
        /// file deleted after the listing. Other exception types reach the caller.
        /// </summary>
        public bool CheckFileBeingUsed(FileInfo file)
        {
            FileStream stream = null;
            bool bBeingUsed = false;

            try
            {
                // FileShare.None fails while any other handle is open, such as the driver's handle
                // while it is still writing.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
                bBeingUsed = false;
            }
            catch (IOException)
            {
                    bBeingUsed = true;
                
                Console.WriteLine("File is being used = " + bBeingUsed);
                return bBeingUsed;
            }
            finally
            {
                // The test stream is closed on every path, so the handle is released before the
                // caller reads the file.
                if (stream != null)
                {
                    stream.Close();
                }
            }

            Console.WriteLine("File is being used = " + bBeingUsed);
            return bBeingUsed;
        }

        // crop the top centre of an A4 image to A5 size
        private Bitmap A4CroptoA5(Bitmap srcBmp, float nResolution)
        {
            // Keeps a top-centred region whose width is 0.7047 of the source width and whose
            // height equals the source width, capped at the source height. Example: width 2480
            // gives 1747 by 2480 at left 366.
            int iWidth = (int)(srcBmp.Width * 0.7047);
            int iHeight = srcBmp.Width;
            int left = (srcBmp.Width - iWidth) / 2;
            int top = 0;

            if (srcBmp.Height < iHeight)
            {
                iHeight = srcBmp.Height;
            }

            // Clone copies the region in the source's pixel format. The region must fit inside the
            // bitmap, which the height cap and the centring ensure.
            Bitmap bmp_tmp = srcBmp.Clone(new Rectangle( left, top, iWidth, iHeight), srcBmp.PixelFormat);

            // The input is disposed here, so callers must use only the returned bitmap afterwards.
            srcBmp.Dispose();//free this resource

            return bmp_tmp;
        }
		
        /// <summary>
        /// Keeps a top-centred region half the source width wide and 0.7047 of the source width
        /// high. Example: width 2480 gives 1240 by 1747 at left 620.
        /// </summary>
        private Bitmap A4CroptoA6(Bitmap srcBmp, float nResolution)
        {
            int iWidth = (int)(srcBmp.Width * 0.5);
            int iHeight = (int)(srcBmp.Width * 0.7047);
            int left = (srcBmp.Width - iWidth) / 2;
            int top = 0;

            if (srcBmp.Height < iHeight)
            {
                iHeight = srcBmp.Height;
            }

            Bitmap bmp_tmp = srcBmp.Clone(new Rectangle( left, top, iWidth, iHeight), srcBmp.PixelFormat);

            srcBmp.Dispose();

            return bmp_tmp;
        }
		
        /// <summary>
        /// The B5 crop is 0.838 of the width wide and 1.19 of the width high, capped at the source
        /// height. Example: width 2480 gives 2078 by 2951 at left 201.
        /// </summary>
        private Bitmap A4CroptoB5(Bitmap srcBmp, float nResolution)
        {
            int iWidth = (int)(srcBmp.Width * 0.838);
            int iHeight = (int)(srcBmp.Width * 1.19);
            int left = (srcBmp.Width - iWidth) / 2;
            int top = 0;

            if (srcBmp.Height < iHeight)
            {
                iHeight = srcBmp.Height;
            }

            Bitmap bmp_tmp = srcBmp.Clone(new Rectangle( left, top, iWidth, iHeight), srcBmp.PixelFormat);
            srcBmp.Dispose();
            return bmp_tmp ;

        }
		
        /// <summary>
        /// The B6 crop is 0.595 of the width wide and 0.838 of the width high. Example: width 2480
        /// gives 1475 by 2078 at left 502.
        /// </summary>
        private Bitmap A4CroptoB6(Bitmap srcBmp, float nResolution)
        {
            int iWidth = (int)(srcBmp.Width * 0.595);
            int iHeight = (int)(srcBmp.Width * 0.838);
            int left = (srcBmp.Width - iWidth) / 2;
            int top = 0;

            if (srcBmp.Height < iHeight)
            {
                iHeight = srcBmp.Height;
            }

            Bitmap bmp_tmp = srcBmp.Clone(new Rectangle( left, top, iWidth, iHeight), srcBmp.PixelFormat);
            srcBmp.Dispose();

            return bmp_tmp;
        }
		// for testing only
		public struct SYSTEMTIME
		{
			/// <summary>
			/// Eight 16-bit fields in the order GetLocalTime fills them. The struct has no layout
			/// attribute, but C# structs default to sequential layout.
			/// </summary>
			public ushort wYear;
			public ushort wMonth;
			public ushort wDayOfWeek;
			public ushort wDay;
			public ushort wHour;
			public ushort wMinute;
			public ushort wSecond;
			public ushort wMilliseconds;
		}		
		// for testing only
        public static unsafe Bitmap GrayConvertTo1Bit(Bitmap input, int nThreshold)
        {
            // Bit masks indexed by x modulo 8, from the leftmost pixel of a byte (128) to the
            // rightmost (1). Example: x = 10 falls in byte 1 with mask p[2] = 32.
            byte[] p = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 }; // 之後利用它來位移運算

            // 初始一個新的點陣圖
            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format1bppIndexed);
            // The output keeps the input's DPI, so the 1-bit file records the same resolution.
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);

            // 鎖定資料
            BitmapData dstData = output.LockBits(
                                      new Rectangle(0, 0, output.Width, output.Height),
                                      ImageLockMode.WriteOnly,
                                      PixelFormat.Format1bppIndexed);

            // 設定調色盤黑白
            ColorPalette pal = output.Palette;

            // Palette entry 0 is black and entry 1 is white, so a set bit makes a pixel white.
            for (int i = 0; i < 2; i++)
            {
                Color c = Color.FromArgb(255, (i * 255), (i * 255), (i * 255));
                pal.Entries[i] = Color.FromArgb(255, (i * 255), (i * 255), (i * 255));
            }

            output.Palette = pal;

            // The input is read as 8 bits per pixel, and each byte is taken as the pixel's level.
            BitmapData srcData = input.LockBits(
                                      new Rectangle(0, 0, input.Width, input.Height),
                                      ImageLockMode.ReadOnly,
                                      PixelFormat.Format8bppIndexed);

            try
            {
                // Rows are addressed through each bitmap's stride, which can be larger than the
                // pixel width because rows are padded.
                byte* pSrc = (byte*)srcData.Scan0;
                byte* pDst = (byte*)dstData.Scan0;

                int nWidth = input.Width;
                int nHeight = input.Height;


                int nSrcStride = srcData.Stride;
                int nDstStride = dstData.Stride;

                for (int y = 0; y < nHeight; y++)
                {
                    for (int x = 0; x < nWidth; x++)
                    {
                        // Only levels strictly above the threshold become white. With threshold
                        // 128, level 129 sets its bit and level 128 does not.
                        if (pSrc[x + y * nSrcStride] > nThreshold)
                        {
                            byte* pByte = (pDst + ((x / 8) + y * nDstStride));
                            *pByte = (byte)(*pByte | p[(x % 8)]);
                        }
                        else
                        {
                            // Pixels at or below the threshold write their byte back unchanged, so
                            // only bits of bright pixels are ever set.
                            byte* pByte = (pDst + ((x / 8) + y * nDstStride));
                            *pByte = (byte)(*pByte);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // 印出異常資訊
                Debug.WriteLine(e.ToString());
            }
            finally
            {
                // Both bitmaps are unlocked even when the loop throws. The exception is only
                // logged, and the output is still returned.
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }

            return output;
        }//GrayConvertTo1Bit

        /// <summary>
        /// Works like GrayConvertTo1Bit, but reads a 24-bit image and tests only its green byte. It
        /// rethrows errors instead of returning the output.
        /// </summary>
        public static unsafe Bitmap ColorConvertTo1Bit(Bitmap input, int nThreshold)
        {
            // Same leftmost-first bit masks as in GrayConvertTo1Bit.
            byte[] p = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 }; // 之後利用它來位移運算

            // 初始一個新的點陣圖
            Bitmap output = new Bitmap(input.Width, input.Height, PixelFormat.Format1bppIndexed);
            output.SetResolution(input.HorizontalResolution, input.VerticalResolution);

            // 鎖定資料
            BitmapData dstData = output.LockBits(
                                      new Rectangle(0, 0, output.Width, output.Height),
                                      ImageLockMode.WriteOnly,
                                      PixelFormat.Format1bppIndexed);

            // 設定調色盤黑白
            ColorPalette pal = output.Palette;

            for (int i = 0; i < 2; i++)
            {
                Color c = Color.FromArgb(255, (i * 255), (i * 255), (i * 255));
                pal.Entries[i] = Color.FromArgb(255, (i * 255), (i * 255), (i * 255));
            }

            output.Palette = pal;

            // Locking as 24bppRgb gives three bytes per pixel in the order blue, green, red.
            BitmapData srcData = input.LockBits(
                                      new Rectangle(0, 0, input.Width, input.Height),
                                      ImageLockMode.ReadOnly,
                                      PixelFormat.Format24bppRgb);

            try
            {
                byte* pSrc = (byte*)srcData.Scan0;
                byte* pDst = (byte*)dstData.Scan0;

                int nWidth = input.Width;
                int nHeight = input.Height ;

                int nSrcStride = srcData.Stride;
                int nDstStride = dstData.Stride;
                // rows must be processed sequentially
                    for (int y = 0; y < nHeight; y++)
                    {
                        for (int x = 0; x < nWidth; x++)
                        {
                            // Offset x*3+1 is the green byte of pixel x. Example: pixel 2 is byte
                            // 7 of its row.
                            if (pSrc[x * 3 + 1 + y * nSrcStride] > nThreshold)
                            {
                                byte* pByte = (pDst + ((x / 8) + y * nDstStride));
                                *pByte = (byte)(*pByte | p[(x % 8)]);
                            }
                            else
                            {
                                byte* pByte = (pDst + ((x / 8) + y * nDstStride));
                                *pByte = (byte)(*pByte);
                            }
                        }
                    }
                
            }
            catch (Exception e)
            {
                // 印出異常資訊
                Debug.WriteLine(e.ToString());
                // The error is logged and passed on. The finally block still unlocks both bitmaps
                // before it leaves the method.
                throw e;
            }
            finally
            {
                input.UnlockBits(srcData);
                output.UnlockBits(dstData);
            }

            // Returned only when every row was converted without error.
            return output;
        }//ColorConvertTo1Bit
    }

}
