/*
 * Shows scan progress in a WPF window driven by custom Windows messages sent to its handle. Once
 * the handle exists, a hook routes those messages to WndProc. WndProc updates the status text and
 * the Cancel button, drops Topmost, or closes the window. Its texts come from a language
 * dictionary, so m_strLang must be set before Initialize loads that dictionary.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace ScanProcess
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // Custom Windows Message definitions
        private const int WM_USER = 0x400;
        /// <summary>
        /// Each number sits above WM_USER (0x400); for example WM_SCANNING is 0x447. A sender must
        /// use the same values for WndProc to recognise them.
        /// </summary>
        private const int WM_UISCAN = WM_USER + 0x42;
        private const int WM_UIPRESCAN = WM_USER + 0x43;
        private const int WM_UICLOSE = WM_USER + 0x63;
        private const int WM_SCANSTART = WM_USER + 0x44;
        private const int WM_SCANOK = WM_USER + 0x45;
        private const int WM_APCLOSEDS = WM_USER + 0x46;
        private const int WM_SCANNING = WM_USER + 0x47;
        private const int WM_PROCESS = WM_USER + 0x48;
        private const int WM_TOPMOSTDISABLE = WM_USER + 0x49;
        private const int WM_PROCESSOK = WM_USER + 0x4A;

        /// <summary>
        /// Stays zero until SourceInitialized, which is also when the hook is added, so WndProc
        /// always sees a real handle to compare.
        /// </summary>
        private IntPtr m_hwnd = IntPtr.Zero;
        /// <summary>
        /// LoadLanguage reads this, so it must be set before Initialize. An empty value means
        /// English.
        /// </summary>
        public string m_strLang = string.Empty;

        public MainWindow()
        {
            InitializeComponent();

            //Hook WndProc once the window handle exists
            SourceInitialized += new EventHandler(MainWindow_SourceInitialized);
        }

        /// <summary>
        /// The HWND exists only from this event on, which is why the hook is added here and not in
        /// the constructor.
        /// </summary>
        private void MainWindow_SourceInitialized(Object sender, EventArgs e)
        {
            //Get the HWND of MainWindow and register custom Windows Message
            IntPtr handle = new WindowInteropHelper(this).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WndProc));
            m_hwnd = handle;
        }

#region UI
        /// <summary>
        /// The language is loaded first because FindResource("strCancel") needs the dictionary.
        /// Cancel starts disabled, and only WM_PROCESS enables it.
        /// </summary>
        public void Initialize()
        {
            LoadLanguage();
            BtnCancel.Content = (string)this.FindResource("strCancel");
            BtnCancel.IsEnabled = false;
        }

        /// <summary>
        /// Every path returns zero and never sets handled, so WPF's normal processing still sees
        /// each message.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only messages for this window's own handle are handled; anything else passes through
            // untouched.
            if (m_hwnd != hwnd) return IntPtr.Zero;

            string strStatus = null;
            int nCurrentPage = 0;
            int nTotalPage = 0;

            try
            {
                // Other messages leave strStatus null and the status text as it is.
                if (msg == WM_SCANNING)
                {
                    // Cancel is disabled again while pages are being fed, even if an earlier
                    // WM_PROCESS had enabled it.
                    BtnCancel.IsEnabled = false;
                    this.Topmost = false;
                    // A zero wParam shows "0" pages.
                    if (wParam != IntPtr.Zero)
                    {
                        nCurrentPage = wParam.ToInt32();
                    }
                    strStatus = (string)this.FindResource("strScannedPages") + " : " + nCurrentPage;
                }
                else if (msg == WM_PROCESS)
                {
                    BtnCancel.IsEnabled = true;
                    // wParam is the current page and lParam the total, e.g. 3 and 10 give "3/10".
                    nCurrentPage = wParam.ToInt32();
                    nTotalPage = lParam.ToInt32();
                    strStatus = (string)this.FindResource("strImageProcessing") + " : " + nCurrentPage + "/" + nTotalPage;
                }
                else if (msg == WM_SCANOK)
                {
                    // Shows the same processing text as WM_PROCESS but leaves the Cancel button as
                    // it is.
                    nCurrentPage = wParam.ToInt32();
                    nTotalPage = lParam.ToInt32();
                    strStatus = (string)this.FindResource("strImageProcessing") + " : " + nCurrentPage + "/" + nTotalPage;
                }
                else if (msg == WM_TOPMOSTDISABLE)
                {
                    this.Topmost = false;
                }

                else if (msg == WM_PROCESSOK)
                {
                    // Closing leaves strStatus null, so the status text is not written afterwards.
                    this.Close();
                }

                if (strStatus != null) TextBlock_Status.Text = strStatus;
                return IntPtr.Zero;
            }
            catch (Exception ex)
            {
                // Any exception is only logged, and the message is answered with zero. A string
                // key missing from the loaded dictionary makes FindResource throw, for example.
                System.Diagnostics.Debug.WriteLine(ex.ToString());
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Closes the window directly. This handler sends no message of its own.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
#endregion

#region Language
        /// <summary>
        /// Tries "&lt;m_strLang&gt;.xaml" and then "en.xaml". If both loads fail, the window keeps
        /// whatever merged dictionaries it already had.
        /// </summary>
        private void LoadLanguage()
        {
            ResourceDictionary dict = null;

            System.Diagnostics.Debug.WriteLine("Language = " + m_strLang);
            // An empty language falls back to "en", so the file loaded is e.g. "en.xaml".
            string strFile = m_strLang == string.Empty ? "en" : m_strLang;
            try
            {
                dict = (ResourceDictionary)Application.LoadComponent(new Uri(strFile + ".xaml", System.UriKind.Relative));
            }
            catch
            {
            }

            // Existing merged dictionaries are replaced, not stacked, so only one language's
            // strings apply.
            if (dict != null)
            {
                if (this.Resources.MergedDictionaries.Count > 0)
                {
                    this.Resources.MergedDictionaries.Clear();
                }
                this.Resources.MergedDictionaries.Add(dict);
            }
            else
            {
                // This fallback also runs when m_strLang is "en" and that file failed. In that
                // case it retries the same file.
                try
                {
                    dict = (ResourceDictionary)Application.LoadComponent(new Uri("en.xaml", System.UriKind.Relative));
                }
                catch
                {
                }

                if (dict != null)
                {
                    if (this.Resources.MergedDictionaries.Count > 0)
                    {
                        this.Resources.MergedDictionaries.Clear();
                    }
                    this.Resources.MergedDictionaries.Add(dict);
                }
            }

        }
#endregion
    }
}
