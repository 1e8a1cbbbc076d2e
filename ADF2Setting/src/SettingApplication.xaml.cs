using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Text.RegularExpressions;
namespace ADF2Setting
{
    /// <summary>
    /// SettingApplication.xaml 的互動邏輯
    /// </summary>
    public partial class SettingApplication : Page
    {
        /// <summary>
        /// Win32 profile bindings that read and write values in an INI-style file, addressed by
        /// section name and key name.
        /// </summary>
        [DllImport("kernel32")] 
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath); 

        /// <summary>
        /// Copies the value for the section and key into the caller's StringBuilder, up to size
        /// characters. It returns the number of characters copied and uses def when the key is
        /// absent.
        /// </summary>
        [DllImport("kernel32")] 
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Returns the key's value read as an integer, or def when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);

        /// <summary>
        /// Asks the shell to run the named operation, such as "open", on a file or URL, using
        /// whatever handler the system has registered for it.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        // Ini file path
        internal string m_strSettingIniFile = string.Empty;

        /// <summary>
        /// Raw file-type entries such as "PDF(*.pdf)", in the same order as the cboFileType items.
        /// Every method that indexes this array with cboFileType.SelectedIndex needs
        /// InitializeSettings to have filled it first, and needs the combo to have a selection.
        /// </summary>
        internal string[] strFileTypeContent;
        /// <summary>
        /// Language names in the same order as the cboOCRLanguage items. The selection handler
        /// stores the entry from this array rather than the combo's displayed text.
        /// </summary>
        internal string[] strOcrLanguageList;

        /// <summary>
        /// Stays false for the whole constructor, so selection handlers fired while the controls
        /// are filled can tell setup apart from a user change. Only cboScanSource_SelectionChanged
        /// and cboScanSize_SelectionChanged test it.
        /// </summary>
        internal bool bWinLoadFinished = false; // On_Loaded had finished
        /// <summary>
        /// Becomes true only when OCR.InitSetting succeeds. It gates the OCR language combo and
        /// decides whether the not-installed warning may appear.
        /// </summary>
        internal bool bOcrInitialSucceed = false;
        internal bool bPageManagerInitialSucceed = false;

        /// <summary>
        /// Created in UpdateLocalizeUI. Every GetString call in this class goes through it, so
        /// UpdateLocalizeUI must run before InitializeSettings or any handler.
        /// </summary>
        private Localization local;

        /// <summary>
        /// progs and progsPath are parallel lists: entry i of progs is the display name for the
        /// path in entry i of progsPath. cboApplication items are built from progs in the same
        /// order, so a combo index selects a path through GetApplicationPath.
        /// </summary>
        List<string> progs = new List<string>();       // application name list
        List<string> progsPath = new List<string>();   // Application path
       
        /// <summary>
        /// True when the saved application path matched none of the detected programs and was
        /// appended as an extra last entry. btnBrowseApplication_Click reads the old value to know
        /// whether the combo's last item is such an entry that must be replaced.
        /// </summary>
        internal bool bAddCustomItem = true;
        /// <summary>
        /// Setup order matters. Controls exist only after InitializeComponent. The program lists
        /// must be built before InitializeSettings fills cboApplication from them, and
        /// UpdateLocalizeUI must create `local` before InitializeSettings asks it for strings. The
        /// paste handler attached to txtLongSheetLength here is PasteHandler.
        /// </summary>
        public SettingApplication()
        {            
            InitializeComponent();
            bWinLoadFinished = false;
            Debug.WriteLine("Application--- agrs: " + MainWindow.mySelf.args[0]);
            // With no path from MainWindow, the INI path stays empty. File.Exists then returns
            // false and the warning below is shown.
            if (MainWindow.mySelf.strSettingFile != string.Empty)
                m_strSettingIniFile = MainWindow.mySelf.strSettingFile;

            // Check Scan setting file is exist
            if (!File.Exists(m_strSettingIniFile))
            {
                // A missing settings file is only reported. Construction goes on with whatever
                // values MainWindow already holds.
                Debug.WriteLine(m_strSettingIniFile + " file is not exist");
                System.Windows.MessageBox.Show("settings.ini file is not exist");
            }
            
            // Init. program lists
            vSetProgramLists();

            // Update languages
            UpdateLocalizeUI();

            // Initial the settings from setting file
            InitializeSettings();

            // cboApplication_SelectionChanged also writes this text with an application display
            // name. Setting it here, after InitializeSettings, leaves the saved title in place
            // once setup ends.
            MainWindow.mySelf.txtButtonCustomName.Text = MainWindow.mySelf.m_strScanTo_Title;

            // The long sheet length only allow the numbers.
            System.Windows.DataObject.AddPastingHandler(txtLongSheetLength, PasteHandler);

            Debug.WriteLine("SettingApplication initial");
            // Set last, so every handler fired by the setup above still saw false.
            bWinLoadFinished = true;
        }

        // Get program path by index
        private string GetApplicationPath(int index)
        {
            // Returns null for an index at or past the end. Its only caller clamps a negative
            // index to 0 first.
            if (progsPath.Count > index)
                return progsPath[index];
            else
                return null;
        }

        // Get Application name form application display name
        private string GetAppDisplayName(string strApp)
        {
            // The two arrays are index-aligned lookup tables: key i maps to display name i. The
            // input is lowercased and tested with Contains against each key in order, so the first
            // key found anywhere in the name wins, and a longer key placed after a shorter one it
            // contains would never be reached. A name matching no key comes back unchanged.
            string[] strAppName = { "mspaint", "photoshop","prestopm", "mediaimpression","acrodist","illustrator","acdsee", "gimp-2.8", "paperport", "photostudio", "if42le","photodirector6"};
            string[] strAppDisp = { "MSPaint", "Photoshop","Presto! PageManager", "ArcSoft MediaImpression","Adobe Acrobat","Illustrator","ACDSee", "GIMP", "PaperPort", "PhotoStudio", "ImageFolio","PhotoDirector"};

            int i = 0;

            for (i = 0; i < strAppName.Length; i++)
            {
                if (strApp.ToLower().Contains(strAppName[i]))
                {
                    return strAppDisp[i];
                }
            }

            return strApp;
        }

        //check if the registry exists and search it's display name
        private void vSetProgramLists()
        {
            // Rebuilds progs and progsPath from registry lookups, then appends the saved
            // application path as a custom entry when no detected program matches it. Callers that
            // fill cboApplication afterward rely on the two lists having equal length.
            string strProgPath = string.Empty;
            string strSavedAppName = string.Empty;

            //Clear program lists.
            progs.Clear();
            // Both lists are cleared because btnBrowseApplication_Click calls this method again to
            // rebuild them.
            progsPath.Clear();

            // Starts true; any detected program whose path contains the saved application's file
            // name clears it.
            bAddCustomItem = true;

            strProgPath = MainWindow.mySelf.m_strScanTo_ApplicationPath;
            // Only the file name without extension is compared. For example, a saved
            // "D:\Tools\Editor.exe" gives "Editor", which matches any detected path containing
            // "Editor". If the saved path is empty, the name is empty, every Contains test
            // succeeds, and no custom entry is added.
            strSavedAppName = System.IO.Path.GetFileNameWithoutExtension(strProgPath);

            // The edit-command lookup goes first, so when it succeeds that program takes index 0,
            // the index InitializeSettings falls back to when nothing matches.
            string strMSPaintExePath = GetMSPaintExePath();
            if (strMSPaintExePath != null)
            {
                progs.Add( GetAppDisplayName(System.IO.Path.GetFileNameWithoutExtension(strMSPaintExePath)));
                progsPath.Add(strMSPaintExePath);
                if (strMSPaintExePath.Contains(strSavedAppName))
                    bAddCustomItem = false;
            }

            // Each executable name is looked up under the system App Paths key. Those found are
            // appended in this order after the first entry, which fixes their order in the combo.
            string[] strAppNameArray = { "Photoshop.exe", "Prestopm.exe", "MediaImpression.exe"};
            for (int i = 0; i < strAppNameArray.Length; i++)
            {
                strMSPaintExePath = GetApplicationExePath(strAppNameArray[i]);
                if (strMSPaintExePath != null)
                {
                    progs.Add(GetAppDisplayName(System.IO.Path.GetFileNameWithoutExtension(strMSPaintExePath)));
                    progsPath.Add(strMSPaintExePath);
                    if (strMSPaintExePath.Contains(strSavedAppName))
                        bAddCustomItem = false;
                } 
            }


            //if applicationPath from setting.ini is new.
            //add it into the lists.
            if (bAddCustomItem)
            {
                // The custom entry is appended only for a non-empty saved path. A name and a path
                // are always added together, so the parallel lists stay aligned.
                if (!String.IsNullOrEmpty(strProgPath))
                {
                    progs.Add(strSavedAppName);
                    progsPath.Add(strProgPath);
                }
            }
        }


