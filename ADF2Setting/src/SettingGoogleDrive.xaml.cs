/*
 * Backs a WPF settings page that shows the scan, save and image-adjustment settings held in fields
 * of MainWindow.mySelf and writes each user change straight back to those fields. The constructor
 * localizes the labels. InitializeSettings then fills each combo box and check box from the shared
 * fields, and a dispatcher callback finally checks that the save folder exists. Event handlers
 * store their control's value and then call a chain of vSet and vCheck rule methods, which enable,
 * disable, uncheck or hide dependent controls and zero the matching shared fields. Many methods
 * index parallel arrays by a combo box's SelectedIndex, so items and arrays must stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Threading;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows.Media;
using System.Runtime.InteropServices;

namespace ADF2Setting
{
    /// <summary>
    /// SettingGoogleDrive.xaml 的互動邏輯
    /// </summary>
    public partial class SettingGoogleDrive : Page
    {
        /// <summary>
        /// Raw file-type strings such as "PDF(*.pdf)", in the same order as the items of
        /// cboFileType. Every method that looks up the current type indexes this array with
        /// cboFileType.SelectedIndex, so it must be filled before those items are added or
        /// selected.
        /// </summary>
        internal string[] strFileTypeContent;
        /// <summary>
        /// OCR language names in the same order as the cboOCRLanguage items;
        /// cboOCRLanguage_SelectionChanged maps the selected index back to a name through this
        /// array.
        /// </summary>
        internal string[] strOcrLanguageList;
        /// <summary>
        /// Created by UpdateLocalizeUI and used for every later text lookup on this page, so
        /// UpdateLocalizeUI has to run before InitializeSettings and before the content-mapping
        /// helpers.
        /// </summary>
        private Localization local;

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileInt")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);

        /// <summary>
        /// Stays empty unless MainWindow.mySelf.strSettingFile is non-empty; the constructor only
        /// checks that this file exists and warns when it does not.
        /// </summary>
        internal string m_strSettingIniFile = string.Empty;
        /// <summary>
        /// False while the constructor runs and true once initialization is done. Handlers read it
        /// to tell setup-time selection changes from user changes; for example
        /// cboScanSource_SelectionChanged resets the original type only after load.
        /// </summary>
        internal bool bWinLoadFinished = false;
        /// <summary>
        /// Set only when OCR.InitSetting succeeds in InitializeSettings. It gates the OCR language
        /// combo and decides whether the OCR-not-installed warning can appear.
        /// </summary>
        internal bool bOcrInitialSucceed = false;
        internal bool bPageManagerInitialSucceed = false;
        internal bool bSyncFolderDetected = false;

        /// <summary>
        /// Order matters here. Localization comes first because InitializeSettings reads local,
        /// then the settings are loaded, then the paste handler is added. bWinLoadFinished turns
        /// true only after every control holds its loaded value.
        /// </summary>
        public SettingGoogleDrive()
        {
            InitializeComponent();
            this.bWinLoadFinished = false;

            // Reads args[0] only for debug output, so MainWindow.mySelf.args must hold at least
            // one element when this page is built.
            System.Diagnostics.Debug.WriteLine("The SettingGoogleDrive agrs: " + MainWindow.mySelf.args[0]);
            if (MainWindow.mySelf.strSettingFile != String.Empty)
                this.m_strSettingIniFile = MainWindow.mySelf.strSettingFile;

            // A missing settings file only logs and shows a message box; File.Exists also returns
            // false for an empty path. Construction still goes on with the values already in
            // MainWindow.mySelf.
            if (!File.Exists(m_strSettingIniFile))
            {
                System.Diagnostics.Debug.WriteLine(m_strSettingIniFile + " file is not exist");
                MessageBox.Show("settings.ini file is not exist");
            }

            UpdateLocalizeUI();

            InitializeSettings();
            // Routes paste operations on txtLongSheetLength through PasteHandler, since pasted
            // text does not pass through the PreviewTextInput filters.
            DataObject.AddPastingHandler(txtLongSheetLength, PasteHandler);

            System.Diagnostics.Debug.WriteLine("SettingGoogleDrive initial");
            this.bWinLoadFinished = true;
            // The save-path check is queued at ContextIdle priority instead of running inline. It
            // therefore runs after the constructor returns and after pending higher-priority
            // dispatcher work, and it uses whatever txtSavePath holds at that moment.
            Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(delegate()
            {
                vCheckSavePathExist(txtSavePath.Text);
            }));
        }

        /// <summary>
        /// Resets the save-path warning to hidden whenever the page loads; vCheckSavePathExist is
        /// the only method that makes it visible again.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            gridSavePathWarning.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Replaces the local field with a new Localization and copies localized strings into the
        /// static labels, check boxes and tab headers by resource key. Combo-box items are not set
        /// here; InitializeSettings builds them later with the same local instance.
        /// </summary>
        private void UpdateLocalizeUI()
        {
            this.local = new Localization();

            itemScanTo.Header = local.GetString("strDestination");
            itemScanSetting.Header = local.GetString("strScanSetting");
            itemImageAdjustment.Header = local.GetString("strImageAdjustment");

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
            txtOcrNotInstalled.Text = this.local.GetString("strOcrHasNotInstalled");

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
            chkFrontSideColor.Content = local.GetString("strColor");
            chkFrontSideGray.Content = local.GetString("strGray");
            chkFrontSideBW.Content = local.GetString("strLineart");
            chkRearSideColor.Content = local.GetString("strColor");
            chkRearSideGray.Content = local.GetString("strGray");
            chkRearSideBW.Content = local.GetString("strLineart");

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

        /// <summary>
        /// Parses strValue as an int and clamps it only from above. Null or empty text gives 0, and
        /// unparsable text is logged and gives 0. Values over MaxValue become MaxValue: "5" with
        /// MaxValue 2 returns 2, while "-3" returns -3 unchanged.
        /// </summary>
        private int iGetValidValue(string strValue, int MaxValue)
        {
            int iRet = 0;
            if (!String.IsNullOrEmpty(strValue))
            {
                try
                {
                    iRet = Convert.ToInt32(strValue);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                    iRet = 0;
                }
            }
            if (iRet > MaxValue)
                iRet = MaxValue;
            return iRet;
        }

        /// <summary>
        /// Maps a stored scan-source token to its localized label through two parallel arrays. For
        /// example, "Duplex" at index 1 of EnString returns the "strDuplex" string at index 1.
        /// Matching uses string.CompareTo, and a token not in the list is returned as is, so it
        /// still shows up in the combo box.
        /// </summary>
        private string strGetScanSourceContent(string strContent)
        {
            string[] EnString = new string[] { "Simplex", "Duplex", "Flatbed" };
            string[] strReturnString = new string[] { local.GetString("strSimplex"), local.GetString("strDuplex"), local.GetString("strFlatbed") };

            for (int i = 0; i < EnString.Length; i++)
            {
                if (0 == strContent.CompareTo(EnString[i]))
                {
                    return strReturnString[i];
                }
            }
            return strContent;
        }

        /// <summary>
        /// Same parallel-array lookup for orientation tokens: "TextOrientationDetect" maps to the
        /// "strTextOrientationDetection" string, and unknown tokens pass through unchanged.
        /// vSetDocumentOrientation later finds that entry by searching the raw token, not this
        /// label.
        /// </summary>
        private string strGetDocumentOrientationContent(string strContent)
        {
            string[] EnString = new string[] { "None", "90CW", "90CCW", "180", "TextOrientationDetect" };
            string[] strReturnString = new string[] { local.GetString("strNone"), local.GetString("strRotation90CW"), local.GetString("strRotation90CCW"), local.GetString("strRotation180"), local.GetString("strTextOrientationDetection") };

            for (int i = 0; i < EnString.Length; i++)
            {
                if (0 == strContent.CompareTo(EnString[i]))
                {
                    return strReturnString[i];
                }
            }
            return strContent;
        }

        /// <summary>
        /// Same parallel-array lookup for original-type tokens; for example "Text/Photo" maps to
        /// the "strTextPhoto" string, and unmatched tokens are returned unchanged.
        /// </summary>
        private string strGetOriginalTypeContent(string strContent)
        {
            string[] EnString = new string[] { "Text", "Photo", "Text/Photo" };
            string[] strReturnString = new string[] { local.GetString("strText"), local.GetString("strPhoto"), local.GetString("strTextPhoto") };

            for (int i = 0; i < EnString.Length; i++)
            {
                if (0 == strContent.CompareTo(EnString[i]))
                {
                    return strReturnString[i];
                }
            }
            return strContent;
        }

        /// <summary>
        /// Takes the first dot plus the three characters after it as the extension. For
        /// "PDF(*.pdf)" the dot is at 5 and the length is 10, so 5 &lt;= 6 and Substring(5, 4)
        /// gives ".pdf". The default ".jpg" is returned when there is no dot, when the dot is the
        /// first character, or when fewer than three characters follow it.
        /// </summary>
        private string strGetFileTypeExtension(string strFileType)
        {
            string strExt = ".jpg";
            int iPos = 0;
            iPos = strFileType.IndexOf('.');
            if ((iPos > 0) && (iPos <= (strFileType.Length - 4)))
                strExt = strFileType.Substring(iPos, 4);
            return strExt;
        }

        /// <summary>
        /// Looks up the raw type string of the selected file-type item. It needs a valid
        /// SelectedIndex and strFileTypeContent aligned with cboFileType.
        /// </summary>
        private string strGetCurrentFileTypeExtension()
        {
            int index = cboFileType.SelectedIndex;
            string strType = strFileTypeContent[index];
            return strGetFileTypeExtension(strType);
        }

        /// <summary>
        /// Loads every control from the MainWindow.mySelf fields. Combo boxes are built from
        /// localized fixed lists or from the MainWindow string arrays. The rule methods then run
        /// once so that enable states match the loaded values. The side-output flags are captured
        /// first because selection changes made during loading can overwrite them.
        /// </summary>
        private void InitializeSettings()
        {
            char[] splitter = { ' ' };
            bool bFrontSideColor = false;
            bool bFrontSideGray = false;
            bool bFrontSideBW = false;
            bool bRearSideColor = false;
            bool bRearSideGray = false;
            bool bRearSideBW = false;
            int iSearchablePdf = 0;
            int iOpenAfterOcr = 0;
            // The six side-output flags are copied into locals before any combo box is filled;
            // they are written back after the check boxes are set further down.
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

            // Any nonzero stored number counts as on, so "2" behaves like "1"; an empty or null
            // string counts as off.
            if (!String.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_SearchablePDF))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_SearchablePDF) != 0)
                    iSearchablePdf = 1;
            }

            if (!String.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_OpenAfterDone))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_OpenAfterDone) != 0)
                    iOpenAfterOcr = 1;
            }

            string strSavePath = MainWindow.mySelf.m_strScanTo_SavePath;
            // bUI4SimpleChinese selects which GeneralUtils helper turns the stored path into the
            // displayed one.
            if (MainWindow.mySelf.bUI4SimpleChinese)
                this.txtSavePath.Text = GeneralUtils.GetWeiYunPath(strSavePath);
            else
                this.txtSavePath.Text = GeneralUtils.GetGoogleDrivePath(strSavePath);
            // The converted path is stored back so that the shared field and the text box agree
            // before any check or save runs.
            MainWindow.mySelf.m_strScanTo_SavePath = txtSavePath.Text;
            if (iSearchablePdf == 0)
                chkSearchablePDF.IsChecked = false;
            else
                chkSearchablePDF.IsChecked = true;
            if (iOpenAfterOcr == 0)
                chkOpenAfterOCR.IsChecked = false;
            else
                chkOpenAfterOCR.IsChecked = true;
            // The compression slider gets the stored value clamped to at most 2 by iGetValidValue;
            // unparsable text becomes 0.
            sliderCompressionRatio.Value = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileCompression, 2);

            // Initial the cboScanSize Item
            string[] strPageSize = { local.GetString("strSizeAuto"), local.GetString("strSizeA4"), local.GetString("strSizeA5"), local.GetString("strSizeA6"), 
                                    local.GetString("strSizeB5"), local.GetString("strSizeB6"), local.GetString("strSizeLetter"), local.GetString("strSizeLegal"), 
                                    local.GetString("strSizeLongSheet") };
            // Item tags drive later rules. Indexes 2 to 5 are tagged "A5B5" and are hidden by
            // vSetScanSizeA5B5. Index 8 is tagged "longsheet" and is tested by vSetScanSizeLength
            // and vSetStopScanAfterMultiFeed. The rest are "normal". Positions must match
            // m_strScanSettings_ScanSize, which vSetScanSizeLongSheet and vSetScanSizeLegal index
            // by the same numbers.
            for (int i = 0; i < strPageSize.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                if ((i >= 2) && (i <= 5))
                    item.Tag = "A5B5";
                else if (i == 8)
                    item.Tag = "longsheet";
                else
                    item.Tag = "normal";
                item.Content = strPageSize[i];
                item.IsEnabled = true;
                this.cboScanSize.Items.Add(item);
            }
            // The stored index is used without a range check; the scan-size rule methods read
            // Items[SelectedIndex] and rely on it naming an existing item.
            this.cboScanSize.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSize;
            // Set Long Sheet Length
            txtLongSheetLength.Text = MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString();
            // Four characters allow long-sheet lengths up to 9999.
            txtLongSheetLength.MaxLength = 4;

            // Initial the cboFileType Item
            if (!String.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_FileTypeContent))
                strFileTypeContent = MainWindow.mySelf.m_strScanTo_FileTypeContent.Split(splitter);
            else
                strFileTypeContent = new string[] { "JPEG(*.jpg)", "BMP(*.bmp)", "PDF(*.pdf)", "TIFF(*.tif)", "Multi-TIFF(*.tif)" };
            // The stored list is split on single spaces, so no type string may contain a space,
            // and two adjacent spaces produce an empty entry. The display text comes from
            // local.GetFileType, while the raw strings stay in strFileTypeContent.
            for (int i = 0; i < strFileTypeContent.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = local.GetFileType(strFileTypeContent[i]);
                item.IsEnabled = true;
                this.cboFileType.Items.Add(item);
            }
            // The stored index is clamped to the last item; for example "7" with five types
            // selects index 4.
            this.cboFileType.SelectedIndex = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileTypeIdx, strFileTypeContent.Length - 1);

            // Initial the cboDocumentOrientation Item
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // Items are added in the order of m_strScanSettings_DocumentOrientation, which
                // keeps cboDocumentOrientation aligned with that array for
                // vSetDocumentOrientation.
                item.Content = strGetDocumentOrientationContent(MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i]);
                item.IsEnabled = true;
                this.cboDocumentOrientation.Items.Add(item);
            }
            this.cboDocumentOrientation.SelectedIndex = MainWindow.mySelf.m_intScanSettings_DocumentOrientation;

            // Initial the cboScanResolution Item
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanResolution.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // Each entry of m_strScanSettings_ScanResolution is shown with a " dpi" suffix.
                // The raw entries must parse as integers, because vSetScanResolution,
                // vSetScanSizeA5B5 and others convert them with Convert.ToInt32.
                item.Content = MainWindow.mySelf.m_strScanSettings_ScanResolution[i] + " dpi";
                item.IsEnabled = true;
                this.cboScanResolution.Items.Add(item);
            }
            this.cboScanResolution.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanResolution;

            // Initial the cboScanSource Item
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSource.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // Labels come from strGetScanSourceContent, while the rule methods keep testing
                // the raw m_strScanSettings_ScanSource entry at the selected index for "flatbed"
                // and "duplex".
                item.Content = strGetScanSourceContent(MainWindow.mySelf.m_strScanSettings_ScanSource[i]);
                item.IsEnabled = true;
                this.cboScanSource.Items.Add(item);
            }
            this.cboScanSource.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSource;

            // Check merge images
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 0)
                this.chkMergeImages.IsChecked = false;
            else
                this.chkMergeImages.IsChecked = true;

            // Two-entry list. vSetStopScanAfterMultiFeed treats index 0 combined with a checked
            // chkMergeImages as the case that rules out the multi-feed stop.
            string[] strMergeImagesList = { local.GetString("strUseProtectiveYes"), local.GetString("strUseProtectiveNo") };
            for (int i = 0; i < strMergeImagesList.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strMergeImagesList[i];
                item.IsEnabled = true;
                this.cboMergeImages.Items.Add(item);
            }
            this.cboMergeImages.SelectedIndex = MainWindow.mySelf.m_intScanSettings_MergeImagesIdx;

            // Initial the cboOriginalType Item
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_OriginalType.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strGetOriginalTypeContent(MainWindow.mySelf.m_strScanSettings_OriginalType[i]);
                item.IsEnabled = true;
                this.cboOriginalType.Items.Add(item);
            }
            this.cboOriginalType.SelectedIndex = MainWindow.mySelf.m_intScanSettings_OrigianlType;

            // Image Adjustment
            if (MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled == 0)
                chkDropoutAdvanced.IsChecked = false;
            else
                chkDropoutAdvanced.IsChecked = true;

            // Initial the cboColorDropoutColor Item
            string[] strColorDropoutColorLst = { local.GetString("strNone"), local.GetString("strColorRed"), local.GetString("strColorGreen"), local.GetString("strColorBlue") };
            // Index 0 is the "strNone" entry; vSetDropoutAdvanced disables the advanced threshold
            // option whenever it is selected.
            for (int i = 0; i < strColorDropoutColorLst.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strColorDropoutColorLst[i];
                item.IsEnabled = true;
                this.cboColorDropout.Items.Add(item);
            }
            this.cboColorDropout.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx;

            // Initial the cboScanMode Item
            string[] strScanModeLst = { local.GetString("strColor"), local.GetString("strGray"), local.GetString("strLineart"), local.GetString("strMultiColorOutput") };
            // The order of these labels must match MainWindow.SM_COLOR, SM_GRAY, SM_LINEART and
            // SM_MULTICOLOROUTPUT, since the rule methods compare both SelectedIndex and
            // m_intScanSettings_ScanMode against those constants.
            for (int i = 0; i < strScanModeLst.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strScanModeLst[i];
                item.IsEnabled = true;
                this.cboScanMode.Items.Add(item);
            }
            this.cboScanMode.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanMode;

            // Fixed four-entry rotation list, independent of
            // m_strScanSettings_DocumentOrientation; its index is stored in
            // m_intImageAdjustment_RotationIdx.
            string[] strRotationLst = { local.GetString("strNone"), local.GetString("strRotation90CW"), local.GetString("strRotation90CCW"), local.GetString("strRotation180") };
            for (int i = 0; i < strRotationLst.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strRotationLst[i];
                item.IsEnabled = true;
                this.cboRotation.Items.Add(item);
            }
            this.cboRotation.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_RotationIdx;

            if (MainWindow.mySelf.m_intScanSettings_Deskew == 0)
                this.chkDeskew.IsChecked = false;
            else
                this.chkDeskew.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_BlankPageRemoval == 0)
                this.chkRemoveBlankPage.IsChecked = false;
            else
                this.chkRemoveBlankPage.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed == 0)
                this.chkStopScanning.IsChecked = false;
            else
                this.chkStopScanning.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn == 0)
                this.chkMultiFeedAlarmOn.IsChecked = false;
            else
                this.chkMultiFeedAlarmOn.IsChecked = true;
            // The alarm check box is usable only while stop-scanning is checked, the same coupling
            // that chkStopScanning_Click keeps later.
            this.chkMultiFeedAlarmOn.IsEnabled = this.chkStopScanning.IsChecked.GetValueOrDefault(false);

            if (MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage == 0)
                this.chkContinueScan.IsChecked = false;
            else
                this.chkContinueScan.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_DocumentProtection == 0)
                this.chkDocumentProtection.IsChecked = false;
            else
                this.chkDocumentProtection.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 0)
                this.chkThickMedia.IsChecked = false;
            else
                this.chkThickMedia.IsChecked = true;

            // Writes the captured flags back so the loaded side outputs override anything set in
            // between, such as vSetMultiColorOutput forcing all six on or off. Values other than 1
            // are normalized to 0 here.
            if (bFrontSideColor) MainWindow.mySelf.m_intScanSettings_FrontSideColor = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideColor = 0;
            if (bFrontSideGray) MainWindow.mySelf.m_intScanSettings_FrontSideGray = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideGray = 0;
            if (bFrontSideBW) MainWindow.mySelf.m_intScanSettings_FrontSideBW = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideBW = 0;
            if (bRearSideColor) MainWindow.mySelf.m_intScanSettings_RearSideColor = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideColor = 0;
            if (bRearSideGray) MainWindow.mySelf.m_intScanSettings_RearSideGray = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideGray = 0;
            if (bRearSideBW) MainWindow.mySelf.m_intScanSettings_RearSideBW = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideBW = 0;

            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 0)
                this.chkFrontSideColor.IsChecked = false;
            else
                this.chkFrontSideColor.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 0)
                this.chkFrontSideGray.IsChecked = false;
            else
                this.chkFrontSideGray.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 0)
                this.chkFrontSideBW.IsChecked = false;
            else
                this.chkFrontSideBW.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 0)
                this.chkRearSideColor.IsChecked = false;
            else
                this.chkRearSideColor.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 0)
                this.chkRearSideGray.IsChecked = false;
            else
                this.chkRearSideGray.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 0)
                this.chkRearSideBW.IsChecked = false;
            else
                this.chkRearSideBW.IsChecked = true;
            // With the check boxes restored, these calls decide which side outputs may still be
            // unchecked and refresh dropout, descreen and contrast.
            vCheckFrontSideOutput();
            vCheckRearSideOutput();

            //Initial the cboOCRLanguage item.
            OCR ocr = new OCR();
            // When OCR setup succeeds, the combo lists its languages and selects the one equal to
            // m_strScanTo_OCRLanguage, or index 0 when none matches. Otherwise a single "English"
            // entry is shown and bOcrInitialSucceed stays false, which keeps the combo disabled.
            if (ocr.InitSetting())
            {
                int iIdx = 0;
                int iSelect = 0;
                string strSavedOcrLang = MainWindow.mySelf.m_strScanTo_OCRLanguage;
                this.strOcrLanguageList = ocr.GetLanguageList();
                foreach (string strItem in this.strOcrLanguageList)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = strItem;
                    item.IsEnabled = true;
                    this.cboOCRLanguage.Items.Add(item);
                    // If the saved name appears more than once, the last match wins because
                    // iSelect is overwritten on each hit.
                    if (strSavedOcrLang.Equals(strItem))
                        iSelect = iIdx;
                    iIdx++;
                }
                this.cboOCRLanguage.SelectedIndex = iSelect;
                bOcrInitialSucceed = true;
            }
            else
            {
                this.strOcrLanguageList = new string[] { "English" };
                foreach (string strItem in this.strOcrLanguageList)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = strItem;
                    item.IsEnabled = true;
                    this.cboOCRLanguage.Items.Add(item);
                }
                this.cboOCRLanguage.SelectedIndex = 0;
            }

            // These must run after the OCR list and the file type exist. vSetOcrLanguage reads
            // bOcrInitialSucceed, the warning uses the loaded searchable flag, and the two PDF
            // rules read the selected file type.
            vSetOcrLanguage();
            vSetOcrNotInstallWarning(iSearchablePdf == 1);
            vSetSearchablePDF();
            vSetManagerForPDFA();

            // The text boxes are set alongside the sliders here; after load, the slider
            // ValueChanged handlers keep them in step.
            sliderBrightness.Value = MainWindow.mySelf.m_intImageAdjustment_Brightness;
            txtBrightness.Text = MainWindow.mySelf.m_intImageAdjustment_Brightness.ToString();
            sliderContrast.Value = MainWindow.mySelf.m_intImageAdjustment_Contrast;
            txtContrast.Text = MainWindow.mySelf.m_intImageAdjustment_Contrast.ToString();
            sliderFilterThreshold.Value = MainWindow.mySelf.m_intImageAdjustment_FilterThreshold;

            if (MainWindow.mySelf.m_intImageAdjustment_UnsharpMask == 0)
                this.chkUnsharpMask.IsChecked = false;
            else
                this.chkUnsharpMask.IsChecked = true;

            if (MainWindow.mySelf.m_intImageAdjustment_Descreen == 0)
                this.chkDescreen.IsChecked = false;
            else
                this.chkDescreen.IsChecked = true;

            if (MainWindow.mySelf.m_intImageAdjustment_TextEnhanced == 0)
                this.chkTextEnhanced.IsChecked = false;
            else
                this.chkTextEnhanced.IsChecked = true;

            if (MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval == 0)
                this.chkPunchHolesRemoval.IsChecked = false;
            else
                this.chkPunchHolesRemoval.IsChecked = true;

            // Without the ultrasonic sensor, the stop-scanning option is forced off, disabled and
            // stored as 0. vSetStopScanAfterMultiFeed returns early in that case, so nothing
            // re-enables it later.
            if (MainWindow.mySelf.bUltrasonicExist == false)
            {
                this.chkStopScanning.IsChecked = false;
                this.chkStopScanning.IsEnabled = false;
                this.chkStopScanning.Foreground = Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = 0;
            }

            // Both controls are always hidden on this page; vSetFilterThreshold also keeps
            // txtFilterThreshold hidden in both of its branches.
            this.chkDocumentProtection.Visibility = Visibility.Hidden;
            this.txtFilterThreshold.Visibility = Visibility.Hidden;

            // The sample name needs a selected file type, so this runs after the file-type combo
            // has been filled.
            vSetFileSaveName();
            vCheckDocumentOrientation();
        }

        /// <summary>
        /// Builds the sample name from the localized "strExample" header and a space. When no
        /// custom name is selected it appends MainWindow.mySelf.CurrentTimeToString() and "0001";
        /// otherwise it appends the custom name and "000001". The extension of the selected file
        /// type comes last.
        /// </summary>
        private void vSetFileSaveName()
        {
            string strHeader = local.GetString("strExample");
            if (MainWindow.mySelf.m_intScanTo_CustomFilenameSelected == 0)
                this.txtCustomName.Text = strHeader + " " + MainWindow.mySelf.CurrentTimeToString() + "0001" + strGetCurrentFileTypeExtension();
            else
                this.txtCustomName.Text = strHeader + " " + MainWindow.mySelf.m_strScanTo_CustomFilename + "000001" + strGetCurrentFileTypeExtension();
        }

        /// <summary>
        /// Shows the warning grid when the folder does not exist and hides it otherwise. The
        /// message is the "strWeiYunNotInstalled" string when bUI4SimpleChinese is set and
        /// "strSavePathInvalid" otherwise. Directory.Exists returns false for an empty path, so an
        /// empty box also shows the warning.
        /// </summary>
        private void vCheckSavePathExist(string strPath)
        {
            bool bPathExist = false;

            if (Directory.Exists(strPath))
                bPathExist = true;

            if (!bPathExist)
            {
                if (MainWindow.mySelf.bUI4SimpleChinese)
                    this.txtSavePathInvalid.Text = this.local.GetString("strWeiYunNotInstalled");
                else
                    this.txtSavePathInvalid.Text = this.local.GetString("strSavePathInvalid");
                this.gridSavePathWarning.Visibility = Visibility.Visible;
            }
            else
            {
                this.gridSavePathWarning.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// PreviewTextInput filter for the long-sheet length that rejects typed text containing any
        /// non-digit. PreviewTextInput runs before the new characters are inserted, so the value
        /// parsed below is the box's text as it stood before the keystroke.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Console.WriteLine("NumberValidationTextBox");
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);

            if (!e.Handled)
            {
                int iLength = MainWindow.mySelf.m_intScanSettings_LongSheetLength;
                // If that earlier text does not parse, for example an empty box, Convert.ToInt32
                // throws and the typed digit is rejected too. Only a successful parse is stored in
                // m_intScanSettings_LongSheetLength.
                try
                {
                    iLength = Convert.ToInt32(txtLongSheetLength.Text);
                }
                catch
                {
                    e.Handled = true;
                }
                finally
                {
                    if (!e.Handled)
                    {
                        MainWindow.mySelf.m_intScanSettings_LongSheetLength = iLength;
                        Console.WriteLine("NumberValidationTextBox value is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Stores the box's text after each key release, which picks up the value including the
        /// latest keystroke. Unparsable text such as an empty box is only logged and leaves the
        /// shared length unchanged.
        /// </summary>
        private void txtLongSheetLength_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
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

        /// <summary>
        /// True only for a non-empty string made entirely of ASCII letters A to Z in either case;
        /// digits, spaces and accented letters fail.
        /// </summary>
        private bool IsAlphabetic(string s)
        {
            Regex regex = new Regex(@"^[a-zA-Z]+$"); //regex that matches allon alphabetic
            return regex.IsMatch(s);
        }

        /// <summary>
        /// Rejects any typed input that is not letters only.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsAlphabetic(e.Text))
                e.Handled = true;
        }

        /// <summary>
        /// Blocks the space key at key-down, alongside the letters-only text filter.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Attached to txtLongSheetLength in the constructor. The paste is cancelled unless the
        /// data holds a string made only of ASCII letters.
        /// </summary>
        private void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            System.Console.WriteLine("PasteHandler");
            TextBox textBox = sender as TextBox;
            bool isText = false;
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string text = e.DataObject.GetData(typeof(String)) as string;
                if (IsAlphabetic(text))
                    isText = true;
            }
            if (!isText)
                e.CancelCommand();
        }

        /// <summary>
        /// Opens a folder picker that starts at the current path. Cancel changes nothing. Any other
        /// result stores the chosen folder in both the text box and m_strScanTo_SavePath, then
        /// re-runs the existence check.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();

            fbd.SelectedPath = this.txtSavePath.Text;

            System.Windows.Forms.DialogResult result = fbd.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                Console.WriteLine("User cancel the save process.");
            }
            else
            {
                string directory = fbd.SelectedPath;
                txtSavePath.Text = directory;
                MainWindow.mySelf.m_strScanTo_SavePath = directory;
                Console.WriteLine("User select the {0}:directory.", directory);
                vCheckSavePathExist(txtSavePath.Text);
            }
        }

        /// <summary>
        /// Asks for a custom file name with NameDialog. An empty answer keeps the previous name,
        /// but the sample name is refreshed either way when the dialog returns true.
        /// </summary>
        private void btnCustomName_Click(object sender, RoutedEventArgs e)
        {
            string strFileName = MainWindow.mySelf.m_strScanTo_CustomFilename;
            string strComment = local.GetString("strSelectFileNameFormat");

            NameDialog inputDialog = new NameDialog(strComment, strFileName);
            if (inputDialog.ShowDialog() == true)
            {
                if (!string.IsNullOrEmpty(inputDialog.Answer))
                {
                    MainWindow.mySelf.m_strScanTo_CustomFilename = inputDialog.Answer.ToString();
                }
                vSetFileSaveName();
            }
        }

        /// <summary>
        /// Stores the new scan source and re-evaluates every rule that depends on it.
        /// vSetMergeImages runs before the blank-page, multi-feed and orientation rules, because it
        /// can turn merging off for non-duplex sources. Those rules then read
        /// m_intScanSettings_MergeImages.
        /// </summary>
        private void cboScanSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboScanSource.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanSource = iIdx;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (bWinLoadFinished)
            {
                // The raw source name is lower-cased before the search, so "Flatbed" matches. A
                // flatbed selects original-type index 1; any other source selects index 0.
                if (strScanSource.ToLower().Contains("flatbed"))
                    this.cboOriginalType.SelectedIndex = 1;
                else
                    this.cboOriginalType.SelectedIndex = 0;
            }

            Console.WriteLine("change Scan Source {0:G}", iIdx);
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

        /// <summary>
        /// Stores the mode and refreshes dependent controls. vSetMultiColorOutput runs first
        /// because it checks or clears the six side-output boxes, which the dropout, descreen and
        /// contrast rules then read.
        /// </summary>
        private void cboScanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboScanMode.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanMode = iIdx;
            Console.WriteLine("change Scan Mode {0:G}", iIdx);
            vSetMultiColorOutput();
            vSetColorDropout();
            vSetFileCompression();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }

        /// <summary>
        /// Deskew is available only for index 0, the automatic size. Choosing it enables and checks
        /// deskew, and stores 1 only after load. Any other size unchecks and disables deskew and
        /// stores 0 at once. During load, InitializeSettings sets the box from
        /// m_intScanSettings_Deskew afterwards.
        /// </summary>
        private void cboScanSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboScanSize.SelectedIndex;
            if (iIdx == 0)
            {
                chkDeskew.IsEnabled = true;
                chkDeskew.IsChecked = true;
                chkDeskew.Foreground = Brushes.Black;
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
            MainWindow.mySelf.m_intScanSettings_ScanSize = iIdx;
            Console.WriteLine("change Scan Size {0:G}", iIdx);
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
        }

        /// <summary>
        /// Stores the resolution index and re-runs the rules that depend on it: long-sheet and
        /// A5/B5 sizes, multi-feed stop, punch-hole removal, and whether the text-orientation entry
        /// is offered.
        /// </summary>
        private void cboScanResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboScanResolution.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanResolution = iIdx;
            Console.WriteLine("change resolution {0:G}", iIdx);
            vSetScanSizeLongSheet();
            vSetScanSizeA5B5();
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
            vCheckPunchHolesRemoval();
            vSetDocumentOrientation();
        }

        private void cboDocumentOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboDocumentOrientation.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_DocumentOrientation = iIdx;
            Console.WriteLine("change Document Orientation {0:G}", iIdx);
        }

        private void cboOriginalType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboOriginalType.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_OrigianlType = iIdx;
            Console.WriteLine("change Original Type {0:G}", iIdx);
        }

        /// <summary>
        /// Each check-box Click handler maps IsChecked to 1 or 0, treating the indeterminate null
        /// state as 0.
        /// </summary>
        private void chkDeskew_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_Deskew = chkDeskew.IsChecked.GetValueOrDefault(false) ? 1 : 0;
        }

        private void chkRemoveBlankPage_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_BlankPageRemoval = chkRemoveBlankPage.IsChecked.GetValueOrDefault(false) ? 1 : 0;
        }

        /// <summary>
        /// Unchecking stop-scanning also unchecks and disables the alarm, and checking it checks
        /// and enables the alarm; both shared fields are updated to match.
        /// </summary>
        private void chkStopScanning_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = chkStopScanning.IsChecked.GetValueOrDefault(false) ? 1 : 0;
            this.chkMultiFeedAlarmOn.IsEnabled = chkStopScanning.IsChecked.GetValueOrDefault(false);
            this.chkMultiFeedAlarmOn.IsChecked = chkStopScanning.IsChecked.GetValueOrDefault(false);
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = chkMultiFeedAlarmOn.IsChecked.GetValueOrDefault(false) ? 1 : 0;
        }

        private void chkMultiFeedAlarmOn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = chkMultiFeedAlarmOn.IsChecked.GetValueOrDefault(false) ? 1 : 0;
        }

        private void chkContinueScan_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage = chkContinueScan.IsChecked.GetValueOrDefault(false) ? 1 : 0;
        }

        private void chkDocumentProtection_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_DocumentProtection = chkDocumentProtection.IsChecked.GetValueOrDefault(false) ? 1 : 0;
        }

        /// <summary>
        /// Thick media mode rules out the multi-feed stop, so that rule is re-run after the flag is
        /// stored.
        /// </summary>
        private void chkThickMedia_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_ThickMediaMode = chkThickMedia.IsChecked.GetValueOrDefault(false) ? 1 : 0;
            vSetStopScanAfterMultiFeed();
        }

        /// <summary>
        /// Merging affects four rules. Long-sheet availability, blank-page removal and the
        /// multi-feed stop are re-evaluated, and document orientation is locked to index 0 while
        /// merging is on.
        /// </summary>
        private void chkMergeImages_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_MergeImages = chkMergeImages.IsChecked.GetValueOrDefault(false) ? 1 : 0;
            vSetScanSizeLongSheet();
            vCheckBlankPageRemoval();
            vSetStopScanAfterMultiFeed();
            vCheckDocumentOrientation();
        }

        /// <summary>
        /// The merge option index matters to vSetStopScanAfterMultiFeed, which rules out the
        /// multi-feed stop when merging is on and index 0 is selected.
        /// </summary>
        private void cboMergeImages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboMergeImages.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_MergeImagesIdx = iIdx;
            Console.WriteLine("change MergeImages Idx {0:G}", iIdx);
            vSetStopScanAfterMultiFeed();
        }

        /// <summary>
        /// Keeps at least one front-side output selected. With two or three outputs on, all three
        /// boxes are enabled. With exactly one on, that box is disabled so it cannot be unchecked;
        /// for example, only Gray on disables chkFrontSideGray. With none on, enable states are
        /// left as they are. The controls that depend on the output mix are then refreshed.
        /// </summary>
        private void vCheckFrontSideOutput()
        {
            int iCount = 0;

            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1) iCount++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1) iCount++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1) iCount++;

            if (iCount > 1)
            {
                chkFrontSideColor.IsEnabled = true;
                chkFrontSideGray.IsEnabled = true;
                chkFrontSideBW.IsEnabled = true;
            }
            else if (iCount == 1)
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
        /// The front and rear click handlers each store one flag and then re-run the matching side
        /// check.
        /// </summary>
        private void chkFrontSideColor_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = chkFrontSideColor.IsChecked.GetValueOrDefault(false) ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void chkFrontSideGray_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = chkFrontSideGray.IsChecked.GetValueOrDefault(false) ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void chkFrontSideBW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = chkFrontSideBW.IsChecked.GetValueOrDefault(false) ? 1 : 0;
            vCheckFrontSideOutput();
        }

        /// <summary>
        /// Rear-side counterpart of vCheckFrontSideOutput, using the same counting rule and the
        /// same follow-up refreshes.
        /// </summary>
        private void vCheckRearSideOutput()
        {
            int iCount = 0;

            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1) iCount++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1) iCount++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1) iCount++;
            if (iCount > 1)
            {
                chkRearSideColor.IsEnabled = true;
                chkRearSideGray.IsEnabled = true;
                chkRearSideBW.IsEnabled = true;
            }
            else if (iCount == 1)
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
            MainWindow.mySelf.m_intScanSettings_RearSideColor = chkRearSideColor.IsChecked.GetValueOrDefault(false) ? 1 : 0;
            vCheckRearSideOutput();
        }

        private void chkRearSideGray_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_RearSideGray = chkRearSideGray.IsChecked.GetValueOrDefault(false) ? 1 : 0;
            vCheckRearSideOutput();
        }

        private void chkRearSideBW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_RearSideBW = chkRearSideBW.IsChecked.GetValueOrDefault(false) ? 1 : 0;
            vCheckRearSideOutput();
        }

        /// <summary>
        /// Slider values are truncated to int (12.9 becomes 12) before being shown and stored.
        /// </summary>
        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double d = sliderBrightness.Value;
            int iCurValue = (int)d;
            txtBrightness.Text = iCurValue.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Brightness = iCurValue;
        }

        private void sliderContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double d = sliderContrast.Value;
            int iCurValue = (int)d;
            txtContrast.Text = iCurValue.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Contrast = iCurValue;
        }

        /// <summary>
        /// The filter threshold has no visible text box; the truncated value is only stored.
        /// vSetFilterThreshold moves this slider to 30 when the threshold is disabled, and this
        /// handler stores whatever value the slider takes.
        /// </summary>
        private void sliderFilterThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double d = sliderFilterThreshold.Value;
            int iCurValue = (int)d;
            MainWindow.mySelf.m_intImageAdjustment_FilterThreshold = iCurValue;
        }

        private void chkUnsharpMask_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_UnsharpMask = chkUnsharpMask.IsChecked.GetValueOrDefault(false) ? 1 : 0;
        }

        private void chkDescreen_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_Descreen = chkDescreen.IsChecked.GetValueOrDefault(false) ? 1 : 0;
        }

        private void chkTextEnhanced_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_TextEnhanced = chkTextEnhanced.IsChecked.GetValueOrDefault(false) ? 1 : 0;
        }

        private void chkPunchHolesRemoval_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval = chkPunchHolesRemoval.IsChecked.GetValueOrDefault(false) ? 1 : 0;
        }

        /// <summary>
        /// A dropout change re-runs the advanced-option rule with enabling allowed, then switches
        /// the threshold slider to follow the advanced check box.
        /// </summary>
        private void cboColorDropout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboColorDropout.SelectedIndex;
            MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx = iIdx;
            Console.WriteLine("change Color Dropout {0:G}", iIdx);
            vSetDropoutAdvanced(true);
            vSetFilterThreshold(this.chkDropoutAdvanced.IsChecked.GetValueOrDefault(false));
        }

        private void cboRotation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboRotation.SelectedIndex;
            MainWindow.mySelf.m_intImageAdjustment_RotationIdx = iIdx;
            Console.WriteLine("change Rotation {0:G}", iIdx);
        }

        /// <summary>
        /// Stored as the string "1" or "0". The OCR language combo, the compression controls, the
        /// open-after option and the OCR warning all depend on this flag, so each is refreshed.
        /// </summary>
        private void chkSearchablePDF_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_strScanTo_SearchablePDF = chkSearchablePDF.IsChecked.GetValueOrDefault(false) ? "1" : "0";
            Debug.WriteLine("chkSearchablePDF_Click : " + MainWindow.mySelf.m_strScanTo_SearchablePDF);
            vSetOcrLanguage();
            vSetFileCompression();
            vSetSearchablePDF();
            vSetOcrNotInstallWarning(chkSearchablePDF.IsChecked.GetValueOrDefault(false));
        }

        private void chkOpenAfterOCR_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_strScanTo_OpenAfterDone = chkOpenAfterOCR.IsChecked.GetValueOrDefault(false) ? "1" : "0";
            Console.WriteLine("chkOpenAfterOCR_Click : " + MainWindow.mySelf.m_strScanTo_OpenAfterDone);
        }

        /// <summary>
        /// Turns the threshold slider on or off together with the stored flag.
        /// </summary>
        private void chkDropoutAdvanced_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = chkDropoutAdvanced.IsChecked.GetValueOrDefault(false) ? 1 : 0;
            vSetFilterThreshold(chkDropoutAdvanced.IsChecked.GetValueOrDefault(false));

            Console.WriteLine("chkDropoutAdvanced_Click : " + MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled.ToString());
        }

        /// <summary>
        /// Stored as a string of the truncated slider value; InitializeSettings reads it back
        /// through iGetValidValue with a maximum of 2.
        /// </summary>
        private void sliderCompressionRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double d = sliderCompressionRatio.Value;
            int iCurValue = (int)d;
            MainWindow.mySelf.m_strScanTo_FileCompression = iCurValue.ToString();
            Debug.WriteLine("sliderCompressionRatio_ValueChanged : " + MainWindow.mySelf.m_strScanTo_FileCompression);
        }

        /// <summary>
        /// Stores the selected item's content as text. With no selection, the null content becomes
        /// an empty string through Convert.ToString.
        /// </summary>
        private void cboApplication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboApplication.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_Application = Convert.ToString((this.cboApplication.SelectedItem as ComboBoxItem)?.Content);
            Console.WriteLine("change Application {0:G}", iIdx);
        }

        /// <summary>
        /// Stores the index as a string and re-runs the file-type rules in an order that matters.
        /// For "PDF/A(*.pdf)", vSetSearchablePDF finds no "pdf(*.pdf)" match and clears searchable
        /// PDF. vSetManagerForPDFA then forces it back on, so vSetOcrLanguage sees the box checked
        /// and vSetFileCompression disables compression. The OCR warning is hidden first, and only
        /// vSetManagerForPDFA can show it again.
        /// </summary>
        private void cboFileType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboFileType.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_FileTypeIdx = iIdx.ToString();
            Debug.WriteLine("change File Type {0:G}", iIdx);

            this.gridOcrWarning.Visibility = Visibility.Hidden;
            vSetScanSizeLongSheet();
            vSetSearchablePDF();
            vSetOpenAfterOCR();
            vSetManagerForPDFA();
            vSetOcrLanguage();
            vSetFileCompression();
            vSetFileSaveName();
        }

        /// <summary>
        /// Maps the index back to a language name through strOcrLanguageList, which holds one entry
        /// per combo item.
        /// </summary>
        private void cboOCRLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIdx = this.cboOCRLanguage.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_OCRLanguage = strOcrLanguageList[iIdx];
            Console.WriteLine("change OCR Language {0:G}", strOcrLanguageList[iIdx]);
        }

        /// <summary>
        /// Descreen is allowed in color or gray mode, or in multi-color output mode when any front
        /// or rear color or gray output is checked; line art alone disables it. Disabling also
        /// unchecks it and stores 0.
        /// </summary>
        private void vSetDescreen()
        {
            int iMode = MainWindow.mySelf.m_intScanSettings_ScanMode;
            bool bEnable = false;
            if ((iMode == MainWindow.SM_COLOR) || (iMode == MainWindow.SM_GRAY))
            {
                bEnable = true;
            }
            else if (iMode == MainWindow.SM_MULTICOLOROUTPUT)
            {
                bool bFrontColor = chkFrontSideColor.IsChecked.GetValueOrDefault(false);
                bool bFrontGray = chkFrontSideGray.IsChecked.GetValueOrDefault(false);
                bool bRearColor = chkRearSideColor.IsChecked.GetValueOrDefault(false);
                bool bRearGray = chkRearSideGray.IsChecked.GetValueOrDefault(false);
                if (bFrontColor) bEnable = true;
                if (bFrontGray) bEnable = true;
                if (bRearColor) bEnable = true;
                if (bRearGray) bEnable = true;
            }
            if (bEnable)
            {
                this.chkDescreen.IsEnabled = true;
            }
            else
            {
                this.chkDescreen.IsEnabled = false;
                this.chkDescreen.IsChecked = false;
                MainWindow.mySelf.m_intImageAdjustment_Descreen = 0;
            }
        }

        /// <summary>
        /// Only a type whose lower-cased text contains "pdf(*.pdf)" allows searchable PDF;
        /// "PDF/A(*.pdf)" does not match and is handled by vSetManagerForPDFA. For a plain PDF with
        /// searchable PDF stored as "1", open-after-done is forced on and locked. For other types,
        /// searchable PDF is unchecked, disabled and stored as "0".
        /// </summary>
        private void vSetSearchablePDF()
        {
            Debug.WriteLine("vSetSearchablePDF");
            string strType = strFileTypeContent[cboFileType.SelectedIndex];

            if (strType.ToLower().Contains("pdf(*.pdf)"))
            {
                this.chkSearchablePDF.IsEnabled = true;
                if (MainWindow.mySelf.m_strScanTo_SearchablePDF.Equals("1"))
                {
                    this.chkOpenAfterOCR.IsChecked = true;
                    this.chkOpenAfterOCR.IsEnabled = false;
                    MainWindow.mySelf.m_strScanTo_OpenAfterDone = "1";
                }
                else
                {
                    this.chkOpenAfterOCR.IsEnabled = true;
                }
            }
            else
            {
                this.chkSearchablePDF.IsChecked = false;
                this.chkSearchablePDF.IsEnabled = false;
                MainWindow.mySelf.m_strScanTo_SearchablePDF = "0";
            }
        }

        /// <summary>
        /// For "PDF/A(*.pdf)", searchable PDF and open-after-done are both forced on, locked and
        /// stored as "1", and the OCR warning shows when OCR setup failed. For other types,
        /// open-after-done is enabled only for PDF types while searchable PDF is not "1".
        /// </summary>
        private void vSetManagerForPDFA()
        {
            Debug.WriteLine("vSetManagerForPDFA");
            string strType = strFileTypeContent[cboFileType.SelectedIndex];

            if (strType.ToLower().Contains("pdf/a(*.pdf)"))
            {
                if (bOcrInitialSucceed)
                {
                    this.gridOcrWarning.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.gridOcrWarning.Visibility = Visibility.Visible;
                    this.txtOcrNotInstalled.Text = this.local.GetString("strOcrHasNotInstalled");
                }
                this.chkOpenAfterOCR.IsChecked = true;
                this.chkOpenAfterOCR.IsEnabled = false;
                MainWindow.mySelf.m_strScanTo_OpenAfterDone = "1";
                this.chkSearchablePDF.IsChecked = true;
                this.chkSearchablePDF.IsEnabled = false;
                MainWindow.mySelf.m_strScanTo_SearchablePDF = "1";
            }
            else
            {
                this.chkOpenAfterOCR.IsEnabled = strType.ToLower().Contains("pdf") && !MainWindow.mySelf.m_strScanTo_SearchablePDF.Equals("1");
            }
        }

        /// <summary>
        /// The OCR language label and combo are enabled only when searchable PDF is checked and OCR
        /// setup succeeded.
        /// </summary>
        private void vSetOcrLanguage()
        {
            Debug.WriteLine("vSetOcrLanguage");
            bool bEnable = chkSearchablePDF.IsChecked.GetValueOrDefault(false);

            if ((bEnable == true) && (bOcrInitialSucceed == true))
            {
                this.lblOCRLanguage.IsEnabled = true;
                this.cboOCRLanguage.IsEnabled = true;
            }
            else
            {
                this.lblOCRLanguage.IsEnabled = false;
                this.cboOCRLanguage.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enables open-after-done for any type whose text contains "pdf", including PDF/A;
        /// vSetManagerForPDFA narrows this when it runs afterwards.
        /// </summary>
        private void vSetOpenAfterOCR()
        {
            string strType = strFileTypeContent[cboFileType.SelectedIndex];

            if (strType.ToLower().Contains("pdf"))
            {
                chkOpenAfterOCR.IsEnabled = true;
            }
            else
            {
                chkOpenAfterOCR.IsEnabled = false;
            }
        }

        /// <summary>
        /// The warning appears only when it is requested and OCR setup failed; every other case
        /// hides it.
        /// </summary>
        private void vSetOcrNotInstallWarning(bool bDisplay)
        {
            Debug.WriteLine("vSetOcrNotInstallWarning");
            if ((bDisplay == true) && (bOcrInitialSucceed == false))
            {
                this.gridOcrWarning.Visibility = Visibility.Visible;
                this.txtOcrNotInstalled.Text = this.local.GetString("strOcrHasNotInstalled");
            }
            else
            {
                this.gridOcrWarning.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Compression is enabled only in color or gray mode, for a type containing "jpg" or "pdf",
        /// with searchable PDF explicitly unchecked. JPEG in gray mode enables it, while TIFF in
        /// color mode or PDF with searchable on disables it. An indeterminate searchable box also
        /// disables it, because only false passes the test.
        /// </summary>
        private void vSetFileCompression()
        {
            Debug.WriteLine("vSetFileCompression");
            bool bEnable = false;
            string strType = strFileTypeContent[cboFileType.SelectedIndex];

            // Reads the combo's SelectedIndex rather than m_intScanSettings_ScanMode;
            // cboScanMode_SelectionChanged keeps the two equal.
            if ((this.cboScanMode.SelectedIndex == MainWindow.SM_COLOR) || (this.cboScanMode.SelectedIndex == MainWindow.SM_GRAY))
            {
                if (strType.ToLower().Contains("jpg") || strType.ToLower().Contains("pdf"))
                {
                    if (chkSearchablePDF.IsChecked == false)
                        bEnable = true;
                }
            }

            if (bEnable)
            {
                this.sliderCompressionRatio.IsEnabled = true;
                this.lblFileCompression.IsEnabled = true;
                this.lblCompressionHigh.IsEnabled = true;
                this.lblCompressionRatioLow.IsEnabled = true;
                this.lblCompressionRatioMedium.IsEnabled = true;
            }
            else
            {
                this.sliderCompressionRatio.IsEnabled = false;
                this.lblFileCompression.IsEnabled = false;
                this.lblCompressionHigh.IsEnabled = false;
                this.lblCompressionRatioLow.IsEnabled = false;
                this.lblCompressionRatioMedium.IsEnabled = false;
            }
        }

        /// <summary>
        /// Color dropout is offered in gray or line-art mode, or in multi-color output mode when
        /// any gray or line-art side is checked; plain color mode disables it. Disabling also
        /// clears the advanced option and its stored flag. The advanced rule and the threshold
        /// slider are then refreshed from the new state.
        /// </summary>
        private void vSetColorDropout()
        {
            bool bFrontSideGray = false;
            bool bFrontSideBW = false;
            bool bRearSideGray = false;
            bool bRearSideBW = false;
            int iScanMode = this.cboScanMode.SelectedIndex;
            if ((iScanMode == MainWindow.SM_GRAY) || (iScanMode == MainWindow.SM_LINEART))
            {
                bFrontSideGray = true;
                bRearSideGray = true;
            }
            else if (iScanMode == MainWindow.SM_MULTICOLOROUTPUT)
            {
                if (chkFrontSideGray.IsChecked.GetValueOrDefault(false))
                    bFrontSideGray = true;
                if (chkFrontSideBW.IsChecked.GetValueOrDefault(false))
                    bFrontSideBW = true;
                if (chkRearSideGray.IsChecked.GetValueOrDefault(false))
                    bRearSideGray = true;
                if (chkRearSideBW.IsChecked.GetValueOrDefault(false))
                    bRearSideBW = true;
            }

            if (bFrontSideGray || bFrontSideBW || bRearSideGray || bRearSideBW)
            {
                this.lblColorDropout.IsEnabled = true;
                this.cboColorDropout.IsEnabled = true;
                this.chkDropoutAdvanced.IsEnabled = true;
            }
            else
            {
                this.lblColorDropout.IsEnabled = false;
                this.cboColorDropout.IsEnabled = false;
                this.chkDropoutAdvanced.IsEnabled = false;
                this.chkDropoutAdvanced.IsChecked = false;
                MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = 0;
            }
            vSetDropoutAdvanced(this.cboColorDropout.IsEnabled);
            vSetFilterThreshold(this.chkDropoutAdvanced.IsChecked.GetValueOrDefault(false));
        }

        private void vSetOriginalType()
        {
        }

        /// <summary>
        /// Sets the front color output. For a source whose raw name contains "duplex", the same
        /// state is mirrored on the rear; any other source forces the rear color output off and
        /// disabled. vSetGrayOutput and vSetLineartOutput follow the same pattern.
        /// </summary>
        private void vSetColorOutput(bool bCheck, bool bEnable)
        {
            this.chkFrontSideColor.IsChecked = bCheck;
            this.chkFrontSideColor.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = bCheck ? 1 : 0;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("duplex"))
            {
                this.chkRearSideColor.IsChecked = bCheck;
                this.chkRearSideColor.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideColor = bCheck ? 1 : 0;
            }
            else
            {
                this.chkRearSideColor.IsChecked = false;
                this.chkRearSideColor.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideColor = 0;
            }
        }

        private void vSetGrayOutput(bool bCheck, bool bEnable)
        {
            this.chkFrontSideGray.IsChecked = bCheck;
            this.chkFrontSideGray.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = bCheck ? 1 : 0;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("duplex"))
            {
                this.chkRearSideGray.IsChecked = bCheck;
                this.chkRearSideGray.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideGray = bCheck ? 1 : 0;
            }
            else
            {
                this.chkRearSideGray.IsChecked = false;
                this.chkRearSideGray.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideGray = 0;
            }
        }

        private void vSetLineartOutput(bool bCheck, bool bEnable)
        {
            this.chkFrontSideBW.IsChecked = bCheck;
            this.chkFrontSideBW.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = bCheck ? 1 : 0;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("duplex"))
            {
                this.chkRearSideBW.IsChecked = bCheck;
                this.chkRearSideBW.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideBW = bCheck ? 1 : 0;
            }
            else
            {
                this.chkRearSideBW.IsChecked = false;
                this.chkRearSideBW.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideBW = 0;
            }
        }

        /// <summary>
        /// In multi-color output mode, MultiPageOutput becomes 1, the output grid is enabled, and
        /// every output is checked and enabled, rear ones only for duplex. Any other mode stores 0,
        /// disables the grid and clears every output.
        /// </summary>
        private void vSetMultiColorOutput()
        {
            if (MainWindow.mySelf.m_intScanSettings_ScanMode == MainWindow.SM_MULTICOLOROUTPUT)
            {
                MainWindow.mySelf.m_intScanSettings_MultiPageOutput = 1;
                this.gridMultiPageOutput.IsEnabled = true;
                vSetColorOutput(true, true);
                vSetGrayOutput(true, true);
                vSetLineartOutput(true, true);
            }
            else
            {
                MainWindow.mySelf.m_intScanSettings_MultiPageOutput = 0;
                this.gridMultiPageOutput.IsEnabled = false;
                vSetColorOutput(false, false);
                vSetGrayOutput(false, false);
                vSetLineartOutput(false, false);
            }
        }

        /// <summary>
        /// Decides whether stop-after-multi-feed may be used; nothing happens without the
        /// ultrasonic sensor. It is ruled out for a flatbed source, when merging is on with merge
        /// option index 0, for the long-sheet size, or in thick media mode. Then both multi-feed
        /// options are unchecked, disabled and stored as 0. Otherwise only stop-scanning is
        /// re-enabled, without restoring its check.
        /// </summary>
        private void vSetStopScanAfterMultiFeed()
        {
            bool enable = true;
            // The selected scan-size item is read before the sensor check, so cboScanSize needs a
            // valid selection even when the method returns early.
            ComboBoxItem cs = this.cboScanSize.Items[this.cboScanSize.SelectedIndex] as ComboBoxItem;
            if (MainWindow.mySelf.bUltrasonicExist == false)
                return;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("flatbed"))
            {
                enable = false;
            }
            if ((MainWindow.mySelf.m_intScanSettings_MergeImages == 1) &&
                (MainWindow.mySelf.m_intScanSettings_MergeImagesIdx == 0))
            {
                enable = false;
            }
            if ((cs.Tag == "longsheet") || (MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 1))
            {
                enable = false;
            }
            if (!enable)
            {
                this.chkMultiFeedAlarmOn.IsChecked = false;
                MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = 0;
                this.chkMultiFeedAlarmOn.IsEnabled = false;
                this.chkStopScanning.IsChecked = false;
                this.chkStopScanning.IsEnabled = false;
                this.chkStopScanning.Foreground = Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = 0;
            }
            else
            {
                this.chkStopScanning.IsEnabled = true;
                this.chkStopScanning.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Enables the length controls only for the "longsheet" size but always hides all three, so
        /// the length stays out of view whichever size is chosen.
        /// </summary>
        private void vSetScanSizeLength()
        {
            ComboBoxItem cs = this.cboScanSize.Items[this.cboScanSize.SelectedIndex] as ComboBoxItem;
            if (cs.Tag == "longsheet")
            {
                this.lblLength.IsEnabled = true;
                this.lblUnitMM.IsEnabled = true;
                this.txtLongSheetLength.IsEnabled = true;
            }
            else
            {
                this.lblLength.IsEnabled = false;
                this.lblUnitMM.IsEnabled = false;
                this.txtLongSheetLength.IsEnabled = false;
            }
            this.lblLength.Visibility = Visibility.Hidden;
            this.lblUnitMM.Visibility = Visibility.Hidden;
            this.txtLongSheetLength.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// At the resolution equal to MainWindow.SR_100, the items tagged "A5B5" (A5, A6, B5, B6)
        /// are hidden and disabled, and a selection on one of them falls back to index 0. Any other
        /// resolution shows them again.
        /// </summary>
        private void vSetScanSizeA5B5()
        {
            int i;

            int iResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[this.cboScanResolution.SelectedIndex]);
            if (iResolution == MainWindow.SR_100)
            {
                for (i = 0; i < this.cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem cItem = this.cboScanSize.Items[i] as ComboBoxItem;
                    if (cItem.Tag == "A5B5")
                    {
                        cItem.IsEnabled = false;
                        cItem.Visibility = Visibility.Hidden;
                    }
                }
                ComboBoxItem cs = this.cboScanSize.Items[this.cboScanSize.SelectedIndex] as ComboBoxItem;
                if (cs.Tag == "A5B5")
                    this.cboScanSize.SelectedIndex = 0;
            }
            else
            {
                for (i = 0; i < this.cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem cItem = this.cboScanSize.Items[i] as ComboBoxItem;
                    if (cItem.Tag == "A5B5")
                    {
                        cItem.IsEnabled = true;
                        cItem.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Resolutions above 600 are offered only for a source whose raw name contains "flatbed".
        /// For other sources those items are hidden, and if one was selected the combo first falls
        /// back to index 0.
        /// </summary>
        private void vSetScanResolution()
        {
            int i;
            int iResolution;
            bool bFlatbed = false;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("flatbed"))
            {
                bFlatbed = true;
            }
            for (i = 0; i < this.cboScanResolution.Items.Count; i++)
            {
                ComboBoxItem cItem = this.cboScanResolution.Items[i] as ComboBoxItem;
                iResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[i]);
                // For entries 300, 600 and 1200 with a duplex source, 1200 is hidden while 600
                // stays, because the test is strictly greater than 600.
                if ((iResolution > 600) && (!bFlatbed))
                {
                    if (this.cboScanResolution.SelectedIndex == i)
                        this.cboScanResolution.SelectedIndex = 0;
                    cItem.IsEnabled = false;
                    cItem.Visibility = Visibility.Hidden;
                }
                else
                {
                    cItem.IsEnabled = true;
                    cItem.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Shows or hides the scan-size entries whose raw name contains "longsheet", depending on
        /// MainWindow.mySelf.bIsLongSheetCanEnable for the selected file type; a hidden entry that
        /// was selected falls back to index 0. It indexes cboScanSize.Items by position in
        /// m_strScanSettings_ScanSize, so that array must list sizes in the combo's order and be no
        /// longer than it.
        /// </summary>
        private void vSetScanSizeLongSheet()
        {
            Debug.WriteLine("vSetScanSizeLongSheet");
            int i;
            string sz = null;
            if (MainWindow.mySelf.bIsLongSheetCanEnable(strFileTypeContent[cboFileType.SelectedIndex]) == true)
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cs = this.cboScanSize.Items[i] as ComboBoxItem;
                    sz = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (sz.ToLower().Contains("longsheet"))
                    {
                        cs.IsEnabled = true;
                        cs.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cs = this.cboScanSize.Items[i] as ComboBoxItem;
                    sz = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (sz.ToLower().Contains("longsheet"))
                    {
                        cs.IsEnabled = false;
                        cs.Visibility = Visibility.Hidden;
                        if (this.cboScanSize.SelectedIndex == i)
                            this.cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as vSetScanSizeLongSheet for entries whose raw name contains "legal",
        /// controlled by bIsLegalCanEnable, with the same fallback to index 0 and the same
        /// alignment requirement.
        /// </summary>
        private void vSetScanSizeLegal()
        {
            Debug.WriteLine("vSetScanSizeLegal");
            int i;
            string sz = null;
            if (MainWindow.mySelf.bIsLegalCanEnable() == true)
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cs = this.cboScanSize.Items[i] as ComboBoxItem;
                    sz = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (sz.ToLower().Contains("legal"))
                    {
                        cs.IsEnabled = true;
                        cs.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cs = this.cboScanSize.Items[i] as ComboBoxItem;
                    sz = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (sz.ToLower().Contains("legal"))
                    {
                        cs.IsEnabled = false;
                        cs.Visibility = Visibility.Hidden;
                        if (this.cboScanSize.SelectedIndex == i)
                            this.cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// With dropout index 0 selected, the advanced option is disabled and unchecked, and its
        /// flag is stored as 0. For any other dropout it is enabled only when bEnable is true; a
        /// false bEnable leaves its current state untouched.
        /// </summary>
        private void vSetDropoutAdvanced(bool bEnable)
        {
            int iSelectedIndex = this.cboColorDropout.SelectedIndex;

            if (iSelectedIndex == 0)
            {
                this.chkDropoutAdvanced.IsEnabled = false;
                this.chkDropoutAdvanced.IsChecked = false;
                MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = 0;
            }
            else
            {
                if (bEnable)
                    this.chkDropoutAdvanced.IsEnabled = true;
            }
        }

        /// <summary>
        /// Enables or disables the threshold label, the slider and the range labels together. When
        /// enabled, the slider is restored from m_intImageAdjustment_FilterThreshold; when
        /// disabled, it is set to 30.
        /// </summary>
        private void vSetFilterThreshold(bool bEnable)
        {
            if (bEnable)
            {
                this.lblFilterThreshold.IsEnabled = true;
                this.sliderFilterThreshold.IsEnabled = true;
                this.lblMaximum.IsEnabled = true;
                this.lblMinimum.IsEnabled = true;
                sliderFilterThreshold.Value = MainWindow.mySelf.m_intImageAdjustment_FilterThreshold;
                this.txtFilterThreshold.Visibility = Visibility.Hidden;
            }
            else
            {
                this.lblFilterThreshold.IsEnabled = false;
                this.sliderFilterThreshold.IsEnabled = false;
                this.lblMaximum.IsEnabled = false;
                this.lblMinimum.IsEnabled = false;
                sliderFilterThreshold.Value = 30;
                this.txtFilterThreshold.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Contrast follows the same test as vSetDescreen. When disabled, the slider is set to 0
        /// before it is disabled, so sliderContrast_ValueChanged, if it runs, shows and stores 0.
        /// </summary>
        private void vSetContrast()
        {
            int iMode = MainWindow.mySelf.m_intScanSettings_ScanMode;
            bool bEnable = false;
            if ((iMode == MainWindow.SM_COLOR) || (iMode == MainWindow.SM_GRAY))
            {
                bEnable = true;
            }
            else if (iMode == MainWindow.SM_MULTICOLOROUTPUT)
            {
                bool bFrontColor = chkFrontSideColor.IsChecked.GetValueOrDefault(false);
                bool bFrontGray = chkFrontSideGray.IsChecked.GetValueOrDefault(false);
                bool bRearColor = chkRearSideColor.IsChecked.GetValueOrDefault(false);
                bool bRearGray = chkRearSideGray.IsChecked.GetValueOrDefault(false);
                if (bFrontColor) bEnable = true;
                if (bFrontGray) bEnable = true;
                if (bRearColor) bEnable = true;
                if (bRearGray) bEnable = true;
            }
            if (bEnable)
            {
                this.lblContrast.IsEnabled = true;
                this.sliderContrast.IsEnabled = true;
                this.txtContrast.IsEnabled = true;
                this.txtContrast.Foreground = Brushes.Black;
            }
            else
            {
                this.lblContrast.IsEnabled = false;
                this.sliderContrast.Value = 0;
                this.sliderContrast.IsEnabled = false;
                this.txtContrast.IsEnabled = false;
                this.txtContrast.Foreground = Brushes.Gray;
            }
        }

        /// <summary>
        /// Merging is allowed only for a source whose raw name contains "duplex". Otherwise it is
        /// disabled, unchecked and stored as 0, while m_intScanSettings_MergeImagesIdx keeps its
        /// value.
        /// </summary>
        private void vSetMergeImages()
        {
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("duplex"))
            {
                this.chkMergeImages.IsEnabled = true;
                this.cboMergeImages.IsEnabled = true;
            }
            else
            {
                this.chkMergeImages.IsEnabled = false;
                this.cboMergeImages.IsEnabled = false;
            }
            if (!this.chkMergeImages.IsEnabled)
            {
                this.chkMergeImages.IsChecked = false;
                MainWindow.mySelf.m_intScanSettings_MergeImages = 0;
            }
        }

        /// <summary>
        /// Blank-page removal is ruled out for a flatbed source or while merging is on; it is then
        /// unchecked, disabled, greyed and stored as 0. Otherwise it is re-enabled without changing
        /// its check state.
        /// </summary>
        private void vCheckBlankPageRemoval()
        {
            bool bEnable = true;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("flatbed"))
                bEnable = false;
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1)
                bEnable = false;

            if (!bEnable)
            {
                this.chkRemoveBlankPage.IsChecked = false;
                this.chkRemoveBlankPage.IsEnabled = false;
                this.chkRemoveBlankPage.Foreground = Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_BlankPageRemoval = 0;
            }
            else
            {
                this.chkRemoveBlankPage.IsEnabled = true;
                this.chkRemoveBlankPage.Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// While merging is on, the orientation combo is disabled and reset to index 0. Turning
        /// merging off re-enables the combo but leaves index 0 selected.
        /// </summary>
        private void vCheckDocumentOrientation()
        {
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1)
            {
                this.lblDocumentOrientation.IsEnabled = false;
                this.cboDocumentOrientation.IsEnabled = false;
                this.cboDocumentOrientation.SelectedIndex = 0;
            }
            else
            {
                this.lblDocumentOrientation.IsEnabled = true;
                this.cboDocumentOrientation.IsEnabled = true;
            }
        }

        /// <summary>
        /// Punch-hole removal is disabled, unchecked and stored as 0 for a flatbed source above 600
        /// dpi, or at the resolution equal to MainWindow.SR_100. For example, a flatbed at 1200
        /// disables it. The resolution comes from the combo's selected index, not the shared field.
        /// </summary>
        private void vCheckPunchHolesRemoval()
        {
            bool bEnable = false;
            int iResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[this.cboScanResolution.SelectedIndex]);
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if ((strScanSource.ToLower().Contains("flatbed")) && (iResolution > 600))
                bEnable = true;
            if (iResolution == MainWindow.SR_100)
                bEnable = true;

            if (bEnable)
            {
                this.chkPunchHolesRemoval.IsChecked = false;
                this.chkPunchHolesRemoval.IsEnabled = false;
                MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval = 0;
            }
            else
            {
                this.chkPunchHolesRemoval.IsEnabled = true;
            }
        }

        /// <summary>
        /// At the resolution equal to MainWindow.SR_100, orientation entries whose raw token
        /// contains "textorientation" are hidden and disabled, falling back to index 0 if selected;
        /// other resolutions show them again. This relies on cboDocumentOrientation items being
        /// built in the order of m_strScanSettings_DocumentOrientation.
        /// </summary>
        private void vSetDocumentOrientation()
        {
            int i;
            int iResolution = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[this.cboScanResolution.SelectedIndex]);
            if (iResolution == MainWindow.SR_100)
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
                {
                    ComboBoxItem cs = this.cboDocumentOrientation.Items[i] as ComboBoxItem;
                    string strItem = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    if (strItem.ToLower().Contains("textorientation"))
                    {
                        cs.IsEnabled = false;
                        cs.Visibility = Visibility.Hidden;
                        if (this.cboDocumentOrientation.SelectedIndex == i)
                        {
                            this.cboDocumentOrientation.SelectedIndex = 0;
                        }
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
                {
                    ComboBoxItem cs = this.cboDocumentOrientation.Items[i] as ComboBoxItem;
                    string strItem = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    if (strItem.ToLower().Contains("textorientation"))
                    {
                        cs.IsEnabled = true;
                        cs.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Thick media mode is unavailable for a flatbed source, where it is unchecked and stored
        /// as 0; other sources re-enable it without changing its check state.
        /// </summary>
        private void vCheckThickMedia()
        {
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("flatbed"))
            {
                this.chkThickMedia.IsChecked = false;
                this.chkThickMedia.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_ThickMediaMode = 0;
            }
            else
            {
                this.chkThickMedia.IsEnabled = true;
            }
        }
    }
}
