/*
 * Drives a scanner settings window. It loads device capabilities and saved choices from an INI
 * file, fills the WPF controls, and keeps dependent controls consistent as the user changes them.
 * On flatbed it redraws a preview image with brightness, contrast or a black-and-white threshold.
 * The bWinLoadFinished flag keeps the SelectionChanged handlers idle until Window_Loaded has
 * filled the combos. Preview and Scan start a CSpiScan job on a pool thread; ScanImageReady
 * forwards each page report over the ScanningPipeTo client pipe and starts an ImageProPipeTo
 * server whose finish line re-enables the buttons.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Bitmap = System.Drawing.Bitmap;

namespace WpfPanel3
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Status codes that ScanImageReady compares bScanStatus against. SCANNEXT, SCANFIRST and
        /// SCANFINISH each send a ScannedReady message with their own two-digit code, and each
        /// starts the image-transfer server if none is running. SCANERROR only ends the job on the
        /// UI thread. SCANCANCEL has no branch there, so that value is ignored.
        /// </summary>
        private const int SCANERROR = 0;
        private const int SCANNEXT = 1;
        private const int SCANFINISH = 2;
        private const int SCANCANCEL = 3;
        private const int SCANFIRST = 4;

        /// <summary>
        /// Folders set in the constructor and Window_Loaded. File names are appended directly to
        /// m_strAppPath, so it must end in a separator. The save and temp folders live under
        /// LocalApplicationData, and their files are deleted at startup and again before each scan.
        /// </summary>
        internal string m_strAppPath;
        internal string m_strSavePath;
        internal string m_strTempPath;
        internal string m_strLocalAppData;
        internal string m_strLocalAppDataScannerDir;
        /// <summary>
        /// m_strRentelixIni first names the INI in the application folder. After Window_Loaded
        /// copies that file, it names the per-user copy instead. The two section names come from
        /// the CaseInfo section: one section holds saved choices and the other holds device
        /// capabilities.
        /// </summary>
        private string m_strRentelixIni;
        private string m_strRentelixIni_SettingSectionName;
        private string m_strRentelixIni_DSSectionName;
        private string m_strScanUILanguage;
        private string m_strScanUITitle;

        /// <summary>
        /// Device capabilities from the DS section. Each flag stays true unless the INI value is
        /// exactly FALSE. The comparison is case-sensitive, so false, or a missing key, leaves the
        /// feature on. bADFDuplex decides whether the source list has a Duplex entry, and
        /// bUltrasonic gates the multifeed checkbox.
        /// </summary>
        internal bool bADFDuplex = true;
        internal bool bUltrasonic = true;
        /// <summary>
        /// While Window_Loaded clears and refills the combos, bWinLoadFinished keeps the
        /// SelectionChanged handlers idle. It turns true just before the saved choices are
        /// selected, so that selection does run the handlers. OnClosing refuses to close while
        /// either of the two process flags below is false.
        /// </summary>
        internal bool bWinLoadFinished = false;
        internal bool bScanProcessFinished = true;
        internal bool bImageProcessFinished = true;

        // Rentelix.ini > DSSection
        private int m_nRentelixIni_SupportModeCount;
        /// <summary>
        /// Each raw string is a space-separated list from the INI, split into the matching array by
        /// ReadRentelixIni_DSSectionNameItem. The arrays are indexed with combo indices, so their
        /// order must match the order in which SetupUIControlContent fills each combo. Source
        /// entries are compared with Flatbed, ADF(Simplex) and ADF(Duplex), so they must use
        /// exactly those spellings.
        /// </summary>
        private string m_strRentelixIni_SupportMode;
        internal string[] m_strScanUI_ScanMode;
        private int m_nRentelixIni_SupportSourceCount;
        private string m_strRentelixIni_SupportSource;
        internal string[] m_strScanUI_ScanSource;
        internal int m_nRentelixIni_SupportSizeCount;
        private string m_strRentelixIni_SupportSize;
        internal string[] m_strScanUI_ScanSize;
        private int m_nRentelixIni_SupportResolutionCount;
        private string m_strRentelixIni_SupportResolution;
        internal string[] m_strScanUI_ScanResolution;
        /// <summary>
        /// Pre-scan geometry and file name from the DS section. A missing key reads as 0.
        /// Window_Loaded passes the DPI, width and height to the CScanSize constructor together
        /// with the preview control size.
        /// </summary>
        internal int m_nRentelixIni_PreScanDpi;
        internal int m_nRentelixIni_PreScanWidth;
        internal int m_nRentelixIni_PreScanHeight;
        internal string m_strRentelixIni_PreScanFile;
        // Rentelix.ini > SettingSection
        internal int m_nRentelixIni_SettingSection_ScanMode;
        /// <summary>
        /// Saved choices, one int per key of the settings section. A combo-backed field holds the
        /// selected combo index. A checkbox-backed field holds 0 or a nonzero on value.
        /// Window_Closed and btnScanDefault_Click write them back to the per-user INI under the
        /// same key names that ReadRentelixIni_SettingSectionNameItem reads.
        /// </summary>
        internal int m_nRentelixIni_SettingSection_ScanSource;
        internal int m_nRentelixIni_SettingSection_ScanSize;
        internal int m_nRentelixIni_SettingSection_ScanResolution; 
        internal int m_nRentelixIni_SettingSection_Orientation;
        internal int m_nRentelixIni_SettingSection_OriginalType;
        internal int m_nRentelixIni_SettingSection_ColorDropout;
        internal int m_nRentelixIni_SettingSection_Brightness;
        internal int m_nRentelixIni_SettingSection_Contrast;
        internal int m_nRentelixIni_SettingSection_AutoBrightnessContrast;
        internal int m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection;
        internal int m_nRentelixIni_SettingSection_StopScanWhenOverlap; 
        internal int m_nRentelixIni_SettingSection_BlankPageRemoval;
        internal int m_nRentelixIni_SettingSection_AutoDeSkew;
        internal int m_nRentelixIni_SettingSection_FileType;    
        internal int m_nRentelixIni_SettingSection_TextEnhanced;    
        internal int m_nRentelixIni_SettingSection_UnsharpMask;
        internal int m_nRentelixIni_SettingSection_Descreen;
        internal int m_nRentelixIni_SettingSection_PaperProtection;
        internal int m_nRentelixIni_SettingSection_PunchHoleRemoval;
        internal int m_nRentelixIni_SettingSection_ThickMedia;
        internal int m_nRentelixIni_SettingSection_AdvancedSetting; 
        /// <summary>
        /// Per-side output choices for the Custom mode, each 0 or 1. They are never read from the
        /// INI. SetupUIControlSetting and the scan-mode handler set the front ones to 1 when Custom
        /// is chosen and the back ones to 1 only for Duplex. Every other mode sets all six to 0.
        /// </summary>
        internal int m_nRentelixIni_SettingSection_FrontColor;
        internal int m_nRentelixIni_SettingSection_FrontGray;
        internal int m_nRentelixIni_SettingSection_FrontBnW;
        internal int m_nRentelixIni_SettingSection_BackColor;
        internal int m_nRentelixIni_SettingSection_BackGray;
        internal int m_nRentelixIni_SettingSection_BackBnW;
        internal int m_nRentelixIni_SettingSection_FilterThreshold; 

        internal int iPageAvailableCount = 0;
        /// <summary>
        /// Remembers the source index that SetupUIGroupControlContent handled last. A change from
        /// one ADF source to the other can then skip rebuilding the paper-size and resolution
        /// lists.
        /// </summary>
        internal int iPreviousSourceSelection = 0;

        /// <summary>
        /// ComboBox_Resolution_SelectionChanged sets one of these when the first resolution is
        /// chosen with size A5, A6, B5 or B6 (size indices 2 to 5). Any other resolution clears all
        /// four.
        /// </summary>
        internal bool bA4CropA5 = false;
        internal bool bA4CropA6 = false;
        internal bool bA4CropB5 = false;
        internal bool bA4CropB6 = false;

        /// <summary>
        /// Auto-crop background colour and thresholds from the AutoCrop section, handed to
        /// CScanSize.PrescanAutoCrop_SetBGInfo in Window_Loaded. The byte cast keeps only the low
        /// eight bits of the INI integer, so 256 becomes 0 and 300 becomes 44.
        /// </summary>
        internal byte m_nBgR;
        internal byte m_nBgG;
        internal byte m_nBgB;
        internal float m_fColorThreshold;
        internal float m_fGrayThreshold;
        // UI layout
        private int m_nImagePreviewCtrlW = 425;
        private int m_nImagePreviewCtrlH = 592;
        /// <summary>
        /// The preview control size above is passed to CScanSize together with the pre-scan
        /// geometry. m_ScanSize then turns a paper-size name into the crop rectangle that the
        /// preview window draws.
        /// </summary>
        internal CScanSize m_ScanSize;

        /// <summary>
        /// Created on the first Preview or Scan click and reused afterwards. CancelScanning and
        /// TerminateThread dereference it, so they rely on one of those clicks having happened.
        /// </summary>
        private CSpiScan mSpiScanObj = null;

        /// <summary>
        /// Client end of the ScanningPipeTo pipe. g_pipeThread fills these in once the connection
        /// succeeds, and the UI thread reads them. Until then they stay null, and ScanImageReady
        /// and Window_Closing check for null before writing.
        /// </summary>
        private System.IO.StreamWriter g_sw = null;
        private System.IO.Pipes.NamedPipeClientStream g_pipeStream = null;
        private Thread g_pipeThread = null;

        /// <summary>
        /// True from a Preview or Scan click until the image-transfer server reads its finish line
        /// or a SCANERROR arrives. Worker threads write it and the close handlers read it on the UI
        /// thread, hence volatile.
        /// </summary>
        private volatile Boolean m_isScanning = false;

        /// <summary>
        /// Thread running PipeServerStart. ScanImageReady starts a server only while this field is
        /// null. Only the Preview and Scan clicks and Window_Closed set it back to null, so a job
        /// starts at most one server.
        /// </summary>
        private Thread pipeServerThread = null;

        PanelScanApp.Localization local;
        /// <summary>
        /// Win32 profile functions used on the INI paths built here. GetPrivateProfileString writes
        /// at most size-1 characters plus a terminator into the buffer and falls back to def when
        /// the key is missing. GetPrivateProfileInt returns def for a missing key.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);

        /// <summary>
        /// Native device entry points. IsDeviceExist treats a nonzero result from ADF_Open as a
        /// present device, and the code here never reads ADF_Close's result.
        /// </summary>
        [DllImport("ADFSpi.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int ADF_Open();

        [DllImport("ADFSpi.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
        public static extern int ADF_Close();
        
        /// <summary>
        /// The pipe client thread starts first. The constructor then deletes the files directly
        /// inside the save and temp folders, keeping any subfolders, and places the window at the
        /// top-left corner. An exception is only logged, so every step after the failing one is
        /// skipped and those fields keep their defaults.
        /// </summary>
        public MainWindow()
        {
            Debug.WriteLine("NewScanUI MainWindow > Enter");

            try
            {
                InitializeComponent();

                // Connect waits up to 60 seconds for the ScanningPipeTo server, so PipeClientStart
                // runs on its own thread. If that wait times out, it closes this window.
                g_pipeThread = new Thread(PipeClientStart);
                g_pipeThread.Start();

                bWinLoadFinished = false;

                m_strAppPath = System.AppDomain.CurrentDomain.BaseDirectory.ToString();
                
                // Deleting a locked file throws. The outer catch then logs it, and the rest of the
                // constructor is skipped, including the INI path and the window position.
                m_strSavePath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\ADFScanner\";
                if (!Directory.Exists(m_strSavePath))
                {
                    Directory.CreateDirectory(m_strSavePath);
                } else
                {
                    DirectoryInfo di = new DirectoryInfo(m_strSavePath);
                    foreach (FileInfo file in di.GetFiles())
                    {
                        file.Delete();
                    }
                }
                m_strTempPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\ADFtemp\";
                if (!Directory.Exists(m_strTempPath))
                {
                    Directory.CreateDirectory(m_strTempPath);
                }
                else
                {
                    DirectoryInfo di = new DirectoryInfo(m_strTempPath);
                    foreach (FileInfo file in di.GetFiles())
                    {
                        file.Delete();
                    }
                }
                m_strLocalAppData = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

                // Points at the application-folder Rentelix.ini. Window_Loaded reads CaseInfo from
                // it and then switches to the per-user copy.
                m_strRentelixIni = m_strAppPath + @"Rentelix.ini";
                // Starts false, so the first mouse-up after load does not redraw the preview.
                sliderValueChanged = false;

                // A Manual startup location makes the Left and Top set here take effect.
                // winOnMoving then places the preview window relative to this position.
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.Left = 0;
                this.Top = 0;

            } catch ( Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            
            Debug.WriteLine("NewScanUI MainWindow < End");
        }

        /// <summary>
        /// Creates the Localization object that every label and message in this window uses, then
        /// labels the Close and Reset buttons. Window_Loaded calls this before any other control
        /// text is set.
        /// </summary>
        private void UpdateLocalizeUI()
        {
            // Localization
            local = new PanelScanApp.Localization();
            imgExitScan.Content = local.GetString("strClose");
            btnReset.Content = local.GetString("strReset");
        }

        /// <summary>
        /// Returns the UITitle read in Window_Loaded, or null before that method has run.
        /// </summary>
        public string getUiTitle()
        {
            return m_strScanUITitle;
        }

        /// <summary>
        /// Loads in a fixed order: section names from the application INI, then the per-user copy,
        /// capabilities and auto-crop data from that copy, CScanSize, combo contents, and finally
        /// saved choices. Later steps depend on the arrays and section names read early. Any
        /// exception therefore disables Preview and Scan and leaves OnClosing unattached.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("NewScanUI Window_Loaded > Enter");

            try
            {
                int nChar = 0;
                // One 255-character buffer is reused for every read. Each call overwrites it, so
                // each value is copied out with ToString before the next read.
                StringBuilder pbuffer = new StringBuilder(255);
                Console.WriteLine("Window_Loaded");
                // These first reads use the application-folder Rentelix.ini set in the
                // constructor. The section names found here are then used against the per-user
                // copy.
                nChar = GetPrivateProfileString("CaseInfo", "SettingSectionName", "", pbuffer, 255, m_strRentelixIni);
                m_strRentelixIni_SettingSectionName = pbuffer.ToString();
                nChar = GetPrivateProfileString("CaseInfo", "DSSectionName", "", pbuffer, 255, m_strRentelixIni);
                m_strRentelixIni_DSSectionName = pbuffer.ToString();
                nChar = GetPrivateProfileString(m_strRentelixIni_DSSectionName, "Language", "", pbuffer, 255, m_strRentelixIni);
                m_strScanUILanguage = pbuffer.ToString();
                nChar = GetPrivateProfileString(m_strRentelixIni_DSSectionName, "UITitle", "", pbuffer, 255, m_strRentelixIni);
                m_strScanUITitle = pbuffer.ToString();
                nChar = GetPrivateProfileString(m_strRentelixIni_DSSectionName, "ADFDuplex", "", pbuffer, 255, m_strRentelixIni);
                string strADFDuplex = pbuffer.ToString();
                if (0 == String.Compare(strADFDuplex, "FALSE"))
                    bADFDuplex = false;

                nChar = GetPrivateProfileString(m_strRentelixIni_DSSectionName, "Ultrasonic", "", pbuffer, 255, m_strRentelixIni);
                string strUltrasonic = pbuffer.ToString();
                if (0 == String.Compare(strUltrasonic, "FALSE"))
                    bUltrasonic = false;
                Console.WriteLine("bUltrasonic is {0}", bUltrasonic);

                this.Title = m_strScanUITitle;
                // This window's own handlers read Prescan.scanUI to reach the source array. It
                // must therefore be set before SetupUIControlContent runs, because that method
                // ends in SetupUIGroupControlContent.
                Prescan.scanUI = this;

                // The Localization object created here is used by SetupUIControlContent below, so
                // this call has to come first.
                UpdateLocalizeUI();

                m_strLocalAppDataScannerDir = m_strLocalAppData + @"\" + m_strScanUITitle;
                Boolean bDirExist = Directory.Exists(m_strLocalAppDataScannerDir);
                // The per-user folder is named after UITitle. Rentelix.ini is copied only when
                // missing, so saved choices survive restarts, while the image file is overwritten
                // on every load.
                if (!bDirExist)
                {
                    Directory.CreateDirectory(m_strLocalAppDataScannerDir);
                    File.Copy(m_strAppPath + @"Rentelix.ini", m_strLocalAppDataScannerDir + @"\Rentelix.ini");
                    File.Copy(m_strAppPath + @"TELVOTRO0000.jpg", m_strLocalAppDataScannerDir + @"\TELVOTRO0000.jpg");
                } else {
                    Boolean bFileExist = File.Exists(m_strLocalAppDataScannerDir + @"\Rentelix.ini");
                    if (!bFileExist) File.Copy(m_strAppPath + @"Rentelix.ini", m_strLocalAppDataScannerDir + @"\Rentelix.ini");
                    bFileExist = File.Exists(m_strLocalAppDataScannerDir + @"\TELVOTRO0000.jpg");
                    if (!bFileExist) File.Copy(m_strAppPath + @"TELVOTRO0000.jpg", m_strLocalAppDataScannerDir + @"\TELVOTRO0000.jpg");
                }
                
                // 覆蓋最新初始化的DS專屬影像
                m_strRentelixIni = m_strLocalAppDataScannerDir + @"\Rentelix.ini";
                // From the assignment above onwards, every settings read and write goes to the
                // per-user Rentelix.ini.
                File.Copy(m_strAppPath + @"TELVOTRO0000.jpg", m_strLocalAppDataScannerDir + @"\TELVOTRO0000.jpg", true);
                
                // From here on all reads use the per-user copy. SetupUIControlContent sizes the
                // resolution combo from the count read here, so this call must precede it.
                ReadRentelixIni_DSSectionNameItem();
                ReadRentelixIni_AutoCropNameItem();

                iPreviousSourceSelection = 0;

                // CScanSize is built before the combos are filled.
                // ComboBox_ScanSize_SelectionChanged later uses it to crop the preview.
                m_ScanSize = new CScanSize(m_nRentelixIni_PreScanDpi, m_nRentelixIni_PreScanWidth, m_nRentelixIni_PreScanHeight,
                                                                        m_nImagePreviewCtrlW, m_nImagePreviewCtrlH);
                m_ScanSize.PrescanAutoCrop_SetBGInfo(m_nBgR, m_nBgG, m_nBgB, m_fColorThreshold, m_fGrayThreshold);
                
                // Runs while bWinLoadFinished is still false, so clearing and refilling the combos
                // does not trigger the SelectionChanged handlers.
                SetupUIControlContent();
                
                // Maps the stored mode to the preview's own numbering: Color 2, Gray 1, BnW 0; any
                // other mode keeps 2. At this point the field holds the Color value that
                // SetupUIControlContent just set, not the saved one.
                if ( Prescan.previewUI != null)
                {
                    int nScanMode = 2;                 
                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Color) // Color
                        nScanMode = 2;  // Color
                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Grayscale) // Gray
                        nScanMode = 1;  // Gray
                    if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_BlackWhite) // BnW
                        nScanMode = 0;  // BnW
                    Prescan.previewUI.DisplayPreviewImageByScanMode(nScanMode);
                }
                this.Focus();

                // From here on the SelectionChanged handlers act. SetupUIControlSetting relies on
                // that: each SelectedIndex it assigns that changes the selection runs the matching
                // handler and applies its side effects.
                bWinLoadFinished = true;
                Console.WriteLine("bWinLoadFinished = true");

                ReadRentelixIni_SettingSectionNameItem();
                SetupUIControlSetting();
                // OnClosing is attached only after a successful load, so a failed load leaves it
                // off.
                Closing += OnClosing;
                Debug.WriteLine("NewScanUI Window_Loaded < End");
            } catch ( Exception ex)
            {
                Button_Preview.IsEnabled = false;
                Button_Scan.IsEnabled = false;
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }
        
        /// <summary>
        /// Both slider ValueChanged handlers set this, and slider_MouseUp clears it. A mouse-up
        /// therefore redraws only after a real value change.
        /// </summary>
        public bool sliderValueChanged { get; set; }
        /// <summary>
        /// Redraws a flatbed, non-BnW preview once when a slider drag ends. It uses the stored
        /// contrast and brightness rather than the raw slider positions. e.Handled stops further
        /// routing of the mouse-up.
        /// </summary>
        private void slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sliderValueChanged == true)
            {
                sliderValueChanged = false;
                e.Handled = true;
                // As in the slider handlers, only a flatbed preview is redrawn, and BnW keeps the
                // threshold preview they drew.
                if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] != "Flatbed" || this.ComboBox_ScanMode.SelectedIndex == 2)
                    return;

                System.Drawing.Bitmap bitmap = this.GetPreviewImage();
                if (bitmap == null)
                    return;
                // Gamma 1 leaves pixel values unchanged before brightness and contrast are
                // applied.
                System.Drawing.Bitmap bmTemp = SetBrightnessAndContrast( bitmap ,
                    m_nRentelixIni_SettingSection_Contrast, m_nRentelixIni_SettingSection_Brightness, 1);
                Prescan.previewUI.Image_Preview.Source = CreateBitmapSourceFromBitmap(bmTemp);
            }
        }

        /// <summary>
        /// Cancels closing while either process flag reports work in progress. Window_Closing
        /// applies its own separate check of m_isScanning.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            Console.WriteLine("OnClosing = true");
            if ( (bImageProcessFinished == false) || (bScanProcessFinished == false) )
            {
                Console.WriteLine("Scanner is busy now!!!");
                e.Cancel = true;
            }
        }
        /// <summary>
        /// Splits each space-separated list into exactly Count entries. For Color Gray BnW with
        /// count 3: Color, then Gray, then BnW, which has no space and is taken whole. With count 4
        /// the fourth slot repeats BnW; with count 2 BnW is dropped. If the remaining text starts
        /// with a space, that slot and every later one stay null. A missing count gives an empty
        /// array.
        /// </summary>
        private void ReadRentelixIni_DSSectionNameItem()
        {
            int nChar = 0;
            int index;
            StringBuilder pbuffer = new StringBuilder(255);
            m_nRentelixIni_SupportModeCount = GetPrivateProfileInt(m_strRentelixIni_DSSectionName, "SupportModeCount", 0, m_strRentelixIni);
            nChar = GetPrivateProfileString(m_strRentelixIni_DSSectionName, "SupportMode", "", pbuffer, 255, m_strRentelixIni);
            m_strRentelixIni_SupportMode = pbuffer.ToString(); // "Color Gray BnW"
            m_strScanUI_ScanMode = new string[m_nRentelixIni_SupportModeCount];
            string szToken = m_strRentelixIni_SupportMode;
            for (index = 0; index < m_nRentelixIni_SupportModeCount; index++)
            {
                int indexSpace = szToken.IndexOf(" ");
                if (indexSpace > 0)
                {
                    m_strScanUI_ScanMode[index] = szToken.Substring(0, indexSpace);
                    szToken = szToken.Substring(indexSpace + 1);
                }

                if (indexSpace == -1)
                {
                    if (szToken.Length > 0)
                    {
                        m_strScanUI_ScanMode[index] = szToken;
                    }
                }
            }

            m_nRentelixIni_SupportSourceCount = GetPrivateProfileInt(m_strRentelixIni_DSSectionName, "SupportSourceCount", 0, m_strRentelixIni);
            nChar = GetPrivateProfileString(m_strRentelixIni_DSSectionName, "SupportSource", "", pbuffer, 255, m_strRentelixIni);
            m_strRentelixIni_SupportSource = pbuffer.ToString();
            m_strScanUI_ScanSource = new string[m_nRentelixIni_SupportSourceCount];
            szToken = m_strRentelixIni_SupportSource;
            for (index = 0; index < m_nRentelixIni_SupportSourceCount; index++)
            {
                int indexSpace = szToken.IndexOf(" ");
                if (indexSpace > 0)
                {
                    m_strScanUI_ScanSource[index] = szToken.Substring(0, indexSpace);
                    szToken = szToken.Substring(indexSpace + 1);
                }

                if (indexSpace == -1)
                {
                    if (szToken.Length > 0)
                    {
                        m_strScanUI_ScanSource[index] = szToken;
                    }
                }
            }

            // Paper names come from the fixed SupportSize section, not the DS section.
            // ComboBox_ScanSize_SelectionChanged indexes this array with the combo index, so its
            // order has to follow the nine size entries added by SetupUIControlContent.
            m_nRentelixIni_SupportSizeCount = GetPrivateProfileInt("SupportSize", "Count", 0, m_strRentelixIni);
            nChar = GetPrivateProfileString("SupportSize", "PaperName", "", pbuffer, 255, m_strRentelixIni);
            m_strRentelixIni_SupportSize = pbuffer.ToString();
            m_strScanUI_ScanSize = new string[m_nRentelixIni_SupportSizeCount];
            szToken = m_strRentelixIni_SupportSize;
            for (index = 0; index < m_nRentelixIni_SupportSizeCount; index++)
            {
                int indexSpace = szToken.IndexOf(" ");
                if (indexSpace > 0)
                {
                    m_strScanUI_ScanSize[index] = szToken.Substring(0, indexSpace);
                    szToken = szToken.Substring(indexSpace + 1);
                }

                if (indexSpace == -1)
                {
                    if (szToken.Length > 0)
                    {
                        m_strScanUI_ScanSize[index] = szToken;
                    }
                }
            }

            // One resolution combo item is built per entry, so SupportResCount sets how many items
            // exist. The source handlers read item 4 directly, so at least five entries are
            // needed.
            m_nRentelixIni_SupportResolutionCount = GetPrivateProfileInt(m_strRentelixIni_DSSectionName, "SupportResCount", 0, m_strRentelixIni);
            nChar = GetPrivateProfileString(m_strRentelixIni_DSSectionName, "SupportRes", "", pbuffer, 255, m_strRentelixIni);
            m_strRentelixIni_SupportResolution = pbuffer.ToString();
            m_strScanUI_ScanResolution = new string[m_nRentelixIni_SupportResolutionCount];
            szToken = m_strRentelixIni_SupportResolution;
            for (index = 0; index < m_nRentelixIni_SupportResolutionCount; index++)
            {
                int indexSpace = szToken.IndexOf(" ");
                if (indexSpace > 0)
                {
                    m_strScanUI_ScanResolution[index] = szToken.Substring(0, indexSpace);
                    szToken = szToken.Substring(indexSpace + 1);
                }

                if (indexSpace == -1)
                {
                    if (szToken.Length > 0)
                    {
                        m_strScanUI_ScanResolution[index] = szToken;
                    }
                }
            }

            m_nRentelixIni_PreScanDpi = GetPrivateProfileInt(m_strRentelixIni_DSSectionName, "PreScanDpi", 0, m_strRentelixIni);
            m_nRentelixIni_PreScanWidth = GetPrivateProfileInt(m_strRentelixIni_DSSectionName, "PreScanWidth", 0, m_strRentelixIni);
            m_nRentelixIni_PreScanHeight = GetPrivateProfileInt(m_strRentelixIni_DSSectionName, "PreScanHeight", 0, m_strRentelixIni);
            nChar = GetPrivateProfileString(m_strRentelixIni_DSSectionName, "PreScanFile", "", pbuffer, 255, m_strRentelixIni);
            m_strRentelixIni_PreScanFile = pbuffer.ToString(); 
        }

        /// <summary>
        /// Reads the background colour and the two float thresholds. The thresholds are parsed with
        /// the invariant culture, so 0.15 reads the same under any locale. Text that does not parse
        /// throws, and Window_Loaded's catch then disables Preview and Scan.
        /// </summary>
        private void ReadRentelixIni_AutoCropNameItem()
        {
            int nChar = 0;
            StringBuilder pbuffer = new StringBuilder(255);

            // [AutoCrop]
            m_nBgR = (byte)GetPrivateProfileInt("AutoCrop", "BgR", 0, m_strRentelixIni);
            m_nBgG = (byte)GetPrivateProfileInt("AutoCrop", "BgG", 0, m_strRentelixIni);
            m_nBgB = (byte)GetPrivateProfileInt("AutoCrop", "BgB", 0, m_strRentelixIni);
            nChar = GetPrivateProfileString("AutoCrop", "ColorThreshold", "", pbuffer, 255, m_strRentelixIni);
            var strColorThreshold = pbuffer.ToString();
            m_fColorThreshold = float.Parse(strColorThreshold, System.Globalization.CultureInfo.InvariantCulture);
            nChar = GetPrivateProfileString("AutoCrop", "GrayThreshold", "", pbuffer, 255, m_strRentelixIni);
            var strGrayThreshold = pbuffer.ToString();
            m_fGrayThreshold = float.Parse(strGrayThreshold, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Loads saved choices from the settings section. A missing ScanMode reads as 1 and every
        /// other missing key as 0. Values are taken as stored, without checking them against the
        /// number of combo items.
        /// </summary>
        private void ReadRentelixIni_SettingSectionNameItem()
        {
            Debug.WriteLine("ReadRentelixIni_SettingSectionNameItem..");
            m_nRentelixIni_SettingSection_ScanMode = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "ScanMode", 1, m_strRentelixIni);
            m_nRentelixIni_SettingSection_ScanSource = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "ScanSource", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_ScanSize = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "ScanSize", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_ScanResolution = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "ScanRes", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_Orientation = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "Orientation", 0, m_strRentelixIni); 
            m_nRentelixIni_SettingSection_OriginalType = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "OriginalType", 0, m_strRentelixIni); 
            m_nRentelixIni_SettingSection_ColorDropout = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "ColorDropout", 0, m_strRentelixIni); 
            m_nRentelixIni_SettingSection_Brightness = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "Brightness", 0, m_strRentelixIni); 
            m_nRentelixIni_SettingSection_Contrast = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "Contrast", 0, m_strRentelixIni); 
            m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "UltrasonicMultiFeedDetection", 0, m_strRentelixIni); 
            m_nRentelixIni_SettingSection_StopScanWhenOverlap = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "StopScanWhenOverlap", 0, m_strRentelixIni); 
            m_nRentelixIni_SettingSection_BlankPageRemoval = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "BlankPageRemoval", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_AutoDeSkew = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "AutoDeSkew", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_TextEnhanced = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "TextEnhanced", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_UnsharpMask = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "UnsharpMask", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_Descreen = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "Descreen", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_PaperProtection = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "PaperProtection", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_PunchHoleRemoval = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "PunchHoleRemoval", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_ThickMedia = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "ThickMediaMode", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_AdvancedSetting = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "AdvancedSetting", 0, m_strRentelixIni);
            m_nRentelixIni_SettingSection_FilterThreshold = GetPrivateProfileInt(m_strRentelixIni_SettingSectionName, "FilterThreshold", 0, m_strRentelixIni);
            
            // With ultrasonic hardware present but detection off, stop-on-overlap is forced off as
            // well.
            if ((bUltrasonic == true) && (m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection == 0))
            {
                m_nRentelixIni_SettingSection_StopScanWhenOverlap = 0;
            }
         }

        /// <summary>
        /// Fills every combo in a fixed order that the handlers index by number, and resets the
        /// matching fields to 0. Callers must run ReadRentelixIni_SettingSectionNameItem afterwards
        /// to restore saved values.
        /// </summary>
        private void SetupUIControlContent()
        {
            Debug.WriteLine("SetupUIControlContent..");
            // Scan source
            Label_ScanSource.Content = local.GetString("strScanSource");
            ComboBox_ScanSource.Items.Clear();
            string[] arrScanSource;
            // With duplex the list is Simplex, Duplex, Flatbed; without it, Simplex, Flatbed. The
            // INI source array is read at the same positions, so its order must match whichever
            // list is built here.
            if ( bADFDuplex == true)
            {
                arrScanSource = new string[3] { local.GetString("strSimplex"), local.GetString("strDuplex"), local.GetString("strFlatbed") };
            }
            else
            {
                arrScanSource = new string[2] { local.GetString("strSimplex"), local.GetString("strFlatbed") };
            }
            for (int i = 0; i < arrScanSource.Length; i++)
            {
                // new item
                ComboBoxItem newItem = new ComboBoxItem();
                // item's label
                newItem.Content = arrScanSource[i];
                newItem.IsEnabled = true;
                //add new item
                ComboBox_ScanSource.Items.Add(newItem);
            }
            m_nRentelixIni_SettingSection_ScanSource = 0;

            // Scan mode
            Label_ScanMode.Content = local.GetString("strScanMode");
            ComboBox_ScanMode.Items.Clear();
            // Other code relies on this order. Handlers test SelectedIndex 2 for BnW and 3 for
            // Custom. The stored index is also compared with UISettingIniScanMode values, so those
            // enum values must match these positions.
            string[] arrScanMode = new string[4] { local.GetString("strColor"), local.GetString("strGray"), local.GetString("strLineart"), local.GetString("strMultiColorOutput") };
            for (int i = 0; i < arrScanMode.Length; i++)
            {
                // new item
                ComboBoxItem newItem = new ComboBoxItem();
                // item's label
                newItem.Content = arrScanMode[i];
                newItem.IsEnabled = true;
                //add new item
                ComboBox_ScanMode.Items.Add(newItem);
            }
            m_nRentelixIni_SettingSection_ScanMode = (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Color;

            // Paper size
            Label_ScanSize.Content = local.GetString("strScanSize");
            ComboBox_ScanSize.Items.Clear();
            // Nine sizes in a fixed order. Indices 2 to 5 are the A5, A6, B5 and B6 entries that
            // the resolution handler checks. Indices 7 and 8 are hidden for flatbed, and index 8,
            // the long sheet, is also hidden at higher ADF resolutions.
            string[] arrPaperSize = new string[9] { local.GetString("strSizeAuto"), local.GetString("strSizeA4"), local.GetString("strSizeA5"), local.GetString("strSizeA6"),
                                                    local.GetString("strSizeB5"), local.GetString("strSizeB6"), local.GetString("strSizeLetter"), local.GetString("strSizeLegal"), local.GetString("strSizeLongSheet") };
            for (int i = 0; i < arrPaperSize.Length; i++)
            {
                // new item
                ComboBoxItem newItem = new ComboBoxItem();
                // item's label
                newItem.Content = arrPaperSize[i];
                newItem.IsEnabled = true;
                //add new item
                ComboBox_ScanSize.Items.Add(newItem);
            }
            m_nRentelixIni_SettingSection_ScanSize = 0; // Auto

            // Scan resolution
            Label_Resolution.Content = local.GetString("strScanResolution");
            ComboBox_Resolution.Items.Clear();
            for (int i = 0; i < m_nRentelixIni_SupportResolutionCount; i++)
            {
                // new item
                ComboBoxItem newItem = new ComboBoxItem();
                // item's label
                string szString = string.Format("{0:G} dpi", m_strScanUI_ScanResolution[i]);
                newItem.Content = szString;
                newItem.IsEnabled = true;
                //add new item
                ComboBox_Resolution.Items.Add(newItem);
            }
            m_nRentelixIni_SettingSection_ScanResolution = 0;

            // Page Orientation
            Label_Orientation.Content = local.GetString("strRotation");
            ComboBox_Orientation.Items.Clear();
            // Entry 4, text orientation detection, is hidden by the resolution handler at the
            // first resolution.
            string[] arrOrientation = new string[5] { local.GetString("strNone"), local.GetString("strRotation90CW"), local.GetString("strRotation90CCW"), local.GetString("strRotation180"), local.GetString("strTextOrientationDetection") };
            for (int i = 0; i < arrOrientation.Length; i++)
            {
                // new item
                ComboBoxItem newItem = new ComboBoxItem();
                // item's label
                newItem.Content = arrOrientation[i];
                newItem.IsEnabled = true;
                //add new item
                ComboBox_Orientation.Items.Add(newItem);
            }
            m_nRentelixIni_SettingSection_Orientation = 0; // None

            // Source Document Type
            Label_DocType.Content = local.GetString("strOriginalType");
            ComboBox_DocType.Items.Clear();
            // The source handler assigns OriginalImageType values directly as SelectedIndex. The
            // enum's LineArt and Photo must therefore equal the Text and Photo positions here.
            string[] arrDocType = new string[3] { local.GetString("strText"), local.GetString("strPhoto"), local.GetString("strTextPhoto")};
            for (int i = 0; i < arrDocType.Length; i++)
            {
                // new item
                ComboBoxItem newItem = new ComboBoxItem();
                // item's label
                newItem.Content = arrDocType[i];
                newItem.IsEnabled = true;
                //add new item
                ComboBox_DocType.Items.Add(newItem);
            }
            m_nRentelixIni_SettingSection_OriginalType = (int)PanelScanApp.Module.OriginalImageType.LineArt; // Text

            // Background Color Dropout
            Label_ColorDropout.Content = local.GetString("strColorDropout");
            ComboBox_ColorDropout.Items.Clear();
            // Entry 0 is no dropout. ComboBox_ColorDropout_SelectionChanged uses index 0 to switch
            // the filter-threshold controls off.
            string[] arrColorDropout = new string[4] { local.GetString("strNone"), local.GetString("strColorRed"), local.GetString("strColorGreen"), local.GetString("strColorBlue") };
            for (int i = 0; i < arrColorDropout.Length; i++)
            {
                // new item
                ComboBoxItem newItem = new ComboBoxItem();
                // item's label
                newItem.Content = arrColorDropout[i];
                newItem.IsEnabled = true;
                //add new item
                ComboBox_ColorDropout.Items.Add(newItem);
            }
            m_nRentelixIni_SettingSection_ColorDropout = (int)PanelScanApp.Module.UIDropoutColor.None;
            Console.WriteLine("SetupUIControlContent Initialize.");

            // The source field was reset to 0 above, so SetupUIGroupControlContent always sees
            // source index 0 on this path.
            SetupUIGroupControlContent();
        }

        /// <summary>
        /// Labels the checkboxes and group boxes, then adapts the page to the current source. For
        /// Flatbed it hides the last two paper sizes, shows the higher resolutions, and opens or
        /// activates the preview window. For an ADF source it does the reverse and closes the
        /// preview. When the previous source was also ADF, it returns before those list changes.
        /// </summary>
        private void SetupUIGroupControlContent()
        {
            Debug.WriteLine("SetupUIGroupControlContent.." );
            CheckBox_UltrasonicMultiFeedDetection.Content = local.GetString("strStopScanning");
            CheckBox_UltrasonicMultiFeedDetection.Visibility = System.Windows.Visibility.Visible;
            // The multifeed box is ticked whenever ultrasonic hardware is present and thick media
            // is off, whatever detection value was saved. SetupUIControlSetting later sets the
            // tick from the saved value.
            if ((bUltrasonic == true) && (m_nRentelixIni_SettingSection_ThickMedia == 0))
            {
                CheckBox_UltrasonicMultiFeedDetection.IsChecked = true;
                CheckBox_UltrasonicMultiFeedDetection.IsEnabled = true;
                CheckBox_UltrasonicMultiFeedDetection.Foreground = System.Windows.Media.Brushes.Black;
            } else
            {
                CheckBox_UltrasonicMultiFeedDetection.IsChecked = false;
                CheckBox_UltrasonicMultiFeedDetection.IsEnabled = false;
                CheckBox_UltrasonicMultiFeedDetection.Foreground = System.Windows.Media.Brushes.LightGray;
            }
            
            CheckBox_BlankPageRemoval.Content = local.GetString("strRemoveBlankPage"); 
            CheckBox_BlankPageRemoval.Visibility = System.Windows.Visibility.Visible;
            CheckBox_AutoDeSkew.Content = local.GetString("strDeskew");
            CheckBox_AutoDeSkew.Visibility = System.Windows.Visibility.Visible;
            CheckBox_TextEnhanced.Content = local.GetString("strTextEnhanced"); 
            CheckBox_TextEnhanced.Visibility = System.Windows.Visibility.Visible;
            CheckBox_Descreen.Content = local.GetString("strDescreen"); 
            CheckBox_Descreen.Visibility = System.Windows.Visibility.Visible;
            CheckBox_UnsharpMask.Content = local.GetString("strUnsharpMask"); 
            CheckBox_UnsharpMask.Visibility = System.Windows.Visibility.Visible;
            CheckBox_PunchHoleRemoval.Content = local.GetString("strPunchHolesRemoval"); 
            CheckBox_PunchHoleRemoval.Visibility = System.Windows.Visibility.Visible;
            CheckBox_ThickMedia.Content = local.GetString("strThickMedia"); 
            CheckBox_ThickMedia.Visibility = System.Windows.Visibility.Visible;

            if (m_nRentelixIni_SettingSection_BlankPageRemoval == 0)
                CheckBox_BlankPageRemoval.IsChecked = false;
            else
                CheckBox_BlankPageRemoval.IsChecked = true;

            // A fixed paper size forces auto-deskew off and greys the checkbox out. Only Auto size
            // shows the saved deskew value and leaves the box usable.
            if (m_nRentelixIni_SettingSection_ScanSize != 0)  // Not Auto size
            {
                m_nRentelixIni_SettingSection_AutoDeSkew = 0;
                if (m_nRentelixIni_SettingSection_AutoDeSkew == 0)
                    CheckBox_AutoDeSkew.IsChecked = false;
                else
                    CheckBox_AutoDeSkew.IsChecked = true;

                CheckBox_AutoDeSkew.IsEnabled = false;
                CheckBox_AutoDeSkew.Foreground = System.Windows.Media.Brushes.LightGray;
            } else
            {
                if (m_nRentelixIni_SettingSection_AutoDeSkew == 0)
                    CheckBox_AutoDeSkew.IsChecked = false;
                else
                    CheckBox_AutoDeSkew.IsChecked = true;

                CheckBox_AutoDeSkew.IsEnabled = true;
                CheckBox_AutoDeSkew.Foreground = System.Windows.Media.Brushes.Black;
            }

            Button_Scan.Content = local.GetString("strScan");
            btnScanDefault.Content = local.GetString("strDefault");
            imgExitScan.Content = local.GetString("strClose");
            GroupBox_Detection.Header = local.GetString("strDetection");
            GroupBox_PageSettings.Header = local.GetString("strPageSetting");
            GroupBox_ImprovementSettings.Header = local.GetString("strImprovementAndSetting");
            Label_FilterThreshold.Content = local.GetString("strFilterThreshold");
            CheckBox_AdvancedSetting.Content = local.GetString("strAdvanced");
            TextBox_Max.Text = local.GetString("strMaximum");
            TextBox_Min.Text = local.GetString("strMinimum");
            Label_BackSide.Content = local.GetString("strRearSide");
            Label_FrontSide.Content = local.GetString("strFrontSide");
            CheckBox_FrontColor.Content = local.GetString("strColor");
            CheckBox_FrontGray.Content = local.GetString("strGray");
            CheckBox_FrontBnW.Content = local.GetString("strLineart");
            CheckBox_BackColor.Content = local.GetString("strColor");
            CheckBox_BackBnW.Content = local.GetString("strLineart");
            CheckBox_BackGray.Content = local.GetString("strGray");

            Group_Item.Header = local.GetString("strBrightness") + " / " + local.GetString("strContrast");
            Label_Brightness.Content = local.GetString("strBrightness");
            Label_Brightness.Visibility = System.Windows.Visibility.Visible;
            // Assigning the slider values runs their ValueChanged handlers. Those handlers round
            // the values back into the same fields and may redraw a flatbed preview.
            Slider_Brightness.Value = m_nRentelixIni_SettingSection_Brightness;
            Slider_Brightness.Visibility = System.Windows.Visibility.Visible;
            TextBlock_Brightness.Text = m_nRentelixIni_SettingSection_Brightness.ToString();
            TextBlock_Brightness.Visibility = System.Windows.Visibility.Visible;

            Label_Contrast.Content = local.GetString("strContrast"); 
            Label_Contrast.Visibility = System.Windows.Visibility.Visible;
            Slider_Contrast.Value = m_nRentelixIni_SettingSection_Contrast;
            Slider_Contrast.Visibility = System.Windows.Visibility.Visible;
            TextBlock_Contrast.Text = m_nRentelixIni_SettingSection_Contrast.ToString();
            TextBlock_Contrast.Visibility = System.Windows.Visibility.Visible;

            // The combo index reads the INI source array, so the array needs at least as many
            // entries as the source list built in SetupUIControlContent.
            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
            {  // Flatbed
                
                iPreviousSourceSelection = m_nRentelixIni_SettingSection_ScanSource;
                Button_Preview.Content = local.GetString("strPreview");
                Button_Preview.Visibility = System.Windows.Visibility.Visible;
                // paper size landscape / auto
                for (int i = 7; i < ComboBox_ScanSize.Items.Count; i++)
                {
                    ComboBoxItem comboBoxItem = ComboBox_ScanSize.Items[i] as ComboBoxItem;
                    comboBoxItem.IsEnabled = false;
                    comboBoxItem.Visibility = System.Windows.Visibility.Collapsed;
                }
                // Items 7 and 8 are hidden and disabled for flatbed, and the stored size falls
                // back to Auto. The size combo's own selection is not changed here.
                m_nRentelixIni_SettingSection_ScanSize = 0;
                // show custom scan resolution
                ComboBoxItem cbItem = ComboBox_Resolution.Items[4] as ComboBoxItem;
                // Resolutions from index 4 upward are shown only for flatbed; the ADF branch
                // collapses them again.
                cbItem.IsEnabled = true;
                cbItem.Visibility = System.Windows.Visibility.Visible;
                if ( m_nRentelixIni_SupportResolutionCount > 5)
                {
                    for (int i = 5; i < m_nRentelixIni_SupportResolutionCount; i++)
                    {
                        cbItem = ComboBox_Resolution.Items[i] as ComboBoxItem;
                        cbItem.IsEnabled = true;
                        cbItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                // show prescan normal focus
                if (Prescan.previewUI == null)
                {
                    // Flatbed needs the preview window, so it is created and registered in
                    // Prescan.previewUI if missing, or brought forward if it already exists.
                    PreviewUI previewUI = new PreviewUI();
                    previewUI.Show();
                    Prescan.previewUI = previewUI;
                    Prescan.previewUI.Activate();
                }
                else
                {
                    Prescan.previewUI.Activate();
                }
 
            }
            else if ((Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Simplex)") ||
                     (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Duplex)") )
            {  // ADF Simplex / Duplex
                // A move between Simplex and Duplex needs none of the list or preview changes
                // below, so only the remembered index is updated.
                if ((Prescan.scanUI.m_strScanUI_ScanSource[iPreviousSourceSelection] == "ADF(Simplex)") ||
                    (Prescan.scanUI.m_strScanUI_ScanSource[iPreviousSourceSelection] == "ADF(Duplex)"))
                {
                    iPreviousSourceSelection = m_nRentelixIni_SettingSection_ScanSource;
                    return;
                }
                iPreviousSourceSelection = m_nRentelixIni_SettingSection_ScanSource;

                Button_Preview.Content = local.GetString("strPreview");     
                Button_Preview.Visibility = System.Windows.Visibility.Hidden;

                // paper size landscape / auto
                for (int i = 7; i < ComboBox_ScanSize.Items.Count; i++)
                {
                    ComboBoxItem comboBoxItem = ComboBox_ScanSize.Items[i] as ComboBoxItem;
                    comboBoxItem.IsEnabled = true;
                    comboBoxItem.Visibility = System.Windows.Visibility.Visible;
                }
                // remove custom scan resolution
                ComboBoxItem cbItem = ComboBox_Resolution.Items[4] as ComboBoxItem;
                cbItem.IsEnabled = false;
                cbItem.Visibility = System.Windows.Visibility.Collapsed;
                if ( m_nRentelixIni_SupportResolutionCount > 5)
                {
                    for (int i = 5; i < m_nRentelixIni_SupportResolutionCount; i++)
                    {
                        cbItem = ComboBox_Resolution.Items[i] as ComboBoxItem;
                        cbItem.IsEnabled = false;
                        cbItem.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                // close prescan when focus ADF source
                if (Prescan.previewUI != null)
                {
                    Prescan.previewUI.Close();
                }
            }
            Console.WriteLine("SetupUIGroupControlContent Scan Source:{0:G}", m_nRentelixIni_SettingSection_ScanSource);
        }

        /// <summary>
        /// Applies the saved choices to the controls after ReadRentelixIni_SettingSectionNameItem.
        /// Each SelectedIndex assignment that changes the selection runs its handler. The
        /// scan-source handler, and with it SetupUIGroupControlContent, therefore run before the
        /// rest of this method. The source-dependent block at the end repeats the paper-size,
        /// resolution and detection adjustments.
        /// </summary>
        private void SetupUIControlSetting()
        {
            Debug.WriteLine("SetupUIControlSetting.." );
            // Source is selected first because the mode, size and resolution handlers all look up
            // the current source name.
            ComboBox_ScanSource.SelectedIndex = m_nRentelixIni_SettingSection_ScanSource;
            ComboBox_ScanMode.SelectedIndex = m_nRentelixIni_SettingSection_ScanMode;
            ComboBox_ScanSize.SelectedIndex = m_nRentelixIni_SettingSection_ScanSize;
            ComboBox_Resolution.SelectedIndex = m_nRentelixIni_SettingSection_ScanResolution;
            ComboBox_Orientation.SelectedIndex = m_nRentelixIni_SettingSection_Orientation;
            ComboBox_DocType.SelectedIndex = m_nRentelixIni_SettingSection_OriginalType;
            ComboBox_ColorDropout.SelectedIndex = m_nRentelixIni_SettingSection_ColorDropout;

            // Scan Mode
            if (m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_BlackWhite) // BnW
            {
                // BnW has no contrast, descreen or unsharp mask, so these controls are disabled
                // and cleared, and their fields are zeroed.
                Slider_Contrast.IsEnabled = false;
                Slider_Contrast.Foreground = System.Windows.Media.Brushes.LightGray;
                Label_Contrast.Foreground = System.Windows.Media.Brushes.LightGray;               
                CheckBox_Descreen.IsEnabled = false;
                CheckBox_Descreen.IsChecked = false;
                CheckBox_Descreen.Foreground = System.Windows.Media.Brushes.LightGray;
                m_nRentelixIni_SettingSection_Descreen = 0;
                CheckBox_UnsharpMask.IsEnabled = false;
                CheckBox_UnsharpMask.IsChecked = false;
                m_nRentelixIni_SettingSection_UnsharpMask = 0;
                CheckBox_UnsharpMask.Foreground = System.Windows.Media.Brushes.LightGray;
            } else
            {
                Slider_Contrast.IsEnabled = true;
                Slider_Contrast.Foreground = System.Windows.Media.Brushes.Black;
                Label_Contrast.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_Descreen.IsEnabled = true;
                CheckBox_Descreen.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_UnsharpMask.IsEnabled = true;
                CheckBox_UnsharpMask.Foreground = System.Windows.Media.Brushes.Black;
            }

            // Detection features
            if (bUltrasonic == true)
            {
                CheckBox_UltrasonicMultiFeedDetection.IsEnabled = true;
            }
            else
            {
                // Without ultrasonic hardware the detection choice is forced to 0, whatever value
                // was saved.
                CheckBox_UltrasonicMultiFeedDetection.IsEnabled = false;
                m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = 0;
            }

            if (m_nRentelixIni_SettingSection_BlankPageRemoval == 0)
                CheckBox_BlankPageRemoval.IsChecked = false;
            else
                CheckBox_BlankPageRemoval.IsChecked = true;          
            if (m_nRentelixIni_SettingSection_AutoDeSkew == 0)
                CheckBox_AutoDeSkew.IsChecked = false;
            else
                CheckBox_AutoDeSkew.IsChecked = true;
       
            // Improvement Settings
            if (m_nRentelixIni_SettingSection_TextEnhanced == 0)
                CheckBox_TextEnhanced.IsChecked = false;
            else
                CheckBox_TextEnhanced.IsChecked = true;
            if (m_nRentelixIni_SettingSection_UnsharpMask == 0)
                CheckBox_UnsharpMask.IsChecked = false;
            else
                CheckBox_UnsharpMask.IsChecked = true;
            if (m_nRentelixIni_SettingSection_Descreen == 0)
                CheckBox_Descreen.IsChecked = false;
            else
                CheckBox_Descreen.IsChecked = true;   
            if (m_nRentelixIni_SettingSection_PunchHoleRemoval == 0)
                CheckBox_PunchHoleRemoval.IsChecked = false;
            else
                CheckBox_PunchHoleRemoval.IsChecked = true;
  
            // Thick media and multifeed detection exclude each other. With thick media on,
            // detection is unticked, disabled and stored as 0.
            if (m_nRentelixIni_SettingSection_ThickMedia == 0)
            {
                CheckBox_ThickMedia.IsChecked = false;

                if (bUltrasonic == true)
                {
                    CheckBox_UltrasonicMultiFeedDetection.IsEnabled = true;
                    if (m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection == 0)
                    {
                        CheckBox_UltrasonicMultiFeedDetection.IsChecked = false;
                        m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = 0;
                    } else
                    {
                        CheckBox_UltrasonicMultiFeedDetection.IsChecked = true;
                        // A nonzero saved detection value is normalised to
                        // UIStopScanAfterUltrasonicSetting.Enable.
                        m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = (int)PanelScanApp.Module.UIStopScanAfterUltrasonicSetting.Enable;
                    }
                
                }
            }
            else
            {
                CheckBox_ThickMedia.IsChecked = true;
                CheckBox_UltrasonicMultiFeedDetection.IsEnabled = false;
                CheckBox_UltrasonicMultiFeedDetection.IsChecked = false;
                m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = 0;
            }
            // Filter Threshold Ranges
            if (m_nRentelixIni_SettingSection_AdvancedSetting == 0)
                CheckBox_AdvancedSetting.IsChecked = false;
            else
                CheckBox_AdvancedSetting.IsChecked = true;
            // Assigning the slider runs Slider_FilterThreshold_ValueChanged, which stores the
            // truncated value back into the same field.
            Slider_FilterThreshold.Value = m_nRentelixIni_SettingSection_FilterThreshold;
            // Scan Area
            if (m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Mixmode) // Custom
            {
                // Custom mode starts with every front output ticked. The back outputs are ticked
                // only when the source is Duplex. Any other mode unticks and greys all six.
                Grid_MultiColorFront.IsEnabled = true;
                CheckBox_FrontColor.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_FrontGray.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_FrontBnW.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_FrontColor.IsChecked = true;
                CheckBox_FrontGray.IsChecked = true;
                CheckBox_FrontBnW.IsChecked = true;
                m_nRentelixIni_SettingSection_FrontColor = 1;
                m_nRentelixIni_SettingSection_FrontGray = 1;
                m_nRentelixIni_SettingSection_FrontBnW = 1;
                if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Duplex)")
                {
                    Grid_MultiColorBack.IsEnabled = true;
                    CheckBox_BackColor.Foreground = System.Windows.Media.Brushes.Black;
                    CheckBox_BackGray.Foreground = System.Windows.Media.Brushes.Black;
                    CheckBox_BackBnW.Foreground = System.Windows.Media.Brushes.Black;
                    CheckBox_BackColor.IsChecked = true;
                    CheckBox_BackGray.IsChecked = true;
                    CheckBox_BackBnW.IsChecked = true;
                    m_nRentelixIni_SettingSection_BackColor = 1;
                    m_nRentelixIni_SettingSection_BackGray = 1;
                    m_nRentelixIni_SettingSection_BackBnW = 1;
                } else
                {
                    Grid_MultiColorBack.IsEnabled = false;
                    CheckBox_BackColor.Foreground = System.Windows.Media.Brushes.LightGray;
                    CheckBox_BackGray.Foreground = System.Windows.Media.Brushes.LightGray;
                    CheckBox_BackBnW.Foreground = System.Windows.Media.Brushes.LightGray;
                    CheckBox_BackColor.IsChecked = false;
                    CheckBox_BackGray.IsChecked = false;
                    CheckBox_BackBnW.IsChecked = false;
                    m_nRentelixIni_SettingSection_BackColor = 0;
                    m_nRentelixIni_SettingSection_BackGray = 0;
                    m_nRentelixIni_SettingSection_BackBnW = 0;
                }
            } else
            {
                Grid_MultiColorFront.IsEnabled = false;
                Grid_MultiColorBack.IsEnabled = false;
                CheckBox_FrontColor.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_FrontGray.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_FrontBnW.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_BackColor.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_BackGray.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_BackBnW.Foreground = System.Windows.Media.Brushes.LightGray;                
                CheckBox_FrontColor.IsChecked = false;
                CheckBox_FrontGray.IsChecked = false;
                CheckBox_FrontBnW.IsChecked = false;
                CheckBox_BackColor.IsChecked = false;
                CheckBox_BackGray.IsChecked = false;
                CheckBox_BackBnW.IsChecked = false;
                m_nRentelixIni_SettingSection_FrontColor = 0;
                m_nRentelixIni_SettingSection_FrontGray = 0;
                m_nRentelixIni_SettingSection_FrontBnW = 0;
                m_nRentelixIni_SettingSection_BackColor = 0;
                m_nRentelixIni_SettingSection_BackGray = 0;
                m_nRentelixIni_SettingSection_BackBnW = 0;            
            }

            // Repeats the flatbed and ADF list adjustments so they hold even when
            // SetupUIGroupControlContent returned early for an ADF-to-ADF change. On flatbed it
            // also turns off multifeed detection and blank-page removal.
            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
            {  // Flatbed
                Button_Preview.Content = local.GetString("strPreview");
                Button_Preview.Visibility = System.Windows.Visibility.Visible;
                // paper size landscape / auto
                for (int i = 7; i < ComboBox_ScanSize.Items.Count; i++)
                {
                    ComboBoxItem comboBoxItem = ComboBox_ScanSize.Items[i] as ComboBoxItem;
                    comboBoxItem.IsEnabled = false;
                    comboBoxItem.Visibility = System.Windows.Visibility.Collapsed;
                }
                m_nRentelixIni_SettingSection_ScanSize = 0;
                // show custom scan resolution
                ComboBoxItem cbItem = ComboBox_Resolution.Items[4] as ComboBoxItem;
                cbItem.IsEnabled = true;
                cbItem.Visibility = System.Windows.Visibility.Visible;
                if ( m_nRentelixIni_SupportResolutionCount > 5)
                {
                    for (int i = 5; i < m_nRentelixIni_SupportResolutionCount; i++)
                    {
                        cbItem = ComboBox_Resolution.Items[i] as ComboBoxItem;
                        cbItem.IsEnabled = true;
                        cbItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
                // show prescan normal focus
                if (Prescan.previewUI == null)
                {
                    PreviewUI previewUI = new PreviewUI();
                    previewUI.Show();
                    Prescan.previewUI = previewUI;
                    Prescan.previewUI.Activate();
                }
                else
                {
                    Prescan.previewUI.Activate();
                }
                CheckBox_UltrasonicMultiFeedDetection.IsChecked = false;
                CheckBox_UltrasonicMultiFeedDetection.IsEnabled = false;
                m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = 0;
                CheckBox_BlankPageRemoval.IsChecked = false;
                CheckBox_BlankPageRemoval.IsEnabled = false;
                m_nRentelixIni_SettingSection_BlankPageRemoval = 0;
            }
            else if ((Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Simplex)") ||
                     (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Duplex)"))
            {  // ADF Simplex / Duplex
                Button_Preview.Content = local.GetString("strPreview");
                Button_Preview.Visibility = System.Windows.Visibility.Hidden;

                // paper size landscape / auto
                for (int i = 7; i < ComboBox_ScanSize.Items.Count; i++)
                {
                    ComboBoxItem comboBoxItem = ComboBox_ScanSize.Items[i] as ComboBoxItem;
                    comboBoxItem.IsEnabled = true;
                    comboBoxItem.Visibility = System.Windows.Visibility.Visible;
                }

                // remove custom scan resolution
                ComboBoxItem cbItem = ComboBox_Resolution.Items[4] as ComboBoxItem;
                cbItem.IsEnabled = false;
                cbItem.Visibility = System.Windows.Visibility.Collapsed;
                if ( m_nRentelixIni_SupportResolutionCount > 5)
                {
                    for (int i = 5; i < m_nRentelixIni_SupportResolutionCount; i++)
                    {
                        cbItem = ComboBox_Resolution.Items[i] as ComboBoxItem;
                        cbItem.IsEnabled = false;
                        cbItem.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                // close prescan when focus ADF source
                if (Prescan.previewUI != null)
                {
                    Prescan.previewUI.Close();
                }
            }
            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
            {  // Flatbed
                CheckBox_UltrasonicMultiFeedDetection.IsChecked = false;
                CheckBox_UltrasonicMultiFeedDetection.IsEnabled = false;
                CheckBox_BlankPageRemoval.IsChecked = false;
                CheckBox_BlankPageRemoval.IsEnabled = false;
            }
        }

        // ------------------------ User UI setting control event ------------------------
        private void ComboBox_ScanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the new scan-mode index and adapts the dependent controls. BnW disables
            // contrast, descreen and unsharp mask. Gray, BnW and Custom allow colour dropout.
            // Custom enables the per-side output boxes. An open preview is redrawn in the matching
            // mode.
            if (bWinLoadFinished == false)
                return;

            int temp;
            int nScanMode = 2;
            temp = ComboBox_ScanMode.SelectedIndex;
            // A negative source index is clamped to 0 before it is used to read the source array.
            if (m_nRentelixIni_SettingSection_ScanSource < 0) m_nRentelixIni_SettingSection_ScanSource = 0;

            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
            {  // Flatbed
                // For flatbed, the index is mapped only when a preview exists; without one,
                // nScanMode keeps its starting value 2 and temp is stored unchanged. Mapping: 0
                // Color to 2, 1 Gray to 1, 2 BnW to 0, 3 Custom to 2; any other index becomes
                // Color.
                if (Prescan.previewUI != null)
                {
                    if (temp == 0) nScanMode = 2; // Color
                    else if (temp == 1) nScanMode = 1; // Gray
                    else if (temp == 2) nScanMode = 0; // BnW
                    else if (temp == 3) nScanMode = 2; // Custom
                    else
                    {
                        temp = 0;
                        nScanMode = 2;
                    }
                }
                
                if (nScanMode == 0)
                {
                    Slider_Contrast.IsEnabled = false;
                    Slider_Contrast.Foreground = System.Windows.Media.Brushes.LightGray;
                    Label_Contrast.Foreground = System.Windows.Media.Brushes.LightGray;
                    CheckBox_Descreen.IsEnabled = false;
                    CheckBox_Descreen.IsChecked = false;
                    m_nRentelixIni_SettingSection_Descreen = 0;
                    CheckBox_Descreen.Foreground = System.Windows.Media.Brushes.LightGray;
                    CheckBox_UnsharpMask.IsEnabled = false;
                    CheckBox_UnsharpMask.IsChecked = false;
                    m_nRentelixIni_SettingSection_UnsharpMask = 0;
                    CheckBox_UnsharpMask.Foreground = System.Windows.Media.Brushes.LightGray;
                }
                else
                {
                    Slider_Contrast.IsEnabled = true;
                    Slider_Contrast.Foreground = System.Windows.Media.Brushes.Black;
                    Label_Contrast.Foreground = System.Windows.Media.Brushes.Black;
                    CheckBox_Descreen.IsEnabled = true;
                    CheckBox_Descreen.Foreground = System.Windows.Media.Brushes.Black;
                    CheckBox_UnsharpMask.IsEnabled = true;
                    CheckBox_UnsharpMask.Foreground = System.Windows.Media.Brushes.Black;
                }

            } else
            {
                if (temp == 0) nScanMode = 2; // Color
                else if (temp == 1) nScanMode = 1; // Gray
                else if (temp == 2) nScanMode = 0; // BnW
                else if (temp == 3) nScanMode = 2; // Custom
                else
                {
                    temp = 0;
                    nScanMode = 2;
                }

                if (nScanMode == 0)
                {
                    Slider_Contrast.IsEnabled = false;
                    Slider_Contrast.Foreground = System.Windows.Media.Brushes.LightGray;
                    Label_Contrast.Foreground = System.Windows.Media.Brushes.LightGray;
                    CheckBox_Descreen.IsEnabled = false;
                    CheckBox_Descreen.IsChecked = false;
                    m_nRentelixIni_SettingSection_Descreen = 0;
                    CheckBox_Descreen.Foreground = System.Windows.Media.Brushes.LightGray;
                    CheckBox_UnsharpMask.IsEnabled = false;
                    CheckBox_UnsharpMask.IsChecked = false;
                    m_nRentelixIni_SettingSection_UnsharpMask = 0;
                    CheckBox_UnsharpMask.Foreground = System.Windows.Media.Brushes.LightGray;
                }
                else
                {
                    Slider_Contrast.IsEnabled = true;
                    Slider_Contrast.Foreground = System.Windows.Media.Brushes.Black;
                    Label_Contrast.Foreground = System.Windows.Media.Brushes.Black;
                    CheckBox_Descreen.IsEnabled = true;
                    CheckBox_Descreen.Foreground = System.Windows.Media.Brushes.Black;
                    CheckBox_UnsharpMask.IsEnabled = true;
                    CheckBox_UnsharpMask.Foreground = System.Windows.Media.Brushes.Black;
                }
            }

     
            // change brightness and contrast to 0 while UI control "press" ,not "click" and change scan mode.
            if (m_nRentelixIni_SettingSection_ScanMode != temp)
            {
                // The old stored mode is compared with the new index before it is overwritten. On
                // a real change both sliders go to 0, and their ValueChanged handlers zero the
                // stored brightness and contrast.
                Slider_Brightness.Value = 0;
                Slider_Contrast.Value = 0;
            }
            m_nRentelixIni_SettingSection_ScanMode = temp;
            Console.WriteLine("ComboBox_ScanMode {0:G}", m_nRentelixIni_SettingSection_ScanMode);
            
            // update UI display image by scan mode
            if (Prescan.previewUI != null)
            {
                Prescan.previewUI.DisplayPreviewImageByScanMode(nScanMode);
                // After the preview is redrawn, any leftover slider offset is cleared so the shown
                // image and the slider values agree.
                if ((Slider_Brightness.Value != 0) || (Slider_Contrast.Value != 0))
                {
                    Slider_Brightness.Value = 0;
                    Slider_Contrast.Value = 0;
                }
            }
            
            // Improvement settings
            if ((m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Grayscale) || (m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_BlackWhite) || 
                (m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Mixmode) )
            {  // Gray / BnW / Custom
                ComboBox_ColorDropout.IsEnabled = true;
                ComboBox_ColorDropout.Foreground = System.Windows.Media.Brushes.Black;
                Label_ColorDropout.IsEnabled = true; 
            }
            else  
            {
                // Colour mode has no dropout. The dropout index returns to 0, which runs its own
                // handler. The advanced filter option is turned off, and the filter slider returns
                // to 40, which its handler stores.
                ComboBox_ColorDropout.SelectedIndex = 0;
                CheckBox_AdvancedSetting.IsChecked = false;
                m_nRentelixIni_SettingSection_AdvancedSetting = 0;
                ComboBox_ColorDropout.IsEnabled = false;
                ComboBox_ColorDropout.Foreground = System.Windows.Media.Brushes.LightGray;
                Label_ColorDropout.IsEnabled = false;
                Slider_FilterThreshold.IsEnabled = false;
                Label_FilterThreshold.IsEnabled = false;
                TextBox_Max.Foreground = System.Windows.Media.Brushes.LightGray;
                TextBox_Min.Foreground = System.Windows.Media.Brushes.LightGray; ;
                Slider_FilterThreshold.Value = 40;
                TextBox_FilterThreshold.IsEnabled = false;
                CheckBox_AdvancedSetting.Foreground = System.Windows.Media.Brushes.LightGray;
            }

            // Scan Area
            if (m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Mixmode) // Custom
            {
                Grid_MultiColorFront.IsEnabled = true;
                CheckBox_FrontColor.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_FrontGray.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_FrontBnW.Foreground = System.Windows.Media.Brushes.Black;

                CheckBox_FrontColor.IsChecked = true;
                CheckBox_FrontGray.IsChecked = true;
                CheckBox_FrontBnW.IsChecked = true;

                m_nRentelixIni_SettingSection_FrontColor = 1;
                m_nRentelixIni_SettingSection_FrontGray = 1;
                m_nRentelixIni_SettingSection_FrontBnW = 1;

                // Back-side outputs apply only to Duplex. Flatbed and Simplex keep them unticked
                // and stored as 0.
                if ((Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed") ||
                    (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Simplex)"))
                {
                    Grid_MultiColorBack.IsEnabled = false;
                    CheckBox_BackColor.Foreground = System.Windows.Media.Brushes.LightGray;
                    CheckBox_BackGray.Foreground = System.Windows.Media.Brushes.LightGray;
                    CheckBox_BackBnW.Foreground = System.Windows.Media.Brushes.LightGray;
                    CheckBox_BackColor.IsChecked = false;
                    CheckBox_BackGray.IsChecked = false;
                    CheckBox_BackBnW.IsChecked = false;
                    m_nRentelixIni_SettingSection_BackColor = 0;
                    m_nRentelixIni_SettingSection_BackGray = 0;
                    m_nRentelixIni_SettingSection_BackBnW = 0;
                }
                else
                {
                    Grid_MultiColorBack.IsEnabled = true;
                    CheckBox_BackColor.Foreground = System.Windows.Media.Brushes.Black;
                    CheckBox_BackGray.Foreground = System.Windows.Media.Brushes.Black;
                    CheckBox_BackBnW.Foreground = System.Windows.Media.Brushes.Black;
                    CheckBox_BackColor.IsChecked = true;
                    CheckBox_BackGray.IsChecked = true;
                    CheckBox_BackBnW.IsChecked = true;
                    m_nRentelixIni_SettingSection_BackColor = 1;
                    m_nRentelixIni_SettingSection_BackGray = 1;
                    m_nRentelixIni_SettingSection_BackBnW = 1;
                }
            }
            else
            {
                Grid_MultiColorFront.IsEnabled = false;
                Grid_MultiColorBack.IsEnabled = false;
                CheckBox_FrontColor.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_FrontGray.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_FrontBnW.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_BackColor.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_BackGray.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_BackBnW.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_FrontColor.IsChecked = false;
                CheckBox_FrontGray.IsChecked = false;
                CheckBox_FrontBnW.IsChecked = false;
                CheckBox_BackColor.IsChecked = false;
                CheckBox_BackGray.IsChecked = false;
                CheckBox_BackBnW.IsChecked = false;
                m_nRentelixIni_SettingSection_FrontColor = 0;
                m_nRentelixIni_SettingSection_FrontGray = 0;
                m_nRentelixIni_SettingSection_FrontBnW = 0;
                m_nRentelixIni_SettingSection_BackColor = 0;
                m_nRentelixIni_SettingSection_BackGray = 0;
                m_nRentelixIni_SettingSection_BackBnW = 0;
            }
            // Single-output modes leave the document type enabled. Custom defers to
            // UpdateOriginalTypeStatus, which enables the contrast-related controls only when some
            // colour or gray output is ticked.
            if ((m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Color) || (m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Grayscale) || (m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_BlackWhite))
            {  // color / gray / lineart
                Label_DocType.IsEnabled = true;
                ComboBox_DocType.IsEnabled = true;
                ComboBox_DocType.Foreground = System.Windows.Media.Brushes.Black;
            } else if (m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Mixmode) // Custom
            {
                UpdateOriginalTypeStatus();
            }
        }

        /// <summary>
        /// Applies a source change. Moving between flatbed and ADF swaps a set of defaults, and
        /// both sliders return to 0. SetupUIGroupControlContent then adjusts the lists and the
        /// preview, and the detection boxes are enabled for ADF or cleared for flatbed.
        /// </summary>
        private void ComboBox_ScanSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bWinLoadFinished == false)
                return;

            int temp;
            temp = ComboBox_ScanSource.SelectedIndex;
            if (temp < 0) temp = 0;

            if (m_nRentelixIni_SettingSection_ScanSource != temp)
            {
                // Leaving flatbed: resolution indices above 3 drop to index 1, size returns to
                // Auto, document type to Text, and deskew is turned on. These combo assignments
                // run their handlers while the stored source is still the old one.
                if ((Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed") && 
                    (Prescan.scanUI.m_strScanUI_ScanSource[temp] != "Flatbed"))
                {
                    if (m_nRentelixIni_SettingSection_ScanResolution > 3)
                    {
                        m_nRentelixIni_SettingSection_ScanResolution = 1;
                        ComboBox_Resolution.SelectedIndex = m_nRentelixIni_SettingSection_ScanResolution;
                    }
                    m_nRentelixIni_SettingSection_ScanSize = 0;
                    ComboBox_ScanSize.SelectedIndex = m_nRentelixIni_SettingSection_ScanSize;
                    m_nRentelixIni_SettingSection_OriginalType = (int)PanelScanApp.Module.OriginalImageType.LineArt;
                    ComboBox_DocType.SelectedIndex = m_nRentelixIni_SettingSection_OriginalType;
                    m_nRentelixIni_SettingSection_AutoDeSkew = 1;
                    CheckBox_AutoDeSkew.IsChecked = true;
                }

                // Entering flatbed: size returns to Auto, document type to Photo, and deskew is
                // turned off.
                if ((Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] != "Flatbed") && 
                    (Prescan.scanUI.m_strScanUI_ScanSource[temp] == "Flatbed"))
                {
                    m_nRentelixIni_SettingSection_ScanSize = 0;
                    ComboBox_ScanSize.SelectedIndex = m_nRentelixIni_SettingSection_ScanSize;
                    m_nRentelixIni_SettingSection_OriginalType = (int)PanelScanApp.Module.OriginalImageType.Photo;
                    ComboBox_DocType.SelectedIndex = m_nRentelixIni_SettingSection_OriginalType;
                    m_nRentelixIni_SettingSection_AutoDeSkew = 0;
                    CheckBox_AutoDeSkew.IsChecked = false;
                }
                
                // Sliders return to 0 on every real source change, and their handlers store the
                // zero values.
                Slider_Brightness.Value = 0;
                Slider_Contrast.Value = 0;

                if (m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_BlackWhite) // BnW
                {
                    Slider_Contrast.IsEnabled = false;
                    Slider_Contrast.Foreground = System.Windows.Media.Brushes.LightGray;
                    Label_Contrast.Foreground = System.Windows.Media.Brushes.LightGray;
                }
                else
                {
                    Slider_Contrast.IsEnabled = true;
                    Slider_Contrast.Foreground = System.Windows.Media.Brushes.Black;
                    Label_Contrast.Foreground = System.Windows.Media.Brushes.Black;
                }
            }
            // The new source is stored before SetupUIGroupControlContent runs, because that method
            // reads it together with iPreviousSourceSelection.
            m_nRentelixIni_SettingSection_ScanSource = temp;

            SetupUIGroupControlContent();

            if (Prescan.previewUI != null)
            {
                int nScanMode = 2; // default Color
                if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Color) // Color
                    nScanMode = 2;  // Color
                if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Grayscale) // Gray
                    nScanMode = 1;  // Gray
                if (Prescan.scanUI.m_nRentelixIni_SettingSection_ScanMode == (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_BlackWhite) // BnW
                    nScanMode = 0;  // BnW
                Prescan.previewUI.DisplayPreviewImageByScanMode(nScanMode);
            }

            // Back-side outputs are cleared for Flatbed and Simplex. For Duplex they are ticked
            // only when the mode combo shows Custom (index 3).
            if ((Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed") || 
                (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "ADF(Simplex)"))
            {
                Grid_MultiColorBack.IsEnabled = false;
                CheckBox_BackColor.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_BackGray.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_BackBnW.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_BackColor.IsChecked = false;
                CheckBox_BackGray.IsChecked = false;
                CheckBox_BackBnW.IsChecked = false;
                m_nRentelixIni_SettingSection_BackColor = 0;
                m_nRentelixIni_SettingSection_BackGray = 0;
                m_nRentelixIni_SettingSection_BackBnW = 0;
            }
            else if (ComboBox_ScanMode.SelectedIndex == 3) //Custom
            {
                Grid_MultiColorBack.IsEnabled = true;
                CheckBox_BackColor.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_BackGray.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_BackBnW.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_BackColor.IsChecked = true;
                CheckBox_BackGray.IsChecked = true;
                CheckBox_BackBnW.IsChecked = true;
                m_nRentelixIni_SettingSection_BackColor = 1;
                m_nRentelixIni_SettingSection_BackGray = 1;
                m_nRentelixIni_SettingSection_BackBnW = 1;
            }

            // Flatbed clears and disables multifeed detection, blank-page removal and thick media.
            // ADF re-enables them, with multifeed enabled only when ultrasonic hardware is present
            // and thick media is unticked.
            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
            {  // Flatbed
                CheckBox_UltrasonicMultiFeedDetection.IsChecked = false;
                CheckBox_UltrasonicMultiFeedDetection.IsEnabled = false;
                CheckBox_UltrasonicMultiFeedDetection.Foreground = System.Windows.Media.Brushes.LightGray;
                m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = 0;
                CheckBox_BlankPageRemoval.IsChecked = false;
                CheckBox_BlankPageRemoval.IsEnabled = false;
                CheckBox_BlankPageRemoval.Foreground = System.Windows.Media.Brushes.LightGray;
                m_nRentelixIni_SettingSection_BlankPageRemoval = 0;
                CheckBox_ThickMedia.IsChecked = false;
                CheckBox_ThickMedia.IsEnabled = false;
                CheckBox_ThickMedia.Foreground = System.Windows.Media.Brushes.LightGray;
                m_nRentelixIni_SettingSection_ThickMedia = 0;
            }
            else
            {
                if ((bUltrasonic == true) && CheckBox_ThickMedia.IsChecked == false)
                {
                    CheckBox_UltrasonicMultiFeedDetection.IsEnabled = true;
                    CheckBox_UltrasonicMultiFeedDetection.Foreground = System.Windows.Media.Brushes.Black;
                }
                CheckBox_BlankPageRemoval.IsEnabled = true;
                CheckBox_BlankPageRemoval.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_ThickMedia.IsEnabled = true;
                CheckBox_ThickMedia.Foreground = System.Windows.Media.Brushes.Black;
            }
 
            this.Focus();
        }

        /// <summary>
        /// Stores the size index, with a negative index becoming Auto, and ties auto-deskew to Auto
        /// size. It then asks the preview window to show the crop rectangle that CScanSize.ToCrop
        /// returns for the chosen paper name.
        /// </summary>
        private void ComboBox_ScanSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bWinLoadFinished == false)
                return;

            int temp;
            temp = ComboBox_ScanSize.SelectedIndex;
            Console.WriteLine("ComboBox_ScanSize {0:G}", temp);
            if (temp < 0) temp = 0;
            m_nRentelixIni_SettingSection_ScanSize = temp;
            if (m_nRentelixIni_SettingSection_ScanSize != 0)  // Not Auto size
            {
                m_nRentelixIni_SettingSection_AutoDeSkew = 0;
                if (m_nRentelixIni_SettingSection_AutoDeSkew == 0)
                    CheckBox_AutoDeSkew.IsChecked = false;
                else
                    CheckBox_AutoDeSkew.IsChecked = true;

                CheckBox_AutoDeSkew.IsEnabled = false;
                CheckBox_AutoDeSkew.Foreground = System.Windows.Media.Brushes.LightGray;

            } else
            {
                if (m_nRentelixIni_SettingSection_AutoDeSkew == 0)
                    CheckBox_AutoDeSkew.IsChecked = false;
                else
                    CheckBox_AutoDeSkew.IsChecked = true;

                CheckBox_AutoDeSkew.IsEnabled = true;
                CheckBox_AutoDeSkew.Foreground = System.Windows.Media.Brushes.Black;
            }

            if ( Prescan.previewUI != null )
            {
                // The size name comes from the INI PaperName list at the combo index, so the list
                // needs an entry for every size the combo offers.
                Rect rect = m_ScanSize.ToCrop( m_strScanUI_ScanSize [ m_nRentelixIni_SettingSection_ScanSize ] );
                Prescan.previewUI.ScanSizeCrop( rect.X, rect.Y, rect.Width, rect.Height );
            }
        }

        /// <summary>
        /// Stores the resolution index and applies its limits. At the first resolution, A5, A6, B5
        /// and B6 set their crop flag, punch-hole removal is unticked and disabled, and orientation
        /// entry 4 is hidden. If the selected orientation equals OrientationType.Auto, it is moved
        /// to entry 0.
        /// </summary>
        private void ComboBox_Resolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bWinLoadFinished == false)
                return;

            int temp;
            temp = ComboBox_Resolution.SelectedIndex;
            m_nRentelixIni_SettingSection_ScanResolution = temp;
            // A4 crop condition
            ComboBoxItem cb_Orietation4 = ComboBox_Orientation.Items[4] as ComboBoxItem;
            // Example: resolution 0 with size index 3 (A6) sets bA4CropA6 alone. Flags that are
            // already set stay set until a resolution other than 0 clears all four.
            if (temp == 0)
            {
                if ( m_nRentelixIni_SettingSection_ScanSize == 2)
                    bA4CropA5 = true;
                else if(m_nRentelixIni_SettingSection_ScanSize == 3)
                    bA4CropA6 = true;
                else if (m_nRentelixIni_SettingSection_ScanSize == 4)
                    bA4CropB5 = true;
                else if (m_nRentelixIni_SettingSection_ScanSize == 5)
                    bA4CropB6 = true;

                CheckBox_PunchHoleRemoval.IsChecked = false;
                CheckBox_PunchHoleRemoval.IsEnabled = false;

                cb_Orietation4.IsEnabled = false;
                cb_Orietation4.Visibility = System.Windows.Visibility.Collapsed;
                if (ComboBox_Orientation.SelectedIndex == (int)PanelScanApp.Module.OrientationType.Auto)
                    ComboBox_Orientation.SelectedIndex = 0;
            } else
            {
                bA4CropA5 = false;
                bA4CropA6 = false;
                bA4CropB5 = false;
                bA4CropB6 = false;

                CheckBox_PunchHoleRemoval.IsEnabled = true;
                cb_Orietation4.IsEnabled = true;
                cb_Orietation4.Visibility = System.Windows.Visibility.Visible;
            }
 
            // 长纸张选项限制
            ComboBoxItem cb_Size8 = ComboBox_ScanSize.Items[8] as ComboBoxItem;
            // For ADF sources, indices above 2 hide the long-sheet size. Example: ADF at
            // resolution index 3 with Long Sheet (8) selected moves the size to Auto, which runs
            // ComboBox_ScanSize_SelectionChanged, and then hides item 8.
            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] != "Flatbed")
            {  // ADF Scan Source
                if (temp > 2)
                {
                    // remove long paper size
                    if (m_nRentelixIni_SettingSection_ScanSize == 8)
                        ComboBox_ScanSize.SelectedIndex = 0;
                    cb_Size8.IsEnabled = false;
                    cb_Size8.Visibility = System.Windows.Visibility.Collapsed;
                } else
                {
                    // enable long paper size
                    cb_Size8.IsEnabled = true;
                    cb_Size8.Visibility = System.Windows.Visibility.Visible;
                }
            }

            Console.WriteLine("change resolution {0:G}", temp);
        }

        /// <summary>
        /// Turns a GDI+ bitmap into a frozen WPF bitmap by way of an in-memory PNG. A null bitmap
        /// throws. Null is returned when the application has no dispatcher or when encoding or
        /// decoding fails.
        /// </summary>
        public static BitmapSource CreateBitmapSourceFromBitmap(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
                throw new ArgumentNullException("bitmap");
            if (Application.Current.Dispatcher == null)
                return null;

            try
            {
                using (var memoryStream = new System.IO.MemoryStream())
                {
                    // PNG is lossless and keeps the alpha channel, so the WPF copy has the same
                    // pixels as the source.
                    bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);

                    memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

                    // Off the UI thread, the decode runs on the application dispatcher through
                    // Invoke. Invoke blocks until the decode finishes, so the stream is still open
                    // while the overload reads it.
                    return InvokeRequired
                        ? (BitmapSource)Application.Current.Dispatcher.Invoke(
                            new Func<System.IO.Stream, BitmapSource>(CreateBitmapSourceFromBitmap),
                            System.Windows.Threading.DispatcherPriority.Normal, memoryStream)
                        : CreateBitmapSourceFromBitmap(memoryStream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Dispatcher.CurrentDispatcher returns, creating it if needed, a dispatcher for the
        /// calling thread. This is therefore true on any thread other than the application's UI
        /// thread.
        /// </summary>
        private static bool InvokeRequired
        {
            get { return (System.Windows.Threading.Dispatcher.CurrentDispatcher != Application.Current.Dispatcher); }
        }

        /// <summary>
        /// Create bitmap source from a stream
        /// </summary>
        private static BitmapSource CreateBitmapSourceFromBitmap(System.IO.Stream stream)
        {
            // OnLoad reads all the pixels at once, so the caller may dispose the stream
            // afterwards. The single frame is copied into a WriteableBitmap, and Freeze makes it
            // read-only and usable from any thread.
            var bitmapDecoder = BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad); var wb = new WriteableBitmap(bitmapDecoder.Frames.Single());
            wb.Freeze();
            return wb;
        }

        // Static function to adjust the brightness and contrast of an bitmap object and return new bitmap.
        public static System.Drawing.Bitmap SetBrightnessAndContrast(System.Drawing.Bitmap sourceBitmap, 
                                                                    int contrast, int brightness, double fGamma)
        {
            // Both inputs are clamped to -127..127, which keeps the contrast factor between 0 and
            // 4.
            if (contrast < -127) contrast = -127;   // -127
            if (contrast > 127) contrast = 127;     // 127
            if (brightness < -127) brightness = -127;
            if (brightness > 127) brightness = 127;

            // Lock the source bitmap in memory
            BitmapData sourceData = sourceBitmap.LockBits(new System.Drawing.Rectangle(0, 0, sourceBitmap.Width, sourceBitmap.Height),
                ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Declare an array to hold the bytes of the bitmap.
            byte[] pixelBuffer = new byte[sourceData.Stride * sourceData.Height];

            // Copy the RGB values into the array.
            System.Runtime.InteropServices.Marshal.Copy(sourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);
            // The source was locked as Format32bppArgb, so every pixel is four bytes in blue,
            // green, red, alpha order whatever the source format was. The buffer also includes row
            // padding. Unlocking right after the copy leaves the source bitmap unchanged; the rest
            // works on the array alone.
            sourceBitmap.UnlockBits(sourceData);

            // Contrast is 0.0 to infinity.  1.0 is 'normal', 0.4 is hardly any contrast
            double contrast_level = Math.Pow((127.0 + contrast) / 127.0, 2);

            // The contrast factor computed above is a squared ratio: contrast 0 gives 1, 127 gives
            // 4, -64 gives about 0.25, and -127 gives 0. A factor of 0 makes every channel 127,
            // brightness included.
            double blue = 0;
            double green = 0;
            double red = 0;

            // Loop through all pixels, correcting brightness and contrast as we go.
            for (int k = 0; (k + 4) < pixelBuffer.Length; k += 4)
            {
                // original brightness contrast setting
                blue = ((((byte)Math.Min(255, (int)(255 * Math.Pow(pixelBuffer[k] / 255.0, 1 / fGamma) + 0.5)) + brightness) / 255.0 - 0.5) * contrast_level + 0.5) * 255;
                // Blue, green and red each take the same steps: gamma-correct, add brightness,
                // centre on 0.5, scale by the contrast factor, and map back to 0..255. With gamma
                // 1, brightness 0 and contrast 127, a value of 200 gives (0.784-0.5)*4+0.5 =
                // 1.637, times 255 is 417, clamped to 255; a value of 100 gives 17. Alpha bytes
                // are not touched.
                green = ((((byte)Math.Min(255, (int)(255 * Math.Pow(pixelBuffer[k+1] / 255.0, 1 / fGamma) + 0.5)) + brightness) / 255.0 - 0.5) * contrast_level + 0.5) * 255; 
                red = ((((byte)Math.Min(255, (int)(255 * Math.Pow(pixelBuffer[k+2] / 255.0, 1 / fGamma) + 0.5)) + brightness) / 255.0 - 0.5) * contrast_level + 0.5) * 255; 

                if (blue > 255)
                {
                    blue = 255;
                }
                else if (blue < 0)
                {
                    blue = 0;
                }
                if (green > 255)
                {
                    green = 255;
                }
                else if (green < 0)
                {
                    green = 0;
                }
                if (red > 255)
                {
                    red = 255;
                }
                else if (red < 0)
                {
                    red = 0;
                }
                pixelBuffer[k] = (byte)(blue);
                pixelBuffer[k + 1] = (byte)(green);
                pixelBuffer[k + 2] = (byte)(red);
            }

            // Create new bitmap.
            System.Drawing.Bitmap resultBitmap = new System.Drawing.Bitmap(sourceBitmap.Width, sourceBitmap.Height);
            // Lock the bitmap in memory.
            BitmapData resultData = resultBitmap.LockBits(new System.Drawing.Rectangle(0, 0, resultBitmap.Width, resultBitmap.Height),
                ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Copy the pixel array into the new bitmap.
            System.Runtime.InteropServices.Marshal.Copy(pixelBuffer, 0, resultData.Scan0, pixelBuffer.Length);
            // The result has the default 32bpp ARGB format, the same size as the source and so the
            // same row layout, so the bytes copy straight across. The caller owns the returned
            // bitmap.
            resultBitmap.UnlockBits(resultData);
            // return new image handle
            return resultBitmap;
        }



        /// <summary>
        /// Thresholds a bitmap into a 1-bit image using the green channel only. A pixel whose green
        /// value is above the threshold sets its bit; otherwise the bit stays 0. The threshold is
        /// clamped to 0..255, so 255 leaves every bit clear.
        /// </summary>
        public static System.Drawing.Bitmap ColorConvertTo1Bit(System.Drawing.Bitmap input, int nThreshold)
        { 
            if (nThreshold < 0) nThreshold = 0;
            if (nThreshold > 255) nThreshold = 255;

            // Bits are packed most significant first: pixel x goes into byte x/8 with mask[x%8].
            // For example, x = 10 sets the value 32 in byte 1.
            var mask = new byte[] { 128, 64, 32, 16, 8, 4, 2, 1 };
            var result = new System.Drawing.Bitmap(input.Width,
                                input.Height,
                                System.Drawing.Imaging.PixelFormat.Format1bppIndexed);

            // This buffer holds one green byte per pixel between the two passes, so the source can
            // be unlocked before the result is locked.
            var buffer = new byte[input.Width, input.Height];

            var data = input.LockBits(new System.Drawing.Rectangle(0, 0, input.Width, input.Height),
                                      ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            try
            {
                var scan0 = data.Scan0;
                var pixels = new byte[data.Stride];

                for (var y = 0; y < data.Height; y++, scan0 += data.Stride)
                {
                    System.Runtime.InteropServices.Marshal.Copy(scan0, pixels, 0, pixels.Length);

                    for (var x = 0; x < input.Width; x++)
                    {
                        // In 24bpp rows each pixel is three bytes, blue, green, red, so offset
                        // x*3+1 is the green byte.
                        buffer[x, y] = pixels[x * 3 + 1]; //get the green channel luminance as suggested, this slightly "emphasizes" the text, but you can adjust it to, for example, get the grayscale version of the pixel. 
                    }
                }
            }
            catch( Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                throw ex;
            }
            finally
            {
                input.UnlockBits(data);
            }

            var output = result.LockBits(new System.Drawing.Rectangle(0, 0, result.Width, result.Height),
                                         ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
            try
            {
                var scan0 = output.Scan0;

                for (var y = 0; y < output.Height; y++, scan0 += output.Stride)
                {
                    // A fresh, zeroed row per line, sized to the output stride, so padding bits
                    // and unset pixels are 0.
                    var pixels = new byte[output.Stride];

                    for (var x = 0; x < input.Width; x++)
                    {
                        if (buffer[x, y] > nThreshold) pixels[x / 8] |= mask[x % 8];
                    }

                    System.Runtime.InteropServices.Marshal.Copy(pixels, 0, scan0, output.Stride);
                }
            }
            catch( Exception ex)
            {
                Debug.WriteLine(ex.ToString());
                throw ex;
            }
            finally
            {
                result.UnlockBits(output);
            }

            return result;
        }

        /// <summary>
        /// Converts a WPF bitmap back to GDI+ by encoding it as BMP into memory and constructing a
        /// Bitmap from that stream.
        /// </summary>
        private System.Drawing.Bitmap BitmapFromBitmapSource(BitmapSource bitmapsource)
        {
            Bitmap bitmap;
            using (var outStream = new System.IO.MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bitmapsource));
                enc.Save(outStream);
                bitmap = new System.Drawing.Bitmap(outStream);
            }
            return bitmap;
        }

        /// <summary>
        /// Returns the preview window's current image as a new GDI+ bitmap, or null when the window
        /// has no image. If no window is registered in Prescan.previewUI, it creates and shows one,
        /// whatever the current source.
        /// </summary>
        private System.Drawing.Bitmap GetPreviewImage()
        {
            Debug.WriteLine("GetPreviewImage");
            // show prescan normal focus
            if (Prescan.previewUI == null)
            {

                Debug.WriteLine("Prescan.previewUI = null ");

                PreviewUI previewUI = new PreviewUI();
                previewUI.Show();
                Prescan.previewUI = previewUI;
                Prescan.previewUI.Activate();
            }
            else
            {
                Debug.WriteLine("Prescan.previewUI != null");
                Prescan.previewUI.Activate();
            }
            
            // When the preview window returns no image, null is returned and the callers skip
            // their redraw.
            BitmapSource bitmapSource = Prescan.previewUI.GetThePreviewImage();
            if (bitmapSource == null)
                return null;

            return BitmapFromBitmapSource(bitmapSource);
        }

        /// <summary>
        /// Rounds the slider value, shows it and stores it. On flatbed it redraws the preview from
        /// the preview window's current image. BnW uses a threshold derived from brightness; other
        /// modes use SetBrightnessAndContrast.
        /// </summary>
        private void Slider_Brightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double temp = Slider_Brightness.Value;
            // 0.5 是為了達到sliderBar 零點精準度
            if (temp > 0) temp = temp + 0.5;
            else temp = temp - 0.5;
            // Adding or subtracting 0.5 before the truncating cast rounds half away from zero:
            // 12.6 gives 13, -3.4 gives -3, and 0 stays 0.
            int nBrightness = (int)temp;
            TextBlock_Brightness.Text = nBrightness.ToString();
            m_nRentelixIni_SettingSection_Brightness = nBrightness;
            sliderValueChanged = true;

            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
            {  // Flatbed
                int nBrightness1 = nBrightness;
                // Contrast is read straight from the slider with a truncating cast, without the
                // rounding applied to brightness.
                int nContrast1 = (int)this.Slider_Contrast.Value;
                int nThreshold1 = 128;
                int nTemp = 0;
                if (m_nRentelixIni_SettingSection_OriginalType == (int)PanelScanApp.Module.OriginalImageType.LineArt)
                    nTemp = 50;
                else
                    nTemp = 0;
                // The pivot is 128, or 178 for Text originals. Positive brightness lowers the
                // threshold toward 0, and negative brightness raises it toward 255. With pivot
                // 128, brightness 64 gives 128 - (64/127)*128 = 63.5, stored as 63; brightness
                // -127 gives 255.
                int PIVOT1 = 128 + nTemp;
                double fGamma1 = 1.0;

                Bitmap sourceBitmap = GetPreviewImage();
                if (sourceBitmap != null)
                {
                    Bitmap resultBitmap;
                    // SelectedIndex 2 is the Lineart entry of the mode combo.
                    if (this.ComboBox_ScanMode.SelectedIndex == 2) //BnW
                    {
                        if (nBrightness1 >= 0)
                        {
                            nThreshold1 = (int)(PIVOT1 - ((double)nBrightness1 / 127) * (PIVOT1));
                        }
                        else if (nBrightness1 < 0)
                        {
                            nThreshold1 = (int)(PIVOT1 - ((double)nBrightness1 / 127) * (255 - PIVOT1));
                        }

                        if (nThreshold1 < 0) nThreshold1 = 0;
                        if (nThreshold1 > 255) nThreshold1 = 255;

                        resultBitmap = ColorConvertTo1Bit(sourceBitmap, nThreshold1);
                    }
                    else
                    {
                        resultBitmap = SetBrightnessAndContrast(sourceBitmap, nContrast1, nBrightness1, fGamma1);
                    }

                    Prescan.previewUI.Image_Preview.Source = CreateBitmapSourceFromBitmap(resultBitmap);

                    // The GDI+ copy from GetPreviewImage is disposed once the converted image has
                    // been assigned.
                    sourceBitmap.Dispose();
                }
            } // Flatbed
        }

        /// <summary>
        /// Rounds and stores the value as the brightness handler does. On flatbed it redraws with
        /// SetBrightnessAndContrast in every mode, BnW included, using the brightness slider value
        /// truncated to an int.
        /// </summary>
        private void Slider_Contrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double temp = Slider_Contrast.Value;
            // 0.5 是為了達到sliderBar 零點精準度
            if (temp > 0) temp = temp + 0.5;
            else temp = temp - 0.5;
            int nContrast = (int)temp;
            this.TextBlock_Contrast.Text = nContrast.ToString();
            m_nRentelixIni_SettingSection_Contrast = nContrast;
            sliderValueChanged = true;

            if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
            {  // Flatbed
                int nBrightness2 = (int)this.Slider_Brightness.Value;
                int nContrast2 = nContrast;
                double fGamma2 = 1.0;

                Bitmap sourceBitmap = GetPreviewImage();
                if (sourceBitmap != null)
                {
                    Bitmap resultBitmap = SetBrightnessAndContrast(sourceBitmap, nContrast2, nBrightness2, fGamma2);
                    Prescan.previewUI.Image_Preview.Source = CreateBitmapSourceFromBitmap(resultBitmap);

                    sourceBitmap.Dispose();
                }
            } // Flatbed
        }

        /// <summary>
        /// Marks typed text as handled when Convert.ToInt32 cannot parse it, which blocks it.
        /// Digits pass; letters and a lone minus sign are blocked.
        /// </summary>
        private void TextBlock_Brightness_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                var varValue = System.Convert.ToInt32(e.Text);
            }
            catch
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same digit-only filter as the brightness text box.
        /// </summary>
        private void TextBlock_Contrast_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                var varValue = System.Convert.ToInt32(e.Text);
            }
            catch
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Stores UIStopScanAfterUltrasonicSetting.Enable or 0. Click is raised only by user
        /// clicks, not by code that sets IsChecked, so the other handlers update the field
        /// themselves.
        /// </summary>
        private void CheckBox_UltrasonicMultiFeedDetection_Click(object sender, RoutedEventArgs e)
        {
            if ( CheckBox_UltrasonicMultiFeedDetection.IsChecked == true)
                m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = (int)PanelScanApp.Module.UIStopScanAfterUltrasonicSetting.Enable; //On
            else
                m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = 0; //Off
        }

        /// <summary>
        /// Stores 1 or 0. On flatbed the box is disabled, so this runs only for ADF sources.
        /// </summary>
        private void CheckBox_BlankPageRemoval_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_BlankPageRemoval.IsChecked == true)
            {
                m_nRentelixIni_SettingSection_BlankPageRemoval = 1; //On
            }
            else
            {
                m_nRentelixIni_SettingSection_BlankPageRemoval = 0; //Off
            }
        }

        /// <summary>
        /// Reachable only while Auto size is selected, because a fixed size disables this checkbox.
        /// </summary>
        private void CheckBox_AutoDeSkew_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_AutoDeSkew.IsChecked == true)
            {
                m_nRentelixIni_SettingSection_AutoDeSkew = 1; //On
            }
            else
            {
                m_nRentelixIni_SettingSection_AutoDeSkew = 0; //Off
            }
        }

        private void CheckBox_TextEnhanced_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_TextEnhanced.IsChecked == true)
            {
                m_nRentelixIni_SettingSection_TextEnhanced = 1; //On
            }
            else
            {
                m_nRentelixIni_SettingSection_TextEnhanced = 0; //Off
            }
        }

        /// <summary>
        /// Zeroes both sliders and both stored values, then redraws the preview from its current
        /// image. BnW is redrawn with the neutral threshold 128, other modes with zero brightness
        /// and contrast. Setting the sliders already runs their ValueChanged handlers, which redraw
        /// on flatbed too.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            Slider_Contrast.Value = 0;
            Slider_Brightness.Value = 0;
            m_nRentelixIni_SettingSection_Contrast = 0;
            m_nRentelixIni_SettingSection_Brightness = 0;

            System.Drawing.Bitmap bitmap = this.GetPreviewImage();
            // Before any preview there is no image to redraw.
            if (bitmap == null)
                return;
            System.Drawing.Bitmap bmTemp;
            if (this.ComboBox_ScanMode.SelectedIndex == 2) //BnW
            {
                bmTemp = ColorConvertTo1Bit(bitmap, 128);
            }
            else
            {
                bmTemp = SetBrightnessAndContrast(bitmap, m_nRentelixIni_SettingSection_Contrast,
                            m_nRentelixIni_SettingSection_Brightness, 1);
            }
            Prescan.previewUI.Image_Preview.Source = CreateBitmapSourceFromBitmap(bmTemp);
        }

        /// <summary>
        /// Stops the image-transfer thread, closes the preview and scanning windows, clears
        /// Prescan.scanUI, and then writes the current choices to the per-user INI. Code that reads
        /// Prescan.scanUI after this point sees null.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (pipeServerThread != null)
            {
                pipeServerThread.Abort();
                pipeServerThread = null;
            }
            
            g_pipeThread = null;

            if (Prescan.previewUI != null)
            {
                Prescan.previewUI.Close();
            }

            if (Prescan.scanUI != null)
            {
                Prescan.scanUI = null;
            }
            if (Prescan.scanningDlg != null)
            {
                Prescan.scanningDlg.ScanningDlgClose();
                Prescan.scanningDlg = null;
            }
             
            // 記錄使用這選擇的選項
            long n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ScanMode", m_nRentelixIni_SettingSection_ScanMode.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ScanSource", m_nRentelixIni_SettingSection_ScanSource.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ScanSize", m_nRentelixIni_SettingSection_ScanSize.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ScanRes", m_nRentelixIni_SettingSection_ScanResolution.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "FileType", m_nRentelixIni_SettingSection_FileType.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "Orientation", m_nRentelixIni_SettingSection_Orientation.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "OriginalType", m_nRentelixIni_SettingSection_OriginalType.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ColorDropout", m_nRentelixIni_SettingSection_ColorDropout.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "UltrasonicMultiFeedDetection", m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "StopScanWhenOverlap", m_nRentelixIni_SettingSection_StopScanWhenOverlap.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "BlankPageRemoval", m_nRentelixIni_SettingSection_BlankPageRemoval.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "AutoDeSkew", m_nRentelixIni_SettingSection_AutoDeSkew.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "TextEnhanced", m_nRentelixIni_SettingSection_TextEnhanced.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "UnsharpMask", m_nRentelixIni_SettingSection_UnsharpMask.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "Descreen", m_nRentelixIni_SettingSection_Descreen.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "PaperProtection", m_nRentelixIni_SettingSection_PaperProtection.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "PunchHoleRemoval", m_nRentelixIni_SettingSection_PunchHoleRemoval.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ThickMediaMode", m_nRentelixIni_SettingSection_ThickMedia.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "AdvancedSetting", m_nRentelixIni_SettingSection_AdvancedSetting.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "FilterThreshold", m_nRentelixIni_SettingSection_FilterThreshold.ToString(), m_strRentelixIni);
        }

        /// <summary>
        /// Probes the device up to five times. A zero result from ADF_Open is followed by ADF_Close
        /// and a 300 ms pause before the next try. The first nonzero result ends the loop by
        /// pushing i past its limit and returns true. Five zero results take about 1.5 seconds and
        /// return false.
        /// </summary>
        private Boolean IsDeviceExist()
        {
            Boolean bRet = false;
            for (int i = 0; i <= 4; i++)
            {
                if (0 == ADF_Open())
                {
                    ADF_Close();
                    Thread.Sleep(300);
                } else
                {
                    i = 100;
                    bRet = true;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Starts a pre-scan. It refuses while the scan object is busy or the device probe fails,
        /// resets both sliders, shows the scanning dialog, and runs CSpiScan.StartPreview on a pool
        /// thread. The buttons stay disabled until PipeServerStart reads its finish line or a
        /// SCANERROR arrives.
        /// </summary>
        private void Button_Preview_Click(object sender, RoutedEventArgs e)
        {
            if (mSpiScanObj != null)
            {
                if (mSpiScanObj.bIsScanBusy() == true)
                {
                    Console.WriteLine("Scanner is BUSY!!!");
                    return;
                }
            }

            if (IsDeviceExist() == false)
            {
                Console.WriteLine("Scanner is busy. Try later!!!");
                System.Windows.MessageBox.Show(local.GetString("strScannerBusy"), m_strScanUITitle,
                                                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            // Zeroing the sliders runs their handlers, so the stored brightness and contrast are 0
            // before the new image arrives.
            Slider_Brightness.Value = 0;
            Slider_Contrast.Value = 0;
            if (Prescan.scanningDlg == null)
            {
                ScanningDlg scanningDlg = new ScanningDlg();
                scanningDlg.Show();
                Prescan.scanningDlg = scanningDlg;
            }
            else
            {
                Prescan.scanningDlg.Activate();
            }
            Prescan.scanningDlg.DisplayMessage(local.GetString("strScanning"));

            if (mSpiScanObj == null)
                mSpiScanObj = new CSpiScan();

            // The click handler returns without waiting for StartPreview. The pool thread also
            // replaces the shared Localization instance.
            ThreadPool.QueueUserWorkItem(o =>
            {
                local = new PanelScanApp.Localization();
                mSpiScanObj.StartPreview();
            });

            // Any image-transfer thread left from an earlier job is aborted and the field cleared.
            // The first ScanImageReady report of this job then starts a new server.
            if (pipeServerThread != null)
            {
                pipeServerThread.Abort();
            }
            pipeServerThread = null;

            m_isScanning = true;
            this.Button_Scan.IsEnabled = false;
            this.Button_Preview.IsEnabled = false;
        }

        /// <summary>
        /// Prepares empty save and temp folders, then starts a scan the way Button_Preview_Click
        /// starts a preview, using StartScan and without resetting the sliders. A folder that still
        /// has entries after its files are deleted, such as one holding a subfolder, makes the
        /// click return without any message.
        /// </summary>
        private void Button_Scan_Click(object sender, RoutedEventArgs e)
        {
            if (false == System.IO.Directory.Exists(m_strSavePath))
            {
                System.IO.Directory.CreateDirectory(m_strSavePath);
                Thread.Sleep(500);
            }
            else
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(m_strSavePath);
                foreach (System.IO.FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }

                // Deleting files does not remove subfolders, so any entry left here stops the
                // scan.
                if (System.IO.Directory.EnumerateFileSystemEntries(m_strSavePath).Any())
                    return;
            }

            if( false == System.IO.Directory.Exists(m_strTempPath))
            {
                System.IO.Directory.CreateDirectory(m_strTempPath);
                Thread.Sleep(500);
            } else
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(m_strTempPath);
                foreach (System.IO.FileInfo file in di.GetFiles())
                {
                    file.Delete();
                }

                if (System.IO.Directory.EnumerateFileSystemEntries(m_strTempPath).Any())
                    return;
            }

            if (false == Directory.Exists(m_strSavePath))
                return;
            if (false == Directory.Exists(m_strTempPath))
                return;

            if ( mSpiScanObj != null)
            {
                if( mSpiScanObj.bIsScanBusy() == true)
                {
                    Console.WriteLine("Scanner is BUSY!!!");
                    return;
                }
            }

            if (IsDeviceExist() == false)
            {
                Console.WriteLine("Scanner is busy. Try later.!!!");
                System.Windows.MessageBox.Show(local.GetString("strScannerBusy"), m_strScanUITitle,
                                                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
 
            if (Prescan.scanningDlg == null)
            {
                ScanningDlg scanningDlg = new ScanningDlg();
                scanningDlg.Show();
                Prescan.scanningDlg = scanningDlg;
            }
            else
            {
                Prescan.scanningDlg.Activate();
            }
            Prescan.scanningDlg.DisplayMessage(local.GetString("strScanning"));

            if (mSpiScanObj == null)
                mSpiScanObj = new CSpiScan();

            ThreadPool.QueueUserWorkItem(o =>
            {
                local = new PanelScanApp.Localization();
                mSpiScanObj.StartScan();
            });

            // Same server reset as in Button_Preview_Click.
            if ( pipeServerThread != null)
            {
                pipeServerThread.Abort();
            }
            pipeServerThread = null;

            m_isScanning = true;
            this.Button_Scan.IsEnabled = false;
            this.Button_Preview.IsEnabled = false;
        }

        /// <summary>
        /// Focuses the preview first, then this window, then the scanning dialog, so an open
        /// scanning dialog ends up with the focus.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            // 這個畫面再Active 
            if (Prescan.previewUI != null)
            {
                Prescan.previewUI.Focus();
            }
            this.Focus();
            if( Prescan.scanningDlg != null)
            {
                Prescan.scanningDlg.Focus();
            }
        }

        /// <summary>
        /// Stops the running job and sets bScanProcessFinished, which OnClosing checks before
        /// allowing a close. mSpiScanObj exists only after a Preview or Scan click.
        /// </summary>
        internal void CancelScanning()
        {
            mSpiScanObj.StopScan();
            bScanProcessFinished = true;
        }
        /// <summary>
        /// Does the same as CancelScanning.
        /// </summary>
        internal void TerminateThread()
        {
            mSpiScanObj.StopScan();
            bScanProcessFinished = true;
        }

        /// <summary>
        /// Keeps the preview window 10 device-independent pixels to the right of this window, with
        /// the top edges aligned.
        /// </summary>
        private void winOnMoving(object sender, EventArgs e)
        {
            if(Prescan.previewUI != null)
            {
                Prescan.previewUI.Left = this.Left + this.Width + 10;
                Prescan.previewUI.Top = this.Top;
            }
        }

        /// <summary>
        /// Refuses to close while a job is running, then tells the ScanningPipeTo peer to exit.
        /// Afterwards it disposes the pipe writer and stream and aborts the client thread if that
        /// thread is still set.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Debug.WriteLine("Window_Closing.....");

            // 展開掃描過程中, 不能將UI關閉.
            if (m_isScanning)
            {
                e.Cancel = true;
                return;
            }

            try
            {
                // Up to ten checks 200 ms apart, about two seconds in all, wait for
                // PipeClientStart to create the writer. Exit is sent at most once.
                for (int i = 0; i < 10; i++)
                {
                    if (g_sw != null)
                    {
                        g_sw.WriteLine("Exit");
                        g_sw.Dispose();
                        g_pipeStream.Dispose();
                        g_pipeStream = null;
                        g_sw = null;
                        break;
                    }
                    Thread.Sleep(200);
                }

                // A client thread that is still set is aborted, and the writer is cleared so
                // nothing writes to the pipe after this point.
                if (g_pipeThread != null)
                {
                    g_pipeThread.Abort();
                    g_pipeThread = null;
                    g_sw = null;
                }
                g_sw = null;                
                Debug.WriteLine("Window_Closing.....end.");
            }
            catch (Exception ex)
            {
                g_sw.Dispose();
                g_pipeStream.Dispose();
                g_pipeStream = null;
                g_sw = null;
                Debug.WriteLine("Windows Closing..." + ex.ToString());
            }
        }

        /// <summary>
        /// Connects to the ScanningPipeTo server within 60 seconds and keeps an auto-flushing
        /// writer, so each WriteLine reaches the peer at once. On timeout it waits one second and
        /// closes this window through the dispatcher, because it runs off the UI thread. Other
        /// errors are only logged.
        /// </summary>
        private void PipeClientStart()
        {
            try
            {
                Debug.WriteLine("[ScanUI Client] Pipe Client Start");

                // The pipe name has no server part, so the client connects on the local machine.
                g_pipeStream = new System.IO.Pipes.NamedPipeClientStream("ScanningPipeTo");
                g_pipeStream.Connect(60000);
                Debug.WriteLine("[ScanUI Client] Pipe Connection established");
                g_sw = new System.IO.StreamWriter(g_pipeStream);
                g_sw.AutoFlush = true;
                if (g_sw != null)
                {
                    Debug.WriteLine("[ScanUI Client] StreamWriter is not null.");
                }
            }
            catch (TimeoutException ex)
            {
                Debug.WriteLine(ex.ToString());
                Thread.Sleep(1000);
                Dispatcher.BeginInvoke(new Action(Close));
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Serves the pipe "ImageProPipeTo" for one transfer. It accepts a single connection, reads
        /// lines with a 200 ms pause between reads, and stops at "ImageTransferFinished" or when the
        /// pipe closes. The thread field is not cleared when this returns, so a new server starts
        /// only after a Preview or Scan click resets it.
        /// </summary>
        private void PipeServerStart()
        {
            try
            {
                Debug.WriteLine("PipeServerStart current process id : " + System.Diagnostics.Process.GetCurrentProcess().Id.ToString());

                using (System.IO.Pipes.NamedPipeServerStream pipeStream = new System.IO.Pipes.NamedPipeServerStream("ImageProPipeTo"))
                {
                    Debug.WriteLine("[ScanUI ImageTranfer Server] Pipe Created");
                    // WaitForConnection blocks this thread until the peer connects.
                    pipeStream.WaitForConnection();
                    Debug.WriteLine("[ScanUI ImageTranfer Server] Pipe connection established");

                    using (System.IO.StreamReader sr = new System.IO.StreamReader(pipeStream))
                    {
                        Debug.WriteLine("[ScanUI ImageTranfer Server] sr is not null..");
                        string temp = null;

                        while (true)
                        {
                            // A closed pipe (null) ends the transfer as the finish line does.
                            temp = sr.ReadLine();
                            Debug.WriteLine("[ScanUI ImageTranfer Server] {0}: {1}", DateTime.Now, temp);
                            if (temp == null || temp == "ImageTransferFinished")
                            {
                                // The buttons are re-enabled through BeginInvoke because they
                                // belong to the UI thread. m_isScanning is volatile and is set
                                // directly.
                                Prescan.scanningDlg.ScanningDlgClose();
                                m_isScanning = false;
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    Button_Scan.IsEnabled = true;
                                    Button_Preview.IsEnabled = true;
                                }));
                                sr.Close();
                                sr.Dispose();
                                break;
                            }
                            // The thread pauses 200 ms between reads. Lines other than the finish
                            // line are only logged.
                            temp = null;
                            Thread.Sleep(200);
                            Debug.WriteLine("[ScanUI ImageTranfer Server] Pipe {0}: {1}", DateTime.Now, temp);
                        }

                    }
                    Debug.WriteLine("Release Pipe Stream < ScanUI >....");
                    pipeStream.Close();
                    pipeStream.Dispose();
                }
                Debug.WriteLine("ScanUI ImagePipe Connection lost");
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box raised from this worker thread.
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Reports a scanned page to the ScanningPipeTo peer as ScannedReady followed by
        /// fixed-width digits: mode (2), threshold (3), page count (3), a status code (2) and
        /// resolution (4). Example: mode 2, threshold 128, count 5 and resolution 300 on SCANNEXT
        /// give ScannedReady02128005010300. The first report of a job also starts the
        /// image-transfer server.
        /// </summary>
        public void ScanImageReady(byte bScanStatus, int nScanMode, int nThreshold, int ADFImageCount, int nResolution)
        {
            try
            {
                byte bThreshold = (byte)nThreshold;
                string string_IPCMessage = string.Empty;

                if (bScanStatus == SCANERROR)
                { // Scan Error-> Cancel scanning job
                    // A SCANERROR ends the job on the UI thread through Invoke, which blocks the
                    // caller until the buttons are enabled again. No message is sent to the peer.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        m_isScanning = false;
                        Button_Preview.IsEnabled = true;
                        Button_Scan.IsEnabled = true;
                    }));
                }
                else if (bScanStatus == SCANNEXT)
                {
                    if (g_sw != null)
                    {
                        string_IPCMessage = "ScannedReady" + nScanMode.ToString("D2") + nThreshold.ToString("D3") + ADFImageCount.ToString("D3") + "01" + nResolution.ToString("D4");
                        Debug.WriteLine("Send \"Scanned Ready\" to PipeServer " + string_IPCMessage);
                        g_sw.WriteLine(string_IPCMessage);
                    }
                    // The field stays set after the server finishes, so later reports of the same
                    // job do not start another server.
                    if (pipeServerThread == null)
                    {
                        pipeServerThread = new Thread(PipeServerStart);
                        pipeServerThread.Start();
                    }
                }
                else if (bScanStatus == SCANFINISH)
                {
                    if (g_sw != null)
                    {
                        // On finish, flatbed sends code 02 and ADF sends 00. SCANNEXT sends 01 and
                        // SCANFIRST sends 03.
                        if (Prescan.scanUI.m_strScanUI_ScanSource[Prescan.scanUI.m_nRentelixIni_SettingSection_ScanSource] == "Flatbed")
                        {
                            string_IPCMessage = "ScannedReady" + nScanMode.ToString("D2") + nThreshold.ToString("D3") + ADFImageCount.ToString("D3") + "02" + nResolution.ToString("D4");
                        }
                        else
                        {
                            string_IPCMessage = "ScannedReady" + nScanMode.ToString("D2") + nThreshold.ToString("D3") + ADFImageCount.ToString("D3") + "00" + nResolution.ToString("D4");
                        }
                        Debug.WriteLine("Send \"Scanned Ready\" to PipeServer " + string_IPCMessage);
                        g_sw.WriteLine(string_IPCMessage);
                    }
                    if (pipeServerThread == null)
                    {
                        pipeServerThread = new Thread(PipeServerStart);
                        pipeServerThread.Start();
                    }
                }
                else if (bScanStatus == SCANFIRST)
                {
                    if (g_sw != null)
                    {
                        string_IPCMessage = "ScannedReady" + nScanMode.ToString("D2") + nThreshold.ToString("D3") + ADFImageCount.ToString("D3") + "03" + nResolution.ToString("D4");
                        Debug.WriteLine("Send \"Scanned Ready\" to PipeServer " + string_IPCMessage);
                        g_sw.WriteLine(string_IPCMessage);
                    }
                    if (pipeServerThread == null)
                    {
                        pipeServerThread = new Thread(PipeServerStart);
                        pipeServerThread.Start();
                    }
                }
            }
            catch (Exception ex)
            {               
                // A failed write clears the writer, so later reports skip the pipe.
                g_sw = null;
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// The defaults are written first. SetupUIControlContent then zeroes the fields, and
        /// ReadRentelixIni_SettingSectionNameItem reloads them from what was just written.
        /// Reversing the write and the reload would lose the defaults.
        /// </summary>
        private void btnScanDefault_Click(object sender, RoutedEventArgs e)
        {
            m_nRentelixIni_SettingSection_ScanMode = (int)PanelScanApp.Module.UISettingIniScanMode.ScanMode_Color;  // Color
            // The default source is Duplex (index 1) when the device has it, otherwise Simplex
            // (index 0), following the list order in SetupUIControlContent.
            if ( bADFDuplex == true)
                m_nRentelixIni_SettingSection_ScanSource = 1;
            else
                m_nRentelixIni_SettingSection_ScanSource = 0;
            m_nRentelixIni_SettingSection_ScanSize = 0;  // Auto
            m_nRentelixIni_SettingSection_ScanResolution = 1;
            m_nRentelixIni_SettingSection_Orientation = 0;  // None
            m_nRentelixIni_SettingSection_OriginalType = (int)PanelScanApp.Module.OriginalImageType.LineArt;  // Text
            m_nRentelixIni_SettingSection_ColorDropout = (int)PanelScanApp.Module.UIDropoutColor.None;  // None

            m_nRentelixIni_SettingSection_Brightness = 0;
            m_nRentelixIni_SettingSection_Contrast = 0;
            m_nRentelixIni_SettingSection_AutoBrightnessContrast = 0;  // False
            m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = (int)PanelScanApp.Module.UIStopScanAfterUltrasonicSetting.Enable;  // True
            m_nRentelixIni_SettingSection_StopScanWhenOverlap = 0;  // False
            m_nRentelixIni_SettingSection_BlankPageRemoval = 0;  // False
            m_nRentelixIni_SettingSection_AutoDeSkew = 1;  // True
            m_nRentelixIni_SettingSection_TextEnhanced = 0;  // False
            m_nRentelixIni_SettingSection_UnsharpMask = 0;  // False
            m_nRentelixIni_SettingSection_Descreen = 0;  // False
            m_nRentelixIni_SettingSection_PaperProtection = 0;  // False
            m_nRentelixIni_SettingSection_PunchHoleRemoval = 0;  // False
            m_nRentelixIni_SettingSection_ThickMedia = 0;   // False
            m_nRentelixIni_SettingSection_AdvancedSetting = 0;  // False

            // The six per-side fields are not written to the INI, so they are cleared here
            // directly along with their checkboxes.
            CheckBox_FrontColor.IsChecked = false;
            m_nRentelixIni_SettingSection_FrontColor = 0;
            CheckBox_FrontGray.IsChecked = false;
            m_nRentelixIni_SettingSection_FrontGray = 0;
            CheckBox_FrontBnW.IsChecked = false;
            m_nRentelixIni_SettingSection_FrontBnW = 0;
            CheckBox_BackColor.IsChecked = false;
            m_nRentelixIni_SettingSection_BackColor = 0;
            CheckBox_BackGray.IsChecked = false;
            m_nRentelixIni_SettingSection_BackGray = 0;
            CheckBox_BackBnW.IsChecked = false;
            m_nRentelixIni_SettingSection_BackBnW = 0;

            // 記錄使用這選擇的選項
            long n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ScanMode", m_nRentelixIni_SettingSection_ScanMode.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ScanSource", m_nRentelixIni_SettingSection_ScanSource.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ScanSize", m_nRentelixIni_SettingSection_ScanSize.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ScanRes", m_nRentelixIni_SettingSection_ScanResolution.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "FileType", m_nRentelixIni_SettingSection_FileType.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "Orientation", m_nRentelixIni_SettingSection_Orientation.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "OriginalType", m_nRentelixIni_SettingSection_OriginalType.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ColorDropout", m_nRentelixIni_SettingSection_ColorDropout.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "Brightness", m_nRentelixIni_SettingSection_Brightness.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "Contrast", m_nRentelixIni_SettingSection_Contrast.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "AutoBrightnessContrast", m_nRentelixIni_SettingSection_AutoBrightnessContrast.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "UltrasonicMultiFeedDetection", m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "StopScanWhenOverlap", m_nRentelixIni_SettingSection_StopScanWhenOverlap.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "BlankPageRemoval", m_nRentelixIni_SettingSection_BlankPageRemoval.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "AutoDeSkew", m_nRentelixIni_SettingSection_AutoDeSkew.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "TextEnhanced", m_nRentelixIni_SettingSection_TextEnhanced.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "UnsharpMask", m_nRentelixIni_SettingSection_UnsharpMask.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "Descreen", m_nRentelixIni_SettingSection_Descreen.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "PaperProtection", m_nRentelixIni_SettingSection_PaperProtection.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "PunchHoleRemoval", m_nRentelixIni_SettingSection_PunchHoleRemoval.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "ThickMediaMode", m_nRentelixIni_SettingSection_ThickMedia.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "AdvancedSetting", m_nRentelixIni_SettingSection_AdvancedSetting.ToString(), m_strRentelixIni);
            n64Temp = WritePrivateProfileString(m_strRentelixIni_SettingSectionName, "FilterThreshold", m_nRentelixIni_SettingSection_FilterThreshold.ToString(), m_strRentelixIni);
            
            SetupUIControlContent();
            ReadRentelixIni_SettingSectionNameItem();
            SetupUIControlSetting();
        }

        /// <summary>
        /// Ignores the click while a job is running or the scan object reports busy. Otherwise
        /// Close raises the closing handlers, which check again.
        /// </summary>
        private void imgExitScan_Click(object sender, RoutedEventArgs e)
        {
            if (m_isScanning) return;
            if ( mSpiScanObj != null)
            {
                if( mSpiScanObj.bIsScanBusy() == true)
                {
                    Console.WriteLine("Scanner is BUSY!!!");
                    return;
                }
            }
            Close();
        }

        /// <summary>
        /// For Custom mode: contrast, descreen and unsharp mask are enabled only while some colour
        /// or gray output is ticked on either side. With BnW outputs alone they are disabled and
        /// their fields zeroed.
        /// </summary>
        private void UpdateOriginalTypeStatus()
        {
            if ((m_nRentelixIni_SettingSection_FrontColor == 1) || (m_nRentelixIni_SettingSection_FrontGray == 1) ||
                (m_nRentelixIni_SettingSection_BackColor == 1) || (m_nRentelixIni_SettingSection_BackGray == 1))
            {
                Slider_Contrast.IsEnabled = true;
                Slider_Contrast.Foreground = System.Windows.Media.Brushes.Black;
                Label_Contrast.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_Descreen.IsEnabled = true;
                CheckBox_Descreen.Foreground = System.Windows.Media.Brushes.Black;
                CheckBox_UnsharpMask.IsEnabled = true;
                CheckBox_UnsharpMask.Foreground = System.Windows.Media.Brushes.Black;
            } else
            {
                Slider_Contrast.IsEnabled = false;
                Slider_Contrast.Foreground = System.Windows.Media.Brushes.LightGray;
                Label_Contrast.Foreground = System.Windows.Media.Brushes.LightGray;
                CheckBox_Descreen.IsEnabled = false;
                CheckBox_Descreen.IsChecked = false;
                CheckBox_Descreen.Foreground = System.Windows.Media.Brushes.LightGray;
                m_nRentelixIni_SettingSection_Descreen = 0;
                CheckBox_UnsharpMask.IsEnabled = false;
                CheckBox_UnsharpMask.IsChecked = false;
                CheckBox_UnsharpMask.Foreground = System.Windows.Media.Brushes.LightGray;
                m_nRentelixIni_SettingSection_UnsharpMask = 0;
            }
        }

        /// <summary>
        /// Keeps at least one front output ticked. When Color is unticked and exactly one other
        /// output is ticked, that one is disabled so it cannot be unticked as well; ticking Color
        /// enables the other two again. Example: Gray 1, BnW 0, Color unticked, so Gray is greyed
        /// out. This handler does not re-evaluate colour dropout.
        /// </summary>
        private void CheckBox_FrontColor_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_FrontColor.IsChecked == true)
            {
                CheckBox_FrontGray.IsEnabled = true;
                CheckBox_FrontBnW.IsEnabled = true;
                m_nRentelixIni_SettingSection_FrontColor = 1;
            }
            else
            {
                if ((m_nRentelixIni_SettingSection_FrontGray == 1) && (m_nRentelixIni_SettingSection_FrontBnW == 0))
                    CheckBox_FrontGray.IsEnabled = false;
                if ((m_nRentelixIni_SettingSection_FrontGray == 0) && (m_nRentelixIni_SettingSection_FrontBnW == 1))
                    CheckBox_FrontBnW.IsEnabled = false;
                m_nRentelixIni_SettingSection_FrontColor = 0;
            }
            UpdateOriginalTypeStatus();
        }

        /// <summary>
        /// Same at-least-one rule for the front side. Gray and BnW also control colour dropout: it
        /// stays enabled while any gray or BnW output is ticked on either side. Otherwise dropout
        /// and the advanced filter controls are reset and the filter slider goes back to 40.
        /// </summary>
        private void CheckBox_FrontGray_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_FrontGray.IsChecked == true)
            {
                CheckBox_FrontColor.IsEnabled = true;
                CheckBox_FrontBnW.IsEnabled = true;
                m_nRentelixIni_SettingSection_FrontGray = 1;
            }
            else
            {
                if ((m_nRentelixIni_SettingSection_FrontColor == 1) && (m_nRentelixIni_SettingSection_FrontBnW == 0))
                    CheckBox_FrontColor.IsEnabled = false;
                if ((m_nRentelixIni_SettingSection_FrontColor == 0) && (m_nRentelixIni_SettingSection_FrontBnW == 1))
                    CheckBox_FrontBnW.IsEnabled = false;
                m_nRentelixIni_SettingSection_FrontGray = 0;
            }
            if ((m_nRentelixIni_SettingSection_FrontGray == 1) || (m_nRentelixIni_SettingSection_FrontBnW == 1) ||
                (m_nRentelixIni_SettingSection_BackGray == 1) || (m_nRentelixIni_SettingSection_BackBnW == 1) )
            {
                ComboBox_ColorDropout.IsEnabled = true;
                ComboBox_ColorDropout.Foreground = System.Windows.Media.Brushes.Black;
                Label_ColorDropout.IsEnabled = true;
            }
            else
            {
                ComboBox_ColorDropout.SelectedIndex = 0;
                CheckBox_AdvancedSetting.IsChecked = false;
                m_nRentelixIni_SettingSection_AdvancedSetting = 0;
                ComboBox_ColorDropout.IsEnabled = false;
                ComboBox_ColorDropout.Foreground = System.Windows.Media.Brushes.LightGray;
                Label_ColorDropout.IsEnabled = false;
                Slider_FilterThreshold.IsEnabled = false;
                Label_FilterThreshold.IsEnabled = false;
                TextBox_Max.Foreground = System.Windows.Media.Brushes.LightGray;
                TextBox_Min.Foreground = System.Windows.Media.Brushes.LightGray; 
                Slider_FilterThreshold.Value = 40;
                TextBox_FilterThreshold.IsEnabled = false;
                CheckBox_AdvancedSetting.Foreground = System.Windows.Media.Brushes.LightGray;
            }
            UpdateOriginalTypeStatus();
        }

        /// <summary>
        /// Mirrors CheckBox_FrontGray_Click, with Color and Gray as the other two outputs.
        /// </summary>
        private void CheckBox_FrontBnW_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_FrontBnW.IsChecked == true)
            {
                CheckBox_FrontColor.IsEnabled = true;
                CheckBox_FrontGray.IsEnabled = true;
                m_nRentelixIni_SettingSection_FrontBnW = 1;
            }
            else
            {
                if ((m_nRentelixIni_SettingSection_FrontColor == 1) && (m_nRentelixIni_SettingSection_FrontGray == 0))
                    CheckBox_FrontColor.IsEnabled = false;
                if ((m_nRentelixIni_SettingSection_FrontColor == 0) && (m_nRentelixIni_SettingSection_FrontGray == 1))
                    CheckBox_FrontGray.IsEnabled = false;
                m_nRentelixIni_SettingSection_FrontBnW = 0;
            }
            if ( (m_nRentelixIni_SettingSection_FrontGray == 1) || (m_nRentelixIni_SettingSection_FrontBnW == 1) ||
                 (m_nRentelixIni_SettingSection_BackGray == 1) || (m_nRentelixIni_SettingSection_BackBnW == 1))
            {
                ComboBox_ColorDropout.IsEnabled = true;
                ComboBox_ColorDropout.Foreground = System.Windows.Media.Brushes.Black;
                Label_ColorDropout.IsEnabled = true;
            }
            else
            {
                ComboBox_ColorDropout.SelectedIndex = 0;
                CheckBox_AdvancedSetting.IsChecked = false;
                m_nRentelixIni_SettingSection_AdvancedSetting = 0;
                ComboBox_ColorDropout.IsEnabled = false;
                ComboBox_ColorDropout.Foreground = System.Windows.Media.Brushes.LightGray;
                Label_ColorDropout.IsEnabled = false;
                Slider_FilterThreshold.IsEnabled = false;
                Label_FilterThreshold.IsEnabled = false;
                TextBox_Max.Foreground = System.Windows.Media.Brushes.LightGray;
                TextBox_Min.Foreground = System.Windows.Media.Brushes.LightGray;
                Slider_FilterThreshold.Value = 40;
                TextBox_FilterThreshold.IsEnabled = false;
                CheckBox_AdvancedSetting.Foreground = System.Windows.Media.Brushes.LightGray;
            }
            UpdateOriginalTypeStatus();
        }

        /// <summary>
        /// Back-side counterpart of CheckBox_FrontColor_Click; it also leaves colour dropout
        /// untouched.
        /// </summary>
        private void CheckBox_BackColor_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_BackColor.IsChecked == true)
            {
                CheckBox_BackGray.IsEnabled = true;
                CheckBox_BackBnW.IsEnabled = true;
                m_nRentelixIni_SettingSection_BackColor = 1;
            }
            else
            {
                if ((m_nRentelixIni_SettingSection_BackGray == 1) && (m_nRentelixIni_SettingSection_BackBnW == 0))
                    CheckBox_BackGray.IsEnabled = false;
                if ((m_nRentelixIni_SettingSection_BackGray == 0) && (m_nRentelixIni_SettingSection_BackBnW == 1))
                    CheckBox_BackBnW.IsEnabled = false;
                m_nRentelixIni_SettingSection_BackColor = 0;
            }
            UpdateOriginalTypeStatus();
        }

        /// <summary>
        /// Back-side counterpart of CheckBox_FrontGray_Click, using the same dropout test across
        /// both sides.
        /// </summary>
        private void CheckBox_BackGray_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_BackGray.IsChecked == true)
            {
                CheckBox_BackColor.IsEnabled = true;
                CheckBox_BackBnW.IsEnabled = true;
                m_nRentelixIni_SettingSection_BackGray = 1;
            }
            else
            {
                if ((m_nRentelixIni_SettingSection_BackColor == 1) && (m_nRentelixIni_SettingSection_BackBnW == 0))
                    CheckBox_BackColor.IsEnabled = false;
                if ((m_nRentelixIni_SettingSection_BackColor == 0) && (m_nRentelixIni_SettingSection_BackBnW == 1))
                    CheckBox_BackBnW.IsEnabled = false;
                m_nRentelixIni_SettingSection_BackGray = 0;
            }
            if ((m_nRentelixIni_SettingSection_FrontGray == 1) || (m_nRentelixIni_SettingSection_FrontBnW == 1) ||
                 (m_nRentelixIni_SettingSection_BackGray == 1) || (m_nRentelixIni_SettingSection_BackBnW == 1))
            {
                ComboBox_ColorDropout.IsEnabled = true;
                ComboBox_ColorDropout.Foreground = System.Windows.Media.Brushes.Black;
                Label_ColorDropout.IsEnabled = true;
            }
            else
            {
                ComboBox_ColorDropout.SelectedIndex = 0;
                CheckBox_AdvancedSetting.IsChecked = false;
                m_nRentelixIni_SettingSection_AdvancedSetting = 0;
                ComboBox_ColorDropout.IsEnabled = false;
                ComboBox_ColorDropout.Foreground = System.Windows.Media.Brushes.LightGray;
                Label_ColorDropout.IsEnabled = false;
                Slider_FilterThreshold.IsEnabled = false;
                Label_FilterThreshold.IsEnabled = false;
                TextBox_Max.Foreground = System.Windows.Media.Brushes.LightGray;
                TextBox_Min.Foreground = System.Windows.Media.Brushes.LightGray;
                Slider_FilterThreshold.Value = 40;
                TextBox_FilterThreshold.IsEnabled = false;
                CheckBox_AdvancedSetting.Foreground = System.Windows.Media.Brushes.LightGray;
            }
            UpdateOriginalTypeStatus();
        }

        /// <summary>
        /// Back-side counterpart of CheckBox_FrontBnW_Click.
        /// </summary>
        private void CheckBox_BackBnW_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_BackBnW.IsChecked == true)
            {
                CheckBox_BackGray.IsEnabled = true;
                CheckBox_BackColor.IsEnabled = true;
                m_nRentelixIni_SettingSection_BackBnW = 1;
            }
            else
            {
                if ((m_nRentelixIni_SettingSection_BackGray == 1) && (m_nRentelixIni_SettingSection_BackColor == 0))
                    CheckBox_BackGray.IsEnabled = false;
                if ((m_nRentelixIni_SettingSection_BackGray == 0) && (m_nRentelixIni_SettingSection_BackColor == 1))
                    CheckBox_BackColor.IsEnabled = false;
                m_nRentelixIni_SettingSection_BackBnW = 0;
            }
            if ((m_nRentelixIni_SettingSection_FrontGray == 1) || (m_nRentelixIni_SettingSection_FrontBnW == 1) ||
                 (m_nRentelixIni_SettingSection_BackGray == 1) || (m_nRentelixIni_SettingSection_BackBnW == 1))
            {
                ComboBox_ColorDropout.IsEnabled = true;
                ComboBox_ColorDropout.Foreground = System.Windows.Media.Brushes.Black;
                Label_ColorDropout.IsEnabled = true;
            }
            else
            {
                ComboBox_ColorDropout.SelectedIndex = 0;
                CheckBox_AdvancedSetting.IsChecked = false;
                m_nRentelixIni_SettingSection_AdvancedSetting = 0;
                ComboBox_ColorDropout.IsEnabled = false;
                ComboBox_ColorDropout.Foreground = System.Windows.Media.Brushes.LightGray;
                Label_ColorDropout.IsEnabled = false;
                Slider_FilterThreshold.IsEnabled = false;
                Label_FilterThreshold.IsEnabled = false;
                TextBox_Max.Foreground = System.Windows.Media.Brushes.LightGray;
                TextBox_Min.Foreground = System.Windows.Media.Brushes.LightGray;
                Slider_FilterThreshold.Value = 40;
                TextBox_FilterThreshold.IsEnabled = false;
                CheckBox_AdvancedSetting.Foreground = System.Windows.Media.Brushes.LightGray;
            }
            UpdateOriginalTypeStatus();
        }

        private void ComboBox_Orientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bWinLoadFinished == false)
                return;

            int temp;
            temp = ComboBox_Orientation.SelectedIndex;
            m_nRentelixIni_SettingSection_Orientation = temp;
        }

        /// <summary>
        /// Stores the document type. The brightness handler uses it to choose the pivot for the BnW
        /// threshold: 178 for Text, 128 otherwise. After the preview is redrawn in the current
        /// mode, any slider offset is zeroed.
        /// </summary>
        private void ComboBox_DocType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bWinLoadFinished == false)
                return;

            int temp;
            temp = ComboBox_DocType.SelectedIndex;
            m_nRentelixIni_SettingSection_OriginalType = temp;

            // update UI display image by scan mode
            int nScanMode = 2;
            if (Prescan.previewUI != null)
            {
                if (ComboBox_ScanMode.SelectedIndex == 0) nScanMode = 2; // Color
                else if (ComboBox_ScanMode.SelectedIndex == 1) nScanMode = 1; // Gray
                else if (ComboBox_ScanMode.SelectedIndex == 2) nScanMode = 0; // BnW
                else if (ComboBox_ScanMode.SelectedIndex == 3) nScanMode = 2; // Custom
                else
                {
                    nScanMode = 2;
                }
                Prescan.previewUI.DisplayPreviewImageByScanMode(nScanMode);
                if ((Slider_Brightness.Value != 0) || (Slider_Contrast.Value != 0))
                {
                    Slider_Brightness.Value = 0;
                    Slider_Contrast.Value = 0;
                }
            }
        }

        private void CheckBox_Descreen_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_Descreen.IsChecked == true)
                m_nRentelixIni_SettingSection_Descreen = 1; // TRUE
            else
                m_nRentelixIni_SettingSection_Descreen = 0;  // FALSE
        }

        private void CheckBox_UnsharpMask_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_UnsharpMask.IsChecked == true)
                m_nRentelixIni_SettingSection_UnsharpMask = 1; // TRUE
            else
                m_nRentelixIni_SettingSection_UnsharpMask = 0;  // FALSE
        }

        private void CheckBox_PunchHoleRemoval_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_PunchHoleRemoval.IsChecked == true)
                m_nRentelixIni_SettingSection_PunchHoleRemoval = 1; // TRUE
            else
                m_nRentelixIni_SettingSection_PunchHoleRemoval = 0;  // FALSE
        }

        /// <summary>
        /// Index 0 (None) turns the advanced filter option off and puts the threshold slider back
        /// to 40, which its ValueChanged handler stores. Choosing a dropout colour only enables the
        /// Advanced checkbox; CheckBox_AdvancedSetting_Click then controls the slider.
        /// </summary>
        private void ComboBox_ColorDropout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bWinLoadFinished == false)
                return;

            int temp;
            temp = ComboBox_ColorDropout.SelectedIndex;
            m_nRentelixIni_SettingSection_ColorDropout = temp;
            if ( temp == 0)
            {
                Slider_FilterThreshold.IsEnabled = false;
                Label_FilterThreshold.IsEnabled = false;
                TextBox_Max.Foreground = System.Windows.Media.Brushes.LightGray;
                TextBox_Min.Foreground = System.Windows.Media.Brushes.LightGray;
                Slider_FilterThreshold.Value = 40;
                CheckBox_AdvancedSetting.IsEnabled = false;
                CheckBox_AdvancedSetting.IsChecked = false;
                m_nRentelixIni_SettingSection_AdvancedSetting = 0;
                CheckBox_AdvancedSetting.Foreground = System.Windows.Media.Brushes.LightGray;
                TextBox_FilterThreshold.IsEnabled = false;
            }
            else
            {
                CheckBox_AdvancedSetting.IsEnabled = true;
                CheckBox_AdvancedSetting.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        /// <summary>
        /// The cast truncates, so 40.9 is stored as 40.
        /// </summary>
        private void Slider_FilterThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_nRentelixIni_SettingSection_FilterThreshold = (int)Slider_FilterThreshold.Value;
        }

        /// <summary>
        /// Undoes an insertion that leaves the text unparsable as a double under the current
        /// culture. Only the first change is checked. Typing a into 12 at offset 2 gives 12a, which
        /// fails, so the a is removed and the caret returns to offset 2. Deletions are never
        /// undone.
        /// </summary>
        private void TextBox_FilterThreshold_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textbox = sender as System.Windows.Controls.TextBox;
            TextChange[] change = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(change, 0);

            int offset = change[0].Offset;
            if (change[0].AddedLength > 0)
            {
                double num = 0;
                if (!Double.TryParse(textbox.Text, out num))
                {
                    textbox.Text = textbox.Text.Remove(offset, change[0].AddedLength);
                    textbox.Select(offset, 0);
                }
            }
        }

        /// <summary>
        /// Ticking enables the filter-threshold slider, label and text box. Unticking disables them
        /// and returns the slider to 40, which the slider handler stores.
        /// </summary>
        private void CheckBox_AdvancedSetting_Click(object sender, RoutedEventArgs e)
        {
            if (CheckBox_AdvancedSetting.IsChecked == true)
            {
                m_nRentelixIni_SettingSection_AdvancedSetting = (int)PanelScanApp.Module.UIAdvancedSetting.Enable; // True
                Slider_FilterThreshold.IsEnabled = true;
                Label_FilterThreshold.IsEnabled = true;
                TextBox_Max.Foreground = System.Windows.Media.Brushes.Black;
                TextBox_Min.Foreground = System.Windows.Media.Brushes.Black; ;
                TextBox_FilterThreshold.IsEnabled = true;
            }
            else
            {
                m_nRentelixIni_SettingSection_AdvancedSetting = 0; // False
                Slider_FilterThreshold.IsEnabled = false;
                Label_FilterThreshold.IsEnabled = false;
                TextBox_Max.Foreground = System.Windows.Media.Brushes.LightGray;
                TextBox_Min.Foreground = System.Windows.Media.Brushes.LightGray;
                Slider_FilterThreshold.Value = 40;
                TextBox_FilterThreshold.IsEnabled = false;
            }
        }

        /// <summary>
        /// Blocks only a second decimal point, whether from the numpad or the main keyboard. Every
        /// other key, letters included, passes here and is left to the TextChanged handler.
        /// </summary>
        private void TextBox_FilterThreshold_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var textbox = sender as TextBox;
            //Input Key.NumPad0 ~ NumPad9 or decimal
            if ((((int)e.Key >= (int)System.Windows.Input.Key.NumPad0 && (int)e.Key <= (int)System.Windows.Input.Key.NumPad9) || e.Key == System.Windows.Input.Key.Decimal))
            {
                //If decimal is key already pressed set handlede true
                if (textbox.Text.Contains(".") && e.Key == System.Windows.Input.Key.Decimal)
                {
                    e.Handled = true;
                }
                else
                    e.Handled = false;
            }
            //Key D0 ~ D9 or period without shift key
            else if ((((int)e.Key >= (int)System.Windows.Input.Key.D0 && (int)e.Key <= (int)System.Windows.Input.Key.D9) || e.Key == System.Windows.Input.Key.OemPeriod) && e.KeyboardDevice.Modifiers != System.Windows.Input.ModifierKeys.Shift)
            {
                if (textbox.Text.Contains(".") && e.Key == System.Windows.Input.Key.OemPeriod)
                {
                    e.Handled = true;
                }
                else
                    e.Handled = false;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Thick media and ultrasonic multifeed detection exclude each other. Ticking thick media
        /// unticks, disables and zeroes detection. Unticking it re-enables detection only when
        /// ultrasonic hardware is present, and leaves detection unticked.
        /// </summary>
        private void CheckBox_ThickMedia_Click(object sender, RoutedEventArgs e)
        {         
            if (CheckBox_ThickMedia.IsChecked == true)
            {
                m_nRentelixIni_SettingSection_ThickMedia = 1;
                CheckBox_UltrasonicMultiFeedDetection.IsChecked = false;
                CheckBox_UltrasonicMultiFeedDetection.IsEnabled = false;
                m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = 0;
                CheckBox_UltrasonicMultiFeedDetection.Foreground = System.Windows.Media.Brushes.LightGray;
            } else
            {
                m_nRentelixIni_SettingSection_ThickMedia = 0;

                if (bUltrasonic == true)
                {
                    CheckBox_UltrasonicMultiFeedDetection.IsEnabled = true;
                    CheckBox_UltrasonicMultiFeedDetection.Foreground = System.Windows.Media.Brushes.Black;
                }
                else
                {
                    CheckBox_UltrasonicMultiFeedDetection.IsEnabled = false;
                    CheckBox_UltrasonicMultiFeedDetection.Foreground = System.Windows.Media.Brushes.LightGray;
                    m_nRentelixIni_SettingSection_UltrasonicMultiFeedDetection = 0;
                }
            }
        }
    }
}