        // Find Application by Programe ID
        public string GetRegisteredApplication(string StrProgID)
        {
            // Looks up the shell "open" command registered for a class name in HKEY_CLASSES_ROOT.
            // It returns the command's default value, or null when no key is found or any
            // exception occurs.
            Microsoft.Win32.RegistryKey hkeyClass;

            // Opens the registry view that matches the OS bitness, so a 32-bit process on a 64-bit
            // system still reads the 64-bit classes.
            if (!Environment.Is64BitOperatingSystem)
            {
                hkeyClass = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.ClassesRoot, Microsoft.Win32.RegistryView.Registry32);
                
            }
            else
            {
                hkeyClass = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.ClassesRoot, Microsoft.Win32.RegistryView.Registry64);
                
            }
            Microsoft.Win32.RegistryKey key;
            String retKey;

            try
            {
                // The class name is tried directly first. If that fails, it is tried under the
                // Applications subtree.
                key = hkeyClass.OpenSubKey(StrProgID + "\\shell\\open\\command");
                if (key == null)
                {
                    //if key is null we might be in an application, versus a progId
                    //applications reference their progIds in a different hive (clever or stupid? you decide)
                    key = hkeyClass.OpenSubKey("\\Applications\\" + StrProgID + "\\shell\\open\\command");
                }

                if (key != null)
                {
                    // The default value is the whole registered command line, which can include
                    // quotes and arguments such as a file placeholder; it is returned unparsed. If
                    // the key has no default value, ToString throws and the catch below returns
                    // null.
                    retKey = key.GetValue(null).ToString();//get the first value
                    key.Close();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;//probably a permissions exception
            }
            return retKey;
        }




        //get the registry of MSPaint, and return its exe path
        private string GetMSPaintExePath()
        {
            // Reads the default value of the HKLM edit command for the system paint program and
            // extracts the executable path. It returns null when the key is missing.
            string ExePath = "";
            string _regMSPaint;

            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey key_MSPaint = hklm.OpenSubKey(@"SOFTWARE\Classes\Applications\mspaint.exe\shell\edit\command");

            if (key_MSPaint != null)
            {
                _regMSPaint = key_MSPaint.GetValue("").ToString();
                // It takes the first space-separated token, then the text between that token's
                // first pair of quotes. For example, "\"C:\Win\app.exe\" \"%1\"" gives the first
                // token "\"C:\Win\app.exe\"", which splits on quotes into "", "C:\Win\app.exe",
                // "", so index 1 is the path.
                String[] splited = _regMSPaint.Split(' ');
 
                _regMSPaint = splited[0];
 
                String[] splitedPath = _regMSPaint.Split('\"');
                ExePath = splitedPath[1];

            }
            else
            {
                ExePath = null;
            }

            return ExePath;
        }

        //get the registry of Adobe Photoshop, and return its exe path
        private string GetPhotoShopExePath()
        {
            // Reads the default value of one fixed App Paths entry, which is stored as the
            // executable's full path and returned as is. It returns null when the key is missing.
            string ExePath = "";
            string _regPhotoShop;

            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey key_PhotoShop = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\PhotoShop.exe");

            if (key_PhotoShop != null)
            {
                _regPhotoShop = key_PhotoShop.GetValue("").ToString();
                ExePath = _regPhotoShop;

            }
            else
            {
                ExePath = null;
            }

            return ExePath;
        }

        //get the registry of Scanned Media Impression, and return its exe path
        private string GetMediaImpressionExePath()
        {
            // Same App Paths lookup as the method above, for another executable name; it returns
            // null when the key is missing.
            string ExePath = "";
            string _regPhotoShop;

            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey key_PhotoShop = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\MediaImpression.exe");

            if (key_PhotoShop != null)
            {
                _regPhotoShop = key_PhotoShop.GetValue("").ToString();
                ExePath = _regPhotoShop;

            }
            else
            {
                ExePath = null;
            }

            return ExePath;
        }


        //get the registry of Presto! Page Manager, and return its exe path
        private string GetPageManagerExePath()
        {
            // Same App Paths lookup for a third executable name; it returns null when the key is
            // missing.
            string ExePath = "";
            string _regPhotoShop;

            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey key_PhotoShop = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Prestopm.exe");

            if (key_PhotoShop != null)
            {
                _regPhotoShop = key_PhotoShop.GetValue("").ToString();
                ExePath = _regPhotoShop;

            }
            else
            {
                ExePath = null;
            }
            return ExePath;
        }

        //get the registry of Nuance BusinessCard Reader 2, and return its exe path
        private string GetBusinessCardReader2ExePath()
        {
            // Same App Paths lookup, but a missing key yields the string "None" rather than null,
            // so a caller must test for that text.
            string ExePath = "";
            string _regPhotoShop;

            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey key_PhotoShop = hklm.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\BusinessCardReader.exe");

            if (key_PhotoShop != null)
            {
                _regPhotoShop = key_PhotoShop.GetValue("").ToString();
                ExePath = _regPhotoShop;

            }
            else
            {
                ExePath = "None";
            }

            return ExePath;
        }


        //get the registry of the given application, and return its exe path
        private string GetApplicationExePath(string strAppName)
        {
            // General App Paths lookup used by vSetProgramLists. strAppName is the executable's
            // file name with extension, and is appended to the App Paths key path. It returns the
            // default value, or null when no such subkey exists.
            string ExePath = "";
            string _regPhotoShop;
            string strQueryName = string.Empty;

            Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;

            strQueryName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + strAppName;

            Microsoft.Win32.RegistryKey key_PhotoShop = hklm.OpenSubKey(strQueryName);

            if (key_PhotoShop != null)
            {
                _regPhotoShop = key_PhotoShop.GetValue("").ToString();
                ExePath = _regPhotoShop;

            }
            else
            {
                ExePath = null;
            }

            return ExePath;
        }

        /// <summary>
        /// Creates the Localization instance and assigns every localized caption. The front-side
        /// and rear-side output check boxes share the same three string keys.
        /// </summary>
        private void UpdateLocalizeUI()
        {
            local = new Localization();

            itemScanTo.Header           = local.GetString("strDestination");
            itemScanSetting.Header      = local.GetString("strScanSetting");
            itemImageAdjustment.Header  = local.GetString("strImageAdjustment");

            lblApplication.Content          = local.GetString("strApplication");
            lblSavePath.Content             = local.GetString("strSavePath");
            lblFileType.Content             = local.GetString("strFileType");
            lblOCRLanguage.Content          = local.GetString("strOCRLanguage");
            lblFileCompression.Content      = local.GetString("strFileCompression");
            lblCompressionHigh.Content      = local.GetString("strCompressionRatioHigh");
            lblCompressionRatioLow.Content  = local.GetString("strCompressionRatioLow");
            lblCompressionRatioMedium.Content = local.GetString("strCompressionRatioMedium");

            btnBrowseApplication.Content    = local.GetString("strAdd");
            btnBrowse.Content               = local.GetString("strBrowse");
            btnCustomName.Content           = local.GetString("strFileNameSettings");

            chkSearchablePDF.Content        = local.GetString("strSearchablePDF");
            chkOpenAfterOCR.Content         = local.GetString("strOpenAfterScanSave");
            txtOcrNotInstalled.Text         = local.GetString("strOcrHasNotInstalled");

            lblScanSource.Content           = local.GetString("strScanSource");
            lblScanMode.Content             = local.GetString("strScanMode");
            lblScanSize.Content             = local.GetString("strScanSize");
            lblScanResolution.Content       = local.GetString("strScanResolution");
            lblLength.Content               = local.GetString("strLength");
            lblDocumentOrientation.Content  = local.GetString("strRotation");
            lblOriginalType.Content         = local.GetString("strOriginalType");

            lblPageSetting.Content          = local.GetString("strPageSetting");
            lblDetection.Content            = local.GetString("strDetection");

            chkThickMedia.Content           = local.GetString("strThickMedia");
            chkThickMedia.ToolTip           = local.GetString("strThickMediaTooltip");
            chkMergeImages.Content          = local.GetString("strMergeImages");
            chkDeskew.Content               = local.GetString("strDeskew");
            chkRemoveBlankPage.Content      = local.GetString("strRemoveBlankPage");
            chkStopScanning.Content         = local.GetString("strStopScanning");
            chkMultiFeedAlarmOn.Content     = local.GetString("strMultiFeedAlarmOn");
            chkContinueScan.Content         = local.GetString("strContinueScan");
            chkDocumentProtection.Content   = local.GetString("strDocumentProtection");

            lblFrontSide.Content            = local.GetString("strFrontSide");
            lblRearSide.Content             = local.GetString("strRearSide");
            chkFrontSideColor.Content       = local.GetString("strColor");
            chkFrontSideGray.Content        = local.GetString("strGray");
            chkFrontSideBW.Content          = local.GetString("strLineart");
            chkRearSideColor.Content        = local.GetString("strColor");
            chkRearSideGray.Content         = local.GetString("strGray");
            chkRearSideBW.Content           = local.GetString("strLineart");

            lblBrightness.Content           = local.GetString("strBrightness");
            lblContrast.Content             = local.GetString("strContrast");
            chkUnsharpMask.Content          = local.GetString("strUnsharpMask");
            chkDescreen.Content             = local.GetString("strDescreen");
            chkTextEnhanced.Content         = local.GetString("strTextEnhanced");
            chkPunchHolesRemoval.Content    = local.GetString("strPunchHolesRemoval");
            lblColorDropout.Content         = local.GetString("strColorDropout");
            lblFilterThreshold.Content      = local.GetString("strFilterThreshold");
            lblRotation.Content             = local.GetString("strRotation");
            lblImageAdjustment.Content      = local.GetString("strBrightnessAndContrast");
            lblColorProperty.Content        = local.GetString("strImprovementAndSetting");
            chkDropoutAdvanced.Content      = local.GetString("strAdvanced");
            lblMaximum.Content              = local.GetString("strMaximum");
            lblMinimum.Content              = local.GetString("strMinimum");
        }


        /// <summary>
        /// Parses an integer and caps it at MaxValue. Null, empty or unparsable text gives 0, and
        /// only the upper bound is enforced. For example, ("7", 2) gives 2, ("abc", 2) gives 0, and
        /// ("-1", 2) gives -1.
        /// </summary>
        private int iGetValidValue(string strValue , int MaxValue)
        {
            int iValue = 0;
            if (!String.IsNullOrEmpty(strValue))
            {
                try 
                {
                    iValue = Convert.ToInt32(strValue);
                }
                catch (System.Exception Excp) 
                {
                    Debug.WriteLine(Excp.Message);
                    iValue = 0; 
                }
            }

            if (iValue > MaxValue)
                iValue = MaxValue;

            return iValue;
        }

        /// <summary>
        /// Maps a raw scan-source name to its localized caption through two index-aligned arrays.
        /// CompareTo returning 0 means equal under the current culture. An unknown name is shown as
        /// is, while the combo index still addresses the raw MainWindow array.
        /// </summary>
        private string strGetScanSourceContent( string strContent)
        {
            string[] strArray = {"Simplex","Duplex","Flatbed"};
            string[] strArray2 = { local.GetString("strSimplex"), local.GetString("strDuplex"), local.GetString("strFlatbed") };
            int i;
            for (i = 0; i < strArray.Length; i++)
            {
                if (0 == strContent.CompareTo(strArray[i]))
                    return strArray2[i];
            }
            return strContent;
        }

        /// <summary>
        /// Same raw-to-localized mapping for orientation names. An unknown raw name passes through
        /// unchanged.
        /// </summary>
        private string strGetDocumentOrientationContent(string strContent)
        {
            string[] strArray = { "None", "90CW", "90CCW", "180", "TextOrientationDetect" };
            string[] strArray2 = { local.GetString("strNone"), local.GetString("strRotation90CW"), local.GetString("strRotation90CCW"), local.GetString("strRotation180"), local.GetString("strTextOrientationDetection") };
            int i;
            for (i = 0; i < strArray.Length; i++)
            {
                if (0 == strContent.CompareTo(strArray[i]))
                    return strArray2[i];
            }
            return strContent;
        }

        /// <summary>
        /// Same raw-to-localized mapping for original-type names. An unknown raw name passes
        /// through unchanged.
        /// </summary>
        private string strGetOriginalTypeContent( string strContent)
        {
            string[] strArray = {"Text","Photo","Text/Photo"};
            string[] strArray2 = { local.GetString("strText"), local.GetString("strPhoto"), local.GetString("strTextPhoto") };
            int i;
            for (i = 0; i < strArray.Length; i++)
            {
                if (0 == strContent.CompareTo(strArray[i]))
                    return strArray2[i];
            }
            return strContent;
        }

        /// <summary>
        /// Takes the first '.' and the three characters after it. For "JPEG(*.jpg)" (length 11),
        /// the dot is at 6, and 6 ≤ 11 − 4, so the result is ".jpg". A missing dot, a dot at index
        /// 0, or fewer than three characters after the dot gives the default ".jpg", and a longer
        /// extension is cut, so "(*.tiff)" gives ".tif".
        /// </summary>
        private string strGetFileTypeExtension(string strFileType)
        {
            string strFileTypeExtension = ".jpg"; //Default
            int iCurDotIndex = 0;

            iCurDotIndex = strFileType.IndexOf('.');
           
            if (iCurDotIndex > 0 && iCurDotIndex <= (strFileType.Length - 4))
                strFileTypeExtension = strFileType.Substring(iCurDotIndex,4);

            return  strFileTypeExtension ;
        }

       
        /// <summary>
        /// Extension of the file type currently selected in cboFileType; it needs a selection,
        /// because index −1 cannot address strFileTypeContent.
        /// </summary>
        private string strGetCurrentFileTypeExtension()
        {
            int iCurType = cboFileType.SelectedIndex;
            return strGetFileTypeExtension(strFileTypeContent[iCurType]);
        }

        /// <summary>
        /// Fills every combo and check box from MainWindow's stored settings, then runs the
        /// enable/disable rules. Selections set here can fire their SelectionChanged handlers,
        /// which already call those rules and may rewrite stored fields while filling is under way.
        /// </summary>
        private void InitializeSettings()
        {
            int i = 0;
            char[] delimiter = { ' ' };

            // These six flags snapshot the stored front/rear outputs before any combo is filled. A
            // scan mode or scan source handler fired during filling reaches vSetMultiColorOutput,
            // which rewrites those MainWindow fields; the values captured here are written back
            // once the combos are filled.
            bool bHasFrontSideColor = false;
            bool bHasFrontSideGray = false;
            bool bHasFrontSideBW = false;

            bool bHasRearSideColor = false;
            bool bHasRearSideGray = false;
            bool bHasRearSideBW = false;

            int iSearchablePDF = 0;
            int iOpenAfterOCR = 0;

            // Get Front Side and Rear Side color/gray/b&w enable
            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1) 
                bHasFrontSideColor = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1) 
                bHasFrontSideGray = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1) 
                bHasFrontSideBW = true;

            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1) 
                bHasRearSideColor = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1) 
                bHasRearSideGray = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1) 
                bHasRearSideBW = true;

            // Any non-zero number counts as on. A null or empty string leaves the option off.
            if (!String.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_SearchablePDF))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_SearchablePDF) != 0)
                    iSearchablePDF = 1;
            }

            if (!String.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_OpenAfterDone))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_OpenAfterDone) != 0)
                    iOpenAfterOCR = 1;
            }
            
            
            // Scan to setting.
            txtSavePath.Text = MainWindow.mySelf.m_strScanTo_SavePath;

            if (iSearchablePDF == 0)
                chkSearchablePDF.IsChecked = false;
            else
                chkSearchablePDF.IsChecked = true;

            if (iOpenAfterOCR == 0)
                chkOpenAfterOCR.IsChecked = false;
            else
                chkOpenAfterOCR.IsChecked = true;

            // Find Compression ratio
            sliderCompressionRatio.Value = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileCompression, 2);

            // Insert combobox BmpSizeList items
            string[] BmpSizeList = { local.GetString("strSizeAuto"), local.GetString("strSizeA4"), local.GetString("strSizeA5"), local.GetString("strSizeA6"), local.GetString("strSizeB5"),
                                      local.GetString("strSizeB6"), local.GetString("strSizeLetter"), local.GetString("strSizeLegal"), local.GetString("strSizeLongSheet")};
                
            // The nine sizes get tags that other methods test. Indexes 2 to 5 get "A5B5", which
            // vSetScanSizeA5B5 hides at one resolution. Index 8 gets "longsheet", which
            // vSetScanSizeLength and vSetStopScanAfterMultiFeed check. All others get "normal".
            for (i = 0; i < BmpSizeList.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();

                if (i >= 2 && i <= 5)
                    item.Tag = "A5B5";
                else if (i == 8)
                    item.Tag = "longsheet";
                else
                    item.Tag = "normal";

                item.Content = BmpSizeList[i];
                item.IsEnabled = true;
                this.cboScanSize.Items.Add(item);
            }
            // The stored index is used without a range check.
            cboScanSize.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSize;
            txtLongSheetLength.Text = MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString();
            // Caps typed input at four characters, so the long-sheet length can be at most 9999.
            txtLongSheetLength.MaxLength = 4;

            // Insert combobox Application items
            foreach (String strProgram in progs)
            {
                // Items follow progs order, so item i corresponds to progsPath[i].
                ComboBoxItem item2 = new ComboBoxItem();
                item2.Content = strProgram;
                item2.IsEnabled = true;

                this.cboApplication.Items.Add(item2);
            }

            if (progs.Count > 0)
            {
                int intProg;
                for (intProg = 0; intProg < progsPath.Count; intProg++)
                {
                    // Selects the first entry whose path contains the saved application's file
                    // name. For example, a saved "D:\X\Editor.exe" against paths ["C:\A\p.exe",
                    // "D:\X\Editor.exe"] selects index 1.
                    if (progsPath[intProg].ToString().Contains(System.IO.Path.GetFileNameWithoutExtension(MainWindow.mySelf.m_strScanTo_ApplicationPath)))
                    {
                        cboApplication.SelectedIndex = intProg;
                        break;
                    }
                }

                // The loop ran to the end without a match, so the first entry is selected.
                if (!(intProg < progsPath.Count))
                    cboApplication.SelectedIndex = 0;

            }

            // Insert combobox File type items
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_FileTypeContent))
            {
                // The stored file-type list is split on single spaces, one entry per token. With
                // no stored list, the five defaults below are used.
                strFileTypeContent = MainWindow.mySelf.m_strScanTo_FileTypeContent.Split(delimiter);
            }
            else
            {
                this.strFileTypeContent = new string[] { "JPEG(*.jpg)", "BMP(*.bmp)", "PDF(*.pdf)", "TIFF(*.tif)", "Multi-TIFF(*.tif)" };
            }

            for (i = 0; i < strFileTypeContent.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // Only the displayed text is localized. The raw entries kept in strFileTypeContent
                // are what every "pdf", "jpg" and long-sheet test checks.
                item.Content = local.GetFileType(strFileTypeContent[i]);
                item.IsEnabled = true;

                this.cboFileType.Items.Add(item);
            }

            // The stored index is capped at the last file type. A negative stored value is not
            // raised.
            cboFileType.SelectedIndex = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileTypeIdx, (strFileTypeContent.Length - 1));


            // Insert combobox "DocumentOrientation"
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // Item i stays tied to entry i of MainWindow's orientation array;
                // vSetDocumentOrientation relies on this when it looks for the text-orientation
                // entry.
                item.Content = strGetDocumentOrientationContent(MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i]);
                item.IsEnabled = true;

                this.cboDocumentOrientation.Items.Add(item);
            }
            cboDocumentOrientation.SelectedIndex = MainWindow.mySelf.m_intScanSettings_DocumentOrientation;

            // Insert combobox "ScanResolution"
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanResolution.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();

                // Only the caption gets the " dpi" suffix. Other methods run Convert.ToInt32 on
                // the raw array entries, so those entries must be plain integers.
                item.Content = MainWindow.mySelf.m_strScanSettings_ScanResolution[i] + " dpi";
                item.IsEnabled = true;

                this.cboScanResolution.Items.Add(item);
            }
            cboScanResolution.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanResolution;

            // Insert combobox "ScanSource"
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSource.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();

                item.Content = strGetScanSourceContent(MainWindow.mySelf.m_strScanSettings_ScanSource[i]);
                item.IsEnabled = true;

                this.cboScanSource.Items.Add(item);
            }
            cboScanSource.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSource;

            // Merge Images
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 0)
                chkMergeImages.IsChecked = false;
            else
                chkMergeImages.IsChecked = true;

            // Index 0 is "yes" and index 1 is "no". vSetStopScanAfterMultiFeed disables multi-feed
            // stopping when merging is on with index 0.
            string[] MergeImagesList = { local.GetString("strUseProtectiveYes"), local.GetString("strUseProtectiveNo") };

            for (i = 0; i < MergeImagesList.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();

                item.Content = MergeImagesList[i];
                item.IsEnabled = true;

                this.cboMergeImages.Items.Add(item);
            }
            cboMergeImages.SelectedIndex = MainWindow.mySelf.m_intScanSettings_MergeImagesIdx;


            // Insert combobox "Original Type"
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_OriginalType.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strGetOriginalTypeContent(MainWindow.mySelf.m_strScanSettings_OriginalType[i]);
                item.IsEnabled = true;

                this.cboOriginalType.Items.Add(item);
            }
            cboOriginalType.SelectedIndex = MainWindow.mySelf.m_intScanSettings_OrigianlType;

            // Filter Threshold Enabled
            if (MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled == 0)
                chkDropoutAdvanced.IsChecked = false;
            else
                chkDropoutAdvanced.IsChecked = true;

            // Insert combobox "Color Dropout", 
            string[] ColorDropout = { local.GetString("strNone"), local.GetString("strColorRed"), local.GetString("strColorGreen"), local.GetString("strColorBlue") };

            // Index 0 is "none", which vSetDropoutAdvanced treats as no dropout and uses to clear
            // the advanced option.
            for (i = 0; i < ColorDropout.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();

                item.Content = ColorDropout[i];
                item.IsEnabled = true;

                this.cboColorDropout.Items.Add(item);
            }
            cboColorDropout.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx;

            // Insert combobox Scan Mode Items
            string[] ScanMode = { local.GetString("strColor"), local.GetString("strGray"), local.GetString("strLineart"), local.GetString("strMultiColorOutput") };

            // Items are added in a fixed order, and their indexes are compared with
            // MainWindow.SM_* constants elsewhere, so this order must match those constants.
            for (i = 0; i < ScanMode.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();

                item.Content = ScanMode[i];
                item.IsEnabled = true;

                this.cboScanMode.Items.Add(item);
            }
            cboScanMode.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanMode;

            // Image Adjustment Rotation.
            string[] Rotation = { local.GetString("strNone"), local.GetString("strRotation90CW"), local.GetString("strRotation90CCW"), local.GetString("strRotation180") };

            for (i = 0; i < Rotation.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();

                item.Content = Rotation[i];
                item.IsEnabled = true;

                this.cboRotation.Items.Add(item);
            }
            cboRotation.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_RotationIdx;

            // Deskew
            if (MainWindow.mySelf.m_intScanSettings_Deskew == 0)
                chkDeskew.IsChecked = false;
            else 
                chkDeskew.IsChecked = true;
            // Remove Blank Page
            if (MainWindow.mySelf.m_intScanSettings_BlankPageRemoval == 0)
                chkRemoveBlankPage.IsChecked = false;
            else 
                chkRemoveBlankPage.IsChecked = true;
            // Stop Scanning After Multi-Feed
            if (MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed == 0)
                chkStopScanning.IsChecked = false;
            else 
                chkStopScanning.IsChecked = true;
            // Multi-Feed Alarm On
            if (MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn == 0)
                chkMultiFeedAlarmOn.IsChecked = false;
            else 
                chkMultiFeedAlarmOn.IsChecked = true;
            // Follow Stop Scanning After Multi Feed setting
            chkMultiFeedAlarmOn.IsEnabled = chkStopScanning.IsChecked == true;
            // Continue Scan After Last Page.
            if (MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage == 0)
                chkContinueScan.IsChecked = false;
            else 
                chkContinueScan.IsChecked = true;
            // Document Protection
            if (MainWindow.mySelf.m_intScanSettings_DocumentProtection == 0)
                chkDocumentProtection.IsChecked = false;
            else 
                chkDocumentProtection.IsChecked = true;
            // Thick Media Mode
            if (MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 0)
                chkThickMedia.IsChecked = false;
            else
                chkThickMedia.IsChecked = true;


            // Writes back the six output flags captured before the combos were filled, undoing any
            // rewrite by vSetMultiColorOutput during setup.
            if (bHasFrontSideColor) MainWindow.mySelf.m_intScanSettings_FrontSideColor = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideColor = 0;
            if (bHasFrontSideGray) MainWindow.mySelf.m_intScanSettings_FrontSideGray = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideGray = 0;
            if (bHasFrontSideBW) MainWindow.mySelf.m_intScanSettings_FrontSideBW = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideBW = 0;
            
            if (bHasRearSideColor) MainWindow.mySelf.m_intScanSettings_RearSideColor = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideColor = 0;
            if (bHasRearSideGray) MainWindow.mySelf.m_intScanSettings_RearSideGray = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideGray = 0;
            if (bHasRearSideBW) MainWindow.mySelf.m_intScanSettings_RearSideBW = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideBW = 0;

            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 0)
                chkFrontSideColor.IsChecked = false;
            else 
                chkFrontSideColor.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 0)
                chkFrontSideGray.IsChecked = false;
            else 
                chkFrontSideGray.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 0)
                chkFrontSideBW.IsChecked = false;
            else 
                chkFrontSideBW.IsChecked = true;

            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 0)
                chkRearSideColor.IsChecked = false;
            else 
                chkRearSideColor.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 0)
                chkRearSideGray.IsChecked = false;
            else 
                chkRearSideGray.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 0)
                chkRearSideBW.IsChecked = false;
            else 
                chkRearSideBW.IsChecked = true;
            // With the check boxes now matching the stored flags, these lock the last checked
            // output on each side and refresh the controls that depend on the outputs.
            vCheckFrontSideOutput();
            vCheckRearSideOutput();

            // Check OCR Language Support or not dependent on OCR initial is succeed or not.
            OCR myOCR = new OCR();
            // When the OCR engine initializes, its language list fills the combo. The saved
            // language is matched exactly with Equals, and index 0 is used when nothing matches.
            if (myOCR.InitSetting())
            {
                int iSaveLangIdx = 0;
                int iItemIdx = 0;
                string strSaveOCRLanguage = MainWindow.mySelf.m_strScanTo_OCRLanguage;


                strOcrLanguageList = myOCR.GetLanguageList();
                foreach (string strLang in strOcrLanguageList)
                {
                    string strTemp = strLang;
                    // Insert combobox OCR Language items
                    ComboBoxItem item6 = new ComboBoxItem();
                    item6.Content = strTemp;
                    item6.IsEnabled = true;

                    this.cboOCRLanguage.Items.Add(item6);

                    if (strSaveOCRLanguage.Equals(strTemp)) iSaveLangIdx = iItemIdx;
                    iItemIdx++;
                }
                cboOCRLanguage.SelectedIndex = iSaveLangIdx;

                bOcrInitialSucceed = true;
            }
            else
            {
                // if OCR initial failed, show default language.
                strOcrLanguageList = new string[] { "English" };

                // Fallback with a single entry. bOcrInitialSucceed stays false, so vSetOcrLanguage
                // keeps this combo disabled.
                foreach (string strLang in strOcrLanguageList)
                {
                    
                    string strTemp = strLang;
                    // Insert combobox OCR Language items
                    ComboBoxItem item6 = new ComboBoxItem();
                    item6.Content = strTemp;
                    item6.IsEnabled = true;

                    this.cboOCRLanguage.Items.Add(item6);
                }

               

                cboOCRLanguage.SelectedIndex = 0;
            }

            vSetOcrLanguage();

            // Search PDF with Filetype is pdf.
            vSetOcrNotInstallWarning(iSearchablePDF ==1 );

            // vSetSearchablePDF runs before vSetManagerForPDFA. The first clears searchable PDF
            // for any type whose entry lacks "pdf(*.pdf)", including a PDF/A entry. The second
            // then forces it back on for PDF/A.
            vSetSearchablePDF();

            vSetManagerForPDFA();

            /* Image Adjustment */
            // Brightness.
            sliderBrightness.Value = MainWindow.mySelf.m_intImageAdjustment_Brightness;
            txtBrightness.Text = MainWindow.mySelf.m_intImageAdjustment_Brightness.ToString();
            // Contrast.
            sliderContrast.Value = MainWindow.mySelf.m_intImageAdjustment_Contrast;
            txtContrast.Text = MainWindow.mySelf.m_intImageAdjustment_Contrast.ToString();
            // Filter Threshold.
            sliderFilterThreshold.Value = MainWindow.mySelf.m_intImageAdjustment_FilterThreshold;
            // Unsharp Mask.
            if (MainWindow.mySelf.m_intImageAdjustment_UnsharpMask == 0)
                chkUnsharpMask.IsChecked = false;
            else 
                chkUnsharpMask.IsChecked = true;
            // Descreen.
            if (MainWindow.mySelf.m_intImageAdjustment_Descreen == 0)
                chkDescreen.IsChecked = false;
            else 
                chkDescreen.IsChecked = true;
            // Text Enhanced.
            if (MainWindow.mySelf.m_intImageAdjustment_TextEnhanced == 0)
                chkTextEnhanced.IsChecked = false;
            else 
                chkTextEnhanced.IsChecked = true;
            // Punch Holes Removal.
            if (MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval == 0)
                chkPunchHolesRemoval.IsChecked = false;
            else 
                chkPunchHolesRemoval.IsChecked = true;

            // check scanner type
            if (!MainWindow.mySelf.bUltrasonicExist)
            {
                // Stop-scanning is forced off and greyed here. vSetStopScanAfterMultiFeed returns
                // early in this case, so nothing later re-enables it.
                chkStopScanning.IsChecked = false;
                chkStopScanning.IsEnabled = false;
                chkStopScanning.Foreground = System.Windows.Media.Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = 0;
            }


            // Both controls are hidden whatever the stored settings are.
            chkDocumentProtection.Visibility = Visibility.Hidden;
            txtFilterThreshold.Visibility = Visibility.Hidden;


            // Shows the path warning when the saved folder does not exist.
            vCheckSavePathExist(txtSavePath.Text);

            vSetFileSaveName();
            // Locks orientation to its first entry when merging is on.
            vCheckDocumentOrientation();
        }

        private void vSetFileSaveName()
        {
            // Builds an example name. The default form is "<example> <time>0001<ext>" and the
            // custom form is "<example> <name>000001<ext>". For example, custom name "Scan" with a
            // PDF type gives "<example> Scan000001.pdf".
            string strExample = local.GetString("strExample");
            if (MainWindow.mySelf.m_intScanTo_CustomFilenameSelected == 0)
                txtCustomName.Text = strExample + " " + MainWindow.mySelf.CurrentTimeToString() + "0001" + strGetCurrentFileTypeExtension();
            else
                txtCustomName.Text = strExample + " " + MainWindow.mySelf.m_strScanTo_CustomFilename + "000001" + strGetCurrentFileTypeExtension();
        }

        private void vCheckSavePathExist(string strPath)
        {
            // Only existence is checked, with Directory.Exists. Null, empty or missing folders all
            // show the warning.
            bool bLocalPath = false;

            if (Directory.Exists(strPath))
                bLocalPath = true;
            
            if ( !bLocalPath )
            {
                txtSavePathInvalid.Text = local.GetString("strSavePathInvalid");
                gridSavePathWarning.Visibility = Visibility.Visible;
            }
            else
            {
                gridSavePathWarning.Visibility = Visibility.Hidden;
            }
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Console.WriteLine("NumberValidationTextBox");
            // Rejects typed text containing any non-digit. For accepted text it parses the box's
            // current content, which in a preview handler is still the text before this input is
            // applied; txtLongSheetLength_KeyUp later stores the final value.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
            if (!e.Handled)
            {
                int itemp = MainWindow.mySelf.m_intScanSettings_LongSheetLength;
                try
                {
	                itemp = Convert.ToInt32(txtLongSheetLength.Text);

                }
                catch 
                { 
                    e.Handled = true;
                }
                finally{
                    if (!e.Handled)
                    {
                        MainWindow.mySelf.m_intScanSettings_LongSheetLength = itemp;
                        Console.WriteLine("NumberValidationTextBox value is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
                    }
                }
            }
        }

        private void txtLongSheetLength_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Stores the long-sheet length after each key release. Text that fails to parse,
                // such as an empty box, is only logged and the previous value stays.
                MainWindow.mySelf.m_intScanSettings_LongSheetLength = Convert.ToInt32(txtLongSheetLength.Text);
                Console.WriteLine("txtLongSheetLength_KeyUp LongSheetLength is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
            }
            catch (System.Exception Excp)
            {
                Debug.WriteLine(Excp.Message);

            }
        }
      
        //Launching the default e-mail client with the associated e-mail address specified under Control Panel > Default Programs
        public static void LaunchEmailClient(string mailURL)
        {
            // Hands the URL to the shell's "open" operation, so whichever handler the system has
            // registered for it is launched. The returned handle is ignored.
            ShellExecute(IntPtr.Zero, "open", mailURL, "", "", 4);

        }

        private bool IsAlphabetic(string s)
        {
            // True only for one or more ASCII letters. An empty string, digits, spaces or accented
            // letters give false.
            Regex regex = new Regex(@"^[a-zA-Z]+$");
            return regex.IsMatch(s);
        }
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks any typed text that is not made only of ASCII letters.
            if (!IsAlphabetic(e.Text))
                e.Handled = true;
        }

        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Space is blocked at the key level, next to the text filter above.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Attached to txtLongSheetLength in the constructor. A paste goes through only when
            // the clipboard holds a string that IsAlphabetic accepts; non-text data and any other
            // string cancel the paste.
            Console.WriteLine("PasteHandler");
            System.Windows.Controls.TextBox textbox = sender as System.Windows.Controls.TextBox;
            bool bIsText = false;

            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string str = e.DataObject.GetData(typeof(string)) as string;
                if (IsAlphabetic(str))
                    bIsText = true;
            }
                
            if (!bIsText) e.CancelCommand();
        }

        private void btnBrowseApplication_Click(object sender, RoutedEventArgs e)
        {
            string strSPFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            System.Windows.Forms.OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = strSPFolder;
            dlg.Title = local.GetString("strSelectApplication");

            dlg.Filter = "Execute Files|*.exe";
            DialogResult result = dlg.ShowDialog();

            // Only Cancel is treated as no choice; any other result goes on to use the selected
            // file.
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                Console.WriteLine("User cancel the save process.");
            }
            else if (dlg.FileName != null)
            {
                int intIdx = 0;
                bool bNeedRemove = false;

                string strDefauleFilePath = dlg.FileName;
                // The new path is stored before the lists are rebuilt, so vSetProgramLists treats
                // it as the saved application.
                MainWindow.mySelf.m_strScanTo_ApplicationPath = strDefauleFilePath;
                string strCurApp = MainWindow.mySelf.m_strScanTo_ApplicationPath;
                string strCurAppName = System.IO.Path.GetFileNameWithoutExtension(strCurApp);

                Console.WriteLine("User select the {0}.", strDefauleFilePath);

                //Check if need to remove the last item in progress
                if (bAddCustomItem)
                    bNeedRemove = true;

                //Set program lists again.
                vSetProgramLists();

                //Remove the last item in progress
                if (bNeedRemove)
                {
                    // Detected entries in the combo are kept; only the trailing custom item is
                    // removed. Removing a selected item can fire cboApplication_SelectionChanged
                    // with index −1, which writes progsPath[0], and the final selection below
                    // writes the right path again. For example, with two detected programs and an
                    // old custom entry at index 2, picking an undetected program removes index 2,
                    // appends the new name there, and selects 2.
                    intIdx = this.cboApplication.Items.Count - 1;

                    if (intIdx >= 0)
                        this.cboApplication.Items.RemoveAt(intIdx);
                }

               

                //Add new application execute into the items in combobox.
                ComboBoxItem item2 = new ComboBoxItem();
                item2.Content = strCurAppName;
                item2.IsEnabled = true;

                // bAddCustomItem was recomputed by vSetProgramLists. It is true only when the
                // chosen file matched no detected program, which is exactly when a new item is
                // needed.
                if (bAddCustomItem)
                    this.cboApplication.Items.Add(item2);

                //A new application is appended and selected; one already in the lists is selected where it stands.
                this.cboApplication.SelectedIndex = bAddCustomItem ? (this.cboApplication.Items.Count - 1) : progsPath.FindIndex(p => p.Contains(strCurAppName));
            }     
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens at the current save path. A chosen folder is written to both the
            // text box and MainWindow, then revalidated.
            dlg.SelectedPath = (txtSavePath.Text);
            DialogResult result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                Console.WriteLine("User cancel the save process.");
            }
            else
            {
                string strSelectedPath = dlg.SelectedPath;

                txtSavePath.Text = strSelectedPath;
                MainWindow.mySelf.m_strScanTo_SavePath = strSelectedPath;

                Console.WriteLine("User select the {0}:directory.", strSelectedPath);

                vCheckSavePathExist(txtSavePath.Text);
            }
        }

        private void btnCustomName_Click(object sender, RoutedEventArgs e)
        {
            string strCurFileName = MainWindow.mySelf.m_strScanTo_CustomFilename;
            string strDescription = local.GetString("strSelectFileNameFormat");

            NameDialog scanNameDlg = new NameDialog(strDescription, strCurFileName);
            bool? result = scanNameDlg.ShowDialog();


            if (result == true)
            {
                // An empty answer keeps the previous custom name, but any OK still refreshes the
                // example text.
                if (!string.IsNullOrEmpty(scanNameDlg.Answer))
                {
                    MainWindow.mySelf.m_strScanTo_CustomFilename = scanNameDlg.Answer.ToString();
                }
                // closed by OK button
                vSetFileSaveName();
            }
        }

        private void cboScanSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iCurIndex = cboScanSource.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanSource = iCurIndex;
            // The stored index picks the raw source name, which the "flatbed"/"duplex" tests below
            // and in the helpers examine.
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            // During setup the saved original type is kept. After setup, a source containing
            // "flatbed" selects index 1 and any other source selects index 0.
            if( bWinLoadFinished )
            {
                if (strScanSource.ToLower().Contains("flatbed"))
                    cboOriginalType.SelectedIndex = 1;
                else
                    cboOriginalType.SelectedIndex = 0;
            }

            Console.WriteLine("change Scan Source {0:G}", iCurIndex);

            // vSetMergeImages runs first so that a cleared merge flag is already stored when
            // vSetStopScanAfterMultiFeed, vCheckBlankPageRemoval and vCheckDocumentOrientation
            // read it. vSetScanResolution may move the resolution selection, which fires that
            // combo's own handler.
            vSetMergeImages();
            vSetScanSizeLongSheet();
            vSetScanSizeLegal();
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
            vSetMultiColorOutput();
            vSetDescreen();
            vSetContrast();
            vSetScanResolution();
            vCheckBlankPageRemoval();
            vCheckThickMedia();
            vCheckDocumentOrientation();
        }

        private void cboScanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iCurIndex = cboScanMode.SelectedIndex;
            // Stored before the helpers run. vSetMultiColorOutput, vSetDescreen and vSetContrast
            // read this field, while vSetColorDropout and vSetFileCompression read the combo index
            // directly.
            MainWindow.mySelf.m_intScanSettings_ScanMode = iCurIndex;

            Console.WriteLine("change Scan Mode {0:G}", iCurIndex);

            vSetMultiColorOutput();
            vSetColorDropout();

            vSetFileCompression();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }

        private void cboScanSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            int iCurIndex = cboScanSize.SelectedIndex;

            // Index 0 is the first size entry. Choosing it enables and checks deskew, but during
            // setup the stored value is not set to 1. The deskew check box is set from the stored
            // value later in InitializeSettings, so the saved choice survives.
            if (iCurIndex == 0) // if only auto size detection, Deskew option will be avaiable
            {
                chkDeskew.IsEnabled = true;
                chkDeskew.IsChecked = true;
                chkDeskew.Foreground = System.Windows.Media.Brushes.Black;

                if (bWinLoadFinished)
                    MainWindow.mySelf.m_intScanSettings_Deskew = 1;
            }
            else
            {
                // Every other size forces deskew off and greyed, and stores 0 even during setup.
                chkDeskew.IsChecked = false;
                chkDeskew.IsEnabled = false;
                chkDeskew.Foreground = System.Windows.Media.Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_Deskew = 0;
            }

            MainWindow.mySelf.m_intScanSettings_ScanSize = iCurIndex;

            Console.WriteLine("change Scan Size {0:G}", iCurIndex);
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
        }

        private void cboScanResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iCurIndex = cboScanResolution.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanResolution = iCurIndex;
            Console.WriteLine("change resolution {0:G}", iCurIndex);

            // vSetScanSizeA5B5 may reset the size selection to 0, which fires
            // cboScanSize_SelectionChanged and turns deskew on.
            vSetScanSizeLongSheet();
            vSetScanSizeA5B5();
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();

            vCheckPunchHolesRemoval();
            vSetDocumentOrientation();
        }

        private void cboDocumentOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iCurIndex = cboDocumentOrientation.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_DocumentOrientation = iCurIndex;

            Console.WriteLine("change Document Orientation {0:G}", iCurIndex);
        }

        private void cboOriginalType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iCurIndex = cboOriginalType.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_OrigianlType = iCurIndex;

            Console.WriteLine("change Original Type {0:G}", iCurIndex);
        }

        // Check Deskew changed.
        private void chkDeskew_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_Deskew = (chkDeskew.IsChecked == true) ? 1 : 0;
        }

        // Check Blank Page Removal changed.
        private void chkRemoveBlankPage_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_BlankPageRemoval = (chkRemoveBlankPage.IsChecked == true) ? 1 : 0;
        }

        // Check Stop Scanning After Multi Feed changed
        private void chkStopScanning_Click(object sender, RoutedEventArgs e)
        {
            // The alarm follows stop-scanning in both enabled and checked state. Turning
            // stop-scanning on also turns the alarm on, and turning it off clears both.
            MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = (chkStopScanning.IsChecked == true) ? 1 : 0;

            chkMultiFeedAlarmOn.IsEnabled = chkStopScanning.IsChecked == true;
            chkMultiFeedAlarmOn.IsChecked = chkStopScanning.IsChecked == true;
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = (chkMultiFeedAlarmOn.IsChecked == true) ? 1 : 0;
        }

        // Check Multi-Feed Alarm On changed.
        private void chkMultiFeedAlarmOn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = (chkMultiFeedAlarmOn.IsChecked == true) ? 1 : 0;
        }

        // Check Continue Scan After Last Page changed.
        private void chkContinueScan_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage = (chkContinueScan.IsChecked == true) ? 1 : 0;
        }

        // Check Document Protection changed.
        private void chkDocumentProtection_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_DocumentProtection = (chkDocumentProtection.IsChecked == true) ? 1 : 0;
        }

        // Check Thick Media changed.
        private void chkThickMedia_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_ThickMediaMode = (chkThickMedia.IsChecked == true) ? 1 : 0;
            // Thick media is one of the conditions that disable multi-feed stopping, so that rule
            // is rerun.
            vSetStopScanAfterMultiFeed();
        }

        // Check Merge Images changed
        private void chkMergeImages_Click(object sender, RoutedEventArgs e)
        {
            // Merging affects long-sheet availability, blank-page removal, multi-feed stopping and
            // orientation, so all four rules are rerun.
            MainWindow.mySelf.m_intScanSettings_MergeImages = (chkMergeImages.IsChecked == true) ? 1 : 0;
            vSetScanSizeLongSheet();
            vCheckBlankPageRemoval();
            vSetStopScanAfterMultiFeed();
            vCheckDocumentOrientation();
        }

        private void cboMergeImages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iCurIndex = cboMergeImages.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_MergeImagesIdx = iCurIndex;
            Console.WriteLine("change MergeImages Idx {0:G}", iCurIndex);

            // Merging on with index 0 disables multi-feed stopping.
            vSetStopScanAfterMultiFeed();
        }


        private void vCheckFrontSideOutput()
        {
            // Counts checked front outputs. With two or three checked, all three are enabled. With
            // exactly one, that one is disabled so it cannot be unchecked, keeping at least one
            // output. With none, nothing changes. For example, color and gray checked, then gray
            // unchecked, gives a count of 1 and locks color.
            int iCnt = 0;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1)
                iCnt++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1)
                iCnt++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1)
                iCnt++;

            if (iCnt > 1)
            {
                chkFrontSideColor.IsEnabled = true;
                chkFrontSideGray.IsEnabled = true;
                chkFrontSideBW.IsEnabled = true;
            }
            else if ( iCnt == 1) 
            {
                if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1)
                    chkFrontSideColor.IsEnabled = false;
                if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1)
                    chkFrontSideGray.IsEnabled = false;
                if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1)
                    chkFrontSideBW.IsEnabled = false;
            }

            vSetColorDropout();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }

        private void chkFrontSideColor_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = (chkFrontSideColor.IsChecked == true) ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void chkFrontSideGray_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = (chkFrontSideGray.IsChecked == true) ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void chkFrontSideBW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = (chkFrontSideBW.IsChecked == true) ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void vCheckRearSideOutput()
        {
            // Same rule as vCheckFrontSideOutput for the rear side: with exactly one rear output
            // checked it is locked, with two or three all are enabled, then the dependent controls
            // are refreshed.
            int iCnt = 0;
            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1)
                iCnt++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1)
                iCnt++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1)
                iCnt++;

            if (iCnt > 1)
            {
                chkRearSideColor.IsEnabled = true;
                chkRearSideGray.IsEnabled = true;
                chkRearSideBW.IsEnabled = true;
            }
            else if (iCnt == 1)
            {
                if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1)
                    chkRearSideColor.IsEnabled = false;
                if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1)
                    chkRearSideGray.IsEnabled = false;
                if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1)
                    chkRearSideBW.IsEnabled = false;
            }
            vSetColorDropout();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }

        private void chkRearSideColor_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_RearSideColor = (chkRearSideColor.IsChecked == true) ? 1 : 0;
            vCheckRearSideOutput();
        }

        private void chkRearSideGray_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_RearSideGray = (chkRearSideGray.IsChecked == true) ? 1 : 0;
            vCheckRearSideOutput();
        }

        private void chkRearSideBW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_RearSideBW = (chkRearSideBW.IsChecked == true) ? 1 : 0;
            vCheckRearSideOutput();
        }

        // Brightness Slider Value changed.
        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double dValue = sliderBrightness.Value;
            // The cast truncates toward zero, so 12.7 becomes 12 and −3.5 becomes −3.
            int iValue = (int)dValue;

            txtBrightness.Text = iValue.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Brightness = iValue;
        }

        // Contrast Slider Value changed.
        private void sliderContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double dValue = sliderContrast.Value;
            int iValue = (int)dValue;

            txtContrast.Text = iValue.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Contrast = iValue;
        }

        // Filter Threshold Slider Value changed.
        private void sliderFilterThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double dValue = sliderFilterThreshold.Value;
            int iValue = (int)dValue;

            MainWindow.mySelf.m_intImageAdjustment_FilterThreshold = iValue;
        }

        // Unsharp Mask changed.
        private void chkUnsharpMask_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_UnsharpMask = (chkUnsharpMask.IsChecked == true) ? 1 : 0;
        }

        // Descreen changed.
        private void chkDescreen_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_Descreen = (chkDescreen.IsChecked == true) ? 1 : 0;
        }

        // Text Enhanced changed.
        private void chkTextEnhanced_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_TextEnhanced = (chkTextEnhanced.IsChecked == true) ? 1 : 0;
        }

        // Punch Holes Removal changed.
        private void chkPunchHolesRemoval_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval = (chkPunchHolesRemoval.IsChecked == true) ? 1 : 0;
        }

        // Color Dropout changed.
        private void cboColorDropout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iCurIndex = cboColorDropout.SelectedIndex;

            MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx = iCurIndex;
            Console.WriteLine("change Color Dropout {0:G}", iCurIndex);

            // vSetDropoutAdvanced clears and disables the advanced option when index 0 (none) is
            // selected, and enables it otherwise. The threshold controls then follow its check
            // state.
            vSetDropoutAdvanced(true);
            vSetFilterThreshold(chkDropoutAdvanced.IsChecked == true);
        }

        // Rotation changed.
        private void cboRotation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iCurIndex = cboRotation.SelectedIndex;
            MainWindow.mySelf.m_intImageAdjustment_RotationIdx = iCurIndex;

            Console.WriteLine("change Rotation {0:G}", iCurIndex);
        }

        private void chkSearchablePDF_Click(object sender, RoutedEventArgs e)
        {
            // Stored as the strings "1" and "0", which vSetSearchablePDF and vSetManagerForPDFA
            // compare against.
            MainWindow.mySelf.m_strScanTo_SearchablePDF = (chkSearchablePDF.IsChecked == true) ? "1" : "0";
            Debug.WriteLine("chkSearchablePDF_Click : " + MainWindow.mySelf.m_strScanTo_SearchablePDF);

            vSetOcrLanguage();
            vSetFileCompression();

            vSetSearchablePDF();

            vSetOcrNotInstallWarning(chkSearchablePDF.IsChecked == true);
        }

        private void chkOpenAfterOCR_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_strScanTo_OpenAfterDone = (chkOpenAfterOCR.IsChecked == true) ? "1" : "0";
            Console.WriteLine("chkOpenAfterOCR_Click : " + MainWindow.mySelf.m_strScanTo_OpenAfterDone);
        }

        private void chkDropoutAdvanced_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = (chkDropoutAdvanced.IsChecked == true) ? 1 : 0;
            vSetFilterThreshold(chkDropoutAdvanced.IsChecked == true);
            Console.WriteLine("chkDropoutAdvanced_Click : " + MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled.ToString());
        }

        private void sliderCompressionRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double dValue = sliderCompressionRatio.Value;
            int iValue = (int)dValue;

            MainWindow.mySelf.m_strScanTo_FileCompression = iValue.ToString();
            Debug.WriteLine("sliderCompressionRatio_ValueChanged : " + MainWindow.mySelf.m_strScanTo_FileCompression);
        }

        private void cboApplication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iCurIndex = cboApplication.SelectedIndex;

            // An empty selection is treated as index 0. GetApplicationPath returns null when the
            // lists are empty.
            if (iCurIndex < 0)
                iCurIndex = 0;

            MainWindow.mySelf.m_strScanTo_ApplicationPath = GetApplicationPath(iCurIndex);
            MainWindow.mySelf.txtButtonCustomName.Text = GetAppDisplayName(System.IO.Path.GetFileNameWithoutExtension(MainWindow.mySelf.m_strScanTo_ApplicationPath));

            Console.WriteLine("change Application {0:G}, {1:G}", iCurIndex, MainWindow.mySelf.m_strScanTo_ApplicationPath);
        }

        private void cboFileType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iCurIndex = cboFileType.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_FileTypeIdx = iCurIndex.ToString();
            Debug.WriteLine("change File Type {0:G}", iCurIndex);
            // The warning is hidden first. vSetManagerForPDFA shows it again for PDF/A when OCR
            // failed.
            gridOcrWarning.Visibility = Visibility.Hidden;
            
            vSetScanSizeLongSheet();
            // For plain PDF, vSetSearchablePDF enables the option. For PDF/A, whose entry lacks
            // "pdf(*.pdf)", it first clears the option, then vSetManagerForPDFA forces it on and
            // locked. vSetOcrLanguage and vSetFileCompression run after and read the resulting
            // check state.
            vSetSearchablePDF();
            vSetManagerForPDFA();
            vSetOcrLanguage();
            vSetFileCompression();

            vSetFileSaveName();
        }

        private void cboOCRLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iCurIndex = cboOCRLanguage.SelectedIndex;
            // The engine's language name is saved, not the combo caption.
            MainWindow.mySelf.m_strScanTo_OCRLanguage = strOcrLanguageList[iCurIndex]; // Save with  English Name.
            Console.WriteLine("change OCR Language {0:G}", strOcrLanguageList[iCurIndex]);
        }

        // set Descreen Enabled or Disabled
        private void vSetDescreen()
        {
            int iScanMode = MainWindow.mySelf.m_intScanSettings_ScanMode;
            
            bool bEnable = false;

            // Descreen is allowed in color or gray mode, or in multi-color output mode when any
            // color or gray box on either side is checked. Otherwise it is cleared and its stored
            // value set to 0.
            if ((iScanMode == MainWindow.SM_COLOR ) || (iScanMode == MainWindow.SM_GRAY)) // Color or Gray 
            {
                bEnable = true;
            }
            else if (iScanMode == MainWindow.SM_MULTICOLOROUTPUT) // Multi-Color Output mode.
            {
                // Check Front side have color or gray 
                if (chkFrontSideColor.IsChecked == true)
                    bEnable = true;

                if (chkFrontSideGray.IsChecked == true) 
                    bEnable = true;

                // Check Rear side have color or gray 
                if (chkRearSideColor.IsChecked == true) 
                    bEnable = true;
                
                if (chkRearSideGray.IsChecked == true) 
                    bEnable = true;
            }

            if (bEnable)
            {
                chkDescreen.IsEnabled = true;
            }
            else
            {
                chkDescreen.IsEnabled = false;
                chkDescreen.IsChecked = false;
                MainWindow.mySelf.m_intImageAdjustment_Descreen = 0;
            }
        }

        // set Search PDF Enabled or Disabled
        private void vSetSearchablePDF()
        {
            Debug.WriteLine("vSetSearchablePDF");
            int iCurType = cboFileType.SelectedIndex;
            string strCurSelectType = strFileTypeContent[iCurType];

            // For a plain PDF type, searchable PDF is enabled. When it is on, open-after is forced
            // on and locked. Any other type clears searchable PDF, disables it, and stores "0".
            if (strCurSelectType.ToLower().Contains("pdf(*.pdf)"))
            {
                chkSearchablePDF.IsEnabled = true;
                if(MainWindow.mySelf.m_strScanTo_SearchablePDF.Equals("1"))
                {
                    chkOpenAfterOCR.IsChecked = true;
                    chkOpenAfterOCR.IsEnabled = false;
                    MainWindow.mySelf.m_strScanTo_OpenAfterDone = "1";
                }
                else
                {
                    chkOpenAfterOCR.IsEnabled = true;
                }

            }
            else
            {
                chkSearchablePDF.IsChecked = false;
                chkSearchablePDF.IsEnabled = false;
                MainWindow.mySelf.m_strScanTo_SearchablePDF = "0";
            }
        }

        // set PDF/A Enabled or Disabled
        private void vSetManagerForPDFA()
        {
            Debug.WriteLine("vSetManagerForPDFA");
            int iCurType = cboFileType.SelectedIndex;
            string strCurSelectType = strFileTypeContent[iCurType];

            // For PDF/A, open-after and searchable PDF are both forced on and locked, and the OCR
            // warning appears when OCR failed to initialize.
            if (strCurSelectType.ToLower().Contains("pdf/a(*.pdf)"))
            {
	            if(bOcrInitialSucceed)
                {
                    gridOcrWarning.Visibility = Visibility.Hidden;
                }
                else
                {
                    gridOcrWarning.Visibility = Visibility.Visible;
                    txtOcrNotInstalled.Text = local.GetString("strOcrHasNotInstalled");
                }

                chkOpenAfterOCR.IsChecked = true;
                chkOpenAfterOCR.IsEnabled = false;
                MainWindow.mySelf.m_strScanTo_OpenAfterDone = "1";

                chkSearchablePDF.IsChecked = true;
                chkSearchablePDF.IsEnabled = false;
                MainWindow.mySelf.m_strScanTo_SearchablePDF = "1";
            }
            else
            {
                // For other types, open-after is enabled only when the entry contains "pdf" and
                // searchable PDF is off. For non-PDF types it is disabled and its check state is
                // left as is.
                chkOpenAfterOCR.IsEnabled = strCurSelectType.ToLower().Contains("pdf") && !MainWindow.mySelf.m_strScanTo_SearchablePDF.Equals("1");
            }
        }

        private void vSetOcrLanguage()
        {
            Debug.WriteLine("vSetOcrLanguage");
            // The language choice is usable only when searchable PDF is checked and OCR
            // initialized.
            if (chkSearchablePDF.IsChecked == true && bOcrInitialSucceed)
            {
                lblOCRLanguage.IsEnabled = true;
                cboOCRLanguage.IsEnabled = true; 
            }
            else
            {
                lblOCRLanguage.IsEnabled = false;
                cboOCRLanguage.IsEnabled = false;
            }
        }

        private void vSetOpenAfterOCR()
        {
            int iCurType = cboFileType.SelectedIndex;
            string strCurSelectType = strFileTypeContent[iCurType];

            // Enables open-after for any file-type entry containing "pdf" and disables it for
            // every other type.
            if (strCurSelectType.ToLower().Contains("pdf"))
            {
                chkOpenAfterOCR.IsEnabled = true;
            }
            else
            {
                chkOpenAfterOCR.IsEnabled = false;
            }
        }

        private void vSetOcrNotInstallWarning(bool bDisplay)
        {
            Debug.WriteLine("vSetOcrNotInstallWarning");
            // The warning shows only when asked for and OCR failed to initialize.
            if (bDisplay && (bOcrInitialSucceed == false))
	        {
                gridOcrWarning.Visibility = Visibility.Visible;

                txtOcrNotInstalled.Text = local.GetString("strOcrHasNotInstalled");
	        }
            else
            {
                gridOcrWarning.Visibility = Visibility.Hidden;
            }
        }

        private void vSetFileCompression()
        {
            Debug.WriteLine("vSetFileCompression");
            bool bEnable = false;
            int iCurType = cboFileType.SelectedIndex;
            string strCurSelectType = strFileTypeContent[iCurType];

            // Compression is adjustable only in color or gray mode, for a type containing "jpg" or
            // "pdf", with searchable PDF unchecked. For example, gray with "PDF(*.pdf)" enables
            // it, but lineart, a TIFF type, or PDF/A (which forces searchable on) disables it.
            if( cboScanMode.SelectedIndex == MainWindow.SM_COLOR || cboScanMode.SelectedIndex == MainWindow.SM_GRAY )
            {
                if (strCurSelectType.ToLower().Contains("jpg") || strCurSelectType.ToLower().Contains("pdf"))
                {
                    if (chkSearchablePDF.IsChecked == false)
                    {
                        bEnable = true;
                    }
                
                }
            }

            if (bEnable)
            {
                sliderCompressionRatio.IsEnabled = true;
                lblFileCompression.IsEnabled = true;
                lblCompressionHigh.IsEnabled = true;
                lblCompressionRatioLow.IsEnabled = true;
                lblCompressionRatioMedium.IsEnabled = true;
            }
            else
            {
                sliderCompressionRatio.IsEnabled = false;
                lblFileCompression.IsEnabled = false;
                lblCompressionHigh.IsEnabled = false;
                lblCompressionRatioLow.IsEnabled = false;
                lblCompressionRatioMedium.IsEnabled = false;
            }
        }

        private void vSetColorDropout()
        {
            bool bEnable = false;

            // Dropout is allowed in gray or lineart mode, or in multi-color output mode when any
            // gray or black-and-white box on either side is checked. When it is not allowed, the
            // advanced option is cleared and its stored value set to 0, and the threshold controls
            // follow.
            if(( cboScanMode.SelectedIndex == MainWindow.SM_GRAY ) || ( cboScanMode.SelectedIndex == MainWindow.SM_LINEART ))
            {
                bEnable = true;
            }
            if(cboScanMode.SelectedIndex == MainWindow.SM_MULTICOLOROUTPUT)
            {
                if( chkFrontSideGray.IsChecked == true ) bEnable = true;
                if( chkFrontSideBW.IsChecked == true )   bEnable = true;
                if( chkRearSideGray.IsChecked == true )  bEnable = true;
                if( chkRearSideBW.IsChecked == true )    bEnable = true;
            }

            if (bEnable)
            {
                lblColorDropout.IsEnabled = true;
                cboColorDropout.IsEnabled = true;
                chkDropoutAdvanced.IsEnabled = true;
            }
            else
            {
                lblColorDropout.IsEnabled = false;
                cboColorDropout.IsEnabled = false;
                chkDropoutAdvanced.IsEnabled = false;
                chkDropoutAdvanced.IsChecked = false;
                MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = 0;
            }
            vSetDropoutAdvanced(cboColorDropout.IsEnabled);
            vSetFilterThreshold(chkDropoutAdvanced.IsChecked == true);
        }

        // set Original Type
        private void vSetOriginalType()
        {
        }


        private void vSetColorOutput(bool bCheck, bool bEnable)
        {
            // The front color box always takes the given state. The rear box follows only for a
            // source containing "duplex"; otherwise it is forced off and disabled. The gray and
            // lineart versions below apply the same rule.
            chkFrontSideColor.IsChecked = bCheck;
            chkFrontSideColor.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = (bCheck == true) ? 1 : 0;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strScanSource.ToLower().Contains("duplex"))
            {
                chkRearSideColor.IsChecked = bCheck;
                chkRearSideColor.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideColor = (bCheck == true) ? 1 : 0;
            }
            else
            {
                chkRearSideColor.IsChecked = false;
                chkRearSideColor.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideColor = 0;
            }
        }

        private void vSetGrayOutput(bool bCheck, bool bEnable)
        {
            // Same front/rear rule as vSetColorOutput, applied to the gray outputs: the rear box
            // follows only for a duplex source.
            chkFrontSideGray.IsChecked = bCheck;
            chkFrontSideGray.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = (bCheck == true) ? 1 : 0;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strScanSource.ToLower().Contains("duplex"))
            {
                chkRearSideGray.IsChecked = bCheck;
                chkRearSideGray.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideGray = (bCheck == true) ? 1 : 0;
            }
            else
            {
                chkRearSideGray.IsChecked = false;
                chkRearSideGray.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideGray = 0;
            }
        }

        private void vSetLineartOutput(bool bCheck, bool bEnable)
        {
            // Same front/rear rule as vSetColorOutput, applied to the lineart outputs: the rear
            // box follows only for a duplex source.
            chkFrontSideBW.IsChecked = bCheck;
            chkFrontSideBW.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = (bCheck == true) ? 1 : 0;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strScanSource.ToLower().Contains("duplex"))
            {
                chkRearSideBW.IsChecked = bCheck;
                chkRearSideBW.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideBW = (bCheck == true) ? 1 : 0;
            }
            else
            {
                chkRearSideBW.IsChecked = false;
                chkRearSideBW.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideBW = 0;
            }
        }

        private void vSetMultiColorOutput()
        {
            // Entering multi-color output checks and enables all three outputs, on the rear too
            // for duplex. Any other mode clears them all. Both branches overwrite the stored
            // per-side choices, which is why InitializeSettings snapshots them.
            if( MainWindow.mySelf.m_intScanSettings_ScanMode == MainWindow.SM_MULTICOLOROUTPUT )
            {
                MainWindow.mySelf.m_intScanSettings_MultiPageOutput = 1;
                gridMultiPageOutput.IsEnabled = true;

                vSetColorOutput(true, true);
                vSetGrayOutput(true, true);
                vSetLineartOutput(true, true);
            }
            else
            {
                MainWindow.mySelf.m_intScanSettings_MultiPageOutput = 0;
                gridMultiPageOutput.IsEnabled = false;

                vSetColorOutput(false, false);
                vSetGrayOutput(false, false);
                vSetLineartOutput(false, false);
            }
        }

        private void vSetStopScanAfterMultiFeed()
        {
            // Multi-feed stopping is disabled for a flatbed source, for merging on with index 0,
            // for the long-sheet size, or for thick media. Disabling clears both stop-scanning and
            // the alarm. Enabling touches only stop-scanning; the alarm then follows
            // chkStopScanning_Click.
            bool bEnable = true;
            ComboBoxItem item = (cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem);

            // Returns before any change, so the greyed state set in InitializeSettings stays.
            if (!MainWindow.mySelf.bUltrasonicExist) return; // for non Ultrasonic scanner, do not need to set this item.

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strScanSource.ToLower().Contains("flatbed"))
            {
                bEnable = false;
            }

            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1 && MainWindow.mySelf.m_intScanSettings_MergeImagesIdx == 0)
            {
                bEnable = false;
            }

            if (item.Tag == "longsheet" || MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 1)
            {
                bEnable = false;
            }


            if (!bEnable)
            {
                chkMultiFeedAlarmOn.IsChecked = false;
                MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = 0;
                chkMultiFeedAlarmOn.IsEnabled = false;
                chkStopScanning.IsChecked = false;
                chkStopScanning.IsEnabled = false;
                chkStopScanning.Foreground = System.Windows.Media.Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = 0;
            }
            else
            {
                chkStopScanning.IsEnabled = true;
                chkStopScanning.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        // Long Sheet Length text enable/disable
        private void vSetScanSizeLength()
        {
            ComboBoxItem item = (cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem);

            // The enabled state follows the long-sheet tag, but all three controls end hidden
            // either way.
            if (item.Tag == "longsheet")
            {
                lblLength.IsEnabled = true;
                lblUnitMM.IsEnabled = true;
                txtLongSheetLength.IsEnabled = true;
            }
            else
            {
                lblLength.IsEnabled = false;
                lblUnitMM.IsEnabled = false;
                txtLongSheetLength.IsEnabled = false;
            }

            lblLength.Visibility = Visibility.Hidden;
            lblUnitMM.Visibility = Visibility.Hidden;
            txtLongSheetLength.Visibility = Visibility.Hidden;
        }

        // Scan resolution100, the item in combobox, Scan Size, needs to disabled
        private void vSetScanSizeA5B5()
        {
            int i;

            // At MainWindow.SR_100, the A5B5-tagged sizes are hidden. If one of them was selected,
            // the size falls back to index 0, which fires the scan size handler. Any other
            // resolution shows them again.
            int iCurChoiceResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);

            if (iCurChoiceResolution == MainWindow.SR_100)
            {
                
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem item = (cboScanSize.Items[i] as ComboBoxItem);

                    if (item.Tag == "A5B5")
                    {
                        item.IsEnabled = false;
                        item.Visibility = Visibility.Hidden;
                    }
                }

                ComboBoxItem itemm = (cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem);

                if (itemm.Tag == "A5B5")
                    cboScanSize.SelectedIndex = 0;
            }
            else
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem item = (cboScanSize.Items[i] as ComboBoxItem);

                    if (item.Tag == "A5B5")
                    {
                        item.IsEnabled = true;
                        item.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void vSetScanResolution()
        {
            int i;
            int iResolution;
            bool bFlatbed = false;

            // For any source without "flatbed", resolutions above 600 are hidden, and a hidden one
            // that was selected falls back to index 0. For example, with "150 300 600 1200" and
            // 1200 selected on a non-flatbed source, index 0 is selected and 1200 is hidden. A
            // flatbed source shows every entry.
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strScanSource.ToLower().Contains("flatbed"))
            {
                bFlatbed = true;
            }

            for (i = 0; i < cboScanResolution.Items.Count; i++)
            {
                ComboBoxItem item = (cboScanResolution.Items[i] as ComboBoxItem);
                iResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[i]);

                if (iResolution > 600 && bFlatbed == false)
                {
                    
                    if (cboScanResolution.SelectedIndex == i)
                        cboScanResolution.SelectedIndex = 0;

                    item.IsEnabled = false;
                    item.Visibility = Visibility.Hidden;
                }
                else
                {
                    item.IsEnabled = true;
                    item.Visibility = Visibility.Visible;
                }
            }
        }

        // Scan size change with resolution control.
        private void vSetScanSizeLongSheet()
        {
            Debug.WriteLine("vSetScanSizeLongSheet");
            int i;
            string strScanSizeValue = null;

            // MainWindow decides from the raw file-type entry. Items are found by matching
            // "longsheet" in MainWindow's size names at the same indexes, so that array must not
            // have more entries than the combo's nine. A hidden entry that was selected falls back
            // to index 0.
            if( MainWindow.mySelf.bIsLongSheetCanEnable(strFileTypeContent[cboFileType.SelectedIndex]))
            {

                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem item = (cboScanSize.Items[i] as ComboBoxItem);
                    strScanSizeValue = MainWindow.mySelf.m_strScanSettings_ScanSize[i];

                    if (strScanSizeValue.ToLower().Contains("longsheet"))
                    {
                        item.IsEnabled = true;
                        item.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {

                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem item = (cboScanSize.Items[i] as ComboBoxItem);
                    strScanSizeValue = MainWindow.mySelf.m_strScanSettings_ScanSize[i];

                    if (strScanSizeValue.ToLower().Contains("longsheet"))
                    {
                        item.IsEnabled = false;
                        item.Visibility = Visibility.Hidden;

                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0; // Default scan size
                    }
                }
            }
        }

        private void vSetScanSizeLegal()
        {
            Debug.WriteLine("vSetScanSizeLegal");
            int i;
            string strScanSizeValue = null;

            // Same pattern as vSetScanSizeLongSheet for entries containing "legal", decided by
            // MainWindow.bIsLegalCanEnable. A hidden entry that was selected falls back to index
            // 0.
            if (MainWindow.mySelf.bIsLegalCanEnable())
            {

                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem item = (cboScanSize.Items[i] as ComboBoxItem);
                    strScanSizeValue = MainWindow.mySelf.m_strScanSettings_ScanSize[i];

                    if (strScanSizeValue.ToLower().Contains("legal"))
                    {
                        item.IsEnabled = true;
                        item.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {

                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem item = (cboScanSize.Items[i] as ComboBoxItem);
                    strScanSizeValue = MainWindow.mySelf.m_strScanSettings_ScanSize[i];

                    if (strScanSizeValue.ToLower().Contains("legal"))
                    {
                        item.IsEnabled = false;
                        item.Visibility = Visibility.Hidden;

                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0; // Default scan size
                    }
                }
            }
        }

       
        private void vSetDropoutAdvanced(bool bEnable)
        {

            int iCurChoice = cboColorDropout.SelectedIndex;

            // Index 0 (none) clears and disables the advanced option and stores 0. For any other
            // dropout, the option is enabled only when bEnable is true; false leaves its enabled
            // state as it was.
            if (iCurChoice == 0) // None
            {
                chkDropoutAdvanced.IsEnabled = false;
                chkDropoutAdvanced.IsChecked = false;
                MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = 0;
            }
            else
            {
                if (bEnable)
                    chkDropoutAdvanced.IsEnabled = true;
                // else part not customized.
            }

            
        }

        private void vSetFilterThreshold(bool bEnable)
        {
            // When enabled, the slider shows the stored threshold. When disabled, the slider is
            // set to 30. The text box stays hidden in both cases.
            if (bEnable)
            {
                lblFilterThreshold.IsEnabled = true;
                sliderFilterThreshold.IsEnabled = true;
                lblMaximum.IsEnabled = true;
                lblMinimum.IsEnabled = true;
                sliderFilterThreshold.Value = MainWindow.mySelf.m_intImageAdjustment_FilterThreshold;
                txtFilterThreshold.Visibility = Visibility.Hidden;
            }
            else
            {
                lblFilterThreshold.IsEnabled = false;
                sliderFilterThreshold.IsEnabled = false;
                lblMaximum.IsEnabled = false;
                lblMinimum.IsEnabled = false;
                sliderFilterThreshold.Value = 30;
                txtFilterThreshold.Visibility = Visibility.Hidden;
            }
           
        }

        private void vSetContrast()
        {
            int iScanMode = MainWindow.mySelf.m_intScanSettings_ScanMode;

            bool bEnable = false;

            // Same rule as vSetDescreen. When contrast is not allowed, its slider is reset to 0
            // and the controls are greyed.
            if ((iScanMode == MainWindow.SM_COLOR) || (iScanMode == MainWindow.SM_GRAY)) // Color or Gray 
            {
                bEnable = true;
            }
            else if (iScanMode == MainWindow.SM_MULTICOLOROUTPUT) // Multi-Color Output mode.
            {
                // Check Front side have color or gray 
                if (chkFrontSideColor.IsChecked == true)
                    bEnable = true;

                if (chkFrontSideGray.IsChecked == true)
                    bEnable = true;

                // Check Rear side have color or gray 
                if (chkRearSideColor.IsChecked == true)
                    bEnable = true;

                if (chkRearSideGray.IsChecked == true)
                    bEnable = true;
            }

            if (bEnable)
            {
                lblContrast.IsEnabled = true;
                sliderContrast.IsEnabled = true;
                txtContrast.IsEnabled = true;
                txtContrast.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                lblContrast.IsEnabled = false;
                sliderContrast.Value = 0;
                sliderContrast.IsEnabled = false;
                txtContrast.IsEnabled = false;
                txtContrast.Foreground = System.Windows.Media.Brushes.Gray;
            }

        }

        private void vSetMergeImages()
        {
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            // Merging is available only for a source containing "duplex". Otherwise it is cleared
            // and stored as 0; the merge combo keeps its index.
            if (strScanSource.ToLower().Contains("duplex"))
            {
                chkMergeImages.IsEnabled = true;
                cboMergeImages.IsEnabled = true;
            }
            else
            {
                chkMergeImages.IsEnabled = false;
                cboMergeImages.IsEnabled = false;
            }

            if (!chkMergeImages.IsEnabled)
            {
                chkMergeImages.IsChecked = false;
                MainWindow.mySelf.m_intScanSettings_MergeImages = 0;
            }
        }

        private void vCheckBlankPageRemoval()
        {
            // Blank-page removal is unavailable for a flatbed source or while merging is on; in
            // that case it is cleared and stored as 0.
            bool bEnable = true;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strScanSource.ToLower().Contains("flatbed"))
                bEnable = false;

            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1)
                bEnable = false;


            if (!bEnable)
            {
                chkRemoveBlankPage.IsChecked = false;
                chkRemoveBlankPage.IsEnabled = false;
                chkRemoveBlankPage.Foreground = System.Windows.Media.Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_BlankPageRemoval = 0;
            }
            else
            {
                chkRemoveBlankPage.IsEnabled = true;
                chkRemoveBlankPage.Foreground = System.Windows.Media.Brushes.Black;
            }
        }

        private void vCheckDocumentOrientation()
        {
            // While merging is on, orientation is locked to its first entry. Setting the index
            // fires cboDocumentOrientation_SelectionChanged, which stores 0.
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1)
            {
                lblDocumentOrientation.IsEnabled = false;
                cboDocumentOrientation.IsEnabled = false;
                cboDocumentOrientation.SelectedIndex = 0; // Set document rotation to none.
            }
            else
            {
                lblDocumentOrientation.IsEnabled = true;
                cboDocumentOrientation.IsEnabled = true;
            }
        }

        private void vCheckPunchHolesRemoval()
        {
            bool bEnable = false;
            int iResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            // && binds tighter than ||, so the condition is (flatbed and above 600 dpi) or
            // (resolution equal to MainWindow.SR_100). When it holds, punch-hole removal is
            // cleared, locked, and stored as 0. For example, flatbed at 1200 locks it.
            if (strScanSource.ToLower().Contains("flatbed") && iResolution > 600 || iResolution == MainWindow.SR_100)
                bEnable = true;


            if (bEnable)
            {
                chkPunchHolesRemoval.IsChecked = false;
                chkPunchHolesRemoval.IsEnabled = false;
                MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval = 0;
            }
            else
            {
                chkPunchHolesRemoval.IsEnabled = true;
            }
        }

        private void vSetDocumentOrientation()
        {
            int i;
            int iResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);

            // At MainWindow.SR_100, any entry whose raw name contains "textorientation" is hidden,
            // and a selected one falls back to index 0. Combo item i is assumed to match array
            // entry i.
            if (iResolution == MainWindow.SR_100)
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
                {
                    ComboBoxItem item = (cboDocumentOrientation.Items[i] as ComboBoxItem);
                    string strDocOrientation = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];

                    if (strDocOrientation.ToLower().Contains("textorientation"))
                    {
                        item.IsEnabled = false;
                        item.Visibility = Visibility.Hidden;

                        if (cboDocumentOrientation.SelectedIndex == i)
                        {
                            cboDocumentOrientation.SelectedIndex = 0;
                        }
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
                {
                    ComboBoxItem item = (cboDocumentOrientation.Items[i] as ComboBoxItem);
                    string strDocOrientation = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];

                    if (strDocOrientation.ToLower().Contains("textorientation"))
                    {
                        item.IsEnabled = true;
                        item.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void vCheckThickMedia()
        {
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            // A flatbed source clears thick media, locks it, and stores 0; any other source only
            // re-enables it.
            if (strScanSource.ToLower().Contains("flatbed"))
            {
                chkThickMedia.IsChecked = false;
                chkThickMedia.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_ThickMediaMode = 0;
            }
            else
            {
                chkThickMedia.IsEnabled = true;
            }
        }

	}
}
