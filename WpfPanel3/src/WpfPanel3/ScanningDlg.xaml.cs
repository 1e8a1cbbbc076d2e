using System;
using System.ComponentModel;
using System.Windows;

namespace WpfPanel3
{
    /// <summary>
    /// The "scanning" window shown during a preview or scan. The driver callback, the processing
    /// worker and the pipe thread call DisplayMessage and ScanningDlgClose, so both hand their
    /// work to this window's thread.
    /// </summary>
    public partial class ScanningDlg : Window
    {
        // Set by ScanningDlgClose: only the scan flow closes this window.
        private bool m_bFlowClose = false;

        public ScanningDlg()
        {
            InitializeComponent();
            PanelScanApp.Localization local = new PanelScanApp.Localization();
            Title = Prescan.scanUI.getUiTitle();
            Button_Cancel.Content = local.GetString("strCancel");
        }

        internal void DisplayMessage(string strMessage)
        {
            Dispatcher.BeginInvoke(new Action(() => TextBlock_Message.Text = strMessage));
        }

        internal void ScanningDlgClose()
        {
            m_bFlowClose = true;
            Dispatcher.BeginInvoke(new Action(Close));
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Prescan.scanUI.CancelScanning();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The close box and Alt+F4 cancel the scan as the Cancel button does; the window stays
            // until the scan flow closes it.
            if (m_bFlowClose) return;
            Prescan.scanUI.CancelScanning();
            e.Cancel = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Lets the other windows see that no scanning window is open.
            Prescan.scanningDlg = null;
        }
    }
}
