/*
 * Runs the tray-resident main window of a scanner button manager. At load it reads BtnMgr.ini and
 * the language file, prepares per-user folders and Button1–3.ini files under LocalApplicationData,
 * checks the registry for the scanner, and builds a tray icon with Exit and Information items. A
 * one-second Windows Forms timer compares the CFineReader version with the stored CurFRVer and
 * polls CSpicall for a key press. A key press or an on-screen button click validates the button's
 * ini through CheckSettingsIsAvailable, then either opens a modal ScanWindow or starts the
 * external Settings program. While Settings runs, m_bProcessSettings blocks further scans; the
 * WM_USER + 1 message handled in WndProc clears it, refreshes the button label and restarts the
 * timer. Paths and open windows are shared through the static CScanGlobal, and each scan attempt
 * from a key or a button first kills any running BelleRex process and empties the Temp, Proc and
 * Out folders.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Interop;

using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Drawing;

using BtnMgr.Properties;

using System.Diagnostics;

using System.Resources;
using System.Threading;

namespace BtnMgr
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        private string m_strUsersAppDataLocal;  // 使用者的 AppData Local 路徑
        private string m_strAppPath;            // 主程式路徑
        private string m_strBtnMgrIni;          // 主程式 BtnMgr.ini 的路徑與檔名
        private string m_strTitle;              // 設定視窗抬頭字串
        private string m_strModel;              // 目前機種字串
        private string m_strAppDataLocalDir;    // 路徑之下的子路徑
        /// <summary>
        /// Matched as a substring against the upper-cased device entries under the usbscan Enum
        /// registry key, so it has to be written in upper case in BtnMgr.ini to match.
        /// </summary>
        private string m_strUSB_ID;
        /// <summary>
        /// File name of the Settings program relative to m_strAppPath, read from the Info section
        /// and combined into m_strSettingsExe.
        /// </summary>
        private string m_strSettings;
        private string m_strSettingsExe;        // Settings.exe
        /// <summary>
        /// Per-user copy of BtnMgr.ini in the model folder. It is copied from the program's
        /// BtnMgr.ini only when absent, and it is where CurFRVer is stored and compared on each
        /// timer tick.
        /// </summary>
        private string m_strBtnMgrIni_InUsersAppDataLocalModel;
        /// <summary>
        /// Starts as the Help base name from BtnMgr.ini. LoadLanguage then appends an underscore,
        /// the language code and .pdf, and Button_Help_Click opens the result relative to
        /// m_strAppPath.
        /// </summary>
        private string m_strHelp;
        /// <summary>
        /// Executable file name of BelleRex as listed in BtnMgr.ini. The part before its last dot
        /// becomes the process name that Check_BelleRex_Kill_InTaskManager looks for.
        /// </summary>
        private string m_strBelleRex;

        // using for P Printer Version
        private int m_nSupportFlatbed;
        /// <summary>
        /// Each of the three support flags defaults to 1 when its key is missing. Together they
        /// choose the scan source written into a new button ini, and only the five combinations
        /// listed in UpdateButtonIniContent produce a ScanSourceContent value.
        /// </summary>
        private int m_nSupportSimplex;
        private int m_nSupportDuplex;

        /// <summary>
        /// Set only from CheckUsbScanScanner results, at load and on device-change messages. While
        /// false, button clicks show a not-found message and the timer does not poll keys.
        /// </summary>
        bool m_bDeviceConnect;  // 紀錄是否有掃描機連線
        /// <summary>
        /// Window_Closing cancels the close and only hides the window unless this is true. Only the
        /// tray Exit item sets it.
        /// </summary>
        bool m_bRealExit;       // 真的要 EXIT ??

        /// <summary>
        /// Set whenever the Settings program is started and cleared only when the WM_USER + 1
        /// message arrives. While true, button clicks, the title-bar close and timer-driven scans
        /// do nothing.
        /// </summary>
        bool m_bProcessSettings; // true: 呼叫 Settings, false: nSettings.
        string m_strSettingsProcessButtonIni;   // Sttings process 的按鈕的 button.ini 的路徑與檔名.
        /// <summary>
        /// Holds 1, 4 or 5 for on-screen buttons 1, 2 and 3. On WM_USER + 1, WndProc uses it to
        /// choose which text block to refresh.
        /// </summary>
        int m_nSettingsProcessButtonNum;        // Sttings process 的按鈕的幾號按鈕.

        /// <summary>
        /// Device Info.
        /// </summary>

        //--- 工作列 icon 
        System.Drawing.Icon m_IconDeviceConnect;        // 掃描機連線正常
        System.Drawing.Icon m_IconDeviceDisconnect;     // 掃描機無法連線: 沒接上! 或是無法讀取掃描機的韌體在讀取中
        /// <summary>
        /// Tray icon created in Window_Loaded. Its image swaps between the two icons above as the
        /// connection state changes, and the Exit menu item disposes it before the window really
        /// closes.
        /// </summary>
        System.Windows.Forms.NotifyIcon notifyIcon;     // 工作列

        //--- timer (目前用來進行檢查 Scanner 是否連線成功... 以及SP I/F 的 Key Mapping... etc)
        private System.Windows.Forms.Timer m_timer_Main;
        /// <summary>
        /// Created on the first timer tick that polls keys and dropped in Window_Closing. The same
        /// instance is reused for every later poll.
        /// </summary>
        private CSpicall m_Spicall_GetKeyStatus;         // for user scanning...

        //--- 記錄掃描對象
        private int m_nStartButtonNum = 1;

        /// <summary>
        /// Checked before a modal scan window is opened from a button click. When true, the click
        /// shows a busy message instead.
        /// </summary>
        bool m_bScannerIsBusyNow;       // for 檢查並決定掃描程式是否與其他程式做衝突?
        /// <summary>
        /// When true, the next key-status read in the timer tick is thrown away and the flag is
        /// cleared. Only reads from the following tick onward can start a scan.
        /// </summary>
        public bool m_bIgnore1stTimerButton;

        /// <summary>
        /// Base for the private window messages handled in WndProc, WM_USER + 1 and WM_USER + 2.
        /// </summary>
        private const ushort WM_USER = 0x0400;

        // 載入圖示
        public enum SHIL
        {
            Large = 0,      // 32x32
            Small = 1,      // 16x16
            ExtraLarge = 2, // 48x48
            Jumbo = 4       // 256x256
        }

        public const uint SHGFI_ICON = 0x000000100;     // get icon
        public const uint SHGFI_LARGEICON = 0x000000000; // get large icon
        public const uint SHGFI_SMALLICON = 0x000000001;// get small icon
        //--- 取得圖示
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct SHFILEINFO
        {
            /// <summary>
            /// Field order and sizes follow the Win32 SHFILEINFO layout so SHGetFileInfo can fill
            /// it. Only iIcon is read, as the index into the system image list.
            /// </summary>
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        } ;

        private const uint SHGFI_SYSICONINDEX = 0x4000;     // get system icon index

        //-- ImageList 使用旗標
        public enum ILD : uint
        {
            Normal = 0x00000000,
            Selected = 0x000000004,
            Focus = 0x000000010,
            Transparent = 0x00000001
        }

        /// <summary>
        /// Reads a value from an ini file into the buffer and uses the default when the key or file
        /// is missing. Every caller here passes a 255-character buffer, so longer values come back
        /// cut short.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Returns the key's value as an integer, or the given default when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);

        /// <summary>
        /// Writes a key and creates the file and section as needed. Passing null as the value
        /// removes the key.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Frees the GDI bitmap handles produced by Bitmap.GetHbitmap in DisplayImageIcon.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// With SHGFI_SYSICONINDEX, fills the struct's iIcon with the file's index in the system
        /// image list.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

        /// <summary>
        /// Returns, through ppv, the system image list of the requested size. A return value of
        /// zero means success.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetImageList(SHIL iImageList, ref Guid riid, out IntPtr ppv);

        /// <summary>
        /// Creates an icon from one entry of an image list.
        /// </summary>
        [DllImport("comctl32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, ILD fStyle);

        /// <summary>
        /// Only path values are set here; everything that needs the ini files, the resources or the
        /// window handle waits for Window_Loaded. File names are appended directly to
        /// BaseDirectory, relying on its trailing directory separator.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            m_strUsersAppDataLocal = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            m_strAppPath = AppDomain.CurrentDomain.BaseDirectory.ToString();
            m_strBtnMgrIni = m_strAppPath + "BtnMgr.ini";
            CScanGlobal.m_strAppPath = m_strAppPath;
            CScanGlobal.m_strLanguageIni = m_strAppPath + "Languages.ini";
            CScanGlobal.m_strBtnMgrIni = m_strBtnMgrIni;
        }

        /// <summary>
        /// Runs startup in a fixed order. It reads BtnMgr.ini, loads the language dictionary, kills
        /// a leftover BelleRex, prepares the per-user folders and ini files, and probes the
        /// scanner. It then builds the tray icon, places and hides the window, fills the button
        /// labels and starts the polling timer. The folder and ini steps must finish before
        /// CheckButtonIniStatus and GetButtonContent, which read files under
        /// CScanGlobal.m_strUserAppDataLocalModel.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // One 255-character buffer is reused for every read below. Each
            // GetPrivateProfileString call overwrites it, so each value is copied out with
            // ToString right after its read.
            StringBuilder strBuilder = new StringBuilder(255);

            CScanGlobal.mainWindow = this;

            //--- Help ---
            GetPrivateProfileString("Info", "Help", "", strBuilder, 255, m_strBtnMgrIni);
            m_strHelp = strBuilder.ToString();
            Debug.WriteLine("Help: " + m_strHelp);

            // Must run after Help is read, because it appends the language suffix to m_strHelp. It
            // must also run before any FindResource call below, such as the tray menu texts, since
            // those strings come from the dictionary it merges.
            LoadLanguage();

            GetPrivateProfileString("Info", "Title", "", strBuilder, 255, m_strBtnMgrIni);
            m_strTitle = strBuilder.ToString();
            Debug.WriteLine("Title: " + m_strTitle);
            this.TextBlock_Title.Text = m_strTitle;
             
            GetPrivateProfileString("Info", "Model", "", strBuilder, 255, m_strBtnMgrIni);
            m_strModel = strBuilder.ToString();
            Debug.WriteLine("Model: " + m_strModel);

            GetPrivateProfileString("Info", "AppDataLocalDir", "", strBuilder, 255, m_strBtnMgrIni);
            m_strAppDataLocalDir = strBuilder.ToString();
            Debug.WriteLine("Local: " + m_strAppDataLocalDir);

            GetPrivateProfileString("Info", "USB_ID", "", strBuilder, 255, m_strBtnMgrIni);
            m_strUSB_ID = strBuilder.ToString();
            Debug.WriteLine("USB: " + m_strUSB_ID);

            //--- Settings ---
            GetPrivateProfileString("Info", "Settings", "", strBuilder, 255, m_strBtnMgrIni);
            m_strSettings = strBuilder.ToString();
            Debug.WriteLine("Settings: " + m_strSettings);

            // Full path of the Settings program that button clicks and timer scans launch: the
            // program folder followed by the Settings value from the ini.
            m_strSettingsExe = m_strAppPath + m_strSettings;

            //--- Get BelleRex ---
            GetPrivateProfileString("Info", "BelleRex", "", strBuilder, 255, m_strBtnMgrIni);
            m_strBelleRex = strBuilder.ToString();
            Debug.WriteLine("BelleRex: " + m_strBelleRex);

            //--- 取得此掃描器能夠支援的掃描方式 by SP I/F ---
            m_nSupportFlatbed = GetPrivateProfileInt("Info", "Flatbed", 1, m_strBtnMgrIni);
            // Missing keys, including Flatbed read just above, default to 1. All three at 1
            // selects the Simplex Duplex Flatbed row in UpdateButtonIniContent.
            m_nSupportSimplex = GetPrivateProfileInt("Info", "Simplex", 1, m_strBtnMgrIni);
            m_nSupportDuplex = GetPrivateProfileInt("Info", "Duplex", 1, m_strBtnMgrIni);
            // These values are kept in CScanGlobal for other windows; missing keys fall back to 1,
            // 20, 240 and 0, in that order. A nonzero SCOnly switches the Dropbox and GoogleDrive
            // titles, tooltips and icons to their _SCOnly variants.
            CScanGlobal.m_nCloseBCR1st = GetPrivateProfileInt("Info", "CloseBCR1st", 1, m_strBtnMgrIni);
            CScanGlobal.m_nMaxEmailAttach = GetPrivateProfileInt("Info", "MaxEmailAttach", 20, m_strBtnMgrIni);
            CScanGlobal.m_nMaxPrintPage = GetPrivateProfileInt("Info", "MaxPrintPage", 240, m_strBtnMgrIni);
            CScanGlobal.m_nSCOnly = GetPrivateProfileInt("Info", "SCOnly", 0, m_strBtnMgrIni);

            //--- 取得 BelleRex.exe 的全路徑
            CScanGlobal.m_strBelleRexExe = m_strAppPath + m_strBelleRex;

            //--- 取得 BelleRex.exe 於工作管理員內的名稱
            int pos;
            string strBelleRexInTaskManager;
            pos = m_strBelleRex.LastIndexOf(".");
            // m_strBelleRex must contain a dot. The text before the last dot is the process name
            // that Check_BelleRex_Kill_InTaskManager compares against, for example
            // "BelleRex.exe" gives "BelleRex". Without a dot, LastIndexOf returns -1 and
            // Substring throws, which aborts loading.
            strBelleRexInTaskManager = m_strBelleRex.Substring(0, pos);
            CScanGlobal.m_strBelleRexInTaskManagerName = strBelleRexInTaskManager;

            /** CScanGlobal.m_strBelleRexInTaskManagerName 已賦值之後, 所以檢查工作管理員內是否
                有 BelleRex.exe 正在執行?
            **/
            Check_BelleRex_Kill_InTaskManager();

            //--- 把目前機種顯示於主視窗寬度的顯示區域賤也顯示於視窗抬頭上方(主要用來提防如果有兩個以上目前機種的視窗開啟)
            CScanGlobal.m_strModel = m_strModel;
            // The window title carries the model name, while TextBlock_Title shows the Title value
            // from the ini.
            this.Title = m_strModel;

            // Per-user working root: the LocalApplicationData folder plus the AppDataLocalDir
            // value. Temp, Proc and Out sit under it, and the button ini files and the per-user
            // BtnMgr.ini live directly in it.
            CScanGlobal.m_strUserAppDataLocalModel = m_strUsersAppDataLocal + "\\" + m_strAppDataLocalDir;

            CScanGlobal.m_strTempPath = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Temp";
            CScanGlobal.m_strProcPath = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Proc";
            CScanGlobal.m_strOutPath = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Out";
            // The root folder is created if missing but never cleared, so the button ini files and
            // the per-user BtnMgr.ini inside it survive restarts.
            if (!Directory.Exists(CScanGlobal.m_strUserAppDataLocalModel))
            {
                Directory.CreateDirectory(CScanGlobal.m_strUserAppDataLocalModel);
                // Polls every 10 ms until the folder is visible, with no time limit, so the next
                // step never runs against a folder that does not exist yet.
                while (true)
                {
                    if (Directory.Exists(CScanGlobal.m_strUserAppDataLocalModel))
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }
            }

            // Temp is emptied at each startup. An existing folder is deleted with its contents;
            // the code waits until it is gone, then recreates it and waits until it appears.
            if (!Directory.Exists(CScanGlobal.m_strTempPath))
            {
                Directory.CreateDirectory(CScanGlobal.m_strTempPath);
                while (true)
                {
                    if (Directory.Exists(CScanGlobal.m_strTempPath))
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }
            }
            else
            {
                // Recursive delete. The loop after it waits until the folder no longer exists
                // before CreateDirectory runs.
                Directory.Delete(CScanGlobal.m_strTempPath, true);
                while (true)
                {
                    if (!Directory.Exists(CScanGlobal.m_strTempPath))
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }

                Directory.CreateDirectory(CScanGlobal.m_strTempPath);
                while (true)
                {
                    if (Directory.Exists(CScanGlobal.m_strTempPath))
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }
            }

            // Proc gets the same delete-and-recreate treatment as Temp.
            if (!Directory.Exists(CScanGlobal.m_strProcPath))
            {
                Directory.CreateDirectory(CScanGlobal.m_strProcPath);
                while (true)
                {
                    if (Directory.Exists(CScanGlobal.m_strProcPath))
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }
            }
            else
            {
                Directory.Delete(CScanGlobal.m_strProcPath, true);
                while (true)
                {
                    if (!Directory.Exists(CScanGlobal.m_strProcPath))
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }

                Directory.CreateDirectory(CScanGlobal.m_strProcPath);
                while (true)
                {
                    if (Directory.Exists(CScanGlobal.m_strProcPath))
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }
            }

            // Out also starts empty on each launch, through the same delete, wait, create, wait
            // sequence.
            if (!Directory.Exists(CScanGlobal.m_strOutPath))
            {
                Directory.CreateDirectory(CScanGlobal.m_strOutPath);
                while (true)
                {
                    if (Directory.Exists(CScanGlobal.m_strOutPath))
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }
            }
            else
            {
                Directory.Delete(CScanGlobal.m_strOutPath, true);
                while (true)
                {
                    if (!Directory.Exists(CScanGlobal.m_strOutPath))
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }

                Directory.CreateDirectory(CScanGlobal.m_strOutPath);
                while (true)
                {
                    if (Directory.Exists(CScanGlobal.m_strOutPath))
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }
            }

            //--- 檢查 Users/AppDataLocal/model 內有沒有 BtnMgr.ini 檔案, 若沒有就複製一份過去 ---
            m_strBtnMgrIni_InUsersAppDataLocalModel = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "BtnMgr.ini";
            // The file is copied only once per user and then left as it is. CurFRVer updates go to
            // this per-user copy, never to the program's own BtnMgr.ini.
            if (!File.Exists(m_strBtnMgrIni_InUsersAppDataLocalModel))
            {
                File.Copy(m_strBtnMgrIni, m_strBtnMgrIni_InUsersAppDataLocalModel);

                while (true)
                {
                    if (File.Exists(m_strBtnMgrIni_InUsersAppDataLocalModel))
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }
            }

            // Source and destination paths for Proc.ini, kept in CScanGlobal for other code.
            // Nothing in this class copies the file.
            CScanGlobal.m_strProcIniSrc = CScanGlobal.m_strAppPath + "Proc.ini";
            CScanGlobal.m_strProcIniDst = CScanGlobal.m_strProcPath + "\\" + "Proc.ini";

            //--- 檢查是否有讀取過 (Button1, Button2, Button3) ---
            CheckButtonIniStatus();

            bool bStatus;
            // Initial connection state from the registry. It decides the first tray icon, and
            // afterwards only WM_DEVICECHANGE handling updates it.
            bStatus = CheckUsbScanScanner(m_strUSB_ID);
            m_bDeviceConnect = bStatus;

            //--- 工作列 ... ---
            this.m_IconDeviceConnect = BtnMgr.Properties.Resources.APP_Icon_Button;
            this.m_IconDeviceDisconnect = BtnMgr.Properties.Resources.APP_Icon_Button_none;

            this.notifyIcon = new System.Windows.Forms.NotifyIcon();

            this.notifyIcon.BalloonTipText = m_strModel;
            this.notifyIcon.Text = m_strModel;
            if (bStatus == true)
                this.notifyIcon.Icon = m_IconDeviceConnect;
            else
                this.notifyIcon.Icon = m_IconDeviceDisconnect;
            // The timeout is in milliseconds; the balloon shows the model name set just above.
            this.notifyIcon.ShowBalloonTip(1000);
            // Clicking the icon or its balloon shows or activates a window; see notifyIcon_Click
            // and notifyIcon_BalloonTipClicked.
            this.notifyIcon.Click += new EventHandler(notifyIcon_Click);
            this.notifyIcon.BalloonTipClicked += new EventHandler(notifyIcon_BalloonTipClicked);
            // Context menu with Exit at index 0 and Information after it. Their texts come from
            // the language dictionary loaded by LoadLanguage.
            System.Windows.Forms.ContextMenu cm = new System.Windows.Forms.ContextMenu();
            System.Windows.Forms.MenuItem mi1 = new System.Windows.Forms.MenuItem();
            mi1.Index = 0;
            mi1.Text = (string)FindResource("Str_Exit");
            mi1.Click += new EventHandler(notifyIconMenuItem_Click);
            cm.MenuItems.Add(mi1);
            System.Windows.Forms.MenuItem mi2 = new System.Windows.Forms.MenuItem();
            mi2.Text = (string)FindResource("Str_Information");
            mi2.Click += new EventHandler(notifyIconMenuItemInformation_Click);
            cm.MenuItems.Add(mi2);
            this.notifyIcon.ContextMenu = cm;
            this.notifyIcon.Visible = true;

            // Places and sizes the window at the bottom-right of the work area before it is ever
            // shown.
            SetWindowStartupLocation();

            // The window starts hidden. It is reached later from the tray icon or through the
            // WM_USER + 2 message.
            this.Visibility = Visibility.Hidden;
            // Labels are filled now so the window is ready when first shown. They are refreshed
            // again each time it is reopened.
            GetButtonContent();

            // start timer for main
            m_timer_Main_Create();
        }

        /// <summary>
        /// Both the title-bar button and a system close arrive here. Unless m_bRealExit is set, the
        /// close is cancelled and the window is only hidden, so the program keeps running in the
        /// tray.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_bRealExit == false)
            {
                e.Cancel = true;
                this.Visibility = Visibility.Hidden;
                return;
            }

            // Real exit. Polling stops first so no tick runs during teardown; then the key-status
            // object is dropped, WndProc is unhooked and any remaining BelleRex process is killed.
            m_timer_Main_StopAndRelease();
            if (m_Spicall_GetKeyStatus != null)
                m_Spicall_GetKeyStatus = null;

            // Removes the hook added in Window_SourceInitialized. The handle is still valid here
            // because the window has not closed yet.
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            HwndSource source = HwndSource.FromHwnd(hWnd);
            source.RemoveHook(this.WndProc);

            Check_BelleRex_Kill_InTaskManager();
        }

        /// <summary>
        /// The hook is added here rather than in the constructor because the native window handle
        /// exists only from SourceInitialized on. It lets WndProc see device-change messages and
        /// the private messages.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            HwndSource source = HwndSource.FromHwnd(hWnd);
            source.AddHook(this.WndProc);
        }
        
        /// <summary>
        /// Handles three messages but leaves handled false for all of them and returns zero, so WPF
        /// still processes every message normally after this hook.
        /// </summary>
        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            bool bStatus;
            Visibility visibility;
            StringBuilder strBuilder;
            string strValue;

            switch (msg)
            {
                case 0x0219:    // WM_DEVICECHANGE
                    if (wParam.ToInt32() == 0x0007 /*DBT_DEVNODES_CHANGED*/)       // A hardware change has occurred.
                    {
                        System.Threading.Thread.Sleep(1000);     // add for SP1 driver

                        // Only a real change of the connection state swaps the icon and shows a
                        // balloon, so device-change messages for other hardware leave the tray
                        // unchanged. The sleep above blocks the UI thread for a second on every
                        // such message.
                        bStatus = CheckUsbScanScanner(m_strUSB_ID);
                        if (bStatus != m_bDeviceConnect)
                        {
                            m_bDeviceConnect = bStatus;
                            if (bStatus == true)
                            {
                                this.notifyIcon.Icon = m_IconDeviceConnect;
                                this.notifyIcon.BalloonTipText = m_strModel + "\r\n" + (string)FindResource("Str_ScannerIsReadyForUse");
                                this.notifyIcon.ShowBalloonTip(500);
                            }
                            else
                            {
                                // On disconnect a visible main window is hidden, so its buttons
                                // cannot be clicked while no scanner is present.
                                this.notifyIcon.Icon = m_IconDeviceDisconnect;
                                visibility = this.Visibility;
                                if (visibility == Visibility.Visible)
                                    this.Visibility = Visibility.Hidden;
                                this.notifyIcon.BalloonTipText = m_strModel + "\r\n" + (string)FindResource("Str_ScannerNotReady");
                                this.notifyIcon.ShowBalloonTip(500);
                            }
                        }
                    }
                    break;

                // Sent when the Settings program closes. Clearing m_bProcessSettings re-enables
                // clicks and timer scans, and the label of the button being edited is reread from
                // its ini.
                case WM_USER + 1:   // Settings 關閉
                    strBuilder = new StringBuilder(255);
                    Debug.WriteLine("Receive Settings Close. " + msg);

                    m_bProcessSettings = false;

                    // Reads the ScanTo value that Settings left in the ini it was given, so the
                    // label shows the new target.
                    GetPrivateProfileString("ScanTo", "ScanTo", "", strBuilder, 255, m_strSettingsProcessButtonIni);
                    strValue = strBuilder.ToString();
                    // 1, 4 and 5 are the values the click handlers store for buttons 1, 2 and 3.
                    // Any other value refreshes no label.
                    if (m_nSettingsProcessButtonNum == 1)
                        DisplayButtonContent(TextBlock_Button1, strValue, m_strSettingsProcessButtonIni);
                    else if (m_nSettingsProcessButtonNum == 4)
                        DisplayButtonContent(TextBlock_Button2, strValue, m_strSettingsProcessButtonIni);
                    else if (m_nSettingsProcessButtonNum == 5)
                        DisplayButtonContent(TextBlock_Button3, strValue, m_strSettingsProcessButtonIni);

                    // Setting the flag before creating the timer makes the first key read after
                    // Settings closes be ignored. If a timer already exists, m_timer_Main_Create
                    // does nothing, so only the flag change takes effect.
                    m_bIgnore1stTimerButton = true;
                    m_timer_Main_Create();
                    
                    break;

                // While disconnected, only a not-ready balloon is shown. When connected and no
                // scan window is open, the labels are refreshed and the main window is shown and
                // brought to the front; with a scan window open the message has no effect.
                case WM_USER + 2:   // 程式已在執行
                    Debug.WriteLine("Program already running...");
                    if (m_bDeviceConnect == false)
                    {
                        this.notifyIcon.BalloonTipText = m_strModel + "\r\n" + (string)FindResource("Str_ScannerNotReady");
                        this.notifyIcon.ShowBalloonTip(500);
                    }
                    else
                    {
                        if (CScanGlobal.scanWindow == null)
                        {
                            GetButtonContent();
                            this.Visibility = Visibility.Visible;

                            ///////////////////////////////////////////////
                            // 把主視窗顯示到其他視窗之上.
                            this.Activate();
                        }
                    }
                    
                    break;
            }

            // otherwise, just do the default thing.
            return IntPtr.Zero;
        }
        
        /// <summary>
        /// Returns true when any value listed under the usbscan service's Enum registry key
        /// contains strUsbID. The key holds a Count value and entries named 0, 1, 2 and so on; with
        /// Count 2, entries 0 and 1 are checked. A missing key or a Count of zero gives false.
        /// </summary>
        private bool CheckUsbScanScanner(string strUsbID)
        {
            String strKey;
            String strValue;
            Int32 nCount;
            Int32 i;
            bool bStatus = false;

            RegistryKey registryKey1 = Registry.LocalMachine;
            RegistryKey registryKey2 = registryKey1.OpenSubKey(@"SYSTEM\CurrentControlSet\services\usbscan\Enum");
        
            if (registryKey2 != null)
            {
                strKey = registryKey2.GetValue("Count").ToString();

                nCount = Convert.ToInt32(strKey);
                if (nCount > 0)
                {
                    bStatus = false;
                    for (i = 0; i < nCount; i++)
                    {
                        strValue = registryKey2.GetValue(i.ToString()).ToString();
                        // Each entry is upper-cased before the test, while strUsbID is used as
                        // given.
                        if (strValue.ToUpper().Contains(strUsbID) == true)
                        {
                            bStatus = true;
                            break;
                        }
                    }
                }
                else
                    bStatus = false;
            }
            else
                bStatus = false;

            return bStatus;
        }

        /// <summary>
        /// Ensures Button1.ini to Button3.ini exist in the per-user folder. A missing file is
        /// copied from the Button.ini template in the program folder and then filled with defaults.
        /// An existing file is left alone, so the user's choices survive restarts.
        /// </summary>
        private void CheckButtonIniStatus()
        {
            int i;
            string strButtonIni;
            string strBtnMgrIni;
            bool run = true;

            //--- 先檢查 BtnMgr.ini 是否有讀取過? or 有無被更動過? ---
            strBtnMgrIni = m_strAppPath + "Button.ini";
            for (i = 1; i <= 3; i++)
            {
                strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + i.ToString() + ".ini";
                if (!File.Exists(strButtonIni))
                {
                    File.Copy(strBtnMgrIni, strButtonIni);

                    // Waits until the copy is visible before defaults are written into it. The run
                    // flag never changes, so the loop ends only through break.
                    while (run)
                    {
                        if (File.Exists(strButtonIni))
                            break;
                        else
                            System.Threading.Thread.Sleep(10);
                    }

                    // Defaults are written only into files created just now.
                    UpdateButtonIniContent(i, strButtonIni);
                }
            }
        }

        /// <summary>
        /// Writes the default contents of a newly created button ini. It sets the ScanTo target by
        /// button number (1 Folder, 2 PDF, 3 Application with AutoSave 1), titles from the language
        /// dictionary, default save folders, detected application paths, CFineReader entries, and
        /// the scan source chosen from the model's support flags. A button number other than 1 to 3
        /// gets no ScanTo key but all the other defaults.
        /// </summary>
        private void UpdateButtonIniContent(int nButton, string strButtonIni)
        {
            string strDefaultSavePath;
            string strTemp;
            string strDefaultApplicationPath;

            ///////////////////////////////////////////////////////////////////////
            strDefaultSavePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // strDefaultSavePath is the user's documents folder and strTemp the pictures folder.
            // Email, PDF and OCR save to the first; Folder, Print, Application and BCR save to the
            // second.
            strTemp = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            
            switch (nButton)
            {
                case 1:
                    WritePrivateProfileString("ScanTo", "ScanTo", "Folder", strButtonIni);
                    break;

                case 2:
                    WritePrivateProfileString("ScanTo", "ScanTo", "PDF", strButtonIni);
                    break;

                case 3:
                    WritePrivateProfileString("ScanTo", "ScanTo", "Application", strButtonIni);
                    WritePrivateProfileString("ScanTo", "AutoSave", "1", strButtonIni);
                    break;
            }

            // Titles are stored in the language active when the file is created. Later language
            // changes do not rewrite them.
            WritePrivateProfileString("ScanTo", "Folder_Title", (string)FindResource("Str_Folder"), strButtonIni);
            WritePrivateProfileString("ScanTo", "Folder_SavePath", strTemp, strButtonIni);
            WritePrivateProfileString("ScanTo", "Email_Title", (string)FindResource("Str_Email"), strButtonIni);
            WritePrivateProfileString("ScanTo", "Email_SavePath", strDefaultSavePath, strButtonIni);
            WritePrivateProfileString("ScanTo", "Print_Title", (string)FindResource("Str_Print"), strButtonIni);
            WritePrivateProfileString("ScanTo", "Print_SavePath", strTemp, strButtonIni);
            WritePrivateProfileString("ScanTo", "PDF_Title", (string)FindResource("Str_PDF"), strButtonIni);
            WritePrivateProfileString("ScanTo", "PDF_SavePath", strDefaultSavePath, strButtonIni);

            // When the paint editor's registry entry is missing, Application_Path is stored as
            // None. DisplayButtonContent and CheckSettingsIsAvailable treat None as no
            // application.
            strDefaultApplicationPath = Get_MSPaint_ExePath();
            if (strDefaultApplicationPath.CompareTo("None") == 0)
            {
                WritePrivateProfileString("ScanTo", "Application_Title", (string)FindResource("Str_Application"), strButtonIni);
                WritePrivateProfileString("ScanTo", "Application_Path", "None", strButtonIni);
            }
            else
            {
                WritePrivateProfileString("ScanTo", "Application_Title", "MSPaint", strButtonIni);
                WritePrivateProfileString("ScanTo", "Application_Path", strDefaultApplicationPath, strButtonIni);
            }

            WritePrivateProfileString("ScanTo", "Application_SavePath", strTemp, strButtonIni);
            WritePrivateProfileString("ScanTo", "OCR_Title", (string)FindResource("Str_OCR"), strButtonIni);
            WritePrivateProfileString("ScanTo", "OCR_SavePath", strDefaultSavePath, strButtonIni);
            WritePrivateProfileString("ScanTo", "BCR_Title", (string)FindResource("Str_BCR"), strButtonIni);
            WritePrivateProfileString("ScanTo", "BCR_SavePath", strTemp, strButtonIni);

            // With no BCR application registered, both keys get None. Otherwise the path from the
            // App Paths registry key is stored with a fixed display name.
            strDefaultApplicationPath = Get_ABBYY_BCR_ExePath();
            if (strDefaultApplicationPath.CompareTo("None") == 0)
            {
                WritePrivateProfileString("ScanTo", "BCR_Application", strDefaultApplicationPath, strButtonIni);
                WritePrivateProfileString("ScanTo", "BCR_ApplicationPath", strDefaultApplicationPath, strButtonIni);
            }
            else
            {
                WritePrivateProfileString("ScanTo", "BCR_Application", "ABBYY Business Card Reader 2.0", strButtonIni);
                WritePrivateProfileString("ScanTo", "BCR_ApplicationPath", strDefaultApplicationPath, strButtonIni);
            }

            // A nonzero SCOnly swaps the Dropbox and GoogleDrive titles for their _SCOnly resource
            // strings.
            if (CScanGlobal.m_nSCOnly == 0 )
            {
                WritePrivateProfileString("ScanTo", "Dropbox_Title", (string)FindResource("Str_Dropbox"), strButtonIni);
            }
            else
            {
                WritePrivateProfileString("ScanTo", "Dropbox_Title", (string)FindResource("Str_Dropbox_SCOnly"), strButtonIni);
            }

            if (CScanGlobal.m_nSCOnly == 0)
            {
                WritePrivateProfileString("ScanTo", "GoogleDrive_Title", (string)FindResource("Str_GoogleDrive"), strButtonIni);
            }
            else
            {
                WritePrivateProfileString("ScanTo", "GoogleDrive_Title", (string)FindResource("Str_GoogleDrive_SCOnly"), strButtonIni);
            }

            //--- 檢查可用的 FineReader 到底是哪一個 Version? ---
            CFineReader objFineReader = new CFineReader();
            // CFineReader writes its own entries into the button ini. Its detected version is then
            // stored as CurFRVer so the timer can spot a later version change.
            objFineReader.UpdateButtonIniForFineReader(strButtonIni);

            WritePrivateProfileString("Info", "CurFRVer", objFineReader.m_nFineReaderVersion.ToString(), m_strBtnMgrIni_InUsersAppDataLocalModel);

            string strSourceContent;
            int nSourceIdx;
            int nSourceDuplex;

            //--- Given, P Printer Version, since it has no ADF Duplex, so:
            // 3 type BtnMgr Type ?
            //      1.) nSupportSimplex = 0, nSupportDuplex = 0 ==> 純純 Flatbed
            //      2.) nSupportSimplex = 1, nSupportDuplex = 0 ==> Simplex Flatbed
            //      3.) nSupportSimplex = 1, nSupportDuplex = 1 ==> Simplex Duplex Flatbed

            strSourceContent = null;
            // These defaults remain only when the flags match none of the rows below.
            nSourceIdx = 0;     // Default Simplex... 
            nSourceDuplex = 0;

            // Example: Flatbed 1, Simplex 1, Duplex 0 selects the second row and writes
            // ScanSourceContent Simplex Flatbed, ScanSourceIdx 0 and SpiScanSource 4. Combinations
            // outside these five rows, such as all three at 0, keep a null content, index 0 and
            // source 0.
            if (m_nSupportFlatbed == 1 && m_nSupportSimplex == 1 && m_nSupportDuplex == 1)
            {
                strSourceContent = "Simplex Duplex Flatbed";
                nSourceIdx = 1;
                nSourceDuplex = 5;
            }
            else if (m_nSupportFlatbed == 1 && m_nSupportSimplex == 1 && m_nSupportDuplex == 0)
            {
                strSourceContent = "Simplex Flatbed";
                nSourceIdx = 0;
                nSourceDuplex = 4;
            }
            else if (m_nSupportFlatbed == 1 && m_nSupportSimplex == 0 && m_nSupportDuplex == 0)
            {
                strSourceContent = "Flatbed";
                nSourceIdx = 0;
                nSourceDuplex = 0;
            }
            else if (m_nSupportFlatbed == 0 && m_nSupportSimplex == 1 && m_nSupportDuplex == 1)
            {
                strSourceContent = "Simplex Duplex";
                nSourceIdx = 1;
                nSourceDuplex = 5;
            }
            else if (m_nSupportFlatbed == 0 && m_nSupportSimplex == 1 && m_nSupportDuplex == 0)
            {
                strSourceContent = "Simplex";
                nSourceIdx = 0;
                nSourceDuplex = 4;
            }

            // A null content removes the ScanSourceContent key, because WritePrivateProfileString
            // deletes a key whose value is null.
            WritePrivateProfileString("ScanSettings", "ScanSourceContent", strSourceContent, strButtonIni);
            WritePrivateProfileString("ScanSettings", "ScanSourceIdx", nSourceIdx.ToString(), strButtonIni);
            WritePrivateProfileString("ScanSettings", "SpiScanSource", nSourceDuplex.ToString(), strButtonIni);
        }

        /// <summary>
        /// Finds the paint program's executable from its edit command in the registry, or returns
        /// None when the key is missing.
        /// </summary>
        private string Get_MSPaint_ExePath()
        {
            string strFullPath = "";

            RegistryKey registryKey1, registryKey2;

            registryKey1 = Registry.LocalMachine;
            registryKey2 = registryKey1.OpenSubKey(@"SOFTWARE\Classes\Applications\mspaint.exe\shell\edit\command");

            if (registryKey2 != null)
            {
                string strValue;
                string[] strKey;
                
                strValue = registryKey2.GetValue("").ToString();

                // Takes the text before the first space, then the part between the first pair of
                // quotes. For a command made of a quoted path, a space and a quoted %1, this
                // yields the bare path. The command must start with a quoted path that contains no
                // spaces for index 1 to hold that path.
                strKey = strValue.Split(' ');
                strValue = strKey[0];

                strKey = strValue.Split('"');
                strFullPath = strKey[1];
            }
            else
            {
                strFullPath = "None";
            }

            return strFullPath;
        }

        /// <summary>
        /// Returns the default value of the BusinessCardReader.exe App Paths registry key, which
        /// holds the program's full path, or None when the key is missing.
        /// </summary>
        private string Get_ABBYY_BCR_ExePath()
        {
            string strFullPath = "";

            RegistryKey registryKey1, registryKey2;

            registryKey1 = Registry.LocalMachine;
            registryKey2 = registryKey1.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\BusinessCardReader.exe");

            if (registryKey2 != null)
            {
                string strValue;

                strValue = registryKey2.GetValue("").ToString();

                strFullPath = strValue;
            }
            else
            {
                strFullPath = "None";
            }

            return strFullPath;
        }

        /// <summary>
        /// Merges the language resource dictionary named by the Lang value in Languages.ini
        /// (default en) and appends the matching suffix to the help file name. For Lang fr and Help
        /// Manual, fr.xaml is loaded and m_strHelp becomes Manual_fr.pdf. If that dictionary fails
        /// to load, en.xaml is tried. If both fail, no dictionary is merged and m_strHelp keeps its
        /// base name.
        /// </summary>
        private void LoadLanguage()
        {
            System.Windows.ResourceDictionary resDict = null;
            string strLanguage;
            StringBuilder strBuilder = new StringBuilder(255);

            GetPrivateProfileString("Settings", "Lang", "en", strBuilder, 255, CScanGlobal.m_strLanguageIni);
            strLanguage = strBuilder.ToString();

            try
            {
                // Load failures are swallowed, so a missing or broken language file falls through
                // to the English attempt.
                resDict = (System.Windows.ResourceDictionary)Application.LoadComponent(new Uri(strLanguage+".xaml", System.UriKind.Relative));
            }
            catch
            {
            }

            if (resDict != null)
            {
                // Existing merged dictionaries are cleared first so only one language is active.
                if (this.Resources.MergedDictionaries.Count > 0)
                    this.Resources.MergedDictionaries.Clear();
                this.Resources.MergedDictionaries.Add(resDict);

                //--- Help File ---
                m_strHelp = m_strHelp + "_" + strLanguage + ".pdf";

                // Returning here keeps the English fallback below from replacing the chosen
                // language or appending a second suffix.
                return;
            }

            //--- Hard-Code English ---
            try
            {
                resDict = (System.Windows.ResourceDictionary)Application.LoadComponent(new Uri("en.xaml", System.UriKind.Relative));
            }
            catch
            {
            }

            if (resDict != null)
            {
                if (this.Resources.MergedDictionaries.Count > 0)
                    this.Resources.MergedDictionaries.Clear();
                this.Resources.MergedDictionaries.Add(resDict);

                //--- Help File ---
                m_strHelp = m_strHelp + "_" + "en" + ".pdf";
            }
        }

        #region "Program Notify"
        /// <summary>
        /// When the window is visible, it is brought forward. When hidden, an open info window
        /// takes priority, then an open scan window; only when neither exists are the labels
        /// refreshed and the main window shown. A Collapsed window matches neither branch, and
        /// nothing happens.
        /// </summary>
        void notifyIcon_Click(object sender, EventArgs e)
        {
            Visibility visibility;

            visibility = this.Visibility;
            if (visibility == Visibility.Visible)
            {
                // 把主視窗顯示到其他視窗之上.
                this.Activate();
            }

            if (visibility == Visibility.Hidden)
            {
                if (CScanGlobal.infoWindow != null)
                {
                    CScanGlobal.infoWindow.Activate();
                    return;
                }

                if (CScanGlobal.scanWindow != null)
                {
                    CScanGlobal.scanWindow.Activate();
                    return;
                }

                GetButtonContent();
                this.Visibility = Visibility.Visible;

                ///////////////////////////////////////////////
                // 把主視窗顯示到其他視窗之上.
                this.Activate();
            }
        }

        /// <summary>
        /// Works like a click on the tray icon, except that an open info window is not checked, so
        /// a hidden main window can be shown while one is open.
        /// </summary>
        void notifyIcon_BalloonTipClicked(object sender, EventArgs e)
        {
            Visibility visibility;

            visibility = this.Visibility;
            if (visibility == Visibility.Visible)
            {
                // 把主視窗顯示到其他視窗之上.
                this.Activate();
            }

            if (visibility == Visibility.Hidden)
            {
                if (CScanGlobal.scanWindow != null)
                {
                    CScanGlobal.scanWindow.Activate();
                    return;
                }

                GetButtonContent();
                this.Visibility = Visibility.Visible;

                ///////////////////////////////////////////////
                // 把主視窗顯示到其他視窗之上.
                this.Activate();
            }
        }

        /// <summary>
        /// Exit is refused while a scan window is open; that window is activated instead.
        /// </summary>
        void notifyIconMenuItem_Click(object sender, EventArgs e)
        {
            if (CScanGlobal.scanWindow != null)
            {
                CScanGlobal.scanWindow.Activate();
                return;
            }

            // The flag lets Window_Closing go on with the real shutdown instead of hiding the
            // window.
            m_bRealExit = true;

            // Disposing the tray icon first removes it from the notification area before the
            // window closes.
            this.notifyIcon.Dispose();
            this.Close();
        }

        /// <summary>
        /// Opens the device information beside the main window. Like Exit it waits while a scan
        /// window is open; an open info window is brought forward instead of a second one.
        /// </summary>
        void notifyIconMenuItemInformation_Click(object sender, EventArgs e)
        {
            if (CScanGlobal.scanWindow != null)
            {
                CScanGlobal.scanWindow.Activate();
                return;
            }

            if (CScanGlobal.infoWindow != null)
            {
                CScanGlobal.infoWindow.Activate();
                return;
            }

            // The info window receives this window's bounds for its placement, along with both
            // BtnMgr.ini paths. Show returns without waiting for it to close.
            InfoWindow dlg = new InfoWindow(this.Left, this.Top, this.Width, this.Height, m_strBtnMgrIni, m_strBtnMgrIni_InUsersAppDataLocalModel);
            try
            {
                dlg.Show();
            }
            catch (InvalidOperationException)
            {
                // InfoWindow closes itself in its constructor when the scanner is not found.
            }
        }
        #endregion

        #region "Common Custom Functions"

        #region "Program Advanced"
        /// <summary>
        /// Sizes the window to 254 by 314 and anchors its bottom-right corner to the bottom-right
        /// of the work area size. For example, a work area 1920 wide and 1040 high gives Left 1666
        /// and Top 726.
        /// </summary>
        private void SetWindowStartupLocation()
        {
            int nWidth;
            int nHeight;

            nWidth = 254;   // 180px * 96 / 72 (用來轉換 DPI) + 13px * 2 = 254px
            nHeight = 314;  // 210 * 96 / 72 + 13px * 2 = 314px

            this.Left = SystemParameters.WorkArea.Size.Width - nWidth;
            this.Top = SystemParameters.WorkArea.Size.Height - nHeight;

            // Manual tells WPF to keep the Left and Top values set above.
            WindowStartupLocation = WindowStartupLocation.Manual;

            this.Width = nWidth;
            this.Height = nHeight;
        }

        /// <summary>
        /// Fills the three button labels from Button(m_nStartButtonNum).ini through
        /// Button(m_nStartButtonNum + 2).ini; with the start number 1 these are Button1.ini,
        /// Button2.ini and Button3.ini. It is called before every show of the window, so edits made
        /// in Settings appear.
        /// </summary>
        private void GetButtonContent()
        {
            StringBuilder strBuilder = new StringBuilder(255);

            string strButtonIni;
            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + m_nStartButtonNum.ToString() + ".ini";
            GetPrivateProfileString("ScanTo", "ScanTo", "", strBuilder, 255, strButtonIni);
            string strValue = strBuilder.ToString();
            DisplayButtonContent(TextBlock_Button1, strValue, strButtonIni);

            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + (m_nStartButtonNum+1).ToString() + ".ini";
            GetPrivateProfileString("ScanTo", "ScanTo", "", strBuilder, 255, strButtonIni);
            strValue = strBuilder.ToString();
            DisplayButtonContent(TextBlock_Button2, strValue, strButtonIni);

            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + (m_nStartButtonNum + 2).ToString() + ".ini";
            GetPrivateProfileString("ScanTo", "ScanTo", "", strBuilder, 255, strButtonIni);
            strValue = strBuilder.ToString();
            DisplayButtonContent(TextBlock_Button3, strValue, strButtonIni);

            // Tooltips are set again from the language dictionary on each call.
            Image_SCAN_Key.ToolTip = (string)FindResource("Str_Tooltip_ButtonImage");
            Image_PDF_Key.ToolTip = (string)FindResource("Str_Tooltip_ButtonImage");
            Image_PANEL_Key.ToolTip = (string)FindResource("Str_Tooltip_ButtonImage");
            Button_1_Settings.ToolTip = (string)FindResource("Str_Tooltip_ButtonSetting");
            Button_2_Settings.ToolTip = (string)FindResource("Str_Tooltip_ButtonSetting");
            Button_3_Settings.ToolTip = (string)FindResource("Str_Tooltip_ButtonSetting");
        }

        /// <summary>
        /// Sets a label's text and tooltip for the ScanTo target. For most targets the title key is
        /// read with None as default, so a missing title falls back to the localised resource
        /// string. An unknown or empty target leaves the label unchanged.
        /// </summary>
        private void DisplayButtonContent(TextBlock ctrlTextBlock, string strScanTo, string strButtonIni)
        {
            StringBuilder strBuilder = new StringBuilder(255);
            string strTitle;

            if (strScanTo.CompareTo("Folder") == 0)
            {
                GetPrivateProfileString("ScanTo", "Folder_Title", "None", strBuilder, 255, strButtonIni);
                strTitle = strBuilder.ToString();
                if (strTitle.CompareTo("None") == 0)
                    ctrlTextBlock.Text = (string)FindResource("Str_Folder");
                else
                    ctrlTextBlock.Text = strTitle;

                ctrlTextBlock.ToolTip = (string)FindResource("Str_Tooltip_ButtonFolder");
            }
            else if (strScanTo.CompareTo("Email") == 0)
            {     
                GetPrivateProfileString("ScanTo", "Email_Title", "None", strBuilder, 255, strButtonIni);
                strTitle = strBuilder.ToString();
                if (strTitle.CompareTo("None") == 0)
                    ctrlTextBlock.Text = (string)FindResource("Str_Email");
                else
                    ctrlTextBlock.Text = strTitle;

                ctrlTextBlock.ToolTip = (string)FindResource("Str_Tooltip_ButtonEmail");
            }
            else if (strScanTo.CompareTo("Print") == 0)
            {
                GetPrivateProfileString("ScanTo", "Print_Title", "None", strBuilder, 255, strButtonIni);
                strTitle = strBuilder.ToString();
                if (strTitle.CompareTo("None") == 0)
                    ctrlTextBlock.Text = (string)FindResource("Str_Print");
                else
                    ctrlTextBlock.Text = strTitle;

                ctrlTextBlock.ToolTip = (string)FindResource("Str_Tooltip_ButtonPrint");
            }
            else if (strScanTo.CompareTo("PDF") == 0)
            {
                GetPrivateProfileString("ScanTo", "PDF_Title", "None", strBuilder, 255, strButtonIni);
                strTitle = strBuilder.ToString();
                if (strTitle.CompareTo("None") == 0)
                    ctrlTextBlock.Text = (string)FindResource("Str_PDF");
                else
                    ctrlTextBlock.Text = strTitle;

                ctrlTextBlock.ToolTip = (string)FindResource("Str_Tooltip_ButtonPDF");
            }
            else if (strScanTo.CompareTo("Application") == 0)
            {
                string strApplication;

                // For Application the choice depends on Application_Path, not the title. A path of
                // None shows the generic Application text; any other path shows the stored title,
                // even if that title is empty.
                GetPrivateProfileString("ScanTo", "Application_Title", "", strBuilder, 255, strButtonIni);
                strTitle = strBuilder.ToString();

                GetPrivateProfileString("ScanTo", "Application_Path", "", strBuilder, 255, strButtonIni);
                strApplication = strBuilder.ToString();

                if (strApplication.CompareTo("None") == 0)
                    ctrlTextBlock.Text = (string)FindResource("Str_Application");
                else
                    ctrlTextBlock.Text = strTitle;

                ctrlTextBlock.ToolTip = (string)FindResource("Str_Tooltip_ButtonApplication");
            }
            else if (strScanTo.CompareTo("OCR") == 0)
            {
                GetPrivateProfileString("ScanTo", "OCR_Title", "None", strBuilder, 255, strButtonIni);
                strTitle = strBuilder.ToString();
                if (strTitle.CompareTo("None") == 0)
                    ctrlTextBlock.Text = (string)FindResource("Str_OCR");
                else
                    ctrlTextBlock.Text = strTitle;

                ctrlTextBlock.ToolTip = (string)FindResource("Str_Tooltip_ButtonOCR");
            }
            else if (strScanTo.CompareTo("BCR") == 0)
            {
                // The BCR branch sets no tooltip, so the label keeps whatever tooltip it had
                // before.
                GetPrivateProfileString("ScanTo", "BCR_Title", "None", strBuilder, 255, strButtonIni);
                strTitle = strBuilder.ToString();
                if (strTitle.CompareTo("None") == 0)
                    ctrlTextBlock.Text = (string)FindResource("Str_BCR");
                else
                    ctrlTextBlock.Text = strTitle;
            }
            else if (strScanTo.CompareTo("Dropbox") == 0)
            {
                GetPrivateProfileString("ScanTo", "Dropbox_Title", "None", strBuilder, 255, strButtonIni);
                strTitle = strBuilder.ToString();
                if (strTitle.CompareTo("None") == 0)
                {
                    // With SCOnly nonzero, the fallback title and the tooltip use the _SCOnly
                    // strings. A stored title is still shown as is.
                    if (CScanGlobal.m_nSCOnly == 0)
                    {
                        ctrlTextBlock.Text = (string)FindResource("Str_Dropbox");
                    }
                    else
                    {
                        ctrlTextBlock.Text = (string)FindResource("Str_Dropbox_SCOnly");
                    }
                }
                else
                    ctrlTextBlock.Text = strTitle;

                if (CScanGlobal.m_nSCOnly == 0)
                {
                    ctrlTextBlock.ToolTip = (string)FindResource("Str_Tooltip_ButtonDropbox");
                }
                else
                {
                    ctrlTextBlock.ToolTip = (string)FindResource("Str_Tooltip_ButtonDropbox_SCOnly");
                }
            }
            else if (strScanTo.CompareTo("GoogleDrive") == 0)
            {
                GetPrivateProfileString("ScanTo", "GoogleDrive_Title", "None", strBuilder, 255, strButtonIni);
                strTitle = strBuilder.ToString();
                if (strTitle.CompareTo("None") == 0)
                {
                    if (CScanGlobal.m_nSCOnly == 0)
                    {
                        ctrlTextBlock.Text = (string)FindResource("Str_GoogleDrive");
                    }
                    else
                    {
                        ctrlTextBlock.Text = (string)FindResource("Str_GoogleDrive_SCOnly");
                    }
                }
                else
                    ctrlTextBlock.Text = strTitle;

                if (CScanGlobal.m_nSCOnly == 0)
                {
                    ctrlTextBlock.ToolTip = (string)FindResource("Str_Tooltip_ButtonGoogleDrive");
                }
                else
                {
                    ctrlTextBlock.ToolTip = (string)FindResource("Str_Tooltip_ButtonGoogleDrive_SCOnly");
                }
            }
        }
        #endregion


        #region "Program Move Event"
        /// <summary>
        /// Lets the user drag the window by its icon area or its title area.
        /// </summary>
        private void bdrWndIcon_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void bdrWndTitle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion

        #region Title Bar
        /// <summary>
        /// Only hides the window, through the cancelled close in Window_Closing, and only when no
        /// Settings process or scan window is active; otherwise the click does nothing.
        /// </summary>
        private void Button_Exit_Click(object sender, RoutedEventArgs e)
        {
            if (m_bProcessSettings == false &&
                CScanGlobal.scanWindow == null)
            {
                m_bRealExit = false;
                this.Close();
            }
        }
        #endregion
        #endregion

        #region "Main Timer"
        /// <summary>
        /// Creates and starts the one-second polling timer only when none exists, so repeated calls
        /// are harmless. A new timer always starts with its first key read ignored. As a Windows
        /// Forms timer, its ticks run on the UI thread.
        /// </summary>
        public void m_timer_Main_Create()
        {
            if (m_timer_Main == null)
            {
                m_bIgnore1stTimerButton = true;

                m_timer_Main = new System.Windows.Forms.Timer();

                m_timer_Main.Interval = 1000;
                m_timer_Main.Tick += new EventHandler(m_timer_Main_Tick);
                m_timer_Main.Start();
            }
        }

        /// <summary>
        /// Stops, disposes and forgets the timer so m_timer_Main_Create can build a fresh one. It
        /// does nothing when no timer exists. After startup, this class recreates the timer only on
        /// WM_USER + 1.
        /// </summary>
        public void m_timer_Main_StopAndRelease()
        {
            if (m_timer_Main != null)
            {
                m_timer_Main.Stop();
                m_timer_Main.Dispose();
                m_timer_Main = null;
            }
        }

        /// <summary>
        /// Each tick first resyncs the CFineReader entries when the detected version differs from
        /// CurFRVer. Then, if the scanner is connected and no scan window, Settings process or info
        /// window is active, it reads the key status. Values 16, 4 and 1 pick Button1.ini,
        /// Button2.ini and Button3.ini; any other value does nothing.
        /// </summary>
        private void m_timer_Main_Tick(object sender, EventArgs e)
        {
            Int32 nSpiKeyStatus_UserScan;

            string strButtonIni;

            bool bStatus;

            //---
            int nCurFRVer;
            int i;

            //--- 每秒檢查一次, 看看 Fine Reader Verison 是否因為重灌 Fine Reader 而有所改變? ---
            nCurFRVer = GetPrivateProfileInt("Info", "CurFRVer", 9, m_strBtnMgrIni_InUsersAppDataLocalModel);

            // A missing CurFRVer reads as 9, so with a detected version of 9 no resync happens.
            // When the versions differ, all three button inis are updated and the new version is
            // stored, so the update runs once per change.
            CFineReader objFineReader = new CFineReader();

            if (nCurFRVer != objFineReader.m_nFineReaderVersion)
            {
                for (i = 1; i <= 3; i++)
                {
                    strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + i.ToString() + ".ini";
                    objFineReader.UpdateButtonIniForFineReader(strButtonIni);
                }

                WritePrivateProfileString("Info", "CurFRVer", objFineReader.m_nFineReaderVersion.ToString(), m_strBtnMgrIni_InUsersAppDataLocalModel);
            }

            // Key polling pauses while the scanner is disconnected or a scan window, Settings
            // process or info window is active. The version resync above still runs every tick.
            if (m_bDeviceConnect == true && CScanGlobal.scanWindow == null &&
                m_bProcessSettings == false &&
                CScanGlobal.infoWindow == null)
            {
                // Read SPI Button Status from MCU.
                if (m_Spicall_GetKeyStatus == null)
                    m_Spicall_GetKeyStatus = new CSpicall();
                // The key status is read even on an ignored tick, so that read is consumed before
                // the flag check.
                nSpiKeyStatus_UserScan = m_Spicall_GetKeyStatus.SpiGetKeyStatus();

                //-- 去掉 1st timer button ... ???
                if(m_bIgnore1stTimerButton == true)
                {
                    m_bIgnore1stTimerButton = false;
                    return;
                }

                if (nSpiKeyStatus_UserScan == 16 || nSpiKeyStatus_UserScan == 4 || nSpiKeyStatus_UserScan == 1)
                {
                    //--- 啟 BelleRex 之前, 先關掉檢查 BelleRex 執行檔是否已經 Kill, 再啟動 BelleRex ---
                    Check_BelleRex_Kill_InTaskManager();

                    // The timer is stopped before the modal dialog or the Settings launch, so no
                    // later tick, even one dispatched while the dialog runs, can start a second
                    // scan.
                    m_timer_Main_StopAndRelease();

                    // The working folders are emptied before each scan attempt, even when the
                    // button turns out to need Settings.
                    if (Directory.Exists(CScanGlobal.m_strTempPath))
                        Directory.Delete(CScanGlobal.m_strTempPath, true);
                    Directory.CreateDirectory(CScanGlobal.m_strTempPath);

                    if (Directory.Exists(CScanGlobal.m_strProcPath))
                        Directory.Delete(CScanGlobal.m_strProcPath, true);
                    Directory.CreateDirectory(CScanGlobal.m_strProcPath);

                    if (Directory.Exists(CScanGlobal.m_strOutPath))
                        Directory.Delete(CScanGlobal.m_strOutPath, true);
                    Directory.CreateDirectory(CScanGlobal.m_strOutPath);

                    // Example: status 4 selects Button2.ini here, and 4 is stored below as the
                    // Settings button number.
                    if (nSpiKeyStatus_UserScan == 16)
                    {
                        strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button1.ini";
                    }
                    else if (nSpiKeyStatus_UserScan == 4)
                    {
                        strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button2.ini";
                    }
                    else
                    {
                        strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button3.ini";
                    }

                    bStatus = CheckSettingsIsAvailable(strButtonIni);

                    // Valid settings open a modal scan window. The main window is hidden first,
                    // and the tick returns only after the dialog closes.
                    if (bStatus == true)
                    {
                        ScanWindow dlg = new ScanWindow(strButtonIni);
                        this.Visibility = Visibility.Hidden;
                        dlg.ShowDialog();
                    }
                    else
                    {
                        // An invalid button gets SettingDone 0 in its ini. Settings is then
                        // launched with the quoted ini path and the quoted button number 1, 4 or
                        // 5, and WM_USER + 1 later refreshes the label and restarts the timer.
                        WritePrivateProfileString("Settings", "SettingDone", "0", strButtonIni);

                        m_bProcessSettings = true;
                        m_strSettingsProcessButtonIni = strButtonIni;
                        if (nSpiKeyStatus_UserScan == 16)
                        {
                            m_nSettingsProcessButtonNum = 1;
                        }
                        else if (nSpiKeyStatus_UserScan == 4)
                        {
                            m_nSettingsProcessButtonNum = 4;
                        }
                        else 
                        {
                            m_nSettingsProcessButtonNum = 5;
                        }

                        //--- Start Settings ---      
                        System.Diagnostics.Process p = new System.Diagnostics.Process();
                        p.StartInfo.FileName = m_strSettingsExe;
                        p.StartInfo.Arguments = "\"" + strButtonIni + "\"" + " " + "\"" + m_nSettingsProcessButtonNum.ToString() + "\"";
                        p.Start();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Decides whether a button ini is ready to scan. Every known target needs an existing save
        /// folder, and a path of None counts as missing. Application and BCR also need an existing
        /// program file, OCR needs a suitable CFineReader version, and PDF-type output depends on
        /// the file type and the searchable setting. An unknown ScanTo value returns false.
        /// </summary>
        private bool CheckSettingsIsAvailable(string strButtonIni)
        {
            bool bStatus = false;
            StringBuilder strBuilder = new StringBuilder(255);
            string strScanTo;
            string strSavePath;

            string strApplicationPath;
            string strFileTypeContent;
            int nFileTypeIdx;
            int nSearchablePDF;
            string strFileTypeExtContent;

            bool bSavePathIsAvailable = false;

            // The CFineReader object is built once per check. Its m_nFineReaderVersion drives the
            // PDF/A, searchable PDF and OCR rules.
            CFineReader objFineReader = new CFineReader();

            ////////////////////////////////////////////////////////////////////////////////////
            // 讀取資訊.
            ////////////////////////////////////////////////////////////////////////////////////
            GetPrivateProfileString("ScanTo", "ScanTo", "", strBuilder, 255, strButtonIni);
            strScanTo = strBuilder.ToString();

            // These six targets share one rule set, with keys named after the target, for example
            // PDF_SavePath, PDF_FileTypeContent and PDF_FileTypeIdx.
            if (strScanTo.CompareTo("Folder") == 0 ||
                 strScanTo.CompareTo("Email") == 0 ||
                 strScanTo.CompareTo("Print") == 0 ||
                 strScanTo.CompareTo("PDF") == 0 ||
                 strScanTo.CompareTo("Dropbox") == 0 ||
                 strScanTo.CompareTo("GoogleDrive") == 0)
            {
                GetPrivateProfileString("ScanTo", strScanTo + "_SavePath", "", strBuilder, 255, strButtonIni);
                strSavePath = strBuilder.ToString();
                if (strSavePath.CompareTo("None") == 0)
                    bSavePathIsAvailable = false;
                else
                    bSavePathIsAvailable = Directory.Exists(strSavePath);

                // FileTypeContent holds space-separated type names, and FileTypeIdx picks one of
                // them; GetStringContentByIndex extracts it.
                GetPrivateProfileString("ScanTo", strScanTo + "_FileTypeContent", "", strBuilder, 255, strButtonIni);
                strFileTypeContent = strBuilder.ToString();
                nFileTypeIdx = GetPrivateProfileInt("ScanTo", strScanTo + "_FileTypeIdx", 0, strButtonIni);
                strFileTypeExtContent = GetStringContentByIndex(strFileTypeContent, nFileTypeIdx);
                // PDF/A requires version 12 or later.
                if (strFileTypeExtContent.CompareTo("PDF/A(*.pdf)") == 0)
                {
                    if (objFineReader.m_nFineReaderVersion >= 12)
                        bStatus = true;
                    else
                        bStatus = false;
                }
                else if (strFileTypeExtContent.CompareTo("PDF(*.pdf)") == 0)
                {
                    // For a searchable PDF, version 9 or later gives true and version 0 gives
                    // false; versions 1 to 8 keep the false start value. A non-searchable PDF
                    // always gives true. Example: searchable 1 with version 12 gives true before
                    // the save-path check.
                    nSearchablePDF = GetPrivateProfileInt("ScanTo", strScanTo + "_SearchablePDF", 0, strButtonIni);
                    if (nSearchablePDF == 1 && objFineReader.m_nFineReaderVersion >= 9)
                        bStatus = true;

                    if (nSearchablePDF == 1 && objFineReader.m_nFineReaderVersion == 0)
                        bStatus = false;

                    if (nSearchablePDF == 0)
                        bStatus = true;
                }
                else
                {
                    bStatus = true;
                }

                // A missing save folder overrides every earlier result.
                if (bSavePathIsAvailable == false)
                    bStatus = false;
            }
            else if (strScanTo.CompareTo("Application") == 0)
            {
                GetPrivateProfileString("ScanTo", strScanTo + "_SavePath", "", strBuilder, 255, strButtonIni);
                strSavePath = strBuilder.ToString();
                if (strSavePath.CompareTo("None") == 0)
                    bSavePathIsAvailable = false;
                else
                    bSavePathIsAvailable = Directory.Exists(strSavePath);

                // Application_Path must name an existing file; None fails.
                GetPrivateProfileString("ScanTo", strScanTo + "_Path", "", strBuilder, 255, strButtonIni);
                strApplicationPath = strBuilder.ToString();
                if (strApplicationPath.CompareTo("None") == 0)
                    bStatus = false;
                else
                    bStatus = File.Exists(strApplicationPath);

                if (bSavePathIsAvailable == false)
                    bStatus = false;
            }
            else if (strScanTo.CompareTo("OCR") == 0)
            {
                GetPrivateProfileString("ScanTo", strScanTo + "_SavePath", "", strBuilder, 255, strButtonIni);
                strSavePath = strBuilder.ToString();
                if (strSavePath.CompareTo("None") == 0)
                    bSavePathIsAvailable = false;
                else
                    bSavePathIsAvailable = Directory.Exists(strSavePath);

                // Versions 9 and 12 or later pass. Versions 0, 1 to 8, 10 and 11 keep the false
                // start value.
                if (objFineReader.m_nFineReaderVersion >= 12)
                    bStatus = true;

                if (objFineReader.m_nFineReaderVersion == 9)
                    bStatus = true;

                if (objFineReader.m_nFineReaderVersion == 0)
                    bStatus = false;

                if (bSavePathIsAvailable == false)
                    bStatus = false;
            }
            else if (strScanTo.CompareTo("BCR") == 0)
            {
                GetPrivateProfileString("ScanTo", strScanTo + "_SavePath", "", strBuilder, 255, strButtonIni);
                strSavePath = strBuilder.ToString();
                if (strSavePath.CompareTo("None") == 0)
                    bSavePathIsAvailable = false;
                else
                    bSavePathIsAvailable = Directory.Exists(strSavePath);

                GetPrivateProfileString("ScanTo", strScanTo + "_ApplicationPath", "", strBuilder, 255, strButtonIni);
                strApplicationPath = strBuilder.ToString();
                // When the stored path is None, the registry is searched again. A program found
                // there that exists is written back into both BCR keys, so later checks use the
                // stored path directly.
                if (strApplicationPath.CompareTo("None") == 0)
                {
                    strApplicationPath = Get_ABBYY_BCR_ExePath();

                    if (strApplicationPath.CompareTo("None") == 0)
                        bStatus = false;
                    else
                    {
                        if (File.Exists(strApplicationPath) == true)
                        {
                            WritePrivateProfileString("ScanTo", "BCR_Application", "ABBYY Business Card Reader 2.0", strButtonIni);
                            WritePrivateProfileString("ScanTo", "BCR_ApplicationPath", strApplicationPath, strButtonIni);

                            bStatus = true;
                        }
                        else
                        {
                            bStatus = false;
                        }
                    }
                }
                else
                    bStatus = File.Exists(strApplicationPath);

                if (bSavePathIsAvailable == false)
                    bStatus = false;
            }

            return bStatus;
        }

        /// <summary>
        /// Returns the word at nIndex in a space-separated list. Example: for A(*.a) B(*.b) C(*.c)
        /// and index 1, the first pass returns A(*.a) and shortens the list to B(*.b) C(*.c), and
        /// the second pass returns B(*.b). An index past the end keeps returning the last word, and
        /// a list without spaces returns the whole string for every index.
        /// </summary>
        private string GetStringContentByIndex(string strContent, int nIndex)
        {
            int i;
            int pos;
            string strResult = null;

            for (i = 0; i <= nIndex; i++)
            {
                pos = strContent.IndexOf(" ");
                // pos must be greater than zero. A leading space counts as no separator, so the
                // remaining text is returned whole.
                if (pos > 0)
                {
                    strResult = strContent.Substring(0, pos);
                    strContent = strContent.Substring(pos + 1);
                }
                else
                {
                    strResult = strContent;
                }
            }

            return strResult;
        }

        /// <summary>
        /// Shows the hover preview for a button. Image_Icon gets a target icon, Image_Alart a
        /// warning image when CheckSettingsIsAvailable fails, and Image_Setting a settings image
        /// when the pointer is on the settings part. Valid Folder, Application and BCR targets, and
        /// Dropbox and GoogleDrive when SCOnly is 0, use the shell icon of their folder or program
        /// file; other cases use fixed images. The string NULL clears the icon and the warning.
        /// </summary>
        private void DisplayImageIcon(string strScanTo, string strButtonIni, Button ctrlButton, bool bOnSettingsButton)
        {
            StringBuilder strBuilder = new StringBuilder(255);
            string strPath;
            string strValue;
            bool bStatus = false;

            BitmapImage bitmapImg = new BitmapImage();
            BitmapImage bitmapSetting = new BitmapImage();
            BitmapImage bitmapAlart = new BitmapImage();

            if (strScanTo.CompareTo("Folder") == 0)
            {
                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == false)
                {
                    bitmapImg.BeginInit();
                    bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_Folder.png", UriKind.Relative);
                    bitmapImg.EndInit();
                    Image_Icon.Source = bitmapImg;

                    bitmapAlart.BeginInit();
                    bitmapAlart.UriSource = new Uri("/BtnMgr;component/Resources/alart_icon_24x24px.png", UriKind.Relative);
                    bitmapAlart.EndInit();
                    Image_Alart.Source = bitmapAlart;

                    GetPrivateProfileString("ScanTo", "Folder_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                }
                else
                {
                    GetPrivateProfileString("ScanTo", "Folder_SavePath", "", strBuilder, 255, strButtonIni);
                    strPath = strBuilder.ToString();

                    // A valid setting means the folder exists, so the shell can supply its 48x48
                    // icon.
                    System.Drawing.Icon img = GetFileIcon(strPath);
                    System.Windows.Media.ImageSource imgSrc;

                    System.Drawing.Bitmap bmpIcon = img.ToBitmap();
                    // GetHbitmap makes a GDI bitmap that the converted BitmapSource does not own,
                    // so the handle is freed right after the conversion.
                    IntPtr hBitmap = bmpIcon.GetHbitmap();
                    imgSrc = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap
                       (hBitmap, IntPtr.Zero, Int32Rect.Empty,
                       System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    DeleteObject(hBitmap);

                    Image_Icon.Source = imgSrc;
                    Image_Alart.Source = null;
                    GetPrivateProfileString("ScanTo", "Folder_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                }
            }
            else if (strScanTo.CompareTo("Email") == 0)
            {
                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == false)
                {
                    bitmapImg.BeginInit();
                    bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_email48x48.png", UriKind.Relative);
                    bitmapImg.EndInit();
                    Image_Icon.Source = bitmapImg;

                    bitmapAlart.BeginInit();
                    bitmapAlart.UriSource = new Uri("/BtnMgr;component/Resources/alart_icon_24x24px.png", UriKind.Relative);
                    bitmapAlart.EndInit();
                    Image_Alart.Source = bitmapAlart;

                    GetPrivateProfileString("ScanTo", "Email_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                }
                else
                {
                    bitmapImg.BeginInit();
                    bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_email48x48.png", UriKind.Relative);
                    bitmapImg.EndInit();
                    Image_Icon.Source = bitmapImg;
                    Image_Alart.Source = null;
                    GetPrivateProfileString("ScanTo", "Email_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                }
            }
            else if (strScanTo.CompareTo("Print") == 0)
            {
                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == false)
                {
                    bitmapImg.BeginInit();
                    bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_print_48x48.png", UriKind.Relative);
                    bitmapImg.EndInit();
                    Image_Icon.Source = bitmapImg;

                    bitmapAlart.BeginInit();
                    bitmapAlart.UriSource = new Uri("/BtnMgr;component/Resources/alart_icon_24x24px.png", UriKind.Relative);
                    bitmapAlart.EndInit();
                    Image_Alart.Source = bitmapAlart;

                    GetPrivateProfileString("ScanTo", "Print_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                }
                else
                {
                    bitmapImg.BeginInit();
                    bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_print_48x48.png", UriKind.Relative);
                    bitmapImg.EndInit();
                    Image_Icon.Source = bitmapImg;
                    Image_Alart.Source = null;
                    GetPrivateProfileString("ScanTo", "Print_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                }
            }
            else if (strScanTo.CompareTo("PDF") == 0)
            {
                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == false)
                {
                    bitmapImg.BeginInit();
                    bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_PDF_48x48.png", UriKind.Relative);
                    bitmapImg.EndInit();
                    Image_Icon.Source = bitmapImg;

                    bitmapAlart.BeginInit();
                    bitmapAlart.UriSource = new Uri("/BtnMgr;component/Resources/alart_icon_24x24px.png", UriKind.Relative);
                    bitmapAlart.EndInit();
                    Image_Alart.Source = bitmapAlart;

                    GetPrivateProfileString("ScanTo", "PDF_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                }
                else
                {
                    bitmapImg.BeginInit();
                    bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_PDF_48x48.png", UriKind.Relative);
                    bitmapImg.EndInit();
                    Image_Icon.Source = bitmapImg;
                    Image_Alart.Source = null;

                    GetPrivateProfileString("ScanTo", "PDF_SavePath", "", strBuilder, 255, strButtonIni);
                    strPath = strBuilder.ToString();

                    GetPrivateProfileString("ScanTo", "PDF_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                }
            }
            else if (strScanTo.CompareTo("Application") == 0)
            {
                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == false)
                {
                    // An invalid application shows no icon, only the warning.
                    Image_Icon.Source = null;

                    bitmapAlart.BeginInit();
                    bitmapAlart.UriSource = new Uri("/BtnMgr;component/Resources/alart_icon_24x24px.png", UriKind.Relative);
                    bitmapAlart.EndInit();
                    Image_Alart.Source = bitmapAlart;
                }
                else
                {
                    GetPrivateProfileString("ScanTo", "Application_Path", "", strBuilder, 255, strButtonIni);
                    strPath = strBuilder.ToString();

                    System.Drawing.Icon img = GetFileIcon(strPath);
                    System.Windows.Media.ImageSource imgSrc;

                    System.Drawing.Bitmap bmpIcon = img.ToBitmap();
                    IntPtr hBitmap = bmpIcon.GetHbitmap();
                    imgSrc = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap
                       (hBitmap, IntPtr.Zero, Int32Rect.Empty,
                       System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    DeleteObject(hBitmap);

                    Image_Icon.Source = imgSrc;
                    Image_Alart.Source = null;
                }

                GetPrivateProfileString("ScanTo", "Application_Title", "", strBuilder, 255, strButtonIni);
                strValue = strBuilder.ToString();
            }
            else if (strScanTo.CompareTo("OCR") == 0)
            {
                CFineReader objFineReader = new CFineReader();

                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == false)
                {
                    // The icon follows the detected CFineReader version: 12 or later uses one
                    // image, anything lower uses the other.
                    if (objFineReader.m_nFineReaderVersion >= 12)
                    {
                        bitmapImg.BeginInit();
                        bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_FineReader12.png", UriKind.Relative);
                        bitmapImg.EndInit();
                        Image_Icon.Source = bitmapImg;
                    }
                    else
                    {
                        bitmapImg.BeginInit();
                        bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_FineReader9.png", UriKind.Relative);
                        bitmapImg.EndInit();
                        Image_Icon.Source = bitmapImg;
                    }

                    bitmapAlart.BeginInit();
                    bitmapAlart.UriSource = new Uri("/BtnMgr;component/Resources/alart_icon_24x24px.png", UriKind.Relative);
                    bitmapAlart.EndInit();
                    Image_Alart.Source = bitmapAlart;
                }
                else
                {
                    if (objFineReader.m_nFineReaderVersion >= 12)
                    {
                        bitmapImg.BeginInit();
                        bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_FineReader12.png", UriKind.Relative);
                        bitmapImg.EndInit();
                        Image_Icon.Source = bitmapImg;
                    }
                    else
                    {
                        bitmapImg.BeginInit();
                        bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_FineReader9.png", UriKind.Relative);
                        bitmapImg.EndInit();
                        Image_Icon.Source = bitmapImg;
                    }

                    Image_Alart.Source = null;
                }

                GetPrivateProfileString("ScanTo", "OCR_Title", "", strBuilder, 255, strButtonIni);
                strValue = strBuilder.ToString();
            }
            else if (strScanTo.CompareTo("BCR") == 0)
            {
                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == false)
                {
                    bitmapImg.BeginInit();
                    bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_BusinessCardReader2.png", UriKind.Relative);
                    bitmapImg.EndInit();
                    Image_Icon.Source = bitmapImg;

                    bitmapAlart.BeginInit();
                    bitmapAlart.UriSource = new Uri("/BtnMgr;component/Resources/alart_icon_24x24px.png", UriKind.Relative);
                    bitmapAlart.EndInit();
                    Image_Alart.Source = bitmapAlart;
                }
                else
                {
                    GetPrivateProfileString("ScanTo", "BCR_ApplicationPath", "", strBuilder, 255, strButtonIni);
                    strPath = strBuilder.ToString();

                    System.Drawing.Icon img = GetFileIcon(strPath);
                    System.Windows.Media.ImageSource imgSrc;

                    System.Drawing.Bitmap bmpIcon = img.ToBitmap();
                    IntPtr hBitmap = bmpIcon.GetHbitmap();
                    imgSrc = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap
                       (hBitmap, IntPtr.Zero, Int32Rect.Empty,
                       System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                    DeleteObject(hBitmap);

                    Image_Icon.Source = imgSrc;
                    Image_Alart.Source = null;
                }

                GetPrivateProfileString("ScanTo", "BCR_Title", "", strBuilder, 255, strButtonIni);
                strValue = strBuilder.ToString();
            }
            else if (strScanTo.CompareTo("Dropbox") == 0)
            {
                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == false)
                {
                    bitmapImg.BeginInit();
                    // SCOnly selects a different fixed image for this target.
                    if (CScanGlobal.m_nSCOnly == 0)
                    {
                        bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_Dropbox.png", UriKind.Relative);
                    }
                    else
                    {
                        bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_Baidu.png", UriKind.Relative);
                    }
                    bitmapImg.EndInit();
                    Image_Icon.Source = bitmapImg;

                    bitmapAlart.BeginInit();
                    bitmapAlart.UriSource = new Uri("/BtnMgr;component/Resources/alart_icon_24x24px.png", UriKind.Relative);
                    bitmapAlart.EndInit();
                    Image_Alart.Source = bitmapAlart;

                    GetPrivateProfileString("ScanTo", "Dropbox_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                }
                else
                {
                    if (CScanGlobal.m_nSCOnly == 0)
                    {
                        GetPrivateProfileString("ScanTo", "Dropbox_SavePath", "", strBuilder, 255, strButtonIni);
                        strPath = strBuilder.ToString();

                        System.Drawing.Icon img = GetFileIcon(strPath);
                        System.Windows.Media.ImageSource imgSrc;

                        System.Drawing.Bitmap bmpIcon = img.ToBitmap();
                        IntPtr hBitmap = bmpIcon.GetHbitmap();
                        imgSrc = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap
                           (hBitmap, IntPtr.Zero, Int32Rect.Empty,
                           System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        DeleteObject(hBitmap);

                        Image_Icon.Source = imgSrc;
                    }
                    else
                    {
                        bitmapImg.BeginInit();
                        bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_Baidu.png", UriKind.Relative);
                        bitmapImg.EndInit();
                        Image_Icon.Source = bitmapImg;
                    }

                    GetPrivateProfileString("ScanTo", "Dropbox_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                    Image_Alart.Source = null;
                }
            }
            else if (strScanTo.CompareTo("GoogleDrive") == 0)
            {
                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == false)
                {
                    bitmapImg.BeginInit();
                    if (CScanGlobal.m_nSCOnly == 0)
                    {
                        bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_GoogleDrive.png", UriKind.Relative);
                    }
                    else
                    {
                        bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_Weiyun.png", UriKind.Relative);
                    }
                    bitmapImg.EndInit();
                    Image_Icon.Source = bitmapImg;

                    bitmapAlart.BeginInit();
                    bitmapAlart.UriSource = new Uri("/BtnMgr;component/Resources/alart_icon_24x24px.png", UriKind.Relative);
                    bitmapAlart.EndInit();
                    Image_Alart.Source = bitmapAlart;

                    GetPrivateProfileString("ScanTo", "GoogleDrive_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                }
                else
                {
                    if (CScanGlobal.m_nSCOnly == 0)
                    {
                        GetPrivateProfileString("ScanTo", "GoogleDrive_SavePath", "", strBuilder, 255, strButtonIni);
                        strPath = strBuilder.ToString();

                        System.Drawing.Icon img = GetFileIcon(strPath);
                        System.Windows.Media.ImageSource imgSrc;

                        System.Drawing.Bitmap bmpIcon = img.ToBitmap();
                        IntPtr hBitmap = bmpIcon.GetHbitmap();
                        imgSrc = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap
                           (hBitmap, IntPtr.Zero, Int32Rect.Empty,
                           System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                        DeleteObject(hBitmap);

                        Image_Icon.Source = imgSrc;
                    }
                    else
                    {
                        bitmapImg.BeginInit();
                        bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/Ftn_Weiyun.png", UriKind.Relative);
                        bitmapImg.EndInit();
                        Image_Icon.Source = bitmapImg;
                    }

                    GetPrivateProfileString("ScanTo", "GoogleDrive_Title", "", strBuilder, 255, strButtonIni);
                    strValue = strBuilder.ToString();
                    Image_Alart.Source = null;
                }
            }
            else if (strScanTo.CompareTo("NULL") == 0)
            {
                // Mouse-leave handlers pass NULL. Because they also pass false, Image_Setting is
                // cleared below as well.
                Image_Icon.Source = null;
                Image_Alart.Source = null;
            }

            // Only the settings-part hover handlers pass true.
            if (bOnSettingsButton == false)
            {
                Image_Setting.Source = null;
            }
            else
            {
                bitmapSetting = new BitmapImage();
                bitmapSetting.BeginInit();
                bitmapSetting.UriSource = new Uri("/BtnMgr;component/Resources/Settings_icon_24x24px.png", UriKind.Relative);
                bitmapSetting.EndInit();
                Image_Setting.Source = bitmapSetting;
            }
        }

        /// <summary>
        /// Looks up the file's index in the system image list, then takes that entry from the 48x48
        /// (ExtraLarge) list. Returns null when the image list cannot be obtained.
        /// </summary>
        private System.Drawing.Icon GetFileIcon(string strFilePath)
        {
            SHFILEINFO shinfo = new SHFILEINFO();
            System.Drawing.Icon icon = null;

            // 取得檔案在系統圖示清單中的索引
            SHGetFileInfo(strFilePath, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), SHGFI_SYSICONINDEX);

            int nIconIndex = shinfo.iIcon.ToInt32();

            // 取得系統的 48x48 圖示清單 (IImageList)
            Guid iidImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
            IntPtr hImageList;
            // A zero HRESULT means the list was returned.
            if (SHGetImageList(SHIL.ExtraLarge, ref iidImageList, out hImageList) == 0)
            {
                // get the icon from the list
                IntPtr hIcon = ImageList_GetIcon(hImageList, nIconIndex, ILD.Normal);
                icon = System.Drawing.Icon.FromHandle(hIcon);
            }

            return icon;
        }

        #region "Button Selection and operation"
        /// <summary>
        /// Needs a connected scanner. Unless Settings is running, it kills BelleRex, stops the
        /// timer, empties the working folders and checks the button ini. Valid settings hide this
        /// window and open a modal scan window; invalid ones start Settings with button number 1.
        /// While Settings is running, the click does nothing.
        /// </summary>
        private void Button_1_Click(object sender, RoutedEventArgs e)
        {
            string strButtonIni;

            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + m_nStartButtonNum.ToString() + ".ini";

            if (m_bDeviceConnect == false)
            {
                System.Windows.Forms.MessageBox.Show((string)FindResource("Str_ScannerNotFound"));
                return;
            }

            if (m_bProcessSettings == false)
            {
                //--- 啟 BelleRex 之前, 先關掉檢查 BelleRex 執行檔是否已經 Kill, 再啟動 BelleRex ---
                Check_BelleRex_Kill_InTaskManager();

                m_timer_Main_StopAndRelease();

                if (Directory.Exists(CScanGlobal.m_strTempPath))
                    Directory.Delete(CScanGlobal.m_strTempPath, true);
                Directory.CreateDirectory(CScanGlobal.m_strTempPath);

                if (Directory.Exists(CScanGlobal.m_strProcPath))
                    Directory.Delete(CScanGlobal.m_strProcPath, true);
                Directory.CreateDirectory(CScanGlobal.m_strProcPath);

                if (Directory.Exists(CScanGlobal.m_strOutPath))
                    Directory.Delete(CScanGlobal.m_strOutPath, true);
                Directory.CreateDirectory(CScanGlobal.m_strOutPath);

                bool bStatus;
                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == true)
                {
                    if (m_bScannerIsBusyNow == true)
                    {
                        System.Windows.Forms.MessageBox.Show((string)FindResource("Str_ScannerBusyTryLater"));
                        return;
                    }

                    this.Visibility = Visibility.Hidden;
                    ScanWindow dlg = new ScanWindow(strButtonIni);
                    dlg.ShowDialog();
                }
                else
                {
                    Button_1.ToolTip = null;

                    m_bProcessSettings = true;
                    m_strSettingsProcessButtonIni = strButtonIni;
                    m_nSettingsProcessButtonNum = 1;

                    //--- Start Settings ---      
                     System.Diagnostics.Process p = new System.Diagnostics.Process();
                     p.StartInfo.FileName = m_strSettingsExe;
                     p.StartInfo.Arguments = "\"" + strButtonIni + "\"" + " " + "\"" + m_nSettingsProcessButtonNum.ToString() + "\"";
                     p.Start();
                    }
                }
            }

        /// <summary>
        /// Hover preview for button 1; the mouse-leave handler clears it.
        /// </summary>
        private void Button_1_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            StringBuilder strBuilder = new StringBuilder(255);
            string strButtonIni;

            string strScanTo;
            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + m_nStartButtonNum.ToString() + ".ini";
            GetPrivateProfileString("ScanTo", "ScanTo", "", strBuilder, 255, strButtonIni);
            strScanTo = strBuilder.ToString();
            DisplayImageIcon(strScanTo, strButtonIni, Button_1, false);
        }

        private void Button_1_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DisplayImageIcon("NULL", "NULL", Button_1, false);
        }

        /// <summary>
        /// Opens Settings for button 1 whether or not the current settings are valid, and without
        /// checking the connection. The second argument is the ini's own number, 1 here, and the
        /// timer is stopped only after the process has started. A start failure is only logged.
        /// </summary>
        private void Button_1_Settings_Click(object sender, RoutedEventArgs e)
        {
            string strButtonIni;

            if (m_bProcessSettings == false)
            {
                strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + m_nStartButtonNum.ToString() + ".ini";

                m_strSettingsProcessButtonIni = strButtonIni;
                m_nSettingsProcessButtonNum = 1;
                m_bProcessSettings = true;

                try
                {
                    string strRun;

                    Process p = new Process();

                    p.StartInfo.FileName = m_strSettingsExe;
                    p.StartInfo.Arguments = "\"" + strButtonIni + "\"" + " " + "\"" + m_nStartButtonNum.ToString() + "\"";

                    strRun = p.StartInfo.FileName + " " + p.StartInfo.Arguments;
                    Debug.WriteLine(strRun);

                    p.Start();

                    m_timer_Main_StopAndRelease();
                }
                catch (Exception err)
                {
                    Debug.WriteLine(err.Message);
                }
            }
        }

        /// <summary>
        /// Shows the same preview as hovering the button, plus the settings image.
        /// </summary>
        private void Button_1_Settings_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            StringBuilder strBuilder = new StringBuilder(255);
            string strScanTo;
            string strButtonIni;

            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + m_nStartButtonNum.ToString() + ".ini";
            GetPrivateProfileString("ScanTo", "ScanTo", "", strBuilder, 255, strButtonIni);
            strScanTo = strBuilder.ToString();
            DisplayImageIcon(strScanTo, strButtonIni, Button_1, true);
        }

        private void Button_1_Settings_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DisplayImageIcon("NULL", "NULL", Button_1, false);
        }

        /// <summary>
        /// Same flow as Button_1_Click for the second ini, with Settings button number 4.
        /// </summary>
        private void Button_2_Click(object sender, RoutedEventArgs e)
        {
            string strButtonIni;
            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + (m_nStartButtonNum+1).ToString() + ".ini";

            if (m_bDeviceConnect == false)
            {
                System.Windows.Forms.MessageBox.Show((string)FindResource("Str_ScannerNotFound"));
                return;
            }

            if (m_bProcessSettings == false)
            {
                //--- 啟 BelleRex 之前, 先關掉檢查 BelleRex 執行檔是否已經 Kill, 再啟動 BelleRex ---
                Check_BelleRex_Kill_InTaskManager();

                m_timer_Main_StopAndRelease();

                if (Directory.Exists(CScanGlobal.m_strTempPath))
                    Directory.Delete(CScanGlobal.m_strTempPath, true);
                Directory.CreateDirectory(CScanGlobal.m_strTempPath);

                if (Directory.Exists(CScanGlobal.m_strProcPath))
                    Directory.Delete(CScanGlobal.m_strProcPath, true);
                Directory.CreateDirectory(CScanGlobal.m_strProcPath);

                if (Directory.Exists(CScanGlobal.m_strOutPath))
                    Directory.Delete(CScanGlobal.m_strOutPath, true);
                Directory.CreateDirectory(CScanGlobal.m_strOutPath);

                bool bStatus;
                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == true)
                {
                    if (m_bScannerIsBusyNow == true)
                    {
                        System.Windows.Forms.MessageBox.Show((string)FindResource("Str_ScannerBusyTryLater"));
                        return;
                    }

                    this.Visibility = Visibility.Hidden;
                    ScanWindow dlg = new ScanWindow(strButtonIni);
                    dlg.ShowDialog();
                }
                else
                {
                    Button_2.ToolTip = null;

                    m_bProcessSettings = true;
                    m_strSettingsProcessButtonIni = strButtonIni;
                    m_nSettingsProcessButtonNum = 4;

                    //--- Start Settings ---      
                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                    p.StartInfo.FileName = m_strSettingsExe;
                    p.StartInfo.Arguments = "\"" + strButtonIni + "\"" + " " + "\"" + m_nSettingsProcessButtonNum.ToString() + "\"";
                    p.Start();
                }
            }
        }

        private void Button_2_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            StringBuilder strBuilder = new StringBuilder(255);
            string strScanTo;
            string strButtonIni;

            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + (m_nStartButtonNum+1).ToString() + ".ini";
            GetPrivateProfileString("ScanTo", "ScanTo", "", strBuilder, 255, strButtonIni);
            strScanTo = strBuilder.ToString();
            DisplayImageIcon(strScanTo, strButtonIni, Button_2, false);
        }

        private void Button_2_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DisplayImageIcon("NULL", "NULL", Button_2, false);
        }

        /// <summary>
        /// Same as Button_1_Settings_Click for the second ini. The launch argument is 2 (start
        /// number plus one), while m_nSettingsProcessButtonNum is 4, the value WndProc uses to
        /// refresh TextBlock_Button2.
        /// </summary>
        private void Button_2_Settings_Click(object sender, RoutedEventArgs e)
        {
            if (m_bProcessSettings == false)
            {
                string strButtonIni;
                strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + (m_nStartButtonNum+1).ToString() + ".ini";

                m_strSettingsProcessButtonIni = strButtonIni;
                m_nSettingsProcessButtonNum = 4;
                m_bProcessSettings = true;

                try
                {
                    Process p = new Process();

                    p.StartInfo.FileName = m_strSettingsExe;
                    p.StartInfo.Arguments = "\"" + strButtonIni + "\"" + " " + "\"" + (m_nStartButtonNum + 1).ToString() + "\"";

                    string strRun;
                    strRun = p.StartInfo.FileName + " " + p.StartInfo.Arguments;
                    Debug.WriteLine(strRun);

                    p.Start();

                    m_timer_Main_StopAndRelease();
                }
                catch (Exception err)
                {
                    Debug.WriteLine(err.Message);
                }
            }
        }

        private void Button_2_Settings_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            StringBuilder strBuilder = new StringBuilder(255);
            string strScanTo;
            string strButtonIni;

            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + (m_nStartButtonNum+1).ToString() + ".ini";
            GetPrivateProfileString("ScanTo", "ScanTo", "", strBuilder, 255, strButtonIni);
            strScanTo = strBuilder.ToString();
            DisplayImageIcon(strScanTo, strButtonIni, Button_2, true);
        }

        private void Button_2_Settings_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DisplayImageIcon("NULL", "NULL", Button_2, false);
        }

        /// <summary>
        /// Same flow as Button_1_Click for the third ini, with Settings button number 5.
        /// </summary>
        private void Button_3_Click(object sender, RoutedEventArgs e)
        {
            string strButtonIni;
            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + (m_nStartButtonNum+2).ToString() + ".ini";

            if (m_bDeviceConnect == false)
            {
                System.Windows.Forms.MessageBox.Show((string)FindResource("Str_ScannerNotFound"));
                return;
            }

            if (m_bProcessSettings == false)
            {
                //--- 啟 BelleRex 之前, 先關掉檢查 BelleRex 執行檔是否已經 Kill, 再啟動 BelleRex ---
                Check_BelleRex_Kill_InTaskManager();

                m_timer_Main_StopAndRelease();

                if (Directory.Exists(CScanGlobal.m_strTempPath))
                    Directory.Delete(CScanGlobal.m_strTempPath, true);
                Directory.CreateDirectory(CScanGlobal.m_strTempPath);

                if (Directory.Exists(CScanGlobal.m_strProcPath))
                    Directory.Delete(CScanGlobal.m_strProcPath, true);
                Directory.CreateDirectory(CScanGlobal.m_strProcPath);

                if (Directory.Exists(CScanGlobal.m_strOutPath))
                    Directory.Delete(CScanGlobal.m_strOutPath, true);
                Directory.CreateDirectory(CScanGlobal.m_strOutPath);

                bool bStatus;
                bStatus = CheckSettingsIsAvailable(strButtonIni);
                if (bStatus == true)
                {
                    if (m_bScannerIsBusyNow == true)
                    {
                        System.Windows.Forms.MessageBox.Show((string)FindResource("Str_ScannerBusyTryLater"));
                        return;
                    }

                    this.Visibility = Visibility.Hidden;
                    ScanWindow dlg = new ScanWindow(strButtonIni);
                    dlg.ShowDialog();
                }
                else
                {
                    Button_3.ToolTip = null;

                    m_bProcessSettings = true;
                    m_strSettingsProcessButtonIni = strButtonIni;
                    m_nSettingsProcessButtonNum = 5;

                    //--- Start Settings ---      
                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                    p.StartInfo.FileName = m_strSettingsExe;
                    p.StartInfo.Arguments = "\"" + strButtonIni + "\"" + " " + "\"" + m_nSettingsProcessButtonNum.ToString() + "\"";
                    p.Start();
                }
            }
        }

        private void Button_3_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            StringBuilder strBuilder = new StringBuilder(255);
            string strScanTo;
            string strButtonIni;

            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + (m_nStartButtonNum+2).ToString() + ".ini";
            GetPrivateProfileString("ScanTo", "ScanTo", "", strBuilder, 255, strButtonIni);
            strScanTo = strBuilder.ToString();
            DisplayImageIcon(strScanTo, strButtonIni, Button_3, false);
        }

        private void Button_3_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DisplayImageIcon("NULL", "NULL", Button_3, false);
        }

        // Sttings
        private void Button_3_Settings_Click(object sender, RoutedEventArgs e)
        {
            // Same as the other settings handlers. The launch argument is 3, while WndProc gets 5
            // through m_nSettingsProcessButtonNum and refreshes TextBlock_Button3.
            if (m_bProcessSettings == false)
            {
                string strButtonIni;
                strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + (m_nStartButtonNum+2).ToString() + ".ini";

                m_strSettingsProcessButtonIni = strButtonIni;
                m_nSettingsProcessButtonNum = 5;
                m_bProcessSettings = true;

                try
                {
                    Process p = new Process();

                    p.StartInfo.FileName = m_strSettingsExe;
                    p.StartInfo.Arguments = "\"" + strButtonIni + "\"" + " " + "\"" + (m_nStartButtonNum + 2).ToString() + "\"";

                    string strRun;
                    strRun = p.StartInfo.FileName + " " + p.StartInfo.Arguments;
                    Debug.WriteLine(strRun);

                    p.Start();

                    m_timer_Main_StopAndRelease();
                }
                catch (Exception err)
                {
                    Debug.WriteLine(err.Message);
                }
            }
        }

        private void Button_3_Settings_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            StringBuilder strBuilder = new StringBuilder(255);
            string strScanTo;

            string strButtonIni;
            strButtonIni = CScanGlobal.m_strUserAppDataLocalModel + "\\" + "Button" + (m_nStartButtonNum+2).ToString() + ".ini";
            GetPrivateProfileString("ScanTo", "ScanTo", "", strBuilder, 255, strButtonIni);
            strScanTo = strBuilder.ToString();
            DisplayImageIcon(strScanTo, strButtonIni, Button_3, true);
        }

        private void Button_3_Settings_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DisplayImageIcon("NULL", "NULL", Button_3, false);
        }
        #endregion

        //=========================================================================
        // 在程式啟動, Simple Introduction啟動之前, 先行關閉檢查工作管理員內是否有 
        // BelleRex.exe, 以及在工作管理員檢查啟動為了使用 BelleRex.exe 之前, 先行關掉
        // 檢查工作管理員內存在的 BelleRex.exe 執行檔.
        //=========================================================================
        private void Check_BelleRex_Kill_InTaskManager()
        {
            // Takes one snapshot of all processes and kills the first whose name is an exact,
            // case-sensitive match for the stored BelleRex name, which has no extension. At most
            // one process is killed per call. After a kill it waits a second, then blocks until
            // that same process has exited.
            Process[] TaskManager = Process.GetProcesses();
            int i = 0;
            string strTaskManager;
            bool bStatus = false;

            Debug.WriteLine("<< Check_BelleRex_Kill_InTaskManager");
            i = 0;
            while (i < TaskManager.Length)
            {
                strTaskManager = TaskManager[i].ProcessName;

                if (strTaskManager.CompareTo(CScanGlobal.m_strBelleRexInTaskManagerName) == 0)
                {
                    Debug.WriteLine("Find " + CScanGlobal.m_strBelleRexInTaskManagerName + " in TaskManager, and Kill it...");
                    bStatus = true;
                    TaskManager[i].Kill();
                    break;
                }
                i++;
            }

            if (bStatus == true)
            {
                // The second loop walks the same snapshot, so it finds the process just killed,
                // and WaitForExit blocks the UI thread until that process is gone.
                System.Threading.Thread.Sleep(1000);

                i = 0;
                while (i < TaskManager.Length)
                {
                    strTaskManager = TaskManager[i].ProcessName;

                    if (strTaskManager.CompareTo(CScanGlobal.m_strBelleRexInTaskManagerName) == 0)
                    {
                        Debug.WriteLine("Find and Kill " + CScanGlobal.m_strBelleRexInTaskManagerName + ", wait for exit...");
                        TaskManager[i].WaitForExit();

                        break;
                    }
                    i++;
                }
            }

            Debug.WriteLine("Done... Check_BelleRex_Kill_InTaskManager >>");
        }

        /// <summary>
        /// Opens the help file named by m_strHelp from the program folder, for example
        /// Manual_en.pdf, through the file's shell association. Any start failure is shown in a
        /// message box.
        /// </summary>
        private void Button_Help_Click(object sender, RoutedEventArgs e)
        {
            string strRun;
            strRun = m_strAppPath + m_strHelp;
            try
            {
                Process p = new Process();

                p.StartInfo.FileName = strRun;
                p.Start();
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Hovering Help shows the help image and clears the settings and warning images; leaving
        /// clears all three.
        /// </summary>
        private void Button_Help_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            BitmapImage bitmapImg = new BitmapImage();

            bitmapImg.BeginInit();
            bitmapImg.UriSource = new Uri("/BtnMgr;component/Resources/help_icon_48x48.png", UriKind.Relative);
            bitmapImg.EndInit();
            Image_Icon.Source = bitmapImg;

            Image_Setting.Source = null;
            Image_Alart.Source = null;
        }

        private void Button_Help_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Image_Icon.Source = null;
            Image_Setting.Source = null;
            Image_Alart.Source = null;
        }
    }
}
