/*
 * Code-behind for a WPF settings page that edits scanner and PDF output options held in fields of
 * the shared MainWindow.mySelf instance. The constructor first localizes every caption.
 * InitializeSettings then fills the combo boxes and check boxes from those fields and applies the
 * rules that link one option to another. Each later click or selection handler writes its
 * control's value straight back to the matching MainWindow field. It then calls a chain of vSet
 * and vCheck methods that enable, disable, hide or reset dependent controls and their stored
 * values. bWinLoadFinished marks the end of loading, so some handlers can keep saved values while
 * the page is being filled.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace ADF2Setting
{
    public partial class SettingPDF : Page
    {
        #region Win32 API include in library kernel32
        /// <summary>
        /// Kernel32 imports for reading and writing keys in INI-style profile files. Each call
        /// takes a section, a key and a file path, and the Get variants return the supplied default
        /// when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath); 
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);

        #endregion

        #region gobal var
        /// <summary>
        /// Path of the settings INI file. It stays empty unless MainWindow supplies a non-empty
        /// strSettingFile.
        /// </summary>
        internal string m_strSettingIniFile = string.Empty;
        /// <summary>
        /// False while the constructor fills the controls and true once it finishes.
        /// cboScanSource_SelectionChanged and cboScanSize_SelectionChanged test it, so selections
        /// made during loading do not overwrite the saved original type or deskew value.
        /// </summary>
        internal bool bWinLoadFinished = false;
        /// <summary>
        /// Set only when the OCR engine initializes in InitializeSettings. It gates the OCR
        /// language combo box and decides whether the OCR-not-installed warning is shown.
        /// </summary>
        internal bool bOcrInitialSucceed = false;
        internal bool bPageManagerInitialSucceed = false;
        #endregion



        #region for init
        /// <summary>
        /// Raw file type tokens, one per cboFileType item and in the same order.
        /// cboFileType.SelectedIndex therefore indexes straight into this array wherever the
        /// current type is needed.
        /// </summary>
        internal string[] strFileTypeContent;
        /// <summary>
        /// OCR language names in the same order as the cboOCRLanguage items.
        /// cboOCRLanguage_SelectionChanged stores the entry at the selected index.
        /// </summary>
        internal string[] strOcrLanguageList;
        #endregion

        /// <summary>
        /// Builds the page in four steps: localize the captions, load every control from
        /// MainWindow.mySelf, hook the paste check, and finally raise bWinLoadFinished.
        /// </summary>
        public SettingPDF()
        {
            InitializeComponent();
            bWinLoadFinished = false;

            // Reads the first command line argument only for the debug trace, so
            // MainWindow.mySelf.args must hold at least one element.
            Debug.WriteLine("The SettingPDF agrs: " + MainWindow.mySelf.args[0]);


            if (MainWindow.mySelf.strSettingFile != string.Empty)
                m_strSettingIniFile = MainWindow.mySelf.strSettingFile;


            // A missing settings file only produces a message. Construction continues and the
            // controls are still filled from the MainWindow fields.
            if (!File.Exists(m_strSettingIniFile))
            {
                Debug.WriteLine(m_strSettingIniFile + " file is not exist");
                System.Windows.MessageBox.Show("settings.ini file is not exist");
            }

            // UpdateLocalizeUI must run first because it creates the Localization object.
            // InitializeSettings and the strGet helpers use that object for every caption.
            UpdateLocalizeUI();
            InitializeSettings();

            // Registers PasteHandler for pastes into txtLongSheetLength; a paste there is
            // cancelled unless PasteHandler accepts the data.
            DataObject.AddPastingHandler(txtLongSheetLength, PasteHandler);

            Debug.WriteLine("SettingPDF initial");
            // From here on the selection handlers treat changes as user actions and may overwrite
            // related stored values.
            bWinLoadFinished = true;
        }
        //*************Update UI language***************
        #region Update UI language
        private Localization local;

        /// <summary>
        /// Creates the Localization instance kept in local. It then assigns localized text, looked
        /// up by resource key, to every tab header, label, check box and button on the page.
        /// </summary>
        private void UpdateLocalizeUI()
        {
            // local stays in use for the page's lifetime; later handlers reuse it for warning
            // texts and the file name preview.
            local = new Localization();

            //1. top category
            itemScanTo.Header = local.GetString("strDestination");
            itemScanSetting.Header = local.GetString("strScanSetting");
            itemImageAdjustment.Header = local.GetString("strImageAdjustment");

            //2. scan to app
            lblApplication.Content = local.GetString("strApplication");
            lblSavePath.Content = local.GetString("strSavePath");
            lblFileType.Content = local.GetString("strFileType");
            lblOCRLanguage.Content = local.GetString("strOCRLanguage");
            lblFileCompression.Content = local.GetString("strFileCompression");
            lblCompressionHigh.Content = local.GetString("strCompressionRatioHigh");
            lblCompressionRatioLow.Content = local.GetString("strCompressionRatioLow");
            lblCompressionRatioMedium.Content = local.GetString("strCompressionRatioMedium");
            btnBrowse.Content = local.GetString("strBrowse");
            btnCustomName.Content = local.GetString("strFileNameSettings");
            chkSearchablePDF.Content = local.GetString("strSearchablePDF");
            chkOpenAfterOCR.Content = local.GetString("strOpenAfterScanSave");
            txtOcrNotInstalled.Text = local.GetString("strOcrHasNotInstalled");

            //3. scan setting

            lblScanSource.Content = local.GetString("strScanSource");
            lblScanMode.Content = local.GetString("strScanMode");
            lblScanSize.Content = local.GetString("strScanSize");
            lblScanResolution.Content = local.GetString("strScanResolution");
            lblLength.Content = local.GetString("strLength");
            lblDocumentOrientation.Content = local.GetString("strRotation");
            lblOriginalType.Content = local.GetString("strOriginalType");
            lblPageSetting.Content = local.GetString("strPageSetting");
            lblDetection.Content = local.GetString("strDetection");

            chkThickMedia.Content = local.GetString("strThickMedia");
            chkThickMedia.ToolTip = local.GetString("strThickMediaTooltip");
            chkMergeImages.Content = local.GetString("strMergeImages");
            chkDeskew.Content = local.GetString("strDeskew");
            chkRemoveBlankPage.Content = local.GetString("strRemoveBlankPage");
            chkStopScanning.Content = local.GetString("strStopScanning");
            chkMultiFeedAlarmOn.Content = local.GetString("strMultiFeedAlarmOn");
            chkContinueScan.Content = local.GetString("strContinueScan");
            chkDocumentProtection.Content = local.GetString("strDocumentProtection");

            lblFrontSide.Content = local.GetString("strFrontSide");
            lblRearSide.Content = local.GetString("strRearSide");
            // The front and rear side boxes reuse the color, gray and lineart captions that the
            // scan mode list also uses.
            chkFrontSideColor.Content = local.GetString("strColor");
            chkFrontSideGray.Content = local.GetString("strGray");
            chkFrontSideBW.Content = local.GetString("strLineart");
            chkRearSideColor.Content = local.GetString("strColor");
            chkRearSideGray.Content = local.GetString("strGray");
            chkRearSideBW.Content = local.GetString("strLineart");

            //4. image adjustment
            lblBrightness.Content = local.GetString("strBrightness");
            lblContrast.Content = local.GetString("strContrast");
            chkUnsharpMask.Content = local.GetString("strUnsharpMask");
            chkDescreen.Content = local.GetString("strDescreen");
            chkTextEnhanced.Content = local.GetString("strTextEnhanced");
            chkPunchHolesRemoval.Content = local.GetString("strPunchHolesRemoval");
            lblColorDropout.Content = local.GetString("strColorDropout");
            lblFilterThreshold.Content = local.GetString("strFilterThreshold");
            lblRotation.Content = local.GetString("strRotation");

            lblImageAdjustment.Content = local.GetString("strBrightnessAndContrast");
            lblColorProperty.Content = local.GetString("strImprovementAndSetting");
            chkDropoutAdvanced.Content = local.GetString("strAdvanced");
            lblMaximum.Content = local.GetString("strMaximum");
            lblMinimum.Content = local.GetString("strMinimum");
        }
        #endregion
        //
        //
        //*************Initial Setting***************
        #region Initial setting

        int iGetValidValue(string strValue, int MaxValue)
        {
            // Parses strValue as an int and caps it at MaxValue; null, empty or unparsable text
            // gives 0. For example, with MaxValue 2, "5" gives 2, "1" gives 1 and "abc" gives 0.
            // There is no lower bound, so "-3" comes back as -3.
            int iValue = 0;

            if (!string.IsNullOrEmpty(strValue))
            {
                try
                {
                    // Convert.ToInt32 throws on non-numeric or out-of-range text. The catch turns
                    // that into 0 instead of letting the exception leave the method.
                    iValue = Convert.ToInt32(strValue);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                    iValue = 0;
                }
            }

            if (iValue > MaxValue)
                iValue = MaxValue;

            return iValue;
        }

        /// <summary>
        /// Maps a scan source token from the MainWindow list to its localized caption by position
        /// in the two parallel arrays. A token that matches none of Simplex, Duplex or Flatbed is
        /// shown unchanged.
        /// </summary>
        string strGetScanSourceContent(string strContent)
        {
            string[] strLocal;
            string[] strTarget = { "Simplex", "Duplex", "Flatbed" };

            strLocal = new string[3];
            strLocal[0] = local.GetString("strSimplex");
            strLocal[1] = local.GetString("strDuplex");
            strLocal[2] = local.GetString("strFlatbed");

            for (int i = 0; i < strTarget.Length; i++)
            {
                // CompareTo returns 0 only for equal strings, and it is case-sensitive. A
                // lower-case "duplex" would therefore not match and would be returned as is.
                if (0 == strContent.CompareTo(strTarget[i]))
                    return strLocal[i];
            }

            return strContent;
        }

        /// <summary>
        /// Same lookup as strGetScanSourceContent, for the five document orientation tokens. For
        /// example, "90CCW" becomes the strRotation90CCW text, and an unknown token is shown raw.
        /// </summary>
        string strGetDocumentOrientationContent(string strContent)
        {
            string[] strLocal;
            string[] strTarget = { "None", "90CW", "90CCW", "180", "TextOrientationDetect" };

            strLocal = new string[5];
            strLocal[0] = local.GetString("strNone");
            strLocal[1] = local.GetString("strRotation90CW");
            strLocal[2] = local.GetString("strRotation90CCW");
            strLocal[3] = local.GetString("strRotation180");
            strLocal[4] = local.GetString("strTextOrientationDetection");

            for (int i = 0; i < strTarget.Length; i++)
            {
                if (0 == strContent.CompareTo(strTarget[i]))
                    return strLocal[i];
            }

            return strContent;
        }

        /// <summary>
        /// Same positional lookup, for the original type tokens Text, Photo and Text/Photo.
        /// </summary>
        string strGetOriginalTypeContent(string strContent)
        {
            string[] strLocal;
            string[] strTarget = { "Text", "Photo", "Text/Photo" };

            strLocal = new string[3];
            strLocal[0] = local.GetString("strText");
            strLocal[1] = local.GetString("strPhoto");
            strLocal[2] = local.GetString("strTextPhoto");

            for (int i = 0; i < strTarget.Length; i++)
            {
                if (0 == strContent.CompareTo(strTarget[i]))
                    return strLocal[i];
            }

            return strContent;
        }

        /// <summary>
        /// Returns the four characters that start at the first dot as the extension, with ".jpg" as
        /// the default. For "PDF(*.pdf)" the dot is at index 5 and the length is 10; since 5 &gt; 0
        /// and 5 &lt;= 10 - 4, the result is ".pdf". A type with no dot, a dot at index 0, or fewer
        /// than four characters from the dot onward keeps ".jpg".
        /// </summary>
        string strGetFileTypeExtension(string strFileType)
        {
            string strExtension = ".jpg";
            int iFind = 0;

            iFind = strFileType.IndexOf('.');

            // The upper bound keeps Substring(iFind, 4) inside the string; a shorter tail would
            // otherwise make Substring throw.
            if (iFind > 0 && iFind <= (strFileType.Length - 4))
                strExtension = strFileType.Substring(iFind, 4);

            return strExtension;
        }

        /// <summary>
        /// Extension of the selected file type. cboFileType needs a valid selection, because
        /// strFileTypeContent is indexed by SelectedIndex.
        /// </summary>
        string strGetCurrentFileTypeExtension()
        {
            return strGetFileTypeExtension(strFileTypeContent[cboFileType.SelectedIndex]);
        }


        /// <summary>
        /// Fills the combo boxes and sets the check boxes from the MainWindow fields, then applies
        /// the dependency rules once so the page starts in a consistent state. Assigning
        /// SelectedIndex here can run the matching selection handlers while bWinLoadFinished is
        /// still false. That is why some values are captured first and restored later.
        /// </summary>
        void InitializeSettings()
        {
            int i;
            // File type tokens in the MainWindow string are separated by single spaces.
            char[] delimiterChars = { ' ' };
            bool bFrontColor = false;
            bool bFrontGray = false;
            bool bFrontlinart = false;
            bool bRearColor = false;
            bool bRearGray = false;
            bool bRearlinart = false;

            #region MultiPage output side check
            // The six side output flags are copied before any combo box gets a selection. The scan
            // source and scan mode handlers reach vSetMultiColorOutput, which overwrites these
            // fields, so the copies are written back further down.
            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1)
                bFrontColor = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1)
                bFrontGray = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1)
                bFrontlinart = true;

            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1)
                bRearColor = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1)
                bRearGray = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1)
                bRearlinart = true;

            #endregion

            #region  1.Scan to

            #region checkbox
            //a. check box Searchable PDF
            int bSearchablePDF = 0;
            int bOpenAfterDone = 0;
            // Any non-zero integer string, such as "2", turns the option on; null or empty leaves
            // it off.
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_SearchablePDF))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_SearchablePDF) != 0)
                    bSearchablePDF = 1;
            }


            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_OpenAfterDone))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_OpenAfterDone) != 0)
                    bOpenAfterDone = 1;
            }
            // The save path is shown as stored. vCheckSavePathExist at the end of this method
            // flags it if the folder does not exist.
            txtSavePath.Text = MainWindow.mySelf.m_strScanTo_SavePath;
            if (bSearchablePDF == 0)
                chkSearchablePDF.IsChecked = false;
            else
                chkSearchablePDF.IsChecked = true;


            if (bOpenAfterDone == 0)
                chkOpenAfterOCR.IsChecked = false;
            else
                chkOpenAfterOCR.IsChecked = true;

            #endregion

            //b. Slider value of file compression
            sliderCompressionRatio.Value = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileCompression, 2);

            #region cboScanSize

            // Nine fixed size entries, whose positions are what m_intScanSettings_ScanSize stores.
            // Index 0 (Auto) is the fallback whenever a selected size gets hidden.
            string[] strLocalScanSize = new string[9];
            strLocalScanSize[0] = local.GetString("strSizeAuto");
            strLocalScanSize[1] = local.GetString("strSizeA4");
            strLocalScanSize[2] = local.GetString("strSizeA5");
            strLocalScanSize[3] = local.GetString("strSizeA6");
            strLocalScanSize[4] = local.GetString("strSizeB5");
            strLocalScanSize[5] = local.GetString("strSizeB6");
            strLocalScanSize[6] = local.GetString("strSizeLetter");
            strLocalScanSize[7] = local.GetString("strSizeLegal");
            strLocalScanSize[8] = local.GetString("strSizeLongSheet");

            for (i = 0; i < strLocalScanSize.Length; i++)
            {
                ComboBoxItem cbiScanSize = new ComboBoxItem();
                // Tags group the entries for later rules. A5, A6, B5 and B6 (indices 2 to 5) are
                // "A5B5", which vSetScanSizeA5B5 hides at one resolution. Index 8 is "longsheet",
                // which unlocks the length box and blocks multi-feed stopping. The rest are
                // "normal".
                if (i >= 2 && i <= 5)
                    cbiScanSize.Tag = "A5B5";
                else if (i == 8)
                    cbiScanSize.Tag = "longsheet";
                else
                    cbiScanSize.Tag = "normal";
                cbiScanSize.Content = strLocalScanSize[i];
                cbiScanSize.IsEnabled = true;
                cboScanSize.Items.Add(cbiScanSize);
            }
            // Selecting here can run cboScanSize_SelectionChanged, which sets the deskew box. The
            // deskew box is set again from the stored value further down.
            cboScanSize.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSize;

            txtLongSheetLength.Text = MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString();
            // Limits typed input to four digits, so the length can be at most 9999.
            txtLongSheetLength.MaxLength = 4;

            #endregion

            #region cboFileType

            // Fallback list used when MainWindow supplies no file type string.
            string[] strScanTo_FilrType = { "PDF(*.pdf)", "PDF/A(*.pdf)" };

            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_FileTypeContent))
            {
                strFileTypeContent = MainWindow.mySelf.m_strScanTo_FileTypeContent.Split(delimiterChars);
            }
            else
            {
                strFileTypeContent = new string[strScanTo_FilrType.Length];
                for (i = 0; i < strScanTo_FilrType.Length; i++)
                {
                    strFileTypeContent[i] = strScanTo_FilrType[i];
                }
            }

            for (i = 0; i < strFileTypeContent.Length; i++)
            {
                ComboBoxItem cbiFileTypeContent = new ComboBoxItem();
                cbiFileTypeContent.Content = local.GetFileType(strFileTypeContent[i]);
                cbiFileTypeContent.IsEnabled = true;
                cboFileType.Items.Add(cbiFileTypeContent);
            }

            // The stored index is capped at the last entry. For example, "7" with two types
            // selects the second type.
            cboFileType.SelectedIndex = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileTypeIdx, strFileTypeContent.Length - 1);

            #endregion

            #region cboDocumentOrientation
            // The orientation, resolution, scan source and original type lists are built from
            // MainWindow arrays. Item positions therefore match the array positions that the
            // stored indices and the later rules use.
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
            {
                ComboBoxItem cbiDocumentOrientation = new ComboBoxItem();
                cbiDocumentOrientation.Content = strGetDocumentOrientationContent(MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i]);
                cbiDocumentOrientation.IsEnabled = true;
                cboDocumentOrientation.Items.Add(cbiDocumentOrientation);
            }
            cboDocumentOrientation.SelectedIndex = MainWindow.mySelf.m_intScanSettings_DocumentOrientation;
            #endregion

            #region cboScanResolution
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanResolution.Length; i++)
            {
                ComboBoxItem cbiScanResolution = new ComboBoxItem();
                // Resolution entries show the raw number plus " dpi". The raw strings stay in
                // m_strScanSettings_ScanResolution and are parsed again by index wherever a
                // resolution is compared.
                cbiScanResolution.Content = MainWindow.mySelf.m_strScanSettings_ScanResolution[i] + " dpi";
                cbiScanResolution.IsEnabled = true;
                cboScanResolution.Items.Add(cbiScanResolution);
            }

            cboScanResolution.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanResolution;
            #endregion

            #region cboScanSource
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSource.Length; i++)
            {
                ComboBoxItem cbiScanSource = new ComboBoxItem();
                cbiScanSource.Content = strGetScanSourceContent(MainWindow.mySelf.m_strScanSettings_ScanSource[i]);
                cbiScanSource.IsEnabled = true;
                cboScanSource.Items.Add(cbiScanSource);
            }
            // Selecting the source can trigger its handler's full chain of rules, including
            // vSetMultiColorOutput and vSetScanResolution.
            cboScanSource.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSource;
            #endregion

            #region cboMergeImages

            // The merge check box and the merge choice combo box are stored separately:
            // m_intScanSettings_MergeImages holds on/off and m_intScanSettings_MergeImagesIdx
            // holds the choice.
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 0)
                chkMergeImages.IsChecked = false;
            else
                chkMergeImages.IsChecked = true;

            // Two merge choices. Index 0 together with merging on is the case that
            // vSetStopScanAfterMultiFeed treats as blocking multi-feed stop.
            string[] strLocalMergeImages = new string[2];
            strLocalMergeImages[0] = local.GetString("strUseProtectiveYes");
            strLocalMergeImages[1] = local.GetString("strUseProtectiveNo");


            for (i = 0; i < strLocalMergeImages.Length; i++)
            {
                ComboBoxItem cbiMergeImages = new ComboBoxItem();
                cbiMergeImages.Content = strLocalMergeImages[i];
                cbiMergeImages.IsEnabled = true;
                cboMergeImages.Items.Add(cbiMergeImages);
            }
            cboMergeImages.SelectedIndex = MainWindow.mySelf.m_intScanSettings_MergeImagesIdx;

            #endregion

            #region cboOriginalType
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_OriginalType.Length; i++)
            {
                ComboBoxItem cbiOriginalType = new ComboBoxItem();
                cbiOriginalType.Content = strGetOriginalTypeContent(MainWindow.mySelf.m_strScanSettings_OriginalType[i]);
                cbiOriginalType.IsEnabled = true;
                cboOriginalType.Items.Add(cbiOriginalType);
            }
            cboOriginalType.SelectedIndex = MainWindow.mySelf.m_intScanSettings_OrigianlType;

            #endregion


            #endregion

            #region 3.Image Adjustment

            #region cboColorDropout

            // The advanced dropout box starts from the stored threshold-enabled flag;
            // vSetColorDropout and vSetDropoutAdvanced can clear it again below.
            if (MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled == 0)
                chkDropoutAdvanced.IsChecked = false;
            else
                chkDropoutAdvanced.IsChecked = true;

            // Index 0 means no dropout, and vSetDropoutAdvanced relies on that position.
            string[] strLocalColorDropout = new string[4];
            strLocalColorDropout[0] = local.GetString("strNone");
            strLocalColorDropout[1] = local.GetString("strColorRed");
            strLocalColorDropout[2] = local.GetString("strColorGreen");
            strLocalColorDropout[3] = local.GetString("strColorBlue");


            for (i = 0; i < strLocalColorDropout.Length; i++)
            {
                ComboBoxItem cbiColorDropout = new ComboBoxItem();
                cbiColorDropout.Content = strLocalColorDropout[i];
                cbiColorDropout.IsEnabled = true;
                cboColorDropout.Items.Add(cbiColorDropout);
            }
            cboColorDropout.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx;

            #endregion

            #region cboScanMode

            // Entry positions must match the MainWindow.SM_ constants. The rule methods compare
            // those constants against both cboScanMode.SelectedIndex and
            // m_intScanSettings_ScanMode.
            string[] strLocalScanMode = new string[4];
            strLocalScanMode[0] = local.GetString("strColor");
            strLocalScanMode[1] = local.GetString("strGray");
            strLocalScanMode[2] = local.GetString("strLineart");
            strLocalScanMode[3] = local.GetString("strMultiColorOutput");

            for (i = 0; i < strLocalScanMode.Length; i++)
            {
                ComboBoxItem cbiScanMode = new ComboBoxItem();
                cbiScanMode.Content = strLocalScanMode[i];
                cbiScanMode.IsEnabled = true;
                cboScanMode.Items.Add(cbiScanMode);
            }
            cboScanMode.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanMode;
            #endregion

            #region cboRotation

            // This rotation is the image adjustment setting, stored separately from the document
            // orientation list.
            string[] strLocalRotation = new string[4];
            strLocalRotation[0] = local.GetString("strNone");
            strLocalRotation[1] = local.GetString("strRotation90CW");
            strLocalRotation[2] = local.GetString("strRotation90CCW");
            strLocalRotation[3] = local.GetString("strRotation180");

            for (i = 0; i < strLocalRotation.Length; i++)
            {
                ComboBoxItem cbiRotation = new ComboBoxItem();
                cbiRotation.Content = strLocalRotation[i];
                cbiRotation.IsEnabled = true;
                cboRotation.Items.Add(cbiRotation);
            }
            cboRotation.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_RotationIdx;

            #endregion

            #region checkbox

            if (MainWindow.mySelf.m_intScanSettings_Deskew == 0)
                chkDeskew.IsChecked = false;
            else
                chkDeskew.IsChecked = true;

            if (MainWindow.mySelf.m_intScanSettings_BlankPageRemoval == 0)
                chkRemoveBlankPage.IsChecked = false;
            else
                chkRemoveBlankPage.IsChecked = true;

            if (MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed == 0)
                chkStopScanning.IsChecked = false;
            else
                chkStopScanning.IsChecked = true;

            if (MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn == 0)
                chkMultiFeedAlarmOn.IsChecked = false;
            else
                chkMultiFeedAlarmOn.IsChecked = true;

            // The multi-feed alarm is only usable while stop-scanning is checked.
            chkMultiFeedAlarmOn.IsEnabled = false;
            if (chkStopScanning.IsChecked == true)
                chkMultiFeedAlarmOn.IsEnabled = true;


            if (MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage == 0)
                chkContinueScan.IsChecked = false;
            else
                chkContinueScan.IsChecked = true;

            if (MainWindow.mySelf.m_intScanSettings_DocumentProtection == 0)
                chkDocumentProtection.IsChecked = false;
            else
                chkDocumentProtection.IsChecked = true;

            if (MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 0)
                chkThickMedia.IsChecked = false;
            else
                chkThickMedia.IsChecked = true;


            // Writes back the side flags captured at the start, undoing any change made by
            // handlers that ran while the combo boxes were filled.
            if (bFrontColor)
                MainWindow.mySelf.m_intScanSettings_FrontSideColor = 1;
            else
                MainWindow.mySelf.m_intScanSettings_FrontSideColor = 0;

            if (bFrontGray)
                MainWindow.mySelf.m_intScanSettings_FrontSideGray = 1;
            else
                MainWindow.mySelf.m_intScanSettings_FrontSideGray = 0;

            if (bFrontlinart)
                MainWindow.mySelf.m_intScanSettings_FrontSideBW = 1;
            else
                MainWindow.mySelf.m_intScanSettings_FrontSideBW = 0;


            if (bRearColor)
                MainWindow.mySelf.m_intScanSettings_RearSideColor = 1;
            else
                MainWindow.mySelf.m_intScanSettings_RearSideColor = 0;


            if (bRearGray)
                MainWindow.mySelf.m_intScanSettings_RearSideGray = 1;
            else
                MainWindow.mySelf.m_intScanSettings_RearSideGray = 0;


            if (bRearlinart)
                MainWindow.mySelf.m_intScanSettings_RearSideBW = 1;
            else
                MainWindow.mySelf.m_intScanSettings_RearSideBW = 0;


            // The side check boxes are then set from the restored flags.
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

            #endregion
            #endregion


            // With the side flags and boxes in place, these calls lock the last remaining output
            // on each side and refresh the dropout, descreen and contrast rules.
            vCheckFrontSideOutput();
            vCheckRearSideOutput();

            // If the OCR engine initializes, its language list fills the combo box. The stored
            // language is selected by exact name match, with the first entry as the fallback when
            // no name matches.
            OCR ocClass = new OCR();
            if (ocClass.InitSetting())
            {
                strOcrLanguageList = ocClass.GetLanguageList();

                int j = 0;
                int iTemp = 0;
                string strTemp = MainWindow.mySelf.m_strScanTo_OCRLanguage;
                foreach (string szLanguage in strOcrLanguageList)
                {
                    ComboBoxItem cbiOCRLanguage = new ComboBoxItem();
                    cbiOCRLanguage.Content = szLanguage;
                    cbiOCRLanguage.IsEnabled = true;

                    cboOCRLanguage.Items.Add(cbiOCRLanguage);
                    // Equals is case-sensitive, so a stored "english" would not select "English"
                    // and the first entry would stay selected.
                    if (strTemp.Equals(szLanguage))
                        iTemp = j;
                    j++;
                }
                cboOCRLanguage.SelectedIndex = iTemp;

                bOcrInitialSucceed = true;
            }
            else
            {
                // Without OCR a single English entry is listed. bOcrInitialSucceed stays false, so
                // vSetOcrLanguage keeps this combo box disabled.
                strOcrLanguageList = new string[1];
                strOcrLanguageList[0] = "English";

                foreach (string szLanguage in strOcrLanguageList)
                {
                    ComboBoxItem cbiOCRLanguage = new ComboBoxItem();
                    cbiOCRLanguage.Content = szLanguage;
                    cbiOCRLanguage.IsEnabled = true;

                    cboOCRLanguage.Items.Add(cbiOCRLanguage);
                }
                cboOCRLanguage.SelectedIndex = 0;
            }

            // Enables the language combo box only when searchable PDF is checked and OCR is
            // available.
            vSetOcrLanguage();
            // Uses the searchable flag read at the start, so the warning reflects the stored
            // setting.
            vSetOcrNotInstallWarning(bSearchablePDF == 1);

            // PDF/A manger
            vSetSearchablePDF();
            // vSetManagerForPDFA must follow vSetSearchablePDF. For a PDF/A type the first call
            // clears searchable PDF, and the second forces searchable and open-after-done back on.
            vSetManagerForPDFA();


            #region 4.Image Adjustment UI

            sliderBrightness.Value = MainWindow.mySelf.m_intImageAdjustment_Brightness;
            txtBrightness.Text = MainWindow.mySelf.m_intImageAdjustment_Brightness.ToString();

            sliderContrast.Value = MainWindow.mySelf.m_intImageAdjustment_Contrast;
            txtContrast.Text = MainWindow.mySelf.m_intImageAdjustment_Contrast.ToString();

            sliderFilterThreshold.Value = MainWindow.mySelf.m_intImageAdjustment_FilterThreshold;

            if (MainWindow.mySelf.m_intImageAdjustment_UnsharpMask == 0)
                chkUnsharpMask.IsChecked = false;
            else
                chkUnsharpMask.IsChecked = true;

            if (MainWindow.mySelf.m_intImageAdjustment_Descreen == 0)
                chkDescreen.IsChecked = false;
            else
                chkDescreen.IsChecked = true;

            if (MainWindow.mySelf.m_intImageAdjustment_TextEnhanced == 0)
                chkTextEnhanced.IsChecked = false;
            else
                chkTextEnhanced.IsChecked = true;

            if (MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval == 0)
                chkPunchHolesRemoval.IsChecked = false;
            else
                chkPunchHolesRemoval.IsChecked = true;
            #endregion

            #region Not support checkbox
            // Without an ultrasonic sensor, stop-scanning is cleared, locked and grayed, and its
            // stored value is zeroed. vSetStopScanAfterMultiFeed returns early in that case, so
            // nothing re-enables it.
            if (MainWindow.mySelf.bUltrasonicExist == false)
            {
                chkStopScanning.IsChecked = false;
                chkStopScanning.IsEnabled = false;
                chkStopScanning.Foreground = Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = 0;
            }

            // Document protection and the threshold number box are hidden on this page regardless
            // of the stored values.
            chkDocumentProtection.Visibility = Visibility.Collapsed;
            txtFilterThreshold.Visibility = Visibility.Collapsed;
            #endregion

            // Final checks: the save path warning, the file name preview with the current
            // extension, and the orientation lock that applies while images are merged.
            vCheckSavePathExist(txtSavePath.Text);
            vSetFileSaveName();
            vCheckDocumentOrientation();
        }  // end of InitializeSettings
        #endregion

        //********************************************
        //******** local control action function
        //********************************************
        //*************Tap "Scan to" Action***************
        #region Scan To Action


        void vSetFileSaveName()
        {
            // Builds the file name preview. When m_intScanTo_CustomFilenameSelected is 0, the
            // preview is the localized example word, a space, MainWindow's current time string,
            // "0001" and the extension. Otherwise it uses the custom name followed by "000001".
            // For example, custom name "Scan" with a PDF type gives the example word, a space and
            // "Scan000001.pdf".
            string strLocalExample = local.GetString("strExample");
            if (MainWindow.mySelf.m_intScanTo_CustomFilenameSelected == 0)
                txtCustomName.Text = strLocalExample + " " + MainWindow.mySelf.CurrentTimeToString() + "0001" + strGetCurrentFileTypeExtension();
            else
                txtCustomName.Text = strLocalExample + " " + MainWindow.mySelf.m_strScanTo_CustomFilename + "000001" + strGetCurrentFileTypeExtension();
        }

        /// <summary>
        /// Shows the invalid-path warning unless the folder exists. Directory.Exists returns false
        /// for null, empty or inaccessible paths, so those also show the warning.
        /// </summary>
        void vCheckSavePathExist(string strPath)
        {
            bool bExist = false;
            if (Directory.Exists(strPath))
                bExist = true;

            if (!bExist)
            {
                txtSavePathInvalid.Text = local.GetString("strSavePathInvalid");
                gridSavePathWarning.Visibility = Visibility.Visible;
            }
            else
            {
                gridSavePathWarning.Visibility = Visibility.Collapsed;
            }
        }

        #region Long sheet length
        //a. Long sheet length  numeric
        void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // PreviewTextInput check for the long sheet length box. Any character outside 0 to 9
            // is rejected by marking the event handled. For accepted input the current text is
            // parsed and stored. Preview runs before the character is inserted, so this stores the
            // value without the new digit; txtLongSheetLength_KeyUp stores the updated one.
            Console.WriteLine("NumberValidationTextBox");

            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);

            if (!e.Handled)
            {
                int iValue = MainWindow.mySelf.m_intScanSettings_LongSheetLength;
                try
                {
                    iValue = Convert.ToInt32(txtLongSheetLength.Text);
                }
                catch
                {
                    e.Handled = true;
                }
                finally
                {
                    // The stored length changes only when the parse succeeded.
                    if (!e.Handled)
                    {
                        MainWindow.mySelf.m_intScanSettings_LongSheetLength = iValue;

                        Console.WriteLine("NumberValidationTextBox value is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
                    }
                }
            }

        }

        /// <summary>
        /// After each key is released, the full text is parsed and stored, which captures the digit
        /// the preview handler could not see. Empty or non-numeric text leaves the stored length
        /// unchanged and only logs the exception message.
        /// </summary>
        void txtLongSheetLength_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                MainWindow.mySelf.m_intScanSettings_LongSheetLength = Convert.ToInt32(txtLongSheetLength.Text);
                Console.WriteLine("txtLongSheetLength_KeyUp LongSheetLength is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }

        }
        #endregion

        #region setting for custom File name

        /// <summary>
        /// True only for a non-empty string made entirely of ASCII letters A to Z and a to z.
        /// Digits, spaces, accented letters and the empty string all fail.
        /// </summary>
        bool IsAlphabetic(string s)
        {
            Regex regex = new Regex("^[a-zA-Z]+$");
            return regex.IsMatch(s);
        }

        /// <summary>
        /// Rejects typed text that is not all letters, such as "7" or "-".
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsAlphabetic(e.Text))
                e.Handled = true;
        }

        /// <summary>
        /// Blocks the space key at key-down, before any text input reaches the box.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }


        /// <summary>
        /// Cancels a paste unless the data offers a string made only of ASCII letters. Non-text
        /// data, or text like "ab1", is cancelled.
        /// </summary>
        private void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            Console.WriteLine("PasteHandler");

            TextBox textBox = sender as TextBox;
            bool isAlphabet = false;

            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String itemAdded = e.DataObject.GetData(typeof(String)) as String;
                if (IsAlphabetic(itemAdded))
                    isAlphabet = true;
            }

            if (!isAlphabet)
                e.CancelCommand();
        }

        #endregion


        #region Save path browse
        //b. click browwse
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Opens the WinForms folder dialog at the current path. Cancel leaves both the box and
            // the stored path unchanged; any other result stores the chosen folder and rechecks
            // it.
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.SelectedPath = txtSavePath.Text;

            System.Windows.Forms.DialogResult result = fbd.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                Console.WriteLine("User cancel the save process.");
            }
            else
            {
                //get directory
                string sPath = fbd.SelectedPath;
                txtSavePath.Text = sPath;

                //set save path
                MainWindow.mySelf.m_strScanTo_SavePath = sPath;
                Console.WriteLine("User select the {0}:directory.", sPath);

                vCheckSavePathExist(txtSavePath.Text);
            }

        }
        #endregion

        #region window to set file save name
        /// <summary>
        /// Opens NameDialog with the current custom name. On OK, a non-empty answer replaces the
        /// stored name, and the preview is refreshed in either case. Closing without OK changes
        /// nothing.
        /// </summary>
        private void btnCustomName_Click(object sender, RoutedEventArgs e)
        {
            string strFilename = MainWindow.mySelf.m_strScanTo_CustomFilename;
            string strFormat = local.GetString("strSelectFileNameFormat");

            NameDialog dlg = new NameDialog(strFormat, strFilename);
            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                if (!string.IsNullOrEmpty(dlg.Answer))
                {
                    MainWindow.mySelf.m_strScanTo_CustomFilename = dlg.Answer.ToString();
                }
                vSetFileSaveName();
            }

        }
        #endregion
        #endregion
        //*************Tap "Scan Setting" Action***************
        //**************("Scan Setting" -> "Other Settings") -> "Scan page setting"  action**************
        #region page 3,Tap "Scan Setting"
        //

        /// <summary>
        /// Combobox item change action. 
        /// Scan Source : Simplex , Duplex , Flatbed 
        /// </summary>
        #region scanpage combobox change action
        private void cboScanSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the new source index, then reruns every rule that depends on the source. Each
            // rule looks up the source token in MainWindow's list by the stored index and tests
            // only its lower-cased text; for example, "Flatbed" contains "flatbed".
            int iChoice = cboScanSource.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_ScanSource = iChoice;
            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            // After loading, a flatbed source switches the original type to index 1 and any other
            // source to index 0. During loading the stored original type is kept.
            if (bWinLoadFinished)
            {
                if (strSource.ToLower().Contains("flatbed"))
                    cboOriginalType.SelectedIndex = 1;
                else
                    cboOriginalType.SelectedIndex = 0;

            }
            Console.WriteLine("change Scan Source {0:G}", iChoice);

            // vSetMergeImages runs first because it can clear m_intScanSettings_MergeImages, which
            // the long sheet, blank page, multi-feed and orientation rules below read.
            // vSetMultiColorOutput runs before descreen and contrast because those read the side
            // boxes it sets.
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
            // Stores the scan mode. vSetMultiColorOutput runs first so that the dropout, descreen
            // and contrast rules see the side boxes for the new mode.
            int iChoice = cboScanMode.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_ScanMode = iChoice;

            Console.WriteLine("change Scan Mode {0:G}", iChoice);

            vSetMultiColorOutput();
            vSetColorDropout();
            vSetFileCompression();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }

        private void cboScanSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Index 0 is Auto. Auto turns deskew on and enables it; any fixed size clears, locks
            // and grays deskew and stores 0.
            int iChoice = cboScanSize.SelectedIndex;

            //if size is auto , must enable deskew
            //if size is not auto , must disable deskew
            if (iChoice == 0)
            {
                chkDeskew.IsEnabled = true;
                chkDeskew.IsChecked = true;
                chkDeskew.Foreground = Brushes.Black;

                // During loading the box is checked but the stored deskew value is kept;
                // InitializeSettings later sets the box from that value.
                if (bWinLoadFinished)
                    MainWindow.mySelf.m_intScanSettings_Deskew = 1;
            }
            else
            {
                chkDeskew.IsChecked = false;
                chkDeskew.IsEnabled = false;
                chkDeskew.Foreground = Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_Deskew = 0;
            }



            // The size index is stored after the deskew rule. Then the length box and multi-feed
            // rules, which read the selected item's tag, are rerun.
            MainWindow.mySelf.m_intScanSettings_ScanSize = iChoice;

            Console.WriteLine("change Scan Size {0:G}", iChoice);
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
        }

        private void cboScanResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the resolution index and reruns the rules that depend on it: long sheet
            // availability, the A5/B5 group, the length box, multi-feed, punch hole removal and
            // the text orientation entry.
            int iChoice = cboScanResolution.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanResolution = iChoice;

            Console.WriteLine("change resolution {0:G}", iChoice);

            vSetScanSizeLongSheet();
            vSetScanSizeA5B5();
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
            vCheckPunchHolesRemoval();
            vSetDocumentOrientation();
        }

        /// <summary>
        /// Only stores the orientation index; nothing else is recalculated.
        /// </summary>
        private void cboDocumentOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iChoice = cboDocumentOrientation.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_DocumentOrientation = iChoice;

            Console.WriteLine("change Document Orientation {0:G}", iChoice);
        }

        /// <summary>
        /// Only stores the original type index; the source handler sets this selection after
        /// loading.
        /// </summary>
        private void cboOriginalType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iChoice = cboOriginalType.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_OrigianlType = iChoice;

            Console.WriteLine("change Original Type {0:G}", iChoice);
        }

        /// <summary>
        /// Click handlers like this one store the check state as 1 or 0 in the matching MainWindow
        /// field, with a null state counting as 0.
        /// </summary>
        private void chkDeskew_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_Deskew = chkDeskew.IsChecked == true ? 1 : 0;
        }

        private void chkRemoveBlankPage_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_BlankPageRemoval = chkRemoveBlankPage.IsChecked == true ? 1 : 0;
        }


        /// <summary>
        /// Stop-scanning and the multi-feed alarm move together. Checking stop-scanning enables and
        /// checks the alarm; unchecking it disables and clears the alarm. Both fields are stored.
        /// </summary>
        private void chkStopScanning_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = chkStopScanning.IsChecked == true ? 1 : 0;

            chkMultiFeedAlarmOn.IsEnabled = chkStopScanning.IsChecked == true ? true : false;
            chkMultiFeedAlarmOn.IsChecked = chkStopScanning.IsChecked == true ? true : false;
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = chkMultiFeedAlarmOn.IsChecked == true ? 1 : 0;
        }

        private void chkMultiFeedAlarmOn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = chkMultiFeedAlarmOn.IsChecked == true ? 1 : 0;
        }

        private void chkContinueScan_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage = chkContinueScan.IsChecked == true ? 1 : 0;
        }

        private void chkDocumentProtection_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_DocumentProtection = chkDocumentProtection.IsChecked == true ? 1 : 0;
        }

        /// <summary>
        /// Thick media mode blocks multi-feed stop, so that rule is rerun.
        /// </summary>
        private void chkThickMedia_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_ThickMediaMode = chkThickMedia.IsChecked == true ? 1 : 0;
            vSetStopScanAfterMultiFeed();
        }

        /// <summary>
        /// Merging affects long sheet availability, blank page removal, multi-feed stop and the
        /// orientation lock, so those rules are rerun after the flag is stored.
        /// </summary>
        private void chkMergeImages_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_MergeImages = chkMergeImages.IsChecked == true ? 1 : 0;


            vSetScanSizeLongSheet();
            vCheckBlankPageRemoval();
            vSetStopScanAfterMultiFeed();
            vCheckDocumentOrientation();
        }
        /// <summary>
        /// Only the multi-feed rule depends on the merge choice: choice 0 with merging on blocks
        /// stop-scanning.
        /// </summary>
        private void cboMergeImages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iChoice = cboMergeImages.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_MergeImagesIdx = iChoice;

            Console.WriteLine("change MergeImages Idx {0:G}", iChoice);

            vSetStopScanAfterMultiFeed();
        }

        /// <summary>
        /// Counts the front outputs currently stored as 1. With two or three, all three boxes are
        /// enabled; with exactly one, that box is disabled so the last output cannot be unchecked.
        /// For example, color and gray on gives 2 and all boxes enabled; unchecking gray gives 1
        /// and locks color. With zero, enabled states stay as they were. The dependent image rules
        /// are then rerun.
        /// </summary>
        void vCheckFrontSideOutput()
        {
            int iOutputCount = 0;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1)
                iOutputCount++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1)
                iOutputCount++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1)
                iOutputCount++;

            if (iOutputCount > 1)
            {
                chkFrontSideColor.IsEnabled = true;
                chkFrontSideGray.IsEnabled = true;
                chkFrontSideBW.IsEnabled = true;
            }
            else if (iOutputCount == 1)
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

        /// <summary>
        /// Stores the new state before the count, so vCheckFrontSideOutput sees it.
        /// </summary>
        private void chkFrontSideColor_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = chkFrontSideColor.IsChecked == true ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void chkFrontSideGray_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = chkFrontSideGray.IsChecked == true ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void chkFrontSideBW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = chkFrontSideBW.IsChecked == true ? 1 : 0;
            vCheckFrontSideOutput();
        }


        /// <summary>
        /// Same counting and locking as vCheckFrontSideOutput, applied to the rear side boxes and
        /// their stored flags.
        /// </summary>
        void vCheckRearSideOutput()
        {
            int iOutputCount = 0;
            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1)
                iOutputCount++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1)
                iOutputCount++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1)
                iOutputCount++;

            if (iOutputCount > 1)
            {
                chkRearSideColor.IsEnabled = true;
                chkRearSideGray.IsEnabled = true;
                chkRearSideBW.IsEnabled = true;
            }
            else if (iOutputCount == 1)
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
            MainWindow.mySelf.m_intScanSettings_RearSideColor = chkRearSideColor.IsChecked == true ? 1 : 0;
            vCheckRearSideOutput();
        }

        private void chkRearSideGray_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_RearSideGray = chkRearSideGray.IsChecked == true ? 1 : 0;
            vCheckRearSideOutput();
        }

        private void chkRearSideBW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_RearSideBW = chkRearSideBW.IsChecked == true ? 1 : 0;
            vCheckRearSideOutput();
        }
        #endregion
        #endregion
        //**************("Scan Setting" -> "Other Settings") -> "Image adjustment"  action**************
        #region page 4,Tap "Image adjustment"
        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Truncates the slider value toward zero, so 12.7 becomes 12 and -3.6 becomes -3. The
            // result is shown in the number box and stored.
            double d = sliderBrightness.Value;
            int nValue = (int)d;
            txtBrightness.Text = nValue.ToString();

            MainWindow.mySelf.m_intImageAdjustment_Brightness = nValue;
        }

        /// <summary>
        /// Same truncation for contrast. vSetContrast resets this slider to 0 when contrast does
        /// not apply.
        /// </summary>
        private void sliderContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double d = sliderContrast.Value;
            int nValue = (int)d;
            txtContrast.Text = nValue.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Contrast = nValue;
        }

        /// <summary>
        /// Stores the truncated threshold; its number box stays collapsed, so only the slider shows
        /// it.
        /// </summary>
        private void sliderFilterThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double d = sliderFilterThreshold.Value;
            int nValue = (int)d;
            MainWindow.mySelf.m_intImageAdjustment_FilterThreshold = nValue;
        }


        private void chkUnsharpMask_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_UnsharpMask = chkUnsharpMask.IsChecked == true ? 1 : 0;
        }

        private void chkDescreen_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_Descreen = chkDescreen.IsChecked == true ? 1 : 0;
        }

        private void chkTextEnhanced_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_TextEnhanced = chkTextEnhanced.IsChecked == true ? 1 : 0;
        }

        private void chkPunchHolesRemoval_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval = chkPunchHolesRemoval.IsChecked == true ? 1 : 0;
        }

        /// <summary>
        /// Stores the dropout choice, then passes true so vSetDropoutAdvanced can enable the
        /// advanced box for any choice other than 0 (none). Choosing none clears the advanced flag,
        /// and the threshold controls follow the advanced box.
        /// </summary>
        private void cboColorDropout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iChoice = cboColorDropout.SelectedIndex;
            MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx = iChoice;

            Console.WriteLine("change Color Dropout {0:G}", iChoice);

            vSetDropoutAdvanced(true);
            vSetFilterThreshold(chkDropoutAdvanced.IsChecked == true ? true : false);
        }

        /// <summary>
        /// Only stores the image rotation index.
        /// </summary>
        private void cboRotation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iChoice = cboRotation.SelectedIndex;
            MainWindow.mySelf.m_intImageAdjustment_RotationIdx = iChoice;

            Console.WriteLine("change Rotation {0:G}", iChoice);
        }
        #endregion
        //
        //
        //************************************
        #region event
        private void chkSearchablePDF_Click(object sender, RoutedEventArgs e)
        {
            // Stores "1" or "0" as text, like the other Scan To fields. The OCR language combo,
            // the compression slider, the open-after-done lock and the OCR warning all depend on
            // this flag, so each is refreshed. Compression is disabled while searchable PDF is on.
            MainWindow.mySelf.m_strScanTo_SearchablePDF = chkSearchablePDF.IsChecked == true ? "1" : "0";
            Debug.WriteLine("chkSearchablePDF_Click : " + MainWindow.mySelf.m_strScanTo_SearchablePDF);
            vSetOcrLanguage();

            vSetFileCompression();

            vSetSearchablePDF();

            vSetOcrNotInstallWarning(chkSearchablePDF.IsChecked == true ? true : false);
        }

        /// <summary>
        /// Stores the open-after-done choice as "1" or "0". vSetSearchablePDF and
        /// vSetManagerForPDFA can force it to "1" and lock the box.
        /// </summary>
        private void chkOpenAfterOCR_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_strScanTo_OpenAfterDone = chkOpenAfterOCR.IsChecked == true ? "1" : "0";
            Console.WriteLine("chkOpenAfterOCR_Click : " + MainWindow.mySelf.m_strScanTo_OpenAfterDone);
        }
        /// <summary>
        /// Stores whether the advanced threshold is on, and enables or disables the threshold
        /// controls to match.
        /// </summary>
        private void chkDropoutAdvanced_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = chkDropoutAdvanced.IsChecked == true ? 1 : 0;

            vSetFilterThreshold(chkDropoutAdvanced.IsChecked == true ? true : false);

            Console.WriteLine("chkDropoutAdvanced_Click : " + MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled.ToString());
        }
        #endregion

        //************************************
        //
        //
        //*************Right up control************
        #region Tap "Scan to" -> "Right up control action
        private void sliderCompressionRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Stores the truncated compression level as a string. InitializeSettings reads it back
            // through iGetValidValue with a cap of 2.
            double d = sliderCompressionRatio.Value;
            int nValue = (int)d;
            MainWindow.mySelf.m_strScanTo_FileCompression = nValue.ToString();
            Debug.WriteLine("sliderCompressionRatio_ValueChanged : " + MainWindow.mySelf.m_strScanTo_FileCompression);
        }
        /// <summary>
        /// Stores the selected item's caption rather than its index. With no selection the null
        /// Content becomes an empty string through Convert.ToString.
        /// </summary>
        private void cboApplication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iChoice = cboApplication.SelectedIndex;

            MainWindow.mySelf.m_strScanTo_Application = Convert.ToString((cboApplication.SelectedItem as ComboBoxItem)?.Content);

            Console.WriteLine("change Application {0:G}", iChoice);
        }
        /// <summary>
        /// Stores the index as text and hides the OCR warning; vSetManagerForPDFA shows it again
        /// for PDF/A without OCR. Order matters: vSetOpenAfterOCR enables open-after-done for any
        /// PDF type. vSetManagerForPDFA then either forces it on and locked for PDF/A, or disables
        /// it while searchable PDF is on. Language, compression and the name preview come last, so
        /// they see the final searchable state and extension.
        /// </summary>
        private void cboFileType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iChoice = cboFileType.SelectedIndex;

            MainWindow.mySelf.m_strScanTo_FileTypeIdx = iChoice.ToString();

            Debug.WriteLine("change File Type {0:G}", iChoice);

            //should init guide message
            gridOcrWarning.Visibility = Visibility.Collapsed;

            // Long sheet availability depends on the file type token, so the size list is
            // refreshed first.
            vSetScanSizeLongSheet();

            //according to pdf status
            vSetSearchablePDF();
            vSetOpenAfterOCR();

            // PDF/A manger
            vSetManagerForPDFA();
            vSetOcrLanguage();

            vSetFileCompression();
            vSetFileSaveName();

        }

        /// <summary>
        /// Stores the language name at the selected index of strOcrLanguageList, which is parallel
        /// to the combo box items.
        /// </summary>
        private void cboOCRLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iChoice = cboOCRLanguage.SelectedIndex;

            MainWindow.mySelf.m_strScanTo_OCRLanguage = strOcrLanguageList[iChoice];

            Console.WriteLine("change OCR Language {0:G}", strOcrLanguageList[iChoice]);
        }

        /// <summary>
        /// Descreen applies to color and gray scans, and to multi-color output when any front or
        /// rear color or gray box is checked. Otherwise the box is disabled and cleared and the
        /// stored value is zeroed. Being eligible only enables the box and keeps its state.
        /// </summary>
        void vSetDescreen()
        {
            bool bYes = false;

            if (MainWindow.mySelf.m_intScanSettings_ScanMode == MainWindow.SM_COLOR || MainWindow.mySelf.m_intScanSettings_ScanMode == MainWindow.SM_GRAY)
            {
                bYes = true;
            }
            else if (MainWindow.mySelf.m_intScanSettings_ScanMode == MainWindow.SM_MULTICOLOROUTPUT)
            {
                if (chkFrontSideColor.IsChecked == true)
                    bYes = true;

                if (chkFrontSideGray.IsChecked == true)
                    bYes = true;

                if (chkRearSideColor.IsChecked == true)
                    bYes = true;

                if (chkRearSideGray.IsChecked == true)
                    bYes = true;
            }


            if (bYes)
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

        /// <summary>
        /// Tests for the substring "pdf(*.pdf)" in the lower-cased type. "PDF(*.pdf)" matches, but
        /// "PDF/A(*.pdf)" lowercases to "pdf/a(*.pdf)", which does not. PDF/A therefore takes the
        /// else branch and has searchable cleared here until vSetManagerForPDFA sets it again. For
        /// plain PDF, searchable on forces open-after-done on and locks it.
        /// </summary>
        void vSetSearchablePDF()
        {
            Debug.WriteLine("vSetSearchablePDF");

            string strCurrentType = strFileTypeContent[cboFileType.SelectedIndex];
            if (strCurrentType.ToLower().Contains("pdf(*.pdf)"))
            {
                chkSearchablePDF.IsEnabled = true;
                // Only the exact string "1" counts as searchable here, while InitializeSettings
                // treats any non-zero number as on.
                if (MainWindow.mySelf.m_strScanTo_SearchablePDF.Equals("1"))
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

        /// <summary>
        /// For a PDF/A type, searchable PDF and open-after-done are both forced to checked, locked
        /// and stored as "1". The OCR warning appears if OCR failed to initialize. For other types,
        /// open-after-done is enabled only when the type contains "pdf" and searchable PDF is not
        /// "1".
        /// </summary>
        void vSetManagerForPDFA()
        {
            Debug.WriteLine("vSetManagerForPDFA");
            string strCurrentType = strFileTypeContent[cboFileType.SelectedIndex];
            if (strCurrentType.ToLower().Contains("pdf/a(*.pdf)"))
            {
                if (bOcrInitialSucceed)
                {
                    gridOcrWarning.Visibility = Visibility.Collapsed;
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
                chkOpenAfterOCR.IsEnabled = strCurrentType.ToLower().Contains("pdf") && !MainWindow.mySelf.m_strScanTo_SearchablePDF.Equals("1");
            }
        } //end of pdf/a

        /// <summary>
        /// Language selection is usable only when searchable PDF is checked and OCR initialized.
        /// Otherwise the label and combo box are disabled, but the selection is kept.
        /// </summary>
        void vSetOcrLanguage()
        {
            Debug.WriteLine("vSetOcrLanguage");
            if ((chkSearchablePDF.IsChecked == true) && bOcrInitialSucceed)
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

        /// <summary>
        /// Enables open-after-done for any type whose text contains "pdf", which includes PDF/A.
        /// vSetManagerForPDFA may lock it again afterwards.
        /// </summary>
        void vSetOpenAfterOCR()
        {
            string strCurrentType = strFileTypeContent[cboFileType.SelectedIndex];
            if (strCurrentType.ToLower().Contains("pdf"))
            {
                chkOpenAfterOCR.IsEnabled = true;
            }
            else
            {
                chkOpenAfterOCR.IsEnabled = false;
            }
        } //end of vSetOpenAfterOCR

        /// <summary>
        /// Shows the OCR-not-installed warning only when the caller asks for it and OCR failed to
        /// initialize; every other call hides it.
        /// </summary>
        void vSetOcrNotInstallWarning(bool bDisplay)
        {
            Debug.WriteLine("vSetOcrNotInstallWarning");
            if (bDisplay && !bOcrInitialSucceed)
            {
                gridOcrWarning.Visibility = Visibility.Visible;
                txtOcrNotInstalled.Text = local.GetString("strOcrHasNotInstalled");
            }
            else
            {
                gridOcrWarning.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Compression is adjustable only when the scan mode is color or gray, the file type text
        /// contains "jpg" or "pdf", and searchable PDF is unchecked. For example, gray mode with
        /// PDF and searchable off gives enabled. Turning searchable on, or switching to lineart or
        /// multi-color output, disables the slider and its labels without changing the slider
        /// value.
        /// </summary>
        void vSetFileCompression()
        {
            Debug.WriteLine("vSetFileCompression");
            bool bEnable = false;
            string strCurrentType = strFileTypeContent[cboFileType.SelectedIndex];

            if ((cboScanMode.SelectedIndex == MainWindow.SM_COLOR) || (cboScanMode.SelectedIndex == MainWindow.SM_GRAY))
            {
                if (strCurrentType.ToLower().Contains("jpg") || //JPG
                    strCurrentType.ToLower().Contains("pdf"))   //PDF
                {
                    // Comparing with false excludes both the checked and the indeterminate state.
                    if (chkSearchablePDF.IsChecked == false)  //Not Searchable
                        bEnable = true;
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
        } //end of compression

        /// <summary>
        /// Dropout applies to gray and lineart scans, and to multi-color output when any gray or
        /// lineart side box is checked; color alone does not qualify. When dropout does not apply,
        /// the advanced box is cleared and its stored flag zeroed. The advanced box and threshold
        /// controls are then updated to match.
        /// </summary>
        void vSetColorDropout()
        {
            bool bColorDropout = false;
            int iMode = cboScanMode.SelectedIndex;

            if ((iMode == MainWindow.SM_GRAY) || (iMode == MainWindow.SM_LINEART)) // gray , lineart
            {
                bColorDropout = true;
            }
            else if (iMode == MainWindow.SM_MULTICOLOROUTPUT)
            {
                if (chkFrontSideGray.IsChecked == true)
                    bColorDropout = true;
                if (chkFrontSideBW.IsChecked == true)
                    bColorDropout = true;

                if (chkRearSideGray.IsChecked == true)
                    bColorDropout = true;
                if (chkRearSideBW.IsChecked == true)
                    bColorDropout = true;
            }


            if (bColorDropout)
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

            // Passing the combo box state means the advanced box is re-enabled only while dropout
            // itself is available.
            vSetDropoutAdvanced(cboColorDropout.IsEnabled);
            vSetFilterThreshold(chkDropoutAdvanced.IsChecked == true ? true : false);
        }

        void vSetOriginalType()
        {
        }

        /// <summary>
        /// Sets the front color box and its stored flag to bCheck; bEnable decides whether the user
        /// can change it. The rear box follows only when the current source text contains "duplex".
        /// For simplex or flatbed, the rear box is cleared, locked and stored as 0.
        /// </summary>
        void vSetColorOutput(bool bCheck, bool bEnable)
        {
            chkFrontSideColor.IsChecked = bCheck;
            chkFrontSideColor.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = bCheck == true ? 1 : 0;

            // The source token is looked up on every call, so these calls must come after
            // m_intScanSettings_ScanSource has been updated.
            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strSource.ToLower().Contains("duplex"))
            {
                chkRearSideColor.IsChecked = bCheck;
                chkRearSideColor.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideColor = bCheck == true ? 1 : 0;
            }
            else
            {
                chkRearSideColor.IsChecked = false;
                chkRearSideColor.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideColor = 0;
            }


        }

        /// <summary>
        /// Same rule as vSetColorOutput, applied to the gray outputs.
        /// </summary>
        void vSetGrayOutput(bool bCheck, bool bEnable)
        {
            chkFrontSideGray.IsChecked = bCheck;
            chkFrontSideGray.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = bCheck == true ? 1 : 0;

            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strSource.ToLower().Contains("duplex"))
            {
                chkRearSideGray.IsChecked = bCheck;
                chkRearSideGray.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideGray = bCheck == true ? 1 : 0;
            }
            else
            {
                chkRearSideGray.IsChecked = false;
                chkRearSideGray.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideGray = 0;
            }

        }

        /// <summary>
        /// Same rule as vSetColorOutput, applied to the lineart outputs.
        /// </summary>
        void vSetLineartOutput(bool bCheck, bool bEnable)
        {
            chkFrontSideBW.IsChecked = bCheck;
            chkFrontSideBW.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = bCheck == true ? 1 : 0;

            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strSource.ToLower().Contains("duplex"))
            {
                chkRearSideBW.IsChecked = bCheck;
                chkRearSideBW.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideBW = bCheck == true ? 1 : 0;
            }
            else
            {
                chkRearSideBW.IsChecked = false;
                chkRearSideBW.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideBW = 0;
            }

        }
        /// <summary>
        /// In multi-color output mode, the multi-page flag becomes 1, the output grid is enabled,
        /// and every output is checked and enabled (rear outputs only for duplex). In any other
        /// mode all outputs are cleared and locked and the flag is 0. Either way the stored side
        /// flags are overwritten, which is why InitializeSettings saves and restores them.
        /// </summary>
        void vSetMultiColorOutput()
        {
            if (MainWindow.mySelf.m_intScanSettings_ScanMode == MainWindow.SM_MULTICOLOROUTPUT)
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

        /// <summary>
        /// Stop-scanning needs an ultrasonic sensor and is blocked by any of: a flatbed source,
        /// merging on with merge choice 0, the long sheet size, or thick media. When blocked, both
        /// stop-scanning and the alarm are cleared, locked and zeroed. When allowed, only
        /// stop-scanning is re-enabled; the alarm stays locked until stop-scanning is checked.
        /// </summary>
        void vSetStopScanAfterMultiFeed()
        {
            bool bEnable = true;
            ComboBoxItem cbiDoc = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
            // Without the sensor, the method leaves the state set in InitializeSettings untouched.
            if (!MainWindow.mySelf.bUltrasonicExist)
                return;

            // Uses the stored source index, which the source handler updates before calling this
            // method.
            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strSource.ToLower().Contains("flatbed"))
            {
                bEnable = false;
            }

            if (
                (MainWindow.mySelf.m_intScanSettings_MergeImages == 1) &&
                (MainWindow.mySelf.m_intScanSettings_MergeImagesIdx == 0)
                )
            {
                bEnable = false;
            }

            if ((cbiDoc.Tag == "longsheet") || (MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 1))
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
                chkStopScanning.Foreground = Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = 0;
            }
            else
            {
                chkStopScanning.IsEnabled = true;
                chkStopScanning.Foreground = Brushes.Black;
            }

        }

        /// <summary>
        /// Enables the length label, unit and box only for the long sheet size. All three controls
        /// are then collapsed whatever the size.
        /// </summary>
        void vSetScanSizeLength()
        {
            ComboBoxItem cbiDoc = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
            if (cbiDoc.Tag == "longsheet")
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

            lblLength.Visibility = Visibility.Collapsed;
            lblUnitMM.Visibility = Visibility.Collapsed;
            txtLongSheetLength.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Parses the selected resolution text and compares it with MainWindow.SR_100. At that
        /// resolution every "A5B5" size item is disabled and collapsed, and a selection in that
        /// group moves to index 0 (Auto). At any other resolution the group is shown again.
        /// </summary>
        void vSetScanSizeA5B5()
        {
            int i;
            int resolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            ComboBoxItem cbiDocA5B5;

            if (resolution == MainWindow.SR_100)
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    cbiDocA5B5 = cboScanSize.Items[i] as ComboBoxItem;
                    if (cbiDocA5B5.Tag == "A5B5")
                    {
                        cbiDocA5B5.IsEnabled = false;
                        cbiDocA5B5.Visibility = Visibility.Collapsed;
                    }
                }

                ///auto size select item index = 0
                cbiDocA5B5 = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
                if (cbiDocA5B5.Tag == "A5B5")
                    cboScanSize.SelectedIndex = 0;
            }
            else
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    cbiDocA5B5 = cboScanSize.Items[i] as ComboBoxItem;
                    if (cbiDocA5B5.Tag == "A5B5")
                    {
                        cbiDocA5B5.IsEnabled = true;
                        cbiDocA5B5.Visibility = Visibility.Visible;
                    }
                }
            }

        }

        /// <summary>
        /// Entries above 600 dpi are offered only for a flatbed source. For example, with entries
        /// 300, 600 and 1200 and a duplex source, 1200 is hidden and disabled. If 1200 was
        /// selected, the selection moves to index 0, which can run the resolution handler again.
        /// With a flatbed source every entry is shown.
        /// </summary>
        void vSetScanResolution()
        {
            int i, nResolution;
            bool bIsFlatbed = false;
            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strSource.ToLower().Contains("flatbed"))
            {
                bIsFlatbed = true;
            }

            //only flatbed offers more than 600 dpi
            for (i = 0; i < cboScanResolution.Items.Count; i++)
            {
                ComboBoxItem cbiResolution = cboScanResolution.Items[i] as ComboBoxItem;
                // Relies on the cboScanResolution items being in the same order as the MainWindow
                // resolution strings, as built in InitializeSettings.
                nResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[i]);

                if (nResolution > 600 && !bIsFlatbed)
                {
                    // The selection is moved before the entry is hidden, so a hidden entry never
                    // stays selected.
                    if (cboScanResolution.SelectedIndex == i)
                        cboScanResolution.SelectedIndex = 0;

                    cbiResolution.IsEnabled = false;
                    cbiResolution.Visibility = Visibility.Collapsed;
                }
                else
                {
                    cbiResolution.IsEnabled = true;
                    cbiResolution.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Asks MainWindow whether long sheet is possible for the current file type token, then
        /// shows or hides every size whose MainWindow text contains "longsheet". Hiding also moves
        /// a long sheet selection to index 0. The loop indexes cboScanSize.Items by position in
        /// m_strScanSettings_ScanSize, so that array must not be longer than the nine items and
        /// must share their order.
        /// </summary>
        void vSetScanSizeLongSheet()
        {
            Debug.WriteLine("vSetScanSizeLongSheet");
            int i;
            string strSizeContent = null;
            if (MainWindow.mySelf.bIsLongSheetCanEnable(strFileTypeContent[cboFileType.SelectedIndex]))
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cbiDoc = cboScanSize.Items[i] as ComboBoxItem;
                    strSizeContent = MainWindow.mySelf.m_strScanSettings_ScanSize[i];

                    if (strSizeContent.ToLower().Contains("longsheet"))
                    {
                        cbiDoc.IsEnabled = true;
                        cbiDoc.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cbiDoc = cboScanSize.Items[i] as ComboBoxItem;
                    strSizeContent = MainWindow.mySelf.m_strScanSettings_ScanSize[i];

                    if (strSizeContent.ToLower().Contains("longsheet"))
                    {
                        cbiDoc.IsEnabled = false;
                        cbiDoc.Visibility = Visibility.Collapsed;

                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Same show-or-hide pattern as vSetScanSizeLongSheet, for sizes whose text contains
        /// "legal", with MainWindow.bIsLegalCanEnable deciding. A hidden Legal selection falls back
        /// to index 0.
        /// </summary>
        void vSetScanSizeLegal()
        {
            Debug.WriteLine("vSetScanSizeLegal");
            int i;
            string strSizeContent = null;
            if (MainWindow.mySelf.bIsLegalCanEnable())
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cbiDoc = cboScanSize.Items[i] as ComboBoxItem;
                    strSizeContent = MainWindow.mySelf.m_strScanSettings_ScanSize[i];

                    if (strSizeContent.ToLower().Contains("legal"))
                    {
                        cbiDoc.IsEnabled = true;
                        cbiDoc.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cbiDoc = cboScanSize.Items[i] as ComboBoxItem;
                    strSizeContent = MainWindow.mySelf.m_strScanSettings_ScanSize[i];

                    if (strSizeContent.ToLower().Contains("legal"))
                    {
                        cbiDoc.IsEnabled = false;
                        cbiDoc.Visibility = Visibility.Collapsed;

                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }


        /// <summary>
        /// With dropout choice 0 (none), the advanced box is disabled, cleared and its stored flag
        /// zeroed, whatever bEnable is. For any other choice it is enabled only when bEnable is
        /// true; false leaves its enabled state as it was.
        /// </summary>
        void vSetDropoutAdvanced(bool bEnable)
        {
            int iDropoutChoice = cboColorDropout.SelectedIndex;

            if (iDropoutChoice == 0) //none
            {
                chkDropoutAdvanced.IsEnabled = false;
                chkDropoutAdvanced.IsChecked = false;
                MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = 0;
            }
            else
            {
                if (bEnable)
                    chkDropoutAdvanced.IsEnabled = true;
            }
        }

        /// <summary>
        /// Enabling puts the stored threshold on the slider. Disabling grays the threshold controls
        /// and sets the slider back to 30. The threshold number box stays collapsed in both cases.
        /// </summary>
        void vSetFilterThreshold(bool bEnable)
        {
            if (bEnable)
            {
                lblFilterThreshold.IsEnabled = true;
                sliderFilterThreshold.IsEnabled = true;
                lblMaximum.IsEnabled = true;
                lblMinimum.IsEnabled = true;
                sliderFilterThreshold.Value = MainWindow.mySelf.m_intImageAdjustment_FilterThreshold;
            }
            else
            {
                lblFilterThreshold.IsEnabled = false;
                sliderFilterThreshold.IsEnabled = false;
                lblMaximum.IsEnabled = false;
                lblMinimum.IsEnabled = false;
                sliderFilterThreshold.Value = 30;
            }

            txtFilterThreshold.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Contrast applies in the same cases as descreen: color or gray mode, or multi-color
        /// output with any color or gray side checked. When it does not apply, the slider is set to
        /// 0 before being disabled and the number box is grayed.
        /// </summary>
        void vSetContrast()
        {
            int iModel = MainWindow.mySelf.m_intScanSettings_ScanMode;

            bool bColor = false;

            if (iModel == MainWindow.SM_COLOR || iModel == MainWindow.SM_GRAY)
            {
                bColor = true;
            }
            else if (iModel == MainWindow.SM_MULTICOLOROUTPUT)
            {
                if (chkFrontSideColor.IsChecked == true)
                    bColor = true;

                if (chkFrontSideGray.IsChecked == true)
                    bColor = true;

                if (chkRearSideColor.IsChecked == true)
                    bColor = true;

                if (chkRearSideGray.IsChecked == true)
                    bColor = true;
            }

            if (bColor)
            {
                lblContrast.IsEnabled = true;
                sliderContrast.IsEnabled = true;
                txtContrast.IsEnabled = true;
                txtContrast.Foreground = Brushes.Black;

            }
            else
            {
                lblContrast.IsEnabled = false;
                sliderContrast.Value = 0;
                sliderContrast.IsEnabled = false;
                txtContrast.IsEnabled = false;
                txtContrast.Foreground = Brushes.Gray;
            }

        }

        /// <summary>
        /// Merging is available only for a source whose text contains "duplex". Otherwise both
        /// merge controls are disabled and the merge flag is cleared and stored as 0, while the
        /// merge choice index keeps its stored value.
        /// </summary>
        void vSetMergeImages()
        {
            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strSource.ToLower().Contains("duplex"))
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

        /// <summary>
        /// Blank page removal is blocked for a flatbed source or while merging; in that case it is
        /// cleared, grayed and zeroed. Otherwise it is enabled and keeps its state.
        /// </summary>
        void vCheckBlankPageRemoval()
        {
            bool bEnable = true;

            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strSource.ToLower().Contains("flatbed"))
                bEnable = false;

            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1)
                bEnable = false;

            if (bEnable == false)
            {
                chkRemoveBlankPage.IsChecked = false;
                chkRemoveBlankPage.IsEnabled = false;
                chkRemoveBlankPage.Foreground = Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_BlankPageRemoval = 0;
            }
            else
            {
                chkRemoveBlankPage.IsEnabled = true;
                chkRemoveBlankPage.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// While merging, the document orientation is reset to index 0 and locked. Without merging,
        /// both controls are enabled and the selection is kept.
        /// </summary>
        void vCheckDocumentOrientation()
        {
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1)
            {
                lblDocumentOrientation.IsEnabled = false;
                cboDocumentOrientation.IsEnabled = false;
                cboDocumentOrientation.SelectedIndex = 0;
            }
            else
            {
                lblDocumentOrientation.IsEnabled = true;
                cboDocumentOrientation.IsEnabled = true;
            }
        }

        /// <summary>
        /// Here bEnable true means the option is blocked. For a flatbed source above 600 dpi, or at
        /// the MainWindow.SR_100 resolution, punch hole removal is cleared, locked and stored as 0.
        /// In all other cases the box is enabled and keeps its state.
        /// </summary>
        void vCheckPunchHolesRemoval()
        {
            bool bEnable = false;

            int resolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if ((strSource.ToLower().Contains("flatbed") && (resolution > 600)) || (resolution == MainWindow.SR_100))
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

        /// <summary>
        /// At the MainWindow.SR_100 resolution, each orientation entry whose MainWindow text
        /// contains "textorientation" is disabled and collapsed; "TextOrientationDetect" matches
        /// once lower-cased. A selection on such an entry moves to index 0. At other resolutions
        /// those entries are shown again.
        /// </summary>
        void vSetDocumentOrientation()
        {
            int i;
            int resolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);

            ComboBoxItem cbiDocumentOrientation;
            string strContent;
            if (resolution == MainWindow.SR_100)
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
                {
                    cbiDocumentOrientation = cboDocumentOrientation.Items[i] as ComboBoxItem;
                    strContent = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    if (strContent.ToLower().Contains("textorientation"))
                    {
                        cbiDocumentOrientation.IsEnabled = false;
                        cbiDocumentOrientation.Visibility = Visibility.Collapsed;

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
                    cbiDocumentOrientation = cboDocumentOrientation.Items[i] as ComboBoxItem;
                    strContent = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    if (strContent.ToLower().Contains("textorientation"))
                    {
                        cbiDocumentOrientation.IsEnabled = true;
                        cbiDocumentOrientation.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Thick media is not offered for a flatbed source: the box is cleared, locked and stored
        /// as 0. For other sources it is enabled and keeps its state.
        /// </summary>
        void vCheckThickMedia()
        {
            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strSource.ToLower().Contains("flatbed"))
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
        #endregion

    }
}
