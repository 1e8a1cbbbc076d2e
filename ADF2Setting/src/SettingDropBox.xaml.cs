/*
 * Backs a WPF settings page for a scanner's cloud-folder destination. It loads every scan-to,
 * scan, page and image-adjustment option from fields on MainWindow.mySelf into localized controls,
 * and writes each user change straight back to those same fields. The constructor must localize
 * labels before InitializeSettings, because building combo items and most later handlers use the
 * Localization object. Selection and click handlers then run chains of vSet/vCheck methods that
 * enable, disable, hide or reset dependent controls, and those methods can change indices that
 * raise further SelectionChanged events. Combo item positions must line up with the parallel
 * string arrays on MainWindow.mySelf and with the MainWindow.SM_ and SR_ constants they are
 * compared against.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace ADF2Setting
{
    /// <summary>
    /// SettingDropBox.xaml 的互動邏輯
    /// </summary>
    public partial class SettingDropBox : System.Windows.Controls.Page
    {
        /// <summary>
        /// File type labels in the order of cboFileType items. Every lookup by
        /// cboFileType.SelectedIndex reads this array, so it must be filled before that combo gets
        /// a selection.
        /// </summary>
        internal String[] strFileTypeContent;
        /// <summary>
        /// OCR language names in the order of cboOCRLanguage items; cboOCRLanguage_SelectionChanged
        /// stores the entry at the selected index.
        /// </summary>
        internal String[] strOcrLanguageList;
        /// <summary>
        /// Created in UpdateLocalizeUI. Every label lookup after that call goes through it, so
        /// nothing may use it before the constructor has called UpdateLocalizeUI.
        /// </summary>
        private Localization local;
        /// <summary>
        /// Stays empty unless MainWindow.mySelf supplies a non-empty settings file path.
        /// </summary>
        internal String m_strSettingIniFile = String.Empty;
        /// <summary>
        /// False while the constructor loads settings. Setting SelectedIndex during load raises
        /// SelectionChanged, and the scan source and scan size handlers test this flag so they do
        /// not overwrite the original type or the stored deskew value while loading.
        /// </summary>
        internal bool bWinLoadFinished = false;
        /// <summary>
        /// Set only when OCR.InitSetting succeeds. It gates the OCR language combo and decides
        /// whether the "OCR not installed" warning may appear.
        /// </summary>
        internal bool bOcrInitialSucceed = false;
        internal bool bPageManagerInitialSucceed = false;
        internal bool bSyncFolderDetected = false;

        /// <summary>
        /// Win32 profile-string functions from kernel32 for reading and writing INI-style files.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);

        public SettingDropBox()
        {
            InitializeComponent();
            bWinLoadFinished = false;

            Debug.WriteLine("The SettingDropBox agrs: " + MainWindow.mySelf.args[0]);
            // With an empty strSettingFile the path stays empty, File.Exists returns false and the
            // warning below is shown. Loading still goes on, because every value is read from
            // MainWindow.mySelf fields, not from this file.
            if(MainWindow.mySelf.strSettingFile != string.Empty)
                m_strSettingIniFile = MainWindow.mySelf.strSettingFile;

           if (!File.Exists(m_strSettingIniFile))
           {
               Debug.WriteLine(m_strSettingIniFile + " file is not exist");
               MessageBox.Show("settings.ini file is not exist");
            }

            /* Update UI string */
            UpdateLocalizeUI();

            /* Load all settings */
            InitializeSettings();

            // Routes every paste into the long-sheet length box through PasteHandler, which
            // cancels anything that is not all digits; typed input is filtered separately by
            // NumberValidationTextBox.
            DataObject.AddPastingHandler(txtLongSheetLength, new DataObjectPastingEventHandler(PasteHandler));

            Debug.WriteLine("SettingDropBox initial");
            // Set only after InitializeSettings, so handlers fired by the initial selections see
            // the page as still loading, while later user changes see true.
            bWinLoadFinished = true;
            // Page_Loaded hides the save-path warning grid. Queuing the path check at ContextIdle,
            // a lower dispatcher priority than Loaded, lets it run after pending higher-priority
            // work, so a missing folder can leave the warning visible.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)(() =>
            {
                vCheckSavePathExist(txtSavePath.Text);
            }));
        }

        /// <summary>
        /// Starts with the warning hidden; the deferred check queued by the constructor decides
        /// whether it becomes visible again.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            gridSavePathWarning.Visibility = System.Windows.Visibility.Hidden;
        }
        #region UI localization
        /// <summary>
        /// Must run before InitializeSettings, because it creates the Localization instance that
        /// InitializeSettings, the content-mapping helpers and most handlers read through local.
        /// </summary>
        private void UpdateLocalizeUI()
        {
            local = new Localization();

            itemScanTo.Header = local.GetString("strDestination");
            itemScanSetting.Header = local.GetString("strScanSetting");
            itemImageAdjustment.Header = local.GetString("strImageAdjustment");

            /* tab - scan to */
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

            /* tab - scan setting */
            lblScanSource.Content = local.GetString("strScanSource");
            lblScanMode.Content = local.GetString("strScanMode");
            lblScanSize.Content = local.GetString("strScanSize");
            lblScanResolution.Content = local.GetString("strScanResolution");
            lblLength.Content = local.GetString("strLength");

            lblDocumentOrientation.Content = local.GetString("strRotation");
            lblOriginalType.Content = local.GetString("strOriginalType");
            
            /* tab - Page Setting */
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

            /* Multi Page Output */
            lblFrontSide.Content = local.GetString("strFrontSide");
            lblRearSide.Content = local.GetString("strRearSide");

            // Front and rear checkboxes use the same three localized mode names.
            chkFrontSideColor.Content = local.GetString("strColor");
            chkFrontSideGray.Content = local.GetString("strGray");
            chkFrontSideBW.Content = local.GetString("strLineart");

            chkRearSideColor.Content = local.GetString("strColor");
            chkRearSideGray.Content = local.GetString("strGray");
            chkRearSideBW.Content = local.GetString("strLineart");

            /* tab - Image Adjustment */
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
        #region Read all saving settings value

        /// <summary>
        /// Parses a stored numeric string and caps it at MaxValue. Null, empty or unparsable text
        /// (Convert.ToInt32 throws FormatException or OverflowException) gives 0. There is no lower
        /// bound: "5" with MaxValue 2 gives 2, "abc" gives 0, and "-1" stays -1.
        /// </summary>
        private int iGetValidValue(String strValue, int MaxValue)
        {
            int iValue = 0;

            if (!String.IsNullOrEmpty(strValue))
            {
                try
                {
                    iValue = Convert.ToInt32(strValue);

                }
                catch (Exception e)
                {
                    Debug.WriteLine(e.Message);
                    iValue = 0;
                }
            }

            if (iValue > MaxValue)
                iValue = MaxValue;

            return iValue;
        }

        /// <summary>
        /// Maps a stored scan source token to its localized label by position in the two parallel
        /// arrays. Any other token is returned unchanged. strContent must not be null, since
        /// CompareTo is called on it.
        /// </summary>
        private String strGetScanSourceContent(String strContent)
        {
            String[] strSaveFormat = { "Simplex", "Duplex", "Flatbed" };
            String[] strUiFormat = { local.GetString("strSimplex"), local.GetString("strDuplex"), local.GetString("strFlatbed") };

            int i = 0;
            for (; i < strSaveFormat.Length; i++)
            {
                // CompareTo returns 0 only for strings that compare equal under the current
                // culture, case included, so a token such as "duplex" in lower case is not mapped
                // and is shown as it is.
                if (0 == strContent.CompareTo(strSaveFormat[i]))
                    return strUiFormat[i];
            }

            return strContent;

        }

        /// <summary>
        /// Uses the same positional mapping for rotation tokens. "TextOrientationDetect" is the
        /// entry that vSetDocumentOrientation hides at SR_100, matched there by the lower-case
        /// substring "textorientation".
        /// </summary>
        private String strGetDocumentOrientationContent(String strContent)
        {
            String[] strSaveFormat = { "None", "90CW", "90CCW", "180", "TextOrientationDetect" };
            String[] strUiFormat = { local.GetString("strNone"), local.GetString("strRotation90CW"), local.GetString("strRotation90CCW"), local.GetString("strRotation180"), local.GetString("strTextOrientationDetection") };

            int i = 0;
            for (; i < strSaveFormat.Length; i++)
            {
                if (0 == strContent.CompareTo(strSaveFormat[i]))
                    return strUiFormat[i];
            }

            return strContent;
        }

        /// <summary>
        /// Uses the same mapping for original type tokens. The combo keeps the order of
        /// MainWindow.mySelf.m_strScanSettings_OriginalType, not the order of this array.
        /// </summary>
        private String strGetOriginalTypeContent(String strContent)
        {
            String[] strSaveFormat = { "Text", "Photo", "Text/Photo" };
            String[] strUiFormat = { local.GetString("strText"), local.GetString("strPhoto"), local.GetString("strTextPhoto") };

            int i = 0;
            for (; i < strSaveFormat.Length; i++)
            {
                if (0 == strContent.CompareTo(strSaveFormat[i]))
                    return strUiFormat[i];
            }

            return strContent;
        }

        /**
         * @brief Get file name extension
         */
        private String strGetFileTypeExtension(String strFileType)
        {
            // Falls back to ".jpg" when the label has no dot, starts with one, or has fewer than
            // three characters after its first dot.
            String strExtension = ".jpg";
            int dotIdx = 0;

            dotIdx = strFileType.IndexOf('.');
            // Takes the first dot plus the next three characters. For "JPEG(*.jpg)" the dot is at
            // 6 and the length is 11, so 6 <= 7 and the result is ".jpg"; "Multi-TIFF(*.tif)"
            // yields ".tif". Only the first three letters of a longer extension are kept.
            if (dotIdx > 0 && dotIdx <= (strFileType.Length - 4))
                strExtension = strFileType.Substring(dotIdx, 4);

            return strExtension;
        }

        /**
         * @brief Get file name extension for current file type select
         */
        private String strGetCurrentFileTypeExtension()
        {
            // Needs a selection in cboFileType; a SelectedIndex of -1 cannot index
            // strFileTypeContent.
            return strGetFileTypeExtension(strFileTypeContent[cboFileType.SelectedIndex]);
        }

        ///@brief Initial all settings
        private void InitializeSettings()
        {
            int intCount;
            char[] chrSplit = { ' ' };
            // The six multi-page output flags are copied before any combo gets a selection.
            // Setting the scan source or scan mode index runs vSetMultiColorOutput through the
            // selection handlers, which overwrites all six MainWindow flags; they are written back
            // after the combos are built.
            bool bFrontSideColor = false;
            bool bFrontSideGray = false;
            bool bFrontSideBW = false;
            bool bRearSideColor = false;
            bool bRearSideGray = false;
            bool bRearSideBW = false;

            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1)
                bFrontSideColor = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1)
                bFrontSideGray = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1)
                bFrontSideBW = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1)
                bRearSideColor = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1)
                bRearSideGray = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1)
                bRearSideBW = true;

            int bPDF_OCR = 0;
            int bAutoOpenAfterOCR = 0;

            // Searchable PDF and open-after-done are stored as numeric strings. Any nonzero number
            // counts as on and an empty value as off; non-numeric text makes Convert.ToInt32 throw
            // here.
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_SearchablePDF))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_SearchablePDF) != 0)
                    bPDF_OCR = 1;
            }

            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_OpenAfterDone))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_OpenAfterDone) != 0)
                    bAutoOpenAfterOCR = 1;
            }

            /* Save path - BaiduYun or DropBox folder */
            String strSavePath = MainWindow.mySelf.m_strScanTo_SavePath;

            // The stored path is resolved through GeneralUtils.GetBaiduYunPath when
            // bUI4SimpleChinese is set, and through GeneralUtils.GetDropBoxPath otherwise.
            if (MainWindow.mySelf.bUI4SimpleChinese)
                txtSavePath.Text = GeneralUtils.GetBaiduYunPath(strSavePath);
            else
                txtSavePath.Text = GeneralUtils.GetDropBoxPath(strSavePath);

            // Writes the resolved path back, so the stored setting matches the text box even if
            // the user changes nothing.
            MainWindow.mySelf.m_strScanTo_SavePath = txtSavePath.Text;

            /* Searchable PDF */
            if (bPDF_OCR == 0)
                chkSearchablePDF.IsChecked = false;
            else
                chkSearchablePDF.IsChecked = true;

            /* Open After OCR */
            if (bAutoOpenAfterOCR == 0)
                chkOpenAfterOCR.IsChecked = false;
            else
                chkOpenAfterOCR.IsChecked = true;

            /* Compression ratio */
            sliderCompressionRatio.Value = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileCompression, 2);

            { /* Scan size */
                // Item order here must match MainWindow.mySelf.m_strScanSettings_ScanSize position
                // by position, because vSetScanSizeLongSheet and vSetScanSizeLegal index
                // cboScanSize.Items with positions taken from that array.
                String[] strScanSizes = { local.GetString("strSizeAuto"), local.GetString("strSizeA4"), local.GetString("strSizeA5"), local.GetString("strSizeA6"), local.GetString("strSizeB5"),
                                local.GetString("strSizeB6"), local.GetString("strSizeLetter"), local.GetString("strSizeLegal"), local.GetString("strSizeLongSheet") };

                for (intCount = 0; intCount < strScanSizes.Length; intCount++)
                {
                    ComboBoxItem myItem = new ComboBoxItem();

                    // Tags drive later checks by position. Items 2 to 5 (A5, A6, B5, B6) get
                    // "A5B5" for vSetScanSizeA5B5, item 8 gets "longsheet" for vSetScanSizeLength
                    // and vSetStopScanAfterMultiFeed, and all others get "normal".
                    if (intCount >= 2 && intCount <= 5)
                        myItem.Tag = "A5B5";
                    else if (intCount == 8)
                        myItem.Tag = "longsheet";
                    else
                        myItem.Tag = "normal";

                    myItem.Content = strScanSizes[intCount];
                    myItem.IsEnabled = true;
                    cboScanSize.Items.Add(myItem);
                }

                // Raises cboScanSize_SelectionChanged, which sets the deskew box and calls
                // vSetStopScanAfterMultiFeed; the scan source it needs is read from MainWindow by
                // index, so the source combo does not have to exist yet.
                cboScanSize.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSize;
            }

            txtLongSheetLength.Text = MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString();
            // Four characters allow lengths up to 9999; the value itself is stored by the key
            // handlers.
            txtLongSheetLength.MaxLength = 4;
            
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_FileTypeContent))
            {
                // Stored file types are separated by single spaces, so each label must be free of
                // spaces; two adjacent spaces would produce an empty entry.
                strFileTypeContent = MainWindow.mySelf.m_strScanTo_FileTypeContent.Split(chrSplit);
            }
            else
            {
                // Default labels used when nothing is stored. strGetFileTypeExtension and the
                // "pdf" and "jpg" substring checks depend on this "(*.ext)" form.
                strFileTypeContent = new String[] { "JPEG(*.jpg)", "BMP(*.bmp)", "PDF(*.pdf)", "TIFF(*.tif)", "Multi-TIFF(*.tif)" };
            }

            for (intCount = 0; intCount < strFileTypeContent.Length; intCount++)
            {
                ComboBoxItem myItem = new System.Windows.Controls.ComboBoxItem();
                // The combo shows the localized name from local.GetFileType, but all logic tests
                // the raw label kept in strFileTypeContent.
                myItem.Content = local.GetFileType(strFileTypeContent[intCount]);
                myItem.IsEnabled = true;
                cboFileType.Items.Add(myItem);
            }

            // Caps the stored index at the last entry. Selecting raises
            // cboFileType_SelectionChanged, which indexes cboScanSize.Items and
            // strFileTypeContent, so both must already be filled at this point.
            cboFileType.SelectedIndex = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileTypeIdx, (strFileTypeContent.Length - 1));

            /* Scan Setting - (Auto Rotation)Document Orientation */
            for (intCount = 0; intCount < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; intCount++)
            {
                ComboBoxItem myItem = new System.Windows.Controls.ComboBoxItem();
                myItem.Content = strGetDocumentOrientationContent(MainWindow.mySelf.m_strScanSettings_DocumentOrientation[intCount]);
                myItem.IsEnabled = true;
                cboDocumentOrientation.Items.Add(myItem);
            }

            cboDocumentOrientation.SelectedIndex = MainWindow.mySelf.m_intScanSettings_DocumentOrientation;

            /* Scan Setting - Resolution */
            for (intCount = 0; intCount < MainWindow.mySelf.m_strScanSettings_ScanResolution.Length; intCount++)
            {
                ComboBoxItem myItem = new System.Windows.Controls.ComboBoxItem();
                // Only the display gets the " dpi" suffix. Code that needs the number parses the
                // MainWindow array entry at the same index, so the combo order and the array order
                // must stay identical.
                myItem.Content = MainWindow.mySelf.m_strScanSettings_ScanResolution[intCount] + " dpi";
                myItem.IsEnabled = true;
                cboScanResolution.Items.Add(myItem);
            }

            // Raises cboScanResolution_SelectionChanged, whose checks read cboFileType,
            // cboScanSize and cboDocumentOrientation, all filled and selected above.
            cboScanResolution.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanResolution;

            /* ADF scan source */
            for (intCount = 0; intCount < MainWindow.mySelf.m_strScanSettings_ScanSource.Length; intCount++)
            {
                ComboBoxItem myItem = new System.Windows.Controls.ComboBoxItem();
                myItem.Content = strGetScanSourceContent(MainWindow.mySelf.m_strScanSettings_ScanSource[intCount]);
                myItem.IsEnabled = true;
                cboScanSource.Items.Add(myItem);
            }

            // Selected after the other scan-setting combos because cboScanSource_SelectionChanged
            // runs checks on size, resolution, merge and multi-page controls. vSetScanResolution
            // may still move a resolution above 600 dpi to index 0 for a non-flatbed source. Since
            // bWinLoadFinished is still false, the handler leaves the not-yet-filled original type
            // combo alone.
            cboScanSource.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSource;

            /* Scan setting - Merge images */ 
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 0)
                chkMergeImages.IsChecked = false;
            else
                chkMergeImages.IsChecked = true;

            /*  Merge images mode */                                     
            {
                // Index 0 is the protective merge mode; vSetStopScanAfterMultiFeed disables
                // stop-on-multi-feed while merging in that mode.
                String[] strIdxDscrp = { local.GetString("strUseProtectiveYes"), local.GetString("strUseProtectiveNo") };

                for (intCount = 0; intCount < strIdxDscrp.Length; intCount++)
                {
                    ComboBoxItem myItem = new System.Windows.Controls.ComboBoxItem();
                    myItem.Content = strIdxDscrp[intCount];
                    myItem.IsEnabled = true;
                    cboMergeImages.Items.Add(myItem);
                }

                cboMergeImages.SelectedIndex = MainWindow.mySelf.m_intScanSettings_MergeImagesIdx;
            }

            /* Original type */
            for (intCount = 0; intCount < MainWindow.mySelf.m_strScanSettings_OriginalType.Length; intCount++)
            {
                ComboBoxItem myItem = new System.Windows.Controls.ComboBoxItem();
                myItem.Content = strGetOriginalTypeContent(MainWindow.mySelf.m_strScanSettings_OriginalType[intCount]);
                myItem.IsEnabled = true;
                cboOriginalType.Items.Add(myItem);
            }

            cboOriginalType.SelectedIndex = MainWindow.mySelf.m_intScanSettings_OrigianlType;

            /* Image adjustment - advanced */
            if (MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled == 0)
                chkDropoutAdvanced.IsChecked = false;
            else
                chkDropoutAdvanced.IsChecked = true;

            /* Color dropout */
            {
                // Index 0 means no dropout, and vSetDropoutAdvanced turns the advanced option off
                // whenever it is selected.
                String[] strIdxDscrp = { local.GetString("strNone"), local.GetString("strColorRed"), local.GetString("strColorGreen"), local.GetString("strColorBlue") };

                for (intCount = 0; intCount < strIdxDscrp.Length; intCount++)
                {
                    ComboBoxItem myItem = new System.Windows.Controls.ComboBoxItem();
                    myItem.Content = strIdxDscrp[intCount];
                    myItem.IsEnabled = true;
                    cboColorDropout.Items.Add(myItem);
                }

                // Raises cboColorDropout_SelectionChanged, which applies the advanced-dropout and
                // filter-threshold states for the stored color.
                cboColorDropout.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx;
            }

            /* Scan mode */
            {
                // Positions are compared with MainWindow.SM_COLOR, SM_GRAY, SM_LINEART and
                // SM_MULTICOLOROUTPUT, so this order must match those constants.
                String[] strIdxDscrp = { local.GetString("strColor"), local.GetString("strGray"), local.GetString("strLineart"), local.GetString("strMultiColorOutput") };

                for (intCount = 0; intCount < strIdxDscrp.Length; intCount++)
                {
                    ComboBoxItem myItem = new System.Windows.Controls.ComboBoxItem();
                    myItem.Content = strIdxDscrp[intCount];
                    myItem.IsEnabled = true;
                    cboScanMode.Items.Add(myItem);
                }

                // Raises cboScanMode_SelectionChanged. vSetMultiColorOutput first sets all side
                // checkboxes and flags for the stored mode, then the dropout, compression,
                // descreen and contrast states are derived from it.
                cboScanMode.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanMode;
            }

            /* Image rotation */
            {
                String[] strIdxDscrp = { local.GetString("strNone"), local.GetString("strRotation90CW"), local.GetString("strRotation90CCW"), local.GetString("strRotation180") };

                for (intCount = 0; intCount < strIdxDscrp.Length; intCount++)
                {
                    ComboBoxItem myItem = new System.Windows.Controls.ComboBoxItem();
                    myItem.Content = strIdxDscrp[intCount];
                    myItem.IsEnabled = true;
                    cboRotation.Items.Add(myItem);
                }

                cboRotation.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_RotationIdx;
            }

            /* Page setting - Deskew */
            if (MainWindow.mySelf.m_intScanSettings_Deskew == 0)
                chkDeskew.IsChecked = false;
            else
                chkDeskew.IsChecked = true;

            /* Page setting - Remove blank page */
            if (MainWindow.mySelf.m_intScanSettings_BlankPageRemoval == 0)
                chkRemoveBlankPage.IsChecked = false;
            else
                chkRemoveBlankPage.IsChecked = true;

            /* Page setting - Stop scan after sensed multi-feed paper */
            if (MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed == 0)
                chkStopScanning.IsChecked = false;
            else
                chkStopScanning.IsChecked = true;

            /* Page setting - warning and buzzer when detecting multi-feed paper */
            if (MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn == 0)
                chkMultiFeedAlarmOn.IsChecked = false;
            else
                chkMultiFeedAlarmOn.IsChecked = true;

            /* If Stop Scanning is Disable, the Multi-feed Alarm also Disable */
            chkMultiFeedAlarmOn.IsEnabled = (bool)chkStopScanning.IsChecked;

            /* Page setting - Continue scan after last page */
            if (MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage == 0)
                chkContinueScan.IsChecked = false;
            else
                chkContinueScan.IsChecked = true;

            /* Page setting - Prevent double sheet feed */
            if (MainWindow.mySelf.m_intScanSettings_DocumentProtection == 0)
                chkDocumentProtection.IsChecked = false;
            else
                chkDocumentProtection.IsChecked = true;

            /* Page setting - Document thickness sensing */
            if (MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 0)
                chkThickMedia.IsChecked = false;
            else
                chkThickMedia.IsChecked = true;

            /* Multi page output */
            if(bFrontSideColor)
                MainWindow.mySelf.m_intScanSettings_FrontSideColor = 1;
            else
                MainWindow.mySelf.m_intScanSettings_FrontSideColor = 0;
            if (bFrontSideGray)
                MainWindow.mySelf.m_intScanSettings_FrontSideGray = 1;
            else
                MainWindow.mySelf.m_intScanSettings_FrontSideGray = 0;
            if (bFrontSideBW)
                MainWindow.mySelf.m_intScanSettings_FrontSideBW = 1;
            else
                MainWindow.mySelf.m_intScanSettings_FrontSideBW = 0;
            if (bRearSideColor)
                MainWindow.mySelf.m_intScanSettings_RearSideColor = 1;
            else
                MainWindow.mySelf.m_intScanSettings_RearSideColor = 0;
            if (bRearSideGray)
                MainWindow.mySelf.m_intScanSettings_RearSideGray = 1;
            else
                MainWindow.mySelf.m_intScanSettings_RearSideGray = 0;
            if (bRearSideBW)
                MainWindow.mySelf.m_intScanSettings_RearSideBW = 1;
            else
                MainWindow.mySelf.m_intScanSettings_RearSideBW = 0;

            // The saved flags, written back into MainWindow just above, are now mirrored into the
            // checkboxes. This undoes the all-on or all-off state that vSetMultiColorOutput
            // applied while the combos were being selected.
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

            // With the checkboxes restored, these calls lock the last remaining mode on each side
            // and recompute dropout, descreen and contrast from the restored choices.
            vCheckFrontSideOutput();
            vCheckRearSideOutput();

            /*
             * Configure the OCR
             */
            OCR myOcr = new OCR();

            // On success the combo lists every language that GetLanguageList reports, in its
            // order.
            if (myOcr.InitSetting())
            {
                // Stays 0 when the stored language is not in the list, so the first language is
                // selected.
                int intSelectedIdx = 0;
                int ocrIndex = 0;
                String strOcrLanguage = MainWindow.mySelf.m_strScanTo_OCRLanguage;

                strOcrLanguageList = myOcr.GetLanguageList();

                foreach (String strOcrLanguage2 in strOcrLanguageList)
                {
                    ComboBoxItem myItem = new System.Windows.Controls.ComboBoxItem();
                    myItem.Content = strOcrLanguage2;
                    myItem.IsEnabled = true;
                    cboOCRLanguage.Items.Add(myItem);

                    // Uses exact, case-sensitive string equality against the stored language name.
                    if (strOcrLanguage.Equals(strOcrLanguage2))
                        intSelectedIdx = ocrIndex;

                    ocrIndex++;
                }

                // Raises cboOCRLanguage_SelectionChanged, which stores the chosen entry back, so a
                // stored name missing from the list is replaced by the first listed language.
                cboOCRLanguage.SelectedIndex = intSelectedIdx;

                bOcrInitialSucceed = true;
            }
            else
            {
                // Without a working OCR a single entry is listed and bOcrInitialSucceed stays
                // false, which keeps the combo disabled in vSetOcrLanguage. Selecting that entry
                // still stores "English" as the OCR language.
                strOcrLanguageList = new String[] { "English" };
                
                foreach (String strOcrLanguage2 in strOcrLanguageList)
                {
                    ComboBoxItem myItem = new System.Windows.Controls.ComboBoxItem();
                    myItem.Content = strOcrLanguage2;
                    myItem.IsEnabled = true;
                    cboOCRLanguage.Items.Add(myItem);
                }

                cboOCRLanguage.SelectedIndex = 0;
            }

            /* OCR - Reset language option*/
            vSetOcrLanguage();
            /* OCR - Reset warning message when searchable PDF is selected */
            vSetOcrNotInstallWarning((bPDF_OCR == 1));
            /* Searchable PDF state for current file type */
            vSetSearchablePDF();
            /* Prepare File check for PDF/A output file */
            vSetManagerForPDFA();
            /* Image adjustment - Brightness*/
            sliderBrightness.Value = MainWindow.mySelf.m_intImageAdjustment_Brightness;
            // The text box is set directly because ValueChanged does not fire when the slider
            // already holds the stored value.
            txtBrightness.Text = MainWindow.mySelf.m_intImageAdjustment_Brightness.ToString();
            /* Image adjustment - Contrast*/
            sliderContrast.Value = MainWindow.mySelf.m_intImageAdjustment_Contrast;
            // Set directly for the same reason as brightness.
            txtContrast.Text = MainWindow.mySelf.m_intImageAdjustment_Contrast.ToString();
            /* Image adjustment - Filter threshold*/
            sliderFilterThreshold.Value = MainWindow.mySelf.m_intImageAdjustment_FilterThreshold;
            /* Image adjustment - Apply unsharp mask factor*/
            if (MainWindow.mySelf.m_intImageAdjustment_UnsharpMask == 0)
                chkUnsharpMask.IsChecked = false;
            else
                chkUnsharpMask.IsChecked = true;
            /* Image adjustment - Apply desreen factor*/
            if (MainWindow.mySelf.m_intImageAdjustment_Descreen == 0)
                chkDescreen.IsChecked = false;
            else
                chkDescreen.IsChecked = true;
            /* Image adjustment - Apply text enhanced factor*/
            if (MainWindow.mySelf.m_intImageAdjustment_TextEnhanced == 0)
                chkTextEnhanced.IsChecked = false;
            else
                chkTextEnhanced.IsChecked = true;
            /* Image adjustment - Apply punch holes removal factor*/
            if (MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval == 0)
                chkPunchHolesRemoval.IsChecked = false;
            else
                chkPunchHolesRemoval.IsChecked = true;

            /* Some machine does not has ultrasonic sensor, need to disable the 'Stop scanning option' manually */
            if (!MainWindow.mySelf.bUltrasonicExist)
            {
                // Without the ultrasonic sensor, the option is forced off, greyed and stored as 0.
                // vSetStopScanAfterMultiFeed returns early in this case, so later changes never
                // re-enable it.
                chkStopScanning.IsChecked = false;
                chkStopScanning.IsEnabled = false;
                chkStopScanning.Foreground = System.Windows.Media.Brushes.Gray;

                MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = 0;
            }

            // Disable dirty sheet reduction function.
            chkDocumentProtection.Visibility = System.Windows.Visibility.Hidden;

            // Hide filer threshold
            txtFilterThreshold.Visibility = System.Windows.Visibility.Hidden;

            // Needs the file type selection already made, since the example name ends with the
            // current type's extension.
            vSetFileSaveName();

            // Applies the merge-images rule to the orientation combo again, now that the merge
            // checkbox reflects the stored flag.
            vCheckDocumentOrientation();
        }

        #endregion
        #region Parameters check functions

        /// <summary>
        /// Builds the sample file name from the localized "example" text, a space, then either the
        /// current time string plus "0001" when no custom name is selected, or the custom name plus
        /// "000001", followed by the current type's extension. For a custom name "Scan" with
        /// "JPEG(*.jpg)" the text ends in "Scan000001.jpg".
        /// </summary>
        private void vSetFileSaveName()
        {
            String strLocalExampleText = local.GetString("strExample");

            if(MainWindow.mySelf.m_intScanTo_CustomFilenameSelected == 0)
                txtCustomName.Text = strLocalExampleText + " " + MainWindow.mySelf.CurrentTimeToString() + "0001" + strGetCurrentFileTypeExtension();
            else
                txtCustomName.Text = strLocalExampleText + " " + MainWindow.mySelf.m_strScanTo_CustomFilename + "000001" + strGetCurrentFileTypeExtension();
        }
        
        /// <summary>
        /// Shows the warning grid when the folder does not exist. Directory.Exists also returns
        /// false for an empty path or one the process cannot access. The message depends on
        /// bUI4SimpleChinese, matching the path source chosen in InitializeSettings.
        /// </summary>
        private void vCheckSavePathExist(String strPath)
        {
            bool bNormalPath = false;

            if (Directory.Exists(strPath))
                bNormalPath = true;

            if (!bNormalPath)
            {
                if (MainWindow.mySelf.bUI4SimpleChinese)
                    txtSavePathInvalid.Text = local.GetString("strBaiduYunNotInstalled");
                else
                    txtSavePathInvalid.Text = local.GetString("strSavePathInvalid");

                gridSavePathWarning.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                gridSavePathWarning.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /*
         * Check the valid number value of in txtLongSheetLength 
         */
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            System.Console.WriteLine("NumberValidationTextBox");
            // Any non-digit in the typed text marks the event handled, which stops the characters
            // from being inserted.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);

            if (!e.Handled)
            {
                // PreviewTextInput fires before the new characters are inserted, so Text still
                // holds the previous contents. The value stored below is that earlier text, and
                // txtLongSheetLength_KeyUp stores the full text after the key is released.
                int value = MainWindow.mySelf.m_intScanSettings_LongSheetLength;
                try
                {
                    /* Update value */
                    value = Convert.ToInt32(txtLongSheetLength.Text);
                }
                catch
                {
                    // A failed parse of the current text also rejects the typed digit and leaves
                    // the stored length as it was.
                    e.Handled = true;
                }
                finally
                {
                    if (!e.Handled)
                    {
                        MainWindow.mySelf.m_intScanSettings_LongSheetLength = value;
                        System.Console.WriteLine("NumberValidationTextBox value is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Stores the whole box as the long-sheet length on each key release. Empty or unparsable
        /// text makes Convert.ToInt32 throw; the exception is logged and the previous value is
        /// kept.
        /// </summary>
        private void txtLongSheetLength_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                /* Update value */
                MainWindow.mySelf.m_intScanSettings_LongSheetLength = Convert.ToInt32(txtLongSheetLength.Text);

                System.Console.WriteLine("txtLongSheetLength_KeyUp LongSheetLength is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }
        
        // Return true if the whole string is alphabetic:
        private bool IsAlphabetic(string s)
        {
            // Matches one or more ASCII letters A–Z or a–z and nothing else. An empty string,
            // digits, spaces, accented letters and punctuation all fail.
            Regex containsABCAndNumber = new Regex("^[a-zA-Z]+$");
            return containsABCAndNumber.IsMatch(s);
        }

        /// <summary>
        /// Rejects any typed text that is not made entirely of ASCII letters.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsAlphabetic(e.Text))
                e.Handled = true;
        }

        /// <summary>
        /// Space is blocked here because a WPF TextBox handles the space key without raising
        /// PreviewTextInput, so the alphabetic filter never sees it.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Registered in the constructor for txtLongSheetLength. A paste is cancelled unless the
        /// clipboard holds a non-empty string made only of the digits 0–9, so "120" is accepted and
        /// "12a" or "-5" is rejected.
        /// </summary>
        private void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            System.Console.WriteLine("PasteHandler");
            TextBox tb = sender as TextBox;
            bool bCanPaste = false;

            // Data with no text form, such as an image, leaves bCanPaste false, so the paste is
            // cancelled.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = e.DataObject.GetData(typeof(string)) as string;

                // Check whole text is numeric or not
                if (!string.IsNullOrEmpty(text) && Regex.IsMatch(text, "^[0-9]+$"))
                {
                    bCanPaste = true;
                }

            }

            if (!bCanPaste)
            {
                e.CancelCommand();
            }
        }

        #endregion
        #region Scan to settings handler

        /*
         * Browse destination folder
         */
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            /* Show folder browser windows */
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens at the current path.
            fbd.SelectedPath = txtSavePath.Text;
            System.Windows.Forms.DialogResult result = fbd.ShowDialog();

            // Only Cancel aborts; any other result takes the dialog's selected path.
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                System.Console.WriteLine("User cancel the save process.");
                return;
            }

            String strSlctFolder = fbd.SelectedPath;
            txtSavePath.Text = strSlctFolder;
            // The path is stored before the existence check, so it is kept even when the warning
            // then shows.
            MainWindow.mySelf.m_strScanTo_SavePath = strSlctFolder;

            System.Console.WriteLine("User select the {0}:directory.", strSlctFolder);

            vCheckSavePathExist(txtSavePath.Text);
        }

        /* 
         * Set Custom Name
         */
        private void btnCustomName_Click(object sender, RoutedEventArgs e)
        {
            // The current custom name seeds the dialog.
            var dialogEnteredValue = MainWindow.mySelf.m_strScanTo_CustomFilename;
            String strTitleMessage = local.GetString("strSelectFileNameFormat");

            NameDialog cstNamDlg = new NameDialog(strTitleMessage, dialogEnteredValue);

            if (cstNamDlg.ShowDialog() == true)
            {
                // An empty answer keeps the previous custom name, but the example text is still
                // refreshed below.
                if(!string.IsNullOrEmpty(cstNamDlg.Answer))
                {
                     MainWindow.mySelf.m_strScanTo_CustomFilename = cstNamDlg.Answer.ToString();
                }

                // Set file save name
                vSetFileSaveName();
            }
        }

        #endregion
        #region Scan Setting settings handler

        /* 
         * Combo box select source
         * ADF Duplex,Simplex,Flatbed
         */
        private void cboScanSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex indexes m_strScanSettings_ScanSource directly, so the combo and that
            // array must have the same entries in the same order.
            int intCurrentIndex = cboScanSource.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_ScanSource = intCurrentIndex;

            /* In FB mode, the Original type must be Photo */
            String str = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            // Applies only after loading: a flatbed source selects original type index 1 and any
            // other source selects index 0. During load the stored type is kept, and the original
            // type combo is not filled yet.
            if (bWinLoadFinished)
            {
                if (str.ToLower().Contains("flatbed"))
                    cboOriginalType.SelectedIndex = 1;
                else
                    cboOriginalType.SelectedIndex = 0;
            }

            System.Console.WriteLine("change Scan Source {0:G}", intCurrentIndex);

            // Runs first because it may clear the merge flag that vSetStopScanAfterMultiFeed,
            // vCheckBlankPageRemoval and vCheckDocumentOrientation read later in this chain.
            vSetMergeImages();

            vSetScanSizeLongSheet();

            vSetScanSizeLegal();

            vSetScanSizeLength();

            vSetStopScanAfterMultiFeed();

            // Runs before vSetDescreen and vSetContrast, which read the side checkboxes it sets;
            // its rear-side choices depend on whether the new source is duplex.
            vSetMultiColorOutput();

            vSetDescreen();

            vSetContrast();

            // May move a selection above 600 dpi to index 0, which raises
            // cboScanResolution_SelectionChanged and its own chain of checks.
            vSetScanResolution();

            vCheckBlankPageRemoval();

            vCheckThickMedia();

            vCheckDocumentOrientation();
        }

        /* 
         * Combo box select scan mode
         */
        private void cboScanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int intCurrentIndex = cboScanMode.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_ScanMode = intCurrentIndex;

            System.Console.WriteLine("change Scan Mode {0:G}", intCurrentIndex);

            // Must come first, because it sets the side checkboxes that vSetColorDropout,
            // vSetDescreen and vSetContrast then read.
            vSetMultiColorOutput();

            vSetColorDropout();

            vSetFileCompression();

            vSetDescreen();

            vSetOriginalType();

            vSetContrast();
        }

        /* Combo box select scan size */
        private void cboScanSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 is the automatic size, following the order built in InitializeSettings.
            int intCurrentIndex = cboScanSize.SelectedIndex;

            /* Auto size - Force deskew always enable*/
            if (intCurrentIndex == 0)
            {
                chkDeskew.IsEnabled = true;
                chkDeskew.IsChecked = true;
                chkDeskew.Foreground = System.Windows.Media.Brushes.Black;

                // During load the checkbox is forced on but the stored deskew value stays as
                // saved; InitializeSettings later sets the checkbox from that value.
                if(bWinLoadFinished)
                    MainWindow.mySelf.m_intScanSettings_Deskew = 1;
            }
            else
            {
                chkDeskew.IsChecked = false;
                chkDeskew.IsEnabled = false;
                chkDeskew.Foreground = System.Windows.Media.Brushes.Gray;

                // Any fixed size stores deskew as off, even during load.
                MainWindow.mySelf.m_intScanSettings_Deskew = 0;
            }

            MainWindow.mySelf.m_intScanSettings_ScanSize = intCurrentIndex;

            System.Console.WriteLine("change Scan Size {0:G}", intCurrentIndex);

            // Both read the selected size item's tag: one for the long-sheet length controls, the
            // other to decide whether stop-on-multi-feed is allowed.
            vSetScanSizeLength();

            vSetStopScanAfterMultiFeed();
        }

        /* Combo box select scan resolution */
        private void cboScanResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int intCurrentIndex = cboScanResolution.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_ScanResolution = intCurrentIndex;

            System.Console.WriteLine("change resolution {0:G}", intCurrentIndex);

            vSetScanSizeLongSheet();

            // At SR_100 this may switch the size to automatic, which raises
            // cboScanSize_SelectionChanged, so the size-dependent checks after it see the final
            // size.
            vSetScanSizeA5B5();

            vSetScanSizeLength();

            vSetStopScanAfterMultiFeed();

            // Punch-hole removal and text-orientation detection both depend on the new resolution.
            vCheckPunchHolesRemoval();

            vSetDocumentOrientation();
        }

        /* Combo box select Document orientation */
        private void cboDocumentOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the index. vCheckDocumentOrientation and vSetDocumentOrientation can also
            // reset the selection, and those changes pass through here too.
            int intCurrentIndex = cboDocumentOrientation.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_DocumentOrientation = intCurrentIndex;

            System.Console.WriteLine("change Document Orientation {0:G}", intCurrentIndex);
        }

        /* Combo box select Original type */
        private void cboOriginalType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int intCurrentIndex = cboOriginalType.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_OrigianlType = intCurrentIndex;

            System.Console.WriteLine("change Original Type {0:G}", intCurrentIndex);
        }

        /* Checkbox Deskew enable */
        private void chkDeskew_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkDeskew.IsChecked;

            // Checkbox clicks store 1 or 0 in the matching MainWindow flag; the click handlers
            // below follow the same pattern.
            MainWindow.mySelf.m_intScanSettings_Deskew = (bResultValue == true) ? 1 : 0;
        }

        /* Checkbox Blank page removal enable */
        private void chkRemoveBlankPage_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkRemoveBlankPage.IsChecked;

            MainWindow.mySelf.m_intScanSettings_BlankPageRemoval = (bResultValue == true) ? 1 : 0;
        }

        /* Checkbox Stop scan when detecting multi feed */
        private void chkStopScanning_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkStopScanning.IsChecked;

            MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = (bResultValue == true) ? 1 : 0;

            // The alarm always follows stop scanning. Turning it on enables and checks the alarm,
            // turning it off disables and clears it, and both cases store the alarm flag.
            if (bResultValue == true)
            {
                chkMultiFeedAlarmOn.IsEnabled = true;
                chkMultiFeedAlarmOn.IsChecked = true;

                MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = (bool)chkMultiFeedAlarmOn.IsChecked ? 1 : 0;
            }
            else
            {
                chkMultiFeedAlarmOn.IsEnabled = false;
                chkMultiFeedAlarmOn.IsChecked = false;

                MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = (bool)chkMultiFeedAlarmOn.IsChecked ? 1 : 0;
            }

        }

        /* Checkbox Alarm when detecting multi feed */
        private void chkMultiFeedAlarmOn_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkMultiFeedAlarmOn.IsChecked;

            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = (bResultValue == true) ? 1 : 0;
        }

        /* Checkbox Continue scan when paper feed empty */ 
        private void chkContinueScan_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkContinueScan.IsChecked;

            MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage = (bResultValue == true) ? 1 : 0;
        }

        /* Checkbox Document protection(Double feed) */
        private void chkDocumentProtection_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkDocumentProtection.IsChecked;

            MainWindow.mySelf.m_intScanSettings_DocumentProtection = (bResultValue == true) ? 1 : 0;
        }

        /* Checkbox Thick media support */
        private void chkThickMedia_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkThickMedia.IsChecked;

            MainWindow.mySelf.m_intScanSettings_ThickMediaMode = (bResultValue == true) ? 1 : 0;

            // Thick media disables stop-on-multi-feed, so that state is recomputed after each
            // toggle.
            vSetStopScanAfterMultiFeed();
        }

        /* Checkbox Merge two images */
        private void chkMergeImages_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkMergeImages.IsChecked;

            MainWindow.mySelf.m_intScanSettings_MergeImages = (bResultValue == true) ? 1 : 0;

            // Merging changes which page options may stay on: blank-page removal and document
            // orientation are disabled while merging, and stop-on-multi-feed depends on the merge
            // mode.
            vSetScanSizeLongSheet();

            vCheckBlankPageRemoval();

            vSetStopScanAfterMultiFeed();

            vCheckDocumentOrientation();
        }

        /* Combo box select merge protection */
        private void cboMergeImages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int intCurrentIndex = cboMergeImages.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_MergeImagesIdx = intCurrentIndex;

            System.Console.WriteLine("change MergeImages Idx {0:G}", intCurrentIndex);

            // Only merging in the protective mode (index 0) disables stop-on-multi-feed, so a mode
            // change rechecks it.
            vSetStopScanAfterMultiFeed();
        }

        private void vCheckFrontSideOutput()
        {
            // Keeps at least one output mode chosen on the front side. With two or more modes
            // checked all three boxes are enabled; with exactly one, the checked box is disabled
            // so it cannot be cleared; with none, nothing changes. Example: Color and Gray checked
            // gives a count of 2 and all boxes enabled, and unchecking Gray gives 1 and disables
            // Color.
            int intTotalCheck = 0;

            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1) intTotalCheck += 1;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1) intTotalCheck += 1;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1) intTotalCheck += 1;

            if (intTotalCheck > 1)
            {
                chkFrontSideColor.IsEnabled = true;
                chkFrontSideGray.IsEnabled = true;
                chkFrontSideBW.IsEnabled = true;
            }
            else if (intTotalCheck == 1)
            {
                if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1)
                    chkFrontSideColor.IsEnabled = false;
                if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1)
                    chkFrontSideGray.IsEnabled = false;
                if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1)
                    chkFrontSideBW.IsEnabled = false;
            }

            // These read the side checkboxes, so they rerun after every change to the output
            // modes.
            vSetColorDropout();

            vSetDescreen();

            vSetOriginalType();

            vSetContrast();
        }

        private void chkFrontSideColor_Click(object sender, RoutedEventArgs e)
        {
            // Stores the new state before the count in vCheckFrontSideOutput, which reads the
            // MainWindow flags.
            bool bResultValue = (bool)chkFrontSideColor.IsChecked;

            MainWindow.mySelf.m_intScanSettings_FrontSideColor = (bResultValue == true) ? 1 : 0;

            vCheckFrontSideOutput();
        }

        private void chkFrontSideGray_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkFrontSideGray.IsChecked;

            MainWindow.mySelf.m_intScanSettings_FrontSideGray = (bResultValue == true) ? 1 : 0;

            vCheckFrontSideOutput();
        }

        private void chkFrontSideBW_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkFrontSideBW.IsChecked;

            MainWindow.mySelf.m_intScanSettings_FrontSideBW = (bResultValue == true) ? 1 : 0;

            vCheckFrontSideOutput();
        }

        private void vCheckRearSideOutput()
        {
            // Applies the same at-least-one rule to the rear side.
            int intTotalCheck = 0;

            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1) intTotalCheck += 1;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1) intTotalCheck += 1;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1) intTotalCheck += 1;

            if (intTotalCheck > 1)
            {
                chkRearSideColor.IsEnabled = true;
                chkRearSideGray.IsEnabled = true;
                chkRearSideBW.IsEnabled = true;
            }
            else if (intTotalCheck == 1)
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
            // Stores the new state before the count in vCheckRearSideOutput, which reads the
            // MainWindow flags.
            bool bResultValue = (bool)chkRearSideColor.IsChecked;

            MainWindow.mySelf.m_intScanSettings_RearSideColor = (bResultValue == true) ? 1 : 0;

            vCheckRearSideOutput();
        }

        private void chkRearSideGray_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkRearSideGray.IsChecked;

            MainWindow.mySelf.m_intScanSettings_RearSideGray = (bResultValue == true) ? 1 : 0;

            vCheckRearSideOutput();
        }

        private void chkRearSideBW_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkRearSideBW.IsChecked;

            MainWindow.mySelf.m_intScanSettings_RearSideBW = (bResultValue == true) ? 1 : 0;

            vCheckRearSideOutput();
        }
        #endregion
        #region Image adjustment settings handler
        /* Slider changed handler for brightness */
        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated toward zero, so 12.7 becomes 12, and both the text box
            // and the stored brightness get that integer.
            double dbValue = sliderBrightness.Value;
            int intValue = (int)dbValue;
            txtBrightness.Text = intValue.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Brightness = intValue;
        }

        /* Slider changed handler for Contrast */
        private void sliderContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            // Truncates like brightness; vSetContrast also drives this handler when it zeroes the
            // slider.
            double dbValue = sliderContrast.Value;
            int intValue = (int)dbValue;
            txtContrast.Text = intValue.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Contrast = intValue;
        }

        /* Slider changed handler for filter threshold */
        private void sliderFilterThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only the stored threshold is updated, because the threshold text box stays hidden.
            double dbValue = sliderFilterThreshold.Value;
            int intValue = (int)dbValue;

            MainWindow.mySelf.m_intImageAdjustment_FilterThreshold = intValue;
        }

        /* Image processing - Apply unsharp mask factor*/
        private void chkUnsharpMask_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkUnsharpMask.IsChecked;
            MainWindow.mySelf.m_intImageAdjustment_UnsharpMask = (bResultValue == true) ? 1 : 0;
        }

        /* Checkbox Descreen */
        private void chkDescreen_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkDescreen.IsChecked;

            MainWindow.mySelf.m_intImageAdjustment_Descreen = (bResultValue == true) ? 1 : 0;
        }

        /* Image processing - Apply text enhanced factor*/
        private void chkTextEnhanced_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkTextEnhanced.IsChecked;
            MainWindow.mySelf.m_intImageAdjustment_TextEnhanced = (bResultValue == true) ? 1 : 0;
        }

        /* Checkbox PunchHolesRemoval */
        private void chkPunchHolesRemoval_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkPunchHolesRemoval.IsChecked;

            MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval = (bResultValue == true) ? 1 : 0;
        }

        /* Combo box select Color dropout */
        private void cboColorDropout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int intCurrentIndex = cboColorDropout.SelectedIndex;

            MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx = intCurrentIndex;

            System.Console.WriteLine("change Color Dropout {0:G}", intCurrentIndex);

            // A new dropout color may enable or clear the advanced option, and the threshold
            // controls then follow the advanced checkbox.
            vSetDropoutAdvanced(true);
            vSetFilterThreshold((bool)chkDropoutAdvanced.IsChecked);
        }

        /* Combo box select Rotation */
        private void cboRotation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int intCurrentIndex = cboRotation.SelectedIndex;

            // Stores only the index; no other control depends on rotation.
            MainWindow.mySelf.m_intImageAdjustment_RotationIdx = intCurrentIndex;

            System.Console.WriteLine("change Rotation {0:G}", intCurrentIndex);
        }

        #endregion
        #region Scan to handler

        /* Checkbox SearchablePDF*/
        private void chkSearchablePDF_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkSearchablePDF.IsChecked;

            // Stored as "1" or "0", the string form that InitializeSettings parses.
            MainWindow.mySelf.m_strScanTo_SearchablePDF = (bResultValue == true) ? "1" : "0";

            Debug.WriteLine("chkSearchablePDF_Click : " + MainWindow.mySelf.m_strScanTo_SearchablePDF);

            // The OCR language combo and compression follow the new checkbox state.
            // vSetSearchablePDF then locks or frees "open after", and the warning shows only when
            // the box is checked while OCR failed to initialize.
            vSetOcrLanguage();
            vSetFileCompression();
            vSetSearchablePDF();
            vSetOcrNotInstallWarning(bResultValue);
        }

        /* Checkbox Open After OCR*/
        private void chkOpenAfterOCR_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkOpenAfterOCR.IsChecked;

            // Stored as "1" or "0", like the searchable PDF flag.
            MainWindow.mySelf.m_strScanTo_OpenAfterDone = (bResultValue == true) ? "1" : "0";

            System.Console.WriteLine("chkOpenAfterOCR_Click : " + MainWindow.mySelf.m_strScanTo_OpenAfterDone);
        }

        /* chkDropoutAdvanced */
        private void chkDropoutAdvanced_Click(object sender, RoutedEventArgs e)
        {
            bool bResultValue = (bool)chkDropoutAdvanced.IsChecked;

            MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = (bResultValue == true) ? 1 : 0;

            /* Set filter threshold state */
            vSetFilterThreshold((bool)chkDropoutAdvanced.IsChecked);

            System.Console.WriteLine("chkDropoutAdvanced_Click : " + MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled.ToString());
        }

        /* sliderCompressionRatio */
        private void sliderCompressionRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double dbValue = sliderCompressionRatio.Value;
            int intValue = (int)dbValue;

            // Stored as a string, which iGetValidValue reads back with a cap of 2.
            MainWindow.mySelf.m_strScanTo_FileCompression = intValue.ToString();

            Debug.WriteLine("sliderCompressionRatio_ValueChanged : " + MainWindow.mySelf.m_strScanTo_FileCompression);
        }

        /* Combo box select Application */
        private void cboApplication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int intCurrentIndex = cboApplication.SelectedIndex;

            // Stores the item's displayed text; with no item selected, Convert.ToString of the
            // null content gives an empty string.
            MainWindow.mySelf.m_strScanTo_Application = Convert.ToString((cboApplication.SelectedItem as ComboBoxItem)?.Content);

            System.Console.WriteLine("change Application {0:G}", intCurrentIndex);
        }

        /* Combo box select File Type */
        private void cboFileType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int intCurrentIndex = cboFileType.SelectedIndex;

            MainWindow.mySelf.m_strScanTo_FileTypeIdx = intCurrentIndex.ToString();

            Debug.WriteLine("change File Type {0:G}", intCurrentIndex);

            /* Hide OCR warning */
            gridOcrWarning.Visibility = System.Windows.Visibility.Hidden;

            // The OCR warning was just hidden, and only vSetManagerForPDFA may show it again for
            // PDF/A without OCR. Here the file type decides, through
            // MainWindow.mySelf.bIsLongSheetCanEnable, whether the long-sheet size is offered.
            vSetScanSizeLongSheet();
            
            vSetSearchablePDF();

            // Re-enables "open after" for any PDF label after vSetSearchablePDF may have locked
            // it. vSetManagerForPDFA runs after it, so the PDF/A rules have the final effect.
            vSetOpenAfterOCR();
            /* Is PDF and selected PDF/A ? Set PDFManager to open once */
            vSetManagerForPDFA();
            vSetOcrLanguage();

            vSetFileCompression();

            // Refreshes the example name so it ends with the new extension.
            vSetFileSaveName();
        }

        /* Combo box select OCR Language */
        private void cboOCRLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int intCurrentIndex = cboOCRLanguage.SelectedIndex;

            // Positions in strOcrLanguageList match the combo items, because the combo was built
            // from that array.
            MainWindow.mySelf.m_strScanTo_OCRLanguage = strOcrLanguageList[intCurrentIndex];

            System.Console.WriteLine("change OCR Language {0:G}", strOcrLanguageList[intCurrentIndex]);
        }

        #endregion
        #region private Methods     

        /* Set file descreen factor */
        private void vSetDescreen()
        {
            // Descreen is allowed for color or gray scans, and in multi-color output when any
            // color or gray box is checked on either side. Lineart-only output disables it, clears
            // it and stores 0.
            int intScanMode = MainWindow.mySelf.m_intScanSettings_ScanMode;
            bool bEnableDescreen = false;

            if (intScanMode == MainWindow.SM_COLOR || intScanMode == MainWindow.SM_GRAY)
            {
                /* mode = Color, Gray */
                bEnableDescreen = true;
            }
            else if (intScanMode == MainWindow.SM_MULTICOLOROUTPUT)
            {
                /* Multi Color output mode -> mode = Color + Gray + Lineart */
                /* Check front side mode */
                if (chkFrontSideColor.IsChecked == true)
                    bEnableDescreen = true;
                if (chkFrontSideGray.IsChecked == true)
                    bEnableDescreen = true;
                if (chkRearSideColor.IsChecked == true)
                    bEnableDescreen = true;
                if (chkRearSideGray.IsChecked == true)
                    bEnableDescreen = true;
            }

            if (bEnableDescreen)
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

        /* Set a formal PDF - add OCR information */
        private void vSetSearchablePDF()
        {
            Debug.WriteLine("vSetSearchablePDF");
            // Only the plain "pdf(*.pdf)" label enables the searchable option. "pdf/a(*.pdf)" does
            // not contain that text, so for PDF/A this method clears it and stores "0", and
            // vSetManagerForPDFA must run afterwards to force it back on.
            String strFileType = strFileTypeContent[cboFileType.SelectedIndex];

            /* Is PDF */
            if (strFileType.ToLower().Contains("pdf(*.pdf)"))
            {
                chkSearchablePDF.IsEnabled = true;

                /* If OCR is checked, always enable 'Open after ' */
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
                /* Always disable */
                chkSearchablePDF.IsChecked = false;
                chkSearchablePDF.IsEnabled = false;

                MainWindow.mySelf.m_strScanTo_SearchablePDF = "0";
            }
        }

        /* When select PDF/A, make sure OCR and and auto open after OCR are checked */
        private void vSetManagerForPDFA()
        {
            Debug.WriteLine("vSetManagerForPDFA");
            // For PDF/A, both searchable PDF and "open after" are checked, locked and stored as
            // "1", and the OCR warning appears when OCR could not initialize.
            String strFileType = strFileTypeContent[cboFileType.SelectedIndex];

            /* Is PDF */
            if (strFileType.ToLower().Contains("pdf/a(*.pdf)"))
            {
                /* Check OCR is initial or not? OCR has not initialize , display warning mesage */
                if (bOcrInitialSucceed)
                {
                    gridOcrWarning.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    gridOcrWarning.Visibility = System.Windows.Visibility.Visible;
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
                // For other types, "open after" is usable only for labels containing "pdf" while
                // searchable PDF is off; a label without "pdf" disables it.
                chkOpenAfterOCR.IsEnabled = strFileType.ToLower().Contains("pdf") && !MainWindow.mySelf.m_strScanTo_SearchablePDF.Equals("1");
            }
        }

        /* Re-configure OCR language, because OCR is not initial successfully */
        private void vSetOcrLanguage()
        {
            Debug.WriteLine("vSetOcrLanguage");
            // The language combo is usable only while searchable PDF is checked and OCR has
            // initialized.
            if ((bool)chkSearchablePDF.IsChecked && bOcrInitialSucceed)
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

        /* Set file format - open after ocr */
        private void vSetOpenAfterOCR()
        {
            // Enables "open after" for any label containing "pdf", PDF/A included, and disables it
            // otherwise. Callers that need the searchable or PDF/A locks apply them after this
            // call.
            String strFileType = strFileTypeContent[cboFileType.SelectedIndex];

            /* Is PDF */
            if (strFileType.ToLower().Contains("pdf"))
            {
                /* 
                 * Force set enable because chkOpenAfterOCR has disable in vSetSearchablePDF();
                 */
                chkOpenAfterOCR.IsEnabled = true;
            }
            else
            {
                chkOpenAfterOCR.IsEnabled = false;
            }
        }

        /* Re-assign warning message ,because  ocr has not initialized */
        private void vSetOcrNotInstallWarning(bool bDisplay)
        {
            // Shows the warning only when bDisplay is true and OCR failed to initialize; every
            // other call hides it.
            Debug.WriteLine("vSetOcrNotInstallWarning");
            /* Check OCR is initial or not? OCR has not initialize , display warning mesage */
            if (bDisplay && !bOcrInitialSucceed)
            {
                /* display */
                gridOcrWarning.Visibility = System.Windows.Visibility.Visible;
                txtOcrNotInstalled.Text = local.GetString("strOcrHasNotInstalled");
            }
            else
            {
                gridOcrWarning.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /* Set file compression -- compression level */
        private void vSetFileCompression()
        {
            Debug.WriteLine("vSetFileCompression");
            bool bIsEnable = false;
            // Compression is offered only for color or gray scans saved under a label containing
            // "jpg" or "pdf" with searchable PDF unchecked. Example: gray with "PDF(*.pdf)" and
            // OCR off enables it, while "TIFF(*.tif)" or multi-color mode disables it. It reads
            // the combo index rather than the stored mode.
            String strFileType = strFileTypeContent[cboFileType.SelectedIndex];

            /* Select the jpg format, enable the file compression */
            if ((cboScanMode.SelectedIndex == MainWindow.SM_COLOR || cboScanMode.SelectedIndex == MainWindow.SM_GRAY))
            {
                if (strFileType.ToLower().Contains("jpg") || strFileType.ToLower().Contains("pdf"))
                {
                    if (chkSearchablePDF.IsChecked == false)
                        bIsEnable = true;
                }
            }

            if(bIsEnable)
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
        
        /* Set colour dropout state */
        private void vSetColorDropout()
        {                        
            // Color dropout is allowed for gray and lineart scans, and in multi-color output when
            // a gray or lineart box is checked on either side. Disabling it also clears the
            // advanced option and stores it as off.
            bool bIsEnableColorDropout = false;

            /*
             * check scan mode 
             */
            if ((cboScanMode.SelectedIndex == MainWindow.SM_GRAY || cboScanMode.SelectedIndex == MainWindow.SM_LINEART))
            {
                bIsEnableColorDropout = true;
            }

            /* Mixed color output mode, should we enable it or not */
            if (cboScanMode.SelectedIndex == MainWindow.SM_MULTICOLOROUTPUT)
            {
                /* Black + White can enable the color dropout. */
                if (chkFrontSideGray.IsChecked == true)
                    bIsEnableColorDropout = true;
                if (chkFrontSideBW.IsChecked == true)
                    bIsEnableColorDropout = true;
                if (chkRearSideGray.IsChecked == true)
                    bIsEnableColorDropout = true;
                if (chkRearSideBW.IsChecked == true)
                    bIsEnableColorDropout = true;
            }


            if (bIsEnableColorDropout)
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

            // With dropout disabled the advanced box stays off, and with dropout index 0 it is
            // cleared even when dropout is enabled.
            vSetDropoutAdvanced(cboColorDropout.IsEnabled);
            
            vSetFilterThreshold((bool)chkDropoutAdvanced.IsChecked);
        }
        
        /* Set original type */
        private void vSetOriginalType()
        {
        }
        
        /* Set color output mode for front side*/
        private void vSetColorOutput(bool bCheck, bool bEnable)
        {
            /* Set front side */
            chkFrontSideColor.IsChecked = bCheck;
            chkFrontSideColor.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = (bCheck == true) ? 1 : 0;

            /* Set rear side according scan source */
            String str = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            // The rear side follows only when the current source label contains "duplex"; for any
            // other source the rear color box is cleared, disabled and stored as 0.
            if (str.ToLower().Contains("duplex"))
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

        /* Set gray output mode for front side*/
        private void vSetGrayOutput(bool bCheck, bool bEnable)
        {
            /* Set front side */
            chkFrontSideGray.IsChecked = bCheck;
            chkFrontSideGray.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = (bCheck == true) ? 1 : 0;

            /* Set rear side according scan source */
            String str = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            // Uses the same duplex rule as color output, for the rear gray box.
            if (str.ToLower().Contains("duplex"))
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

        /* Set lineart output mode for front side*/
        private void vSetLineartOutput(bool bCheck, bool bEnable)
        {
            /* Set front side */
            chkFrontSideBW.IsChecked = bCheck;
            chkFrontSideBW.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = (bCheck == true) ? 1 : 0;

            /* Set rear side according scan source */
            String str = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            // Uses the same duplex rule as color output, for the rear lineart box.
            if (str.ToLower().Contains("duplex"))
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

        /* Set Multi color output mode */
        private void vSetMultiColorOutput()
        {
            // Multi-color output checks and enables all three modes on the front side, and on the
            // rear for duplex sources. Any other mode clears and disables all six boxes and stores
            // 0 for them, so earlier per-side choices are not kept.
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

        /* Set state of stop scan after mulit  */
        private void vSetStopScanAfterMultiFeed()
        {
            // Starts as allowed; any one of the conditions below turns it off.
            bool bIsEnable = true;
            // The selected size item is read before the sensor test, so cboScanSize needs a valid
            // selection even on machines without the sensor.
            ComboBoxItem comboBoxItem = ((ComboBoxItem)cboScanSize.Items[cboScanSize.SelectedIndex]);

            /* Some machine does not has multi-feed */
            if (!MainWindow.mySelf.bUltrasonicExist)
                return;

            // A flatbed source, protective merging, the long-sheet size or thick media each
            // disable the option. Example: Duplex with merging on in mode index 0 disables it even
            // at a normal size.
            String str = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (str.ToLower().Contains("flatbed"))
            {
                bIsEnable = false;
            }
            
            /* Merge images selected with protective mode */
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1 && MainWindow.mySelf.m_intScanSettings_MergeImagesIdx == 0)
            {
                bIsEnable = false;
            }

            /* Disable stop scan and feed alarm on no multi-feed */
            if (string.Equals(comboBoxItem.Tag, "longsheet") || MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 1)
            {
                bIsEnable = false;
            }

            
            // Disabling clears both the alarm and stop scanning and stores 0 for each. Enabling
            // only frees the stop box, leaving it unchecked and the alarm as it was.
            if (!bIsEnable)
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
        
        /* Set length of scan size - LongSheet */
        private void vSetScanSizeLength()
        {
            // The length controls are enabled only for the item tagged "longsheet", and in every
            // case they are hidden afterwards.
            ComboBoxItem comboBoxItem = ((ComboBoxItem)cboScanSize.Items[cboScanSize.SelectedIndex]);

            /* Is long sheet? */
            if (string.Equals(comboBoxItem.Tag, "longsheet"))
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

            // Hide long sheet length setting no matter what user select
            lblLength.Visibility = System.Windows.Visibility.Hidden;
            lblUnitMM.Visibility = System.Windows.Visibility.Hidden;
            txtLongSheetLength.Visibility = System.Windows.Visibility.Hidden;
        }

        /* Set Scan Size for A5B5 */
        private void vSetScanSizeA5B5()
        {
            /* 
             * A5,B5 Size may cause ADF paper jam, so we need to disable this option while
             * user select 100 dpi. All the A5,B5 size will disable
             * Disable/Enable scan size from A5 to B5, no matter what mode user selected.
             */
            int intResolution;
            int intCount;
            // The selected resolution string is parsed and compared with MainWindow.SR_100. At
            // that resolution the sizes tagged "A5B5" are hidden, and a selected one is replaced
            // by index 0, which raises cboScanSize_SelectionChanged and forces deskew on.
            intResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);

            if (intResolution == MainWindow.SR_100)
            {
                for (intCount = 0; intCount < cboScanSize.Items.Count; intCount++)
                {
                    ComboBoxItem comboBoxItem = ((ComboBoxItem)cboScanSize.Items[intCount]);
                    if (string.Equals(comboBoxItem.Tag, "A5B5"))
                    {
                        comboBoxItem.IsEnabled = false;
                        comboBoxItem.Visibility = System.Windows.Visibility.Hidden;
                    }
                }

                ComboBoxItem item = ((ComboBoxItem)cboScanSize.Items[cboScanSize.SelectedIndex]);

                if (string.Equals(item.Tag, "A5B5"))
                    cboScanSize.SelectedIndex = 0;
            }
            else
            {
                for (intCount = 0; intCount < cboScanSize.Items.Count; intCount++)
                {
                    ComboBoxItem comboBoxItem = ((ComboBoxItem)cboScanSize.Items[intCount]);
                    if (string.Equals(comboBoxItem.Tag, "A5B5"))
                    {
                        comboBoxItem.IsEnabled = true;
                        comboBoxItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        /* Set Scan Resolution */
        private void vSetScanResolution()
        {
           /* ADF paper feeding does not support resolution above 600 dpi */

            int intResultCount = 0;
            int intResolution;
            // Resolutions above 600 dpi are hidden for any source whose label lacks "flatbed", and
            // a selected one moves to index 0 before it is hidden. Example: with 1200 dpi
            // selected, changing the source to Duplex selects index 0.
            bool bIsFlatbed = false;

            String str = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (str.ToLower().Contains("flatbed"))
            {
                bIsFlatbed = true;
            }
          
            for (; intResultCount < cboScanResolution.Items.Count; intResultCount++)
            {
                ComboBoxItem myItem = cboScanResolution.Items[intResultCount] as ComboBoxItem;
                /* Hide all resolution larger than 600 dpi, except Flatbed mode */
                intResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[intResultCount]);
                if (intResolution > 600 && !bIsFlatbed)
                {
                    if (cboScanResolution.SelectedIndex == intResultCount)
                        cboScanResolution.SelectedIndex = 0;

                    myItem.IsEnabled = false;
                    myItem.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    myItem.IsEnabled = true;
                    myItem.Visibility = System.Windows.Visibility.Visible;
                }
            }

        }

        /* Check the long sheet is valid or not */
        private void vSetScanSizeLongSheet()
        {
            Debug.WriteLine("vSetScanSizeLongSheet");
            int intResultCount;
            String strResult = null;
            bool bIsEnable = false;
            ComboBoxItem comboBoxItem;

            // MainWindow.mySelf.bIsLongSheetCanEnable decides from the raw file type label whether
            // the long-sheet size may be offered.
            bIsEnable = MainWindow.mySelf.bIsLongSheetCanEnable(strFileTypeContent[cboFileType.SelectedIndex]);

            if (bIsEnable)
            {
                // cboScanSize.Items is indexed by positions in m_strScanSettings_ScanSize, so that
                // array must list the sizes in the same order and must not be longer than the nine
                // items built in InitializeSettings.
                for (intResultCount = 0; intResultCount < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; intResultCount++)
                {
                    comboBoxItem = ((ComboBoxItem)cboScanSize.Items[intResultCount]);
                    strResult = MainWindow.mySelf.m_strScanSettings_ScanSize[intResultCount];
                    // Is long sheet?
                    if (strResult.ToLower().Contains("longsheet"))
                    {
                        comboBoxItem.IsEnabled = true;
                        comboBoxItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else
            {
                for (intResultCount = 0; intResultCount < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; intResultCount++)
                {
                    comboBoxItem = ((ComboBoxItem)cboScanSize.Items[intResultCount]);
                    strResult = MainWindow.mySelf.m_strScanSettings_ScanSize[intResultCount];
                    if (strResult.ToLower().Contains("longsheet"))
                    {
                        comboBoxItem.IsEnabled = false;
                        comboBoxItem.Visibility = System.Windows.Visibility.Hidden;

                        // Moving a hidden long-sheet selection to the automatic size raises
                        // cboScanSize_SelectionChanged.
                        if (cboScanSize.SelectedIndex == intResultCount)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }

        /* Check the Legal page is valid or not */
        private void vSetScanSizeLegal()
        {
            Debug.WriteLine("vSetScanSizeLegal");
            int intResultCount;
            String strResult = null;
            bool bIsEnable = false;
            ComboBoxItem comboBoxItem;

            // Follows the long-sheet pattern, decided by MainWindow.mySelf.bIsLegalCanEnable and
            // matching entries whose label contains "legal".
            bIsEnable = MainWindow.mySelf.bIsLegalCanEnable();

            if (bIsEnable)
            {
                for (intResultCount = 0; intResultCount < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; intResultCount++)
                {
                    comboBoxItem = ((ComboBoxItem)cboScanSize.Items[intResultCount]);
                    strResult = MainWindow.mySelf.m_strScanSettings_ScanSize[intResultCount];
                    // Is legal?
                    if (strResult.ToLower().Contains("legal"))
                    {
                        comboBoxItem.IsEnabled = true;
                        comboBoxItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else
            {
                for (intResultCount = 0; intResultCount < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; intResultCount++)
                {
                    comboBoxItem = ((ComboBoxItem)cboScanSize.Items[intResultCount]);
                    strResult = MainWindow.mySelf.m_strScanSettings_ScanSize[intResultCount];
                    // Is legal?
                    if (strResult.ToLower().Contains("legal"))
                    {
                        comboBoxItem.IsEnabled = false;
                        comboBoxItem.Visibility = System.Windows.Visibility.Hidden;

                        if (cboScanSize.SelectedIndex == intResultCount)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }

        /* Set Dropout advanced */
        private void vSetDropoutAdvanced(bool bEnable)
        {
            // Index 0 (no dropout) always disables and clears the advanced option and stores it as
            // off. Otherwise bEnable may only enable it, never disable it.
            int intCurrentIndex = cboColorDropout.SelectedIndex;

            if(intCurrentIndex == 0)
            {
                chkDropoutAdvanced.IsEnabled = false;
                chkDropoutAdvanced.IsChecked = false;
                MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = 0;
            }
            else
            {
                if(bEnable)
                    chkDropoutAdvanced.IsEnabled = true;
            }
        }

        /* Set filter threshold is enable or not */
        private void vSetFilterThreshold(bool bEnable)
        {
            // Enabling restores the slider from the stored threshold. Disabling sets the slider to
            // 30, and through sliderFilterThreshold_ValueChanged that also becomes the stored
            // threshold. The text box stays hidden in both cases.
            if (bEnable)
            {
                lblFilterThreshold.IsEnabled = true;
                sliderFilterThreshold.IsEnabled = true;
                lblMaximum.IsEnabled = true;
                lblMinimum.IsEnabled = true;
                sliderFilterThreshold.Value = MainWindow.mySelf.m_intImageAdjustment_FilterThreshold;
                txtFilterThreshold.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                lblFilterThreshold.IsEnabled = false;
                sliderFilterThreshold.IsEnabled = false;
                lblMaximum.IsEnabled = false;
                lblMinimum.IsEnabled = false;
                sliderFilterThreshold.Value = 30;
                txtFilterThreshold.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void vSetContrast()
        {
            /* Only Color  and Gray mode could setting contrast */

            int intScanMode = MainWindow.mySelf.m_intScanSettings_ScanMode;
            bool bEnableContrast = false;

            // Contrast follows the same scan-mode rule as descreen. Disabling zeroes the slider,
            // and sliderContrast_ValueChanged then stores 0 and updates the text.
            if (intScanMode == MainWindow.SM_COLOR || intScanMode == MainWindow.SM_GRAY)
            {
                /* mode = Color, Gray */
                bEnableContrast = true;
            }
            else if (intScanMode == MainWindow.SM_MULTICOLOROUTPUT)
            {
                /* Multi Color output mode -> mode = Color + Gray + Lineart */
                /* Check front side mode */
                if (chkFrontSideColor.IsChecked == true)
                    bEnableContrast = true;
                if (chkFrontSideGray.IsChecked == true)
                    bEnableContrast = true;
                if (chkRearSideColor.IsChecked == true)
                    bEnableContrast = true;
                if (chkRearSideGray.IsChecked == true)
                    bEnableContrast = true;
            }

            if (bEnableContrast)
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

        /* Enable mergeimages or not */
        private void vSetMergeImages()
        {
            /* Only accept Duplex mode */
            String str = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            // Merging is offered only for sources whose label contains "duplex". Otherwise the
            // checkbox is cleared and the merge flag stored as 0, while the mode combo keeps its
            // index.
            if (str.ToLower().Contains("duplex"))
            {
                chkMergeImages.IsEnabled = true;
                cboMergeImages.IsEnabled = true;
            }
            else
            {
                chkMergeImages.IsEnabled = false;
                cboMergeImages.IsEnabled = false;
            }

            /* Clear state */
            if (!chkMergeImages.IsEnabled)
            {
                chkMergeImages.IsChecked = false;
                MainWindow.mySelf.m_intScanSettings_MergeImages = 0;
            }
        }

        /* Acceptable blank page removal state */
        private void vCheckBlankPageRemoval()
        {
            // A flatbed source or merging disables blank-page removal and stores 0. Otherwise the
            // box is enabled and keeps its checked state.
            bool bIsEnable = true;

            /* Is Flatbed? disable it */
            String str = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (str.ToLower().Contains("flatbed"))
                bIsEnable = false;

            /* Select merge images??? disable blank page removal */
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1)
                bIsEnable = false;

            if (!bIsEnable)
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

        /* Acceptable image orientation mode */
        private void vCheckDocumentOrientation()
        {
           /* disable Orientation setting while merging images */
           if(MainWindow.mySelf.m_intScanSettings_MergeImages == 1)
           {
               // While merging, the orientation combo is disabled and reset to index 0, which
               // raises cboDocumentOrientation_SelectionChanged and stores 0.
               lblDocumentOrientation.IsEnabled = false;
               cboDocumentOrientation.IsEnabled = false;
               cboDocumentOrientation.SelectedIndex = 0;
           }              
           else
           {
               /* Re-enable */
               lblDocumentOrientation.IsEnabled = true;
               cboDocumentOrientation.IsEnabled = true;
           }
        }

        /* Set punch holes removal state */
        private void vCheckPunchHolesRemoval()
        {
            bool bIsDisable = false;
            int intResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            // && binds before ||, so the rule is (flatbed and above 600 dpi) or exactly SR_100.
            // Example: flatbed at 1200 dpi disables it, an ADF source at SR_100 disables it, and
            // flatbed at 600 dpi leaves it enabled.
            String strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            /* Disable while Flatbed and high resolution, or 100 dpi */
            if (strScanSource.ToLower().Contains("flatbed") && intResolution > 600 || intResolution == MainWindow.SR_100)
                bIsDisable = true;
           
            if (bIsDisable)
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

        /* Disable some Orientation settings */
        private void vSetDocumentOrientation()
        {
            int intCount = 0;
            // At SR_100, every orientation entry whose token contains "textorientation" is hidden
            // and, if selected, replaced by index 0; at other resolutions those entries are shown
            // again. Combo items are indexed by positions in the MainWindow array, so both must
            // match.
            int intResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            if (intResolution == MainWindow.SR_100)
            {
                for (intCount = 0; intCount < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; intCount++)
                {
                    ComboBoxItem comboBoxItem = ((ComboBoxItem)cboDocumentOrientation.Items[intCount]);
                    String str = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[intCount];
                    if (str.ToLower().Contains("textorientation"))
                    {
                        comboBoxItem.IsEnabled = false;
                        comboBoxItem.Visibility = System.Windows.Visibility.Hidden;
                        if (cboDocumentOrientation.SelectedIndex == intCount)
                        {
                            cboDocumentOrientation.SelectedIndex = 0;
                        }
                    }
                }
            }
            else
            {
                for (intCount = 0; intCount < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; intCount++)
                {
                    ComboBoxItem comboBoxItem = ((ComboBoxItem)cboDocumentOrientation.Items[intCount]);
                    String str = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[intCount];
                    if (str.ToLower().Contains("textorientation"))
                    {
                        comboBoxItem.IsEnabled = true;
                        comboBoxItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        private void vCheckThickMedia()
        {
            // A flatbed source clears thick media and stores 0; other sources enable the checkbox
            // without changing its state.
            String strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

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

        #endregion
    }
}
