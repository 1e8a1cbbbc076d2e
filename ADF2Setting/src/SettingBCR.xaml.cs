/*
 * Provides a WPF settings page for scanning to the BusinessCardReader.exe application: destination
 * and file options, scanner options and image adjustments. Every value lives in a field of the
 * shared MainWindow.mySelf object. The constructor localizes all captions, then InitializeSettings
 * copies those fields into the controls, and each event handler afterwards writes one control back
 * to its field. After a write, handlers call the vSet and vCheck methods, which work out from the
 * scan source, scan mode, file type, resolution and merge settings which other controls are
 * enabled, visible or checked, and store 0 in the matching fields when they switch an option off.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using Microsoft.Win32;
using System.IO;

namespace ADF2Setting
{
    public partial class SettingBCR : Page
    {
        // Declare Win32 API function and variables used in settings
        internal string m_strSettingIniFile = string.Empty;
        /// <summary>
        /// False while the constructor runs UpdateLocalizeUI and InitializeSettings, and true
        /// afterwards. cboScanSource_SelectionChanged and cboScanSize_SelectionChanged check it, so
        /// selections made while the controls are first filled neither change the original type nor
        /// force the stored deskew flag to 1.
        /// </summary>
        internal bool bWinLoadFinished = false;
        /// <summary>
        /// Set by InitializeSettings from bIsBusinessCardReaderInstalled. While it is false,
        /// vSetOcrNotInstallWarning and vSetManagerForPDFA show the not-installed warning grid.
        /// </summary>
        internal bool bOcrInitialSucceed = false;
        internal bool bPageManagerInitialSucceed = false;
        /// <summary>
        /// Raw file type entries such as "PDF(*.pdf)", parallel by index to the items of
        /// cboFileType. vSetSearchablePDF, vSetManagerForPDFA, vSetFileCompression and
        /// vSetScanSizeLongSheet read the entry at cboFileType.SelectedIndex, so they match on
        /// these unlocalized strings rather than on the shown text.
        /// </summary>
        internal string[] strFileTypeContent;
        internal string[] strOcrLanguageList;
        // The one resolution the page offers, the items of cboScanResolution.
        private string[] szResolution = {"400"};
        /// <summary>
        /// Created by UpdateLocalizeUI and used by the content-mapping helpers and by
        /// InitializeSettings, so UpdateLocalizeUI has to run before either of them.
        /// </summary>
        Localization local;
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetPrivateProfileInt")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);

        /// <summary>
        /// Builds the page in a fixed order: XAML components, then localized captions (which also
        /// creates local), then control values taken from the host, and only then marks loading as
        /// finished.
        /// </summary>
        public SettingBCR()
        {
            this.InitializeComponent();
            bWinLoadFinished = false;
            Debug.WriteLine("The SettingBCR agrs: " + MainWindow.mySelf.args[0]);
            // The host's setting file path replaces the empty default only when it is non-empty.
            // With an empty path File.Exists returns false, so the message box below is shown and
            // construction still continues.
            if (MainWindow.mySelf.strSettingFile != string.Empty)
                m_strSettingIniFile = MainWindow.mySelf.strSettingFile;

            if (!File.Exists(m_strSettingIniFile))
            {
                Debug.WriteLine(m_strSettingIniFile + " file is not exist");
                System.Windows.MessageBox.Show("settings.ini file is not exist");
            }
            UpdateLocalizeUI();
            InitializeSettings();
            // Routes every paste into txtLongSheetLength through PasteHandler, which cancels any
            // paste that is not made of letters only.
            DataObject.AddPastingHandler(txtLongSheetLength, PasteHandler);          

            Debug.WriteLine("SettingBCR initial");
            bWinLoadFinished = true;
        }
        /// <summary>
        /// Creates the Localization instance and sets each caption, content and tooltip from a
        /// resource key. The front and rear output checkboxes share the strColor, strGray and
        /// strLineart keys, and lblDocumentOrientation and lblRotation both use strRotation.
        /// </summary>
        private void UpdateLocalizeUI()
        {
            local = new Localization();
            itemScanTo.Header = local.GetString("strDestination");
            itemScanSetting.Header = local.GetString("strScanSetting");
            itemImageAdjustment.Header = local.GetString("strImageAdjustment");

            lblApplication.Content = local.GetString("strBCRApplication");
            lblSavePath.Content = local.GetString("strSavePath");
            lblFileType.Content = local.GetString("strFileType");
            lblOCRLanguage.Content = local.GetString("strLanguage");
            lblFileCompression.Content = local.GetString("strFileCompression");
            lblCompressionHigh.Content = local.GetString("strCompressionRatioHigh");
            lblCompressionRatioLow.Content = local.GetString("strCompressionRatioLow");
            lblCompressionRatioMedium.Content = local.GetString("strCompressionRatioMedium");

            btnBrowse.Content = local.GetString("strBrowse");
            btnCustomName.Content = local.GetString("strFileNameSettings");
            chkSearchablePDF.Content = local.GetString("strSearchablePDF");
            chkOpenAfterOCR.Content = local.GetString("strOpenAfterScanSave");
            txtOcrNotInstalled.Text = local.GetString("strBcrHasNotInstalled");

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
        /// Turns a stored setting into an int for a slider value or combo index. Null or empty
        /// gives 0; text that Convert.ToInt32 rejects (not a number, or outside the Int32 range) is
        /// logged and also gives 0; anything above MaxValue is clamped to it. Only the top is
        /// bounded, so "-1" comes back as -1. Examples: "7" with MaxValue 2 gives 2, and "x" gives
        /// 0.
        /// </summary>
        private int iGetValidValue(string strValue, int MaxValue)
        {
            Int32 iValue = 0;
            if (!string.IsNullOrEmpty(strValue))
            {
                try
                {
                    iValue = Convert.ToInt32(strValue);
                }
                catch(Exception e1)
                {
                    Debug.WriteLine(e1.Message);
                    iValue = 0;
                }
            }
            if (iValue > MaxValue)
                iValue = MaxValue;
            return iValue;
        }
        /// <summary>
        /// Maps a source name from the host's list to its localized caption by exact match
        /// (CompareTo returning 0) against Simplex, Duplex and Flatbed. Any other name is returned
        /// unchanged, so the combo still shows text for unknown sources. The two arrays must keep
        /// the same length and order.
        /// </summary>
        private string strGetScanSourceContent(string strContent)
        {
            string[] strInternalNames = { "Simplex", "Duplex", "Flatbed" };
            string[] strExternalNames = { local.GetString("strSimplex"), local.GetString("strDuplex"), local.GetString("strFlatbed") };
            Int32 idx = 0;
            for (idx = 0; idx < strInternalNames.Length; idx++)
            {
                if (0 == strContent.CompareTo(strInternalNames[idx]))
                    return strExternalNames[idx];
            }
            return strContent;
        }
        /// <summary>
        /// Same lookup as strGetScanSourceContent, but for orientation names.
        /// "TextOrientationDetect" maps to the strTextOrientationDetection caption, and unknown
        /// names pass through unchanged.
        /// </summary>
        private string strGetDocumentOrientationContent(string strContent)
        {
            string[] strInternalNames = { "None", "90CW","90CCW","180", "TextOrientationDetect" };
            string[] strExternalNames = { local.GetString("strNone"), local.GetString("strRotation90CW"), local.GetString("strRotation90CCW"), local.GetString("strRotation180"), local.GetString("strTextOrientationDetection") };
            Int32 idx = 0;
            for (idx = 0; idx < strInternalNames.Length; idx++)
            {
                if (0 == strContent.CompareTo(strInternalNames[idx]))
                    return strExternalNames[idx];
            }
            return strContent;
        }
        /// <summary>
        /// Same lookup for original types; the internal name "Text/Photo" maps to the key
        /// strTextPhoto.
        /// </summary>
        private string strGetOriginalTypeContent(string strContent)
        {
            string[] strInternalNames = { "Text", "Photo","Text/Photo" };
            string[] strExternalNames = { local.GetString("strText"), local.GetString("strPhoto"), local.GetString("strTextPhoto") };
            Int32 idx = 0;
            for (idx = 0; idx < strInternalNames.Length; idx++)
            {
                if (0 == strContent.CompareTo(strInternalNames[idx]))
                    return strExternalNames[idx];
            }
            return strContent;
        }
        /// <summary>
        /// Takes the four characters that start at the first '.'. That dot must not be the first
        /// character and must leave room for itself plus three more characters. "JPEG(*.jpg)" has
        /// its dot at index 6 in an 11-character string, and 6 &lt;= 7, so the result is ".jpg". A
        /// string with no dot, or with the dot too near the end, keeps the ".jpg" default.
        /// </summary>
        private string strGetFileTypeExtension(string strFileType)
        {
            string sFileTypenExtension = ".jpg";
            int iSplit = 0;

            iSplit = strFileType.IndexOf('.');
            if (iSplit > 0 && iSplit <= strFileType.Length - 4)
                sFileTypenExtension = strFileType.Substring(iSplit, 4);

            return sFileTypenExtension;
        }
        /// <summary>
        /// Returns ".jpg" whatever file type is selected, so the example name built by
        /// vSetFileSaveName always ends in .jpg.
        /// </summary>
        private string strGetCurrentFileTypeExtension()
        {
            return ".jpg";
        }
        /// <summary>
        /// Copies the host's stored settings into every control, builds the combo lists, restores
        /// the six side-output flags, and runs the vSet and vCheck rules so enabled states match
        /// the loaded values. Selections made here can run the SelectionChanged handlers, which
        /// write back to the host and apply their own rules before the later steps of this method
        /// run.
        /// </summary>
        private void InitializeSettings()
        {
            Int32 i;
            // Separator for the host's space-separated file type list.
            char[] delimiterChars = { ' '};

            // Save scan settings before set
            bool bFrontSideColor = false;
            bool bFrontSideGray = false;
            bool bFrontSideBW = false;
            bool bRearSideColor = false;
            bool bRearSideGray = false;
            bool bRearSideBW = false;

            // The source and mode selections further down reach vSetMultiColorOutput, which
            // overwrites all six side flags. These locals keep the stored values so they can be
            // written back afterwards.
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

            int iSearchablePDF = 0;              // 0 : false   1 : true
            int iOpenAfterOCR = 0;         //default auto 0 : false   1 : true

            // Any nonzero number in the stored string counts as on; a null or empty string leaves
            // the option off.
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_SearchablePDF))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_SearchablePDF) != 0)
                    iSearchablePDF = 1;
            }
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_OpenAfterDone))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_OpenAfterDone) != 0)
                    iOpenAfterOCR = 1;
            }
            // Both text boxes show the host's stored paths as they are. The save path is checked
            // for existence at the end of this method.
            txtApplicationPath.Text = MainWindow.mySelf.m_strScanTo_ApplicationPath;
            txtSavePath.Text = MainWindow.mySelf.m_strScanTo_SavePath;
            Debug.WriteLine("BCR application path " + txtSavePath.Text);
            if (iSearchablePDF == 0)
                chkSearchablePDF.IsChecked = false;
            else
                chkSearchablePDF.IsChecked = true;

            // The compression slider that follows gets the stored ratio through iGetValidValue
            // with a maximum of 2, so a stored "5" shows as 2 and an empty value as 0.
            if (iOpenAfterOCR == 0)
                chkOpenAfterOCR.IsChecked = false;
            else
                chkOpenAfterOCR.IsChecked = true;

            //Compression slider
            sliderCompressionRatio.Value = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileCompression, 2);
            //scan size
            string[] szPageSize = { local.GetString("strSizeAuto") };
            // The scan size list holds a single auto entry. Each item's Tag is chosen by its
            // position (A5B5, longsheet or normal), and vSetScanSizeA5B5, vSetScanSizeLength and
            // vSetStopScanAfterMultiFeed read that Tag. With this one item, index 0 is tagged
            // "normal".
            System.Windows.Controls.ComboBoxItem cmbItem;
            for (i = 0; i < szPageSize.Length; i++)
            {
                cmbItem = new ComboBoxItem();
                if (i >= 2 && i <= 5)
                    cmbItem.Tag = "A5B5";
                else if (i == 8)
                    cmbItem.Tag = "longsheet";
                else
                    cmbItem.Tag = "normal";
                cmbItem.Content = szPageSize[i];
                cmbItem.IsEnabled = true;
                cboScanSize.Items.Add(cmbItem);
            }
            // Selecting index 0 puts deskew into its enabled, checked state. Because
            // bWinLoadFinished is still false, the host's deskew flag is not forced to 1 here, and
            // the stored flag is applied to the checkbox further down.
            cboScanSize.SelectedIndex = 0;

            // The long sheet length is shown as stored, and input is limited to four characters.
            txtLongSheetLength.Text = MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString();
            txtLongSheetLength.MaxLength = 4;

            //file type
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_FileTypeContent))
                strFileTypeContent = MainWindow.mySelf.m_strScanTo_FileTypeContent.Split(delimiterChars);
            else
                strFileTypeContent = new string[] { "JPEG(*.jpg)", "BMP(*.bmp)", "PDF(*.pdf)", "TIFF(*.tif)", "Multi-TIFF(*.tif)" };
            // Each raw entry is shown through local.GetFileType, while strFileTypeContent keeps
            // the raw text so the rules can match on it. With the five default entries the stored
            // index is capped at 4; for example, a stored "9" selects the fifth item.
            for (i = 0; i < strFileTypeContent.Length; i++)
            {
                cmbItem = new ComboBoxItem();
                cmbItem.Content = local.GetFileType(strFileTypeContent[i]);
                cmbItem.IsEnabled = true;
                cboFileType.Items.Add(cmbItem);
            }
            cboFileType.SelectedIndex = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileTypeIdx, (strFileTypeContent.Length-1));

            // The orientation, scan source and original type combos are built from the host's
            // arrays in the same order, so a combo index is also an index into the matching host
            // array. vSetDocumentOrientation and the scan source rules rely on this.
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length ; i++)
            {
                cmbItem = new ComboBoxItem();
                cmbItem.Content = strGetDocumentOrientationContent(MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i]);
                cmbItem.IsEnabled = true;
                cboDocumentOrientation.Items.Add(cmbItem);
            }
            cboDocumentOrientation.SelectedIndex = MainWindow.mySelf.m_intScanSettings_DocumentOrientation;

            // Adds one item per entry of szResolution, shown with a " dpi" suffix, for example
            // "400 dpi".
            for (i = 0; i < szResolution.Length; i++)
            {
                cmbItem = new ComboBoxItem();
                cmbItem.Content = szResolution[i] + " dpi";
                cmbItem.IsEnabled = true;
                cboScanResolution.Items.Add(cmbItem);
            }
            cboScanResolution.SelectedIndex = 0;
            // Its handler has just stored the index of 400 in the host's list, which the save writes.

            //Scan Source
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSource.Length; i++)
            {
                cmbItem = new ComboBoxItem();
                cmbItem.Content = strGetScanSourceContent(MainWindow.mySelf.m_strScanSettings_ScanSource[i]);
                cmbItem.IsEnabled = true;
                cboScanSource.Items.Add(cmbItem);
            }

            // Selecting the stored source runs the scan-source rules (merge, long sheet, legal,
            // multi-feed, multi-color output, descreen, contrast, resolution, blank page, thick
            // media and orientation) against the controls built so far. Because loading is not
            // finished, the original type is left alone.
            cboScanSource.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSource;

            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 0)
                chkMergeImages.IsChecked = false;
            else
                chkMergeImages.IsChecked = true;

            // Merge combo: index 0 is the Yes entry and index 1 the No entry.
            // vSetStopScanAfterMultiFeed blocks the multi-feed stop when merge is checked and
            // index 0 is selected.
            string[] strMergeImages = { local.GetString("strUseProtectiveYes"), local.GetString("strUseProtectiveNo") };
            for (i = 0; i < strMergeImages.Length; i++)
            {
                cmbItem = new ComboBoxItem();
                cmbItem.Content = strMergeImages[i];
                cmbItem.IsEnabled = true;
                cboMergeImages.Items.Add(cmbItem);
            }
            cboMergeImages.SelectedIndex = MainWindow.mySelf.m_intScanSettings_MergeImagesIdx;

            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_OriginalType.Length; i++)
            {
                cmbItem = new ComboBoxItem();
                cmbItem.Content = strGetOriginalTypeContent(MainWindow.mySelf.m_strScanSettings_OriginalType[i]);
                cmbItem.IsEnabled = true;
                cboOriginalType.Items.Add(cmbItem);
            }
            cboOriginalType.SelectedIndex = MainWindow.mySelf.m_intScanSettings_OrigianlType;


            //Scan Image Adjustment
            if (MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled == 0)
                chkDropoutAdvanced.IsChecked = false;
            else
                chkDropoutAdvanced.IsChecked = true;

            // Color dropout choices: index 0 is none, followed by red, green and blue.
            // vSetDropoutAdvanced disables the advanced option at index 0.
            string[] strHighlightedColor = { local.GetString("strNone"), local.GetString("strColorRed"), local.GetString("strColorGreen"), local.GetString("strColorBlue") };
             for (i = 0; i < strHighlightedColor.Length; i++)
            {
                cmbItem = new ComboBoxItem();
                cmbItem.Content = strHighlightedColor[i];
                cmbItem.IsEnabled = true;
                cboColorDropout.Items.Add(cmbItem);
            }
            cboColorDropout.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx;

            // Scan mode items follow the order the MainWindow SM_ constants are compared against
            // in vSetDescreen and vSetContrast. Selecting the stored mode runs
            // vSetMultiColorOutput, which overwrites the side flags, hence the snapshot taken at
            // the start.
            string[] strScanMode = { local.GetString("strColor"), local.GetString("strGray"), local.GetString("strLineart"),local.GetString("strMultiColorOutput") };         
            for (i = 0; i < strScanMode.Length; i++)
            {
                cmbItem = new ComboBoxItem();
                cmbItem.Content = strScanMode[i];
                cmbItem.IsEnabled = true;
                cboScanMode.Items.Add(cmbItem);
            }
            cboScanMode.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanMode;

            // Rotation choices for image adjustment, kept separate from the document orientation
            // combo; only the selected index is stored.
            string[] strImgRotation = { local.GetString("strNone"), local.GetString("strRotation90CW"), local.GetString("strRotation90CCW"), local.GetString("strRotation180") };
 
            for (i = 0; i < strImgRotation.Length; i++)
            {
                cmbItem = new ComboBoxItem();
                cmbItem.Content = strImgRotation[i];
                cmbItem.IsEnabled = true;
                cboRotation.Items.Add(cmbItem);
            }
            cboRotation.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_RotationIdx;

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
            // The alarm option can be used only while stop scanning is checked; an unset (null)
            // check state counts as unchecked.
            chkMultiFeedAlarmOn.IsEnabled = chkStopScanning.IsChecked ?? false;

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

            //date :2015.10.30 Prevent all settings CheckBox is unchecked
            if (bFrontSideColor)
                MainWindow.mySelf.m_intScanSettings_FrontSideColor = 1;
            else
                MainWindow.mySelf.m_intScanSettings_FrontSideColor = 0;

            // As with the front color flag just above, each side flag is written back from the
            // snapshot taken at the start, undoing what vSetMultiColorOutput stored during the
            // source and mode selections.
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

            // The six side checkboxes are then set from the restored flags.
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

            // With the flags and checkboxes in place, these apply the at-least-one-output locking
            // for each side and re-run the dropout, descreen and contrast rules.
            vCheckFrontSideOutput();
            vCheckRearSideOutput();
            //OCR Language list
            if (bIsBusinessCardReaderInstalled())
            {
                // Both branches list the same single auto-detection language. They differ only in
                // bOcrInitialSucceed, which the warning rules read.
                string[] strLanguages = new string[] { local.GetString("strAutoDetection") };
                foreach (string strLang in strLanguages)
                {
                    cmbItem = new ComboBoxItem();
                    cmbItem.Content = strLang;
                    cmbItem.IsEnabled = true;
                    cboOCRLanguage.Items.Add(cmbItem);
                }
                cboOCRLanguage.SelectedIndex = 0;
                txtOCRLanguage.Text =local.GetString("strAutoDetection");
                bOcrInitialSucceed = true;
            }
            else
            {
                string[] strLanguages = new string[] { local.GetString("strAutoDetection") };
                foreach (string strLang in strLanguages)
                {
                    cmbItem = new ComboBoxItem();
                    cmbItem.Content = strLang;
                    cmbItem.IsEnabled = true;
                    cboOCRLanguage.Items.Add(cmbItem);
                }
                cboOCRLanguage.SelectedIndex = 0;
                txtOCRLanguage.Text = local.GetString("strAutoDetection");
                bOcrInitialSucceed = false;

            }
            // Passing true shows the not-installed warning at load whenever the application was
            // not found, regardless of the searchable PDF setting. vSetManagerForPDFA then swaps
            // in the OCR warning text if PDF/A is selected.
            vSetOcrLanguage();
            vSetOcrNotInstallWarning(true);
            vSetManagerForPDFA();

            //Brightness and contrast slider
            sliderBrightness.Value = MainWindow.mySelf.m_intImageAdjustment_Brightness;
            // The text boxes echo the stored integer brightness and contrast.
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

            // Without the ultrasonic sensor flag, the stop option is cleared, disabled and stored
            // as 0. vSetStopScanAfterMultiFeed returns early in that case, so nothing on this page
            // enables it again.
            if (MainWindow.mySelf.bUltrasonicExist == false)
            {
                chkStopScanning.IsChecked = false;
                chkStopScanning.IsEnabled = false;
                chkStopScanning.Foreground = Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = 0;
            }

            //date : 2016/11/1 hide document protection UI
            chkDocumentProtection.Visibility = System.Windows.Visibility.Collapsed;
            //date : 2016/11/2 hide threshold textbox
            txtFilterThreshold.Visibility = System.Windows.Visibility.Collapsed;

            // Final checks: the save path warning, the example file name and the orientation lock
            // for merged images.
            vCheckSavePathExist(txtSavePath.Text);
            vSetFileSaveName();
            vCheckDocumentOrientation();
        }
        /// <summary>
        /// Shows an example output name. It starts with the localized example word and a space.
        /// Next comes either the host's current time string followed by "0001" (when no custom name
        /// is selected) or the custom name followed by "000001". The extension from
        /// strGetCurrentFileTypeExtension ends it. For a custom name "card", the text ends with
        /// "card000001.jpg".
        /// </summary>
        private void vSetFileSaveName()
        {
            string strExample = local.GetString("strExample");
            if (MainWindow.mySelf.m_intScanTo_CustomFilenameSelected == 0)
            {
                txtCustomName.Text = strExample + " " + MainWindow.mySelf.CurrentTimeToString() + "0001" + strGetCurrentFileTypeExtension();
            }
            else
            {
                txtCustomName.Text = strExample + " " + MainWindow.mySelf.m_strScanTo_CustomFilename + "000001" + strGetCurrentFileTypeExtension();
            }
        }
        /// <summary>
        /// Shows the warning grid with the localized invalid-path text when Directory.Exists is
        /// false for the path, which includes an empty path, and hides it otherwise. The stored
        /// path itself is not changed.
        /// </summary>
        private void vCheckSavePathExist(string strPath)
        {
            bool bSavePathExists = false;
            if (Directory.Exists(strPath))
                bSavePathExists = true;
            if (bSavePathExists == false)
            {
                txtSavePathInvalid.Text = local.GetString("strSavePathInvalid");
                gridSavePathWarning.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                gridSavePathWarning.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Reads the default value of the App Paths registry key for BusinessCardReader.exe under
        /// HKEY_LOCAL_MACHINE, which holds the application's path when it is registered. Returns
        /// "None" when the key is absent; that is the marker bIsBusinessCardReaderInstalled tests
        /// for.
        /// </summary>
        private string GetBusinessCardReader2ExePath()
        {
            string exePath = "";

            RegistryKey localMachine = Registry.LocalMachine;
            RegistryKey _reg = localMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\BusinessCardReader.exe");

            if (_reg != null)
            {
                var value = _reg.GetValue("");
                string _exePath = value.ToString();
                exePath = _exePath;
            }
            else
            {
                exePath = "None";
            }

            return exePath;
        }
        /// <summary>
        /// True unless GetBusinessCardReader2ExePath returned the "None" marker. An existing
        /// registry key is enough; the path is not checked on disk.
        /// </summary>
        private bool bIsBusinessCardReaderInstalled()
        {
            bool bInstalled = true;
            string exePath = GetBusinessCardReader2ExePath();
            if (exePath.Equals("None"))
                bInstalled = false;
            return bInstalled;
        }
        /// <summary>
        /// Filters typed input for the long sheet length: any non-digit in e.Text marks the event
        /// handled, which keeps the text out of the box. For digit input, the box's current Text is
        /// parsed and stored in the host. During PreviewTextInput that Text does not yet include
        /// e.Text, and txtLongSheetLength_KeyUp stores the value again once the key is released.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Console.WriteLine("NumberValidationTextBox");
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
            if (!e.Handled)
            {
                Int32 iLongSheetLength = MainWindow.mySelf.m_intScanSettings_LongSheetLength;
                try
                {
                    iLongSheetLength = Convert.ToInt32(txtLongSheetLength.Text);
                }
                catch
                {
                    e.Handled = true;
                }
                finally
                {
                    if (!e.Handled)
                    {
                        MainWindow.mySelf.m_intScanSettings_LongSheetLength = iLongSheetLength;
                        Console.WriteLine("NumberValidationTextBox value is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Parses the whole box after each key release and stores the result as the long sheet
        /// length. Text that does not parse, such as an empty box, is only logged, and the stored
        /// value stays as it was.
        /// </summary>
        private void txtLongSheetLength_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                MainWindow.mySelf.m_intScanSettings_LongSheetLength = Convert.ToInt32(txtLongSheetLength.Text);
                Console.WriteLine("txtLongSheetLength_KeyUp LongSheetLength is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
            }
            catch (Exception e1)
            {
                Debug.WriteLine(e1.Message);
            }
        }
        /// <summary>
        /// True only when the string is one or more ASCII letters: "abc" passes, while "ab1", "a b"
        /// and "" fail.
        /// </summary>
        private Boolean IsAlphabetic(string s)
        {
            Regex regex = new Regex(@"^[a-zA-Z]+$");
            return regex.IsMatch(s);
        }

        /// <summary>
        /// Drops typed text unless it is all letters, so digits, spaces and punctuation never reach
        /// the box.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (IsAlphabetic(e.Text) == false)
                e.Handled = true;
        }

        /// <summary>
        /// Blocks the space key at key-down, in addition to the text filter.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }
        /// <summary>
        /// Accepts a paste only when the clipboard offers a string that IsAlphabetic accepts. A
        /// non-text paste, or content with any non-letter, cancels the paste.
        /// </summary>
        private void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            Console.WriteLine("PasteHandler");
            TextBox textbox = sender as TextBox;

            // Check the contents of the paste buffer
            bool hasCorrectInput = false;
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string input = e.DataObject.GetData(typeof(String)) as string;
                if (IsAlphabetic(input))
                    hasCorrectInput = true;
            }
            // Reject the paste if the contents are not correct
            if (!hasCorrectInput)
                e.CancelCommand();
        }       
        /// <summary>
        /// Opens a WinForms folder picker at the current path. Any result other than Cancel is
        /// taken as a choice: the box and the host's save path get the selected folder, and the
        /// invalid-path warning is checked again.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath = txtSavePath.Text;
            System.Windows.Forms.DialogResult result = dlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                Console.WriteLine("User cancel the save process.");
            }
            else
            {
                string sPath = dlg.SelectedPath;
                txtSavePath.Text = sPath;
                MainWindow.mySelf.m_strScanTo_SavePath = sPath;
                Console.WriteLine("User select the {0}:directory.", sPath);
                vCheckSavePathExist(txtSavePath.Text);
            }
        }
        /// <summary>
        /// Asks for a custom file name, pre-filled with the stored one. On OK, a non-empty answer
        /// replaces the stored name and an empty answer keeps it; either way the example name is
        /// rebuilt. Closing the dialog any other way changes nothing.
        /// </summary>
        private void btnCustomName_Click(object sender, RoutedEventArgs e)
        {
            string strOldFilename = MainWindow.mySelf.m_strScanTo_CustomFilename;
            string strFilenameUsage = local.GetString("strSelectFileNameFormat");
            NameDialog dlg = new NameDialog(strFilenameUsage, strOldFilename);
            if (dlg.ShowDialog() == true)
            {
                if (!string.IsNullOrEmpty(dlg.Answer))
                {
                    MainWindow.mySelf.m_strScanTo_CustomFilename = dlg.Answer.ToString();
                    
                }
                // Respond to user input. 				
                vSetFileSaveName();
            }
        }
        /// <summary>
        /// Stores the new source index and looks up its name in the host's list. After load, a name
        /// containing "flatbed" selects original type 1 and any other name selects 0. All
        /// source-dependent rules are then re-run. vSetMergeImages comes before the blank page,
        /// multi-feed and orientation rules because it may clear the merge flag they read.
        /// vSetMultiColorOutput comes before vSetDescreen and vSetContrast because they read the
        /// side checkboxes it sets.
        /// </summary>
        private void cboScanSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iScanSource = cboScanSource.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanSource = iScanSource;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (bWinLoadFinished)
            {
                if (strScanSource.ToLower().Contains("flatbed"))
                    cboOriginalType.SelectedIndex = 1;
                else
                    cboOriginalType.SelectedIndex = 0;
            }
            Console.WriteLine("change Scan Source {0:G}", iScanSource);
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
        /// Stores the scan mode index, then rebuilds the side outputs first, because the dropout,
        /// descreen and contrast rules read those checkboxes. The compression rule reads
        /// cboScanMode directly.
        /// </summary>
        private void cboScanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iScanMode = cboScanMode.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanMode = iScanMode;
            Console.WriteLine("change Scan Mode {0:G}", iScanMode);
            vSetMultiColorOutput();
            vSetColorDropout();
            vSetFileCompression();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }
        /// <summary>
        /// Index 0, the auto size, turns deskew on and enables it; the stored flag is set to 1 only
        /// after load, so the initial fill does not overwrite it. Any other size turns deskew off,
        /// disables it and stores 0. The size index is then stored, and the length and multi-feed
        /// rules, which read the selected item's Tag, are re-run.
        /// </summary>
        private void cboScanSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iScanSize = cboScanSize.SelectedIndex;
            if(iScanSize == 0)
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
            MainWindow.mySelf.m_intScanSettings_ScanSize = iScanSize;
            Console.WriteLine("change Scan Size {0:G}", iScanSize);
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
        }
        /// <summary>
        /// The combo index selects the dpi string in szResolution, whose position in the host's
        /// resolution list is stored instead of the combo index. If that string is not in the host
        /// list, Array.IndexOf stores -1. The resolution-dependent rules for long sheet, A5/B5
        /// sizes, length, multi-feed, punch holes and orientation follow.
        /// </summary>
        private void cboScanResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iResolution = cboScanResolution.SelectedIndex;
            // Stores the index of the chosen dpi in the host's list, which the save writes.
            MainWindow.mySelf.m_intScanSettings_ScanResolution = Array.IndexOf(MainWindow.mySelf.m_strScanSettings_ScanResolution, szResolution[iResolution]);
            Console.WriteLine("change resolution {0:G}", iResolution);
            vSetScanSizeLongSheet();
            vSetScanSizeA5B5();
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
            vCheckPunchHolesRemoval();
            vSetDocumentOrientation();
        }
        /// <summary>
        /// Stores the orientation index as it is; it lines up with the host's orientation array.
        /// </summary>
        private void cboDocumentOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iDocumentOrientation = cboDocumentOrientation.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_DocumentOrientation = iDocumentOrientation;
            Console.WriteLine("change Document Orientation {0:G}", iDocumentOrientation);
        }
        /// <summary>
        /// Stores the original type index. After load, cboScanSource_SelectionChanged also sets
        /// this combo.
        /// </summary>
        private void cboOriginalType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iOriginalType = cboOriginalType.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_OrigianlType = iOriginalType;
            Console.WriteLine("change Original Type {0:G}", iOriginalType);
        }
        /// <summary>
        /// These checkbox handlers store 1 when checked and 0 when unchecked or indeterminate. `??`
        /// binds tighter than `?:`, so null becomes false before the choice is made.
        /// </summary>
        private void chkDeskew_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_Deskew = chkDeskew.IsChecked ?? false ? 1 : 0;
        }
        private void chkRemoveBlankPage_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_BlankPageRemoval = chkRemoveBlankPage.IsChecked ?? false ? 1 : 0;
        }
        /// <summary>
        /// Stop scanning and the alarm are tied: the alarm checkbox is enabled and checked exactly
        /// when stop scanning is checked, and both host flags follow.
        /// </summary>
        private void chkStopScanning_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = chkStopScanning.IsChecked ?? false ? 1 : 0;
            chkMultiFeedAlarmOn.IsEnabled = chkStopScanning.IsChecked ?? false;
            chkMultiFeedAlarmOn.IsChecked = chkStopScanning.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = chkMultiFeedAlarmOn.IsChecked ?? false ? 1 : 0;
        }
        private void chkMultiFeedAlarmOn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = chkMultiFeedAlarmOn.IsChecked ?? false ? 1 : 0;
        }
        private void chkContinueScan_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage = chkContinueScan.IsChecked ?? false ? 1 : 0;
        }
        private void chkDocumentProtection_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_DocumentProtection = chkDocumentProtection.IsChecked ?? false ? 1 : 0;
        }
        /// <summary>
        /// Thick media affects whether the multi-feed stop is allowed, so that rule is re-run.
        /// </summary>
        private void chkThickMedia_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_ThickMediaMode = chkThickMedia.IsChecked ?? false ? 1 : 0;
            vSetStopScanAfterMultiFeed();
        }
        /// <summary>
        /// Merging changes the long sheet, blank page, multi-feed and orientation rules. The stored
        /// flag is written first because those rules read it from the host.
        /// </summary>
        private void chkMergeImages_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_MergeImages = chkMergeImages.IsChecked ?? false ? 1 : 0;
            vSetScanSizeLongSheet();
            vCheckBlankPageRemoval();
            vSetStopScanAfterMultiFeed();
            vCheckDocumentOrientation();
        }
        /// <summary>
        /// The merge combo index matters to vSetStopScanAfterMultiFeed, which blocks stopping when
        /// merge is on and index 0 is selected.
        /// </summary>
        private void cboMergeImages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iMergeImages = cboMergeImages.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_MergeImagesIdx = iMergeImages;
            Console.WriteLine("change MergeImages Idx {0:G}", iMergeImages);
            vSetStopScanAfterMultiFeed();
        }
        /// <summary>
        /// Keeps at least one front output checked by disabling the last checked one. With only
        /// color checked, the count is 1 and chkFrontSideColor is disabled so it cannot be cleared;
        /// once two or more are checked, all three are enabled again. With none checked, enabled
        /// states are left as they are. The rules that depend on the side outputs are then re-run.
        /// </summary>
        private void vCheckFrontSideOutput()
        {
            int iCheckedCount = 0;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1)
                iCheckedCount++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1)
                iCheckedCount++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1)
                iCheckedCount++;

            if (iCheckedCount > 1)
            {
                chkFrontSideColor.IsEnabled = true;
                chkFrontSideGray.IsEnabled = true;
                chkFrontSideBW.IsEnabled = true;
            }
            else if (iCheckedCount == 1)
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
        /// Each side checkbox stores its state and then re-runs the check for its side.
        /// </summary>
        private void chkFrontSideColor_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = chkFrontSideColor.IsChecked ?? false ? 1 : 0;
            vCheckFrontSideOutput();
        }
        private void chkFrontSideGray_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = chkFrontSideGray.IsChecked ?? false ? 1 : 0;
            vCheckFrontSideOutput();
        }
        private void chkFrontSideBW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = chkFrontSideBW.IsChecked ?? false ? 1 : 0;
            vCheckFrontSideOutput();
        }
        /// <summary>
        /// Rear-side counterpart of vCheckFrontSideOutput, with the same counting rule over the
        /// three rear flags.
        /// </summary>
        private void vCheckRearSideOutput()
        {
            int iCheckedCount = 0;
            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1)
                iCheckedCount++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1)
                iCheckedCount++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1)
                iCheckedCount++;

            if (iCheckedCount > 1)
            {
                chkRearSideColor.IsEnabled = true;
                chkRearSideGray.IsEnabled = true;
                chkRearSideBW.IsEnabled = true;
            }
            else if (iCheckedCount == 1)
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
            MainWindow.mySelf.m_intScanSettings_RearSideColor = chkRearSideColor.IsChecked ?? false ? 1 : 0;
            vCheckRearSideOutput();
        }
        private void chkRearSideGray_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_RearSideGray = chkRearSideGray.IsChecked ?? false ? 1 : 0;
            vCheckRearSideOutput();
        }
        private void chkRearSideBW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_RearSideBW = chkRearSideBW.IsChecked ?? false ? 1 : 0;
            vCheckRearSideOutput();
        }
        /// <summary>
        /// Slider values are cast to int, which drops the fraction toward zero (12.7 gives 12, -3.5
        /// gives -3). The text box echoes the stored integer.
        /// </summary>
        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double sliderValue = sliderBrightness.Value;
            int iVal = (int)sliderValue;
            txtBrightness.Text = iVal.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Brightness = iVal;
        }
        /// <summary>
        /// Works like brightness, for contrast. vSetContrast sets this slider to 0 when contrast
        /// does not apply.
        /// </summary>
        private void sliderContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double sliderValue = sliderContrast.Value;
            int iVal = (int)sliderValue;
            txtContrast.Text = iVal.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Contrast = iVal;
        }
        /// <summary>
        /// Stores the threshold only. vSetFilterThreshold moves this slider either to the stored
        /// value or to 30.
        /// </summary>
        private void sliderFilterThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double sliderValue = sliderFilterThreshold.Value;
            int iVal = (int)sliderValue;
            MainWindow.mySelf.m_intImageAdjustment_FilterThreshold = iVal;
        }
        private void chkUnsharpMask_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_UnsharpMask = chkUnsharpMask.IsChecked ?? false ? 1 : 0;
        }
        private void chkDescreen_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_Descreen = chkDescreen.IsChecked ?? false ? 1 : 0;
        }
        private void chkTextEnhanced_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_TextEnhanced = chkTextEnhanced.IsChecked ?? false ? 1 : 0;
        }
        private void chkPunchHolesRemoval_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval = chkPunchHolesRemoval.IsChecked ?? false ? 1 : 0;
        }
        /// <summary>
        /// Stores the dropout index, then re-checks the advanced option with enabling allowed
        /// (index 0, none, disables and clears it). The threshold controls then follow the advanced
        /// checkbox.
        /// </summary>
        private void cboColorDropout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iMergeImages = cboColorDropout.SelectedIndex;
            MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx = iMergeImages;
            Console.WriteLine("change Color Dropout {0:G}", iMergeImages);
            vSetDropoutAdvanced(true);
            vSetFilterThreshold(chkDropoutAdvanced.IsChecked ?? false);
        }
        private void cboRotation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iMergeImages = cboRotation.SelectedIndex;
            MainWindow.mySelf.m_intImageAdjustment_RotationIdx = iMergeImages;
            Console.WriteLine("change Rotation {0:G}", iMergeImages);
        }
        /// <summary>
        /// Stores "1" or "0", then re-runs rules in an order that matters. vSetFileCompression
        /// reads chkSearchablePDF, vSetSearchablePDF may lock open-after-done on, and the
        /// not-installed warning appears only when searchable PDF is now on.
        /// </summary>
        private void chkSearchablePDF_Click(object sender, RoutedEventArgs e)
        {
            bool bSearchablePDF = chkSearchablePDF.IsChecked ?? false;
            MainWindow.mySelf.m_strScanTo_SearchablePDF = bSearchablePDF ? "1" : "0";
            Debug.WriteLine("chkSearchablePDF_Click : " + MainWindow.mySelf.m_strScanTo_SearchablePDF);
            vSetOcrLanguage();
            vSetFileCompression();
            vSetSearchablePDF();
            vSetOcrNotInstallWarning(bSearchablePDF);
        }
        /// <summary>
        /// Stored as "1" or "0" text, like the searchable PDF flag.
        /// </summary>
        private void chkOpenAfterOCR_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_strScanTo_OpenAfterDone = chkOpenAfterOCR.IsChecked ?? false ? "1" : "0";
            Console.WriteLine("chkOpenAfterOCR_Click : " + MainWindow.mySelf.m_strScanTo_OpenAfterDone);
        }
        /// <summary>
        /// Stores whether the advanced dropout threshold is used, and enables or disables the
        /// threshold controls to match.
        /// </summary>
        private void chkDropoutAdvanced_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = chkDropoutAdvanced.IsChecked ?? false ? 1 : 0;
            vSetFilterThreshold(chkDropoutAdvanced.IsChecked ?? false);
            Console.WriteLine("chkDropoutAdvanced_Click : " + MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled.ToString());         
        }
        /// <summary>
        /// Stores the compression ratio as the string form of the truncated integer value.
        /// </summary>
        private void sliderCompressionRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double sliderValue = sliderCompressionRatio.Value;
            int iVal = (int)sliderValue;
            MainWindow.mySelf.m_strScanTo_FileCompression = iVal.ToString();
            Debug.WriteLine("sliderCompressionRatio_ValueChanged : " + MainWindow.mySelf.m_strScanTo_FileCompression);
        }
        /// <summary>
        /// Stores the displayed text of the selected item, not its index. With no selected item the
        /// null-conditional yields null, and Convert.ToString(null) returns an empty string.
        /// </summary>
        private void cboApplication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iApplication = cboApplication.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_Application = Convert.ToString((cboApplication.SelectedItem as ComboBoxItem)?.Content);
            Console.WriteLine("change Application {0:G}", iApplication);
        }
        /// <summary>
        /// Stores the file type index as a string, hides the OCR warning, then re-applies every
        /// rule tied to the file type. vSetSearchablePDF runs before vSetManagerForPDFA so that the
        /// settings PDF/A forces are applied last; vSetManagerForPDFA shows the warning again when
        /// it applies.
        /// </summary>
        private void cboFileType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iFileType = cboFileType.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_FileTypeIdx = iFileType.ToString();
            Debug.WriteLine("change File Type {0:G}", iFileType);                  
            gridOcrWarning.Visibility = System.Windows.Visibility.Collapsed;
            vSetScanSizeLongSheet();
            vSetSearchablePDF();
            vSetOcrLanguage();
            vSetManagerForPDFA();
            vSetFileCompression();
            vSetFileSaveName();
        }
        /// <summary>
        /// Stores the shown language text; the only entry is the localized auto-detection caption.
        /// </summary>
        private void cboOCRLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iOCRLanguage = cboOCRLanguage.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_OCRLanguage = Convert.ToString((cboOCRLanguage.SelectedItem as ComboBoxItem)?.Content);
            Console.WriteLine("change OCR Language {0:G}", iOCRLanguage);
        }
        /// <summary>
        /// Descreen applies only when some output is color or gray: color or gray mode, or
        /// multi-color mode with any color or gray side checked. Lineart mode, or multi-color with
        /// only lineart sides, disables and clears it and stores 0.
        /// </summary>
        private void vSetDescreen()
        {

            Int32 iScanMode = MainWindow.mySelf.m_intScanSettings_ScanMode;

            //Scan mode 0:color 1:gray 2:lineart 3:multicolor output(combination mode)
            bool bEnable = false;

            if (iScanMode == MainWindow.SM_COLOR || iScanMode == MainWindow.SM_GRAY)
            {
                bEnable = true;
            }
            else if (iScanMode == MainWindow.SM_MULTICOLOROUTPUT)
            {
                if (chkFrontSideColor.IsChecked ?? false)
                    bEnable = true;
                if (chkFrontSideGray.IsChecked ?? false)
                    bEnable = true;
                if (chkRearSideColor.IsChecked ?? false)
                    bEnable = true;
                if (chkRearSideGray.IsChecked ?? false)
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
        /// <summary>
        /// Searchable PDF is offered only for the plain PDF entry. "PDF(*.pdf)" lowercased contains
        /// "pdf(*.pdf)", but "PDF/A(*.pdf)" does not, because "/a" sits between "pdf" and "(". With
        /// searchable PDF stored as on, open-after-done is forced on and locked. Any other type
        /// clears and locks searchable PDF and stores "0".
        /// </summary>
        private void vSetSearchablePDF()
        {
            Debug.WriteLine("vSetSearchablePDF");
            string strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            if (strFileType.ToLower().Contains("pdf(*.pdf)"))
            {
                chkSearchablePDF.IsEnabled = true;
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
        /// PDF/A forces both open-after-done and searchable PDF on and locks them, and shows the
        /// warning with the OCR text when the application was not found. For any other type,
        /// open-after-done is enabled only when the raw type contains "pdf" and searchable PDF is
        /// not stored as "1". So "JPEG(*.jpg)" disables it, and "PDF(*.pdf)" with "0" enables it.
        /// </summary>
        private void vSetManagerForPDFA()
        {
            Debug.WriteLine("vSetManagerForPDFA");
            string strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            if (strFileType.ToLower().Contains("pdf/a(*.pdf)"))
            {
                if( bOcrInitialSucceed == true)
                {
                    gridOcrWarning.Visibility = System.Windows.Visibility.Collapsed;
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
                chkOpenAfterOCR.IsEnabled = strFileType.ToLower().Contains("pdf") && !MainWindow.mySelf.m_strScanTo_SearchablePDF.Equals("1");
            }
        }
        /// <summary>
        /// Enables the language label and combo in every case.
        /// </summary>
        private void vSetOcrLanguage()
        {
            Debug.WriteLine("vSetOcrLanguage");
            lblOCRLanguage.IsEnabled = true;
            cboOCRLanguage.IsEnabled = true;
        }
        /// <summary>
        /// Enables open-after-done for any raw file type containing "pdf" and disables it
        /// otherwise.
        /// </summary>
        private void vSetOpenAfterOCR()
        {
            string strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            if (strFileType.ToLower().Contains("pdf"))
            {
                chkOpenAfterOCR.IsEnabled = true;
            }
            else
            {
                chkOpenAfterOCR.IsEnabled = false;
            }
        }
        /// <summary>
        /// Shows the warning with the not-installed text only when asked to and bOcrInitialSucceed
        /// is false. Otherwise it hides the grid, including any PDF/A warning.
        /// </summary>
        private void vSetOcrNotInstallWarning(bool bDisplay)
        {
            Debug.WriteLine("vSetOcrNotInstallWarning");
            if (bDisplay && bOcrInitialSucceed == false)
            {
                gridOcrWarning.Visibility = System.Windows.Visibility.Visible;
                txtOcrNotInstalled.Text = local.GetString("strBcrHasNotInstalled");
            }
            else
            {
                gridOcrWarning.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Compression applies only when all three hold: color or gray mode, a raw file type
        /// containing "jpg" or "pdf", and searchable PDF explicitly unchecked. An indeterminate
        /// checkbox is not equal to false, so it also disables compression. Gray with "TIFF(*.tif)"
        /// disables the slider and its labels; color with "JPEG(*.jpg)" enables them. Only
        /// IsEnabled changes; the stored ratio is kept.
        /// </summary>
        private void vSetFileCompression()
        {
            Debug.WriteLine("vSetFileCompression");
            bool bEnable = false;
            string strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            if (cboScanMode.SelectedIndex == MainWindow.SM_COLOR || cboScanMode.SelectedIndex == MainWindow.SM_GRAY)
            {
                if ((strFileType.ToLower().Contains("jpg")) || (strFileType.ToLower().Contains("pdf")))
                {
                    if (chkSearchablePDF.IsChecked == false)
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
        }
        /// <summary>
        /// Dropout applies whenever some output is not color: gray or lineart mode, or multi-color
        /// mode with any gray or lineart side checked. Color mode, or multi-color with only color
        /// sides, disables the dropout controls and clears the advanced option and its stored flag.
        /// vSetDropoutAdvanced then disables the advanced option again if the dropout color is
        /// none, and the threshold controls follow.
        /// </summary>
        private void vSetColorDropout()
        {
            bool bSetToColorDropoutDefault = false;
            if (cboScanMode.SelectedIndex == MainWindow.SM_GRAY || cboScanMode.SelectedIndex == MainWindow.SM_LINEART)
                bSetToColorDropoutDefault = true;

            if (cboScanMode.SelectedIndex == MainWindow.SM_MULTICOLOROUTPUT)//multiple
            {
                if (chkFrontSideGray.IsChecked ?? false)
                    bSetToColorDropoutDefault = true;
                if (chkFrontSideBW.IsChecked ?? false)
                    bSetToColorDropoutDefault = true;
                if (chkRearSideGray.IsChecked ?? false)
                    bSetToColorDropoutDefault = true;
                if (chkRearSideBW.IsChecked ?? false)
                    bSetToColorDropoutDefault = true;
            }
            if (bSetToColorDropoutDefault)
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
            vSetFilterThreshold(chkDropoutAdvanced.IsChecked ?? false);
        }
        private void vSetOriginalType()
        {
        }
        /// <summary>
        /// Sets the front color output to the given checked and enabled state and stores it. The
        /// rear color output follows only when the selected source name contains "duplex";
        /// otherwise it is cleared, disabled and stored as 0.
        /// </summary>
        private void vSetColorOutput(bool bCheck, bool bEnable)
        {
            chkFrontSideColor.IsChecked = bCheck;
            chkFrontSideColor.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = bCheck ? 1 : 0;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("duplex"))
            {
                chkRearSideColor.IsChecked = bCheck;
                chkRearSideColor.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideColor = bCheck ? 1 : 0;
            }
            else
            {
                chkRearSideColor.IsChecked = false;
                chkRearSideColor.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideColor = 0;
            }
        }
        /// <summary>
        /// Gray counterpart of vSetColorOutput, with the same duplex rule for the rear side.
        /// </summary>
        private void vSetGrayOutput(bool bCheck, bool bEnable)
        {
            chkFrontSideGray.IsChecked = bCheck;
            chkFrontSideGray.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = bCheck ? 1 : 0;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("duplex"))
            {
                chkRearSideGray.IsChecked = bCheck;
                chkRearSideGray.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideGray = bCheck ? 1 : 0;
            }
            else
            {
                chkRearSideGray.IsChecked = false;
                chkRearSideGray.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideGray = 0;
            }
        }
        /// <summary>
        /// Lineart counterpart of vSetColorOutput, with the same duplex rule for the rear side.
        /// </summary>
        private void vSetLineartOutput(bool bCheck, bool bEnable)
        {
            chkFrontSideBW.IsChecked = bCheck;
            chkFrontSideBW.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = bCheck ? 1 : 0;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("duplex"))
            {
                chkRearSideBW.IsChecked = bCheck;
                chkRearSideBW.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideBW = bCheck ? 1 : 0;
            }
            else
            {
                chkRearSideBW.IsChecked = false;
                chkRearSideBW.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideBW = 0;
            }
        }
        /// <summary>
        /// Multi-color mode sets the multi-page output flag, enables the side grid, and checks and
        /// enables all three front outputs, plus the rear ones for duplex sources. Any other mode
        /// clears the flag, disables the grid and clears all six outputs. Because this overwrites
        /// the stored side flags, InitializeSettings restores them after the selections that call
        /// it.
        /// </summary>
        private void vSetMultiColorOutput()
        {
            // Scan mode 0:color 1:gray 2:lineart 3:multicolor output(combination mode)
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
        /// Decides whether stopping after a multi-feed may be offered; nothing changes when the
        /// ultrasonic sensor flag is false. Stopping is refused for a flatbed source, for merging
        /// with the first merge entry selected, for a size tagged longsheet, and for thick media.
        /// Refusing clears and disables both stop and alarm and stores 0 for each. When allowed,
        /// the stop option is only re-enabled and keeps its checked state.
        /// </summary>
        private void vSetStopScanAfterMultiFeed()
        {

            bool bEnableStopScan = true;
            ComboBoxItem cmbItem = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
            if (MainWindow.mySelf.bUltrasonicExist == false)
                return;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("flatbed"))
            {
                bEnableStopScan = false;
            }
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1 && MainWindow.mySelf.m_intScanSettings_MergeImagesIdx == 0)
            {
                bEnableStopScan = false;
            }
            if (cmbItem.Tag == "longsheet" || MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 1)
            {
                bEnableStopScan = false;
            }
            if (!bEnableStopScan)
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
        /// Whether the length label, unit and box are enabled follows the selected size's longsheet
        /// tag. All three are then collapsed in either case, so the length row stays hidden.
        /// </summary>
        private void vSetScanSizeLength()
        {
            ComboBoxItem cmbItem = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
            if (cmbItem.Tag == "longsheet")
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

            lblLength.Visibility = System.Windows.Visibility.Collapsed;
            lblUnitMM.Visibility = System.Windows.Visibility.Collapsed;
            txtLongSheetLength.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// When the selected dpi equals MainWindow.SR_100, every size tagged A5B5 is disabled and
        /// collapsed, and a selected A5B5 size falls back to index 0. At any other dpi those sizes
        /// are shown and enabled again.
        /// </summary>
        private void vSetScanSizeA5B5()
        {
            int i;
            // cboScanResolution items line up by index with szResolution, whose entries are dpi
            // numbers as strings.
            Int32 iDpi = System.Convert.ToInt32(szResolution[cboScanResolution.SelectedIndex]);

            if (iDpi == MainWindow.SR_100)
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem cmbItem = cboScanSize.Items[i] as ComboBoxItem;
                    if (cmbItem.Tag == "A5B5")
                    {
                        cmbItem.IsEnabled = false;
                        cmbItem.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                ComboBoxItem cmbItemD = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
                if (cmbItemD.Tag == "A5B5")
                    cboScanSize.SelectedIndex = 0;
            }
            else
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem cmbItem = cboScanSize.Items[i] as ComboBoxItem;
                    if (cmbItem.Tag == "A5B5")
                    {
                        cmbItem.IsEnabled = true;
                        cmbItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Hides resolutions above 600 dpi unless the source name contains "flatbed", and moves a
        /// hidden selection back to index 0. Each item's dpi is read from szResolution at the same
        /// index. With the single "400" entry, 400 is not above 600, so the item stays visible for
        /// every source.
        /// </summary>
        private void vSetScanResolution()
        {

            int i, j;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            bool bAllowHighResolution = false;

            if (strScanSource.ToLower().Contains("flatbed"))
            {
                bAllowHighResolution = true;
            }

            for (i = 0; i < cboScanResolution.Items.Count; i++)
            {
                ComboBoxItem cmbItem = cboScanResolution.Items[i] as ComboBoxItem;
                j = System.Convert.ToInt32(szResolution[i]);
                if (j > 600 && !bAllowHighResolution)
                {
                    if (cboScanResolution.SelectedIndex == i)
                        cboScanResolution.SelectedIndex = 0;
                    cmbItem.IsEnabled = false;
                    cmbItem.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    cmbItem.IsEnabled = true;
                    cmbItem.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// The host decides from the raw file type whether long sheet may be used. Items are found
        /// by their displayed, localized text containing "longsheet" (ignoring case), not by Tag.
        /// When long sheet is not allowed, a matching item is hidden and a selection on it falls
        /// back to index 0.
        /// </summary>
        private void vSetScanSizeLongSheet()
        {
            Debug.WriteLine("vSetScanSizeLongSheet");
            Int32 i;
            string strText1 = null;

            if (MainWindow.mySelf.bIsLongSheetCanEnable(strFileTypeContent[cboFileType.SelectedIndex]))
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem cmbItem = cboScanSize.Items[i] as ComboBoxItem;
                    strText1 = cmbItem.Content.ToString();
                    if (strText1.ToLower().Contains("longsheet"))
                    {
                        cmbItem.IsEnabled = true;
                        cmbItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }

            }
            else
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem cmbItem = cboScanSize.Items[i] as ComboBoxItem;
                    strText1 = cmbItem.Content.ToString();
                    if (strText1.ToLower().Contains("longsheet"))
                    {
                        cmbItem.IsEnabled = false;
                        cmbItem.Visibility = System.Windows.Visibility.Collapsed;
                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Same pattern for items whose text contains "legal", asking the host's bIsLegalCanEnable
        /// without a file type.
        /// </summary>
        private void vSetScanSizeLegal()
        {
            Debug.WriteLine("vSetScanSizeLegal");
            Int32 i;
            string strText1 = null;
            if (MainWindow.mySelf.bIsLegalCanEnable())
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem cmbItem = cboScanSize.Items[i] as ComboBoxItem;
                    strText1 = cmbItem.Content.ToString();
                    if (strText1.ToLower().Contains("legal"))
                    {
                        cmbItem.IsEnabled = true;
                        cmbItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }

            }
            else
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem cmbItem = cboScanSize.Items[i] as ComboBoxItem;
                    strText1 = cmbItem.Content.ToString();
                    if (strText1.ToLower().Contains("legal"))
                    {
                        cmbItem.IsEnabled = false;
                        cmbItem.Visibility = System.Windows.Visibility.Collapsed;
                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Dropout index 0 (none) always disables and clears the advanced option and stores 0. For
        /// a real color the option is enabled only when bEnable is true; with false its state is
        /// left alone, because vSetColorDropout has already disabled it in that case.
        /// </summary>
        private void vSetDropoutAdvanced(bool bEnable)
        {
            int iSelectItem = cboColorDropout.SelectedIndex;
            if (iSelectItem == 0)
            {
                //ColorDropout Index 0 : none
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
        /// Turns the threshold slider and its labels on or off. Enabling shows the stored
        /// threshold, and disabling moves the slider to 30. txtFilterThreshold is collapsed either
        /// way.
        /// </summary>
        private void vSetFilterThreshold(bool bEnable)
        {
            if (bEnable)
            {
                lblFilterThreshold.IsEnabled = true;
                sliderFilterThreshold.IsEnabled = true;
                lblMaximum.IsEnabled = true;
                lblMinimum.IsEnabled = true;
                sliderFilterThreshold.Value = MainWindow.mySelf.m_intImageAdjustment_FilterThreshold;        
                txtFilterThreshold.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                lblFilterThreshold.IsEnabled = false;
                sliderFilterThreshold.IsEnabled = false;
                lblMaximum.IsEnabled = false;
                lblMinimum.IsEnabled = false;
                sliderFilterThreshold.Value = 30;
                txtFilterThreshold.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Contrast uses the same rule as vSetDescreen. When contrast does not apply, the slider is
        /// set to 0 and the controls are disabled and greyed.
        /// </summary>
        private void vSetContrast()
        {
            Int32 iScanMode = MainWindow.mySelf.m_intScanSettings_ScanMode;
            //Scan mode 0:color 1:gray 2:lineart 3:multicolor output(combination mode)
            bool bEnable = false;

            if(iScanMode == MainWindow.SM_COLOR || iScanMode == MainWindow.SM_GRAY)
            {
                bEnable = true;
            }
            else if(iScanMode == MainWindow.SM_MULTICOLOROUTPUT)
            {
                if (chkFrontSideColor.IsChecked ?? false)
                    bEnable = true;
                if (chkFrontSideGray.IsChecked ?? false)
                    bEnable = true;
                if (chkRearSideColor.IsChecked ?? false)
                    bEnable = true;
                if (chkRearSideGray.IsChecked ?? false)
                    bEnable = true;
            }

            if(bEnable)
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
        /// Merging is offered only for sources whose name contains "duplex". Otherwise the checkbox
        /// is cleared and the stored flag set to 0, while the merge combo index is kept.
        /// </summary>
        private void vSetMergeImages()
        {            
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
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
            
            if (chkMergeImages.IsEnabled == false)
            {
                chkMergeImages.IsChecked = false;
                MainWindow.mySelf.m_intScanSettings_MergeImages = 0;
            }
        }
        /// <summary>
        /// Blank page removal is refused for a flatbed source or while merging. Refusing clears it
        /// and stores 0; allowing only re-enables it.
        /// </summary>
        private void vCheckBlankPageRemoval()
        {
            bool bEnableBlankPageSettings = true;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strScanSource.ToLower().Contains("flatbed"))
                bEnableBlankPageSettings = false;
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1)
                bEnableBlankPageSettings = false;

            if (!bEnableBlankPageSettings)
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
        /// While merging, orientation is locked to the first entry. Turning merge off re-enables
        /// the combo but keeps index 0 selected.
        /// </summary>
        private void vCheckDocumentOrientation()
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
        /// When bEnablePunchHolesRemoval ends up true, the punch hole option is cleared, disabled
        /// and stored as 0; otherwise it is only re-enabled.
        /// </summary>
        private void vCheckPunchHolesRemoval()
        {
            bool bEnablePunchHolesRemoval = false;

            Int32 iDpi = System.Convert.ToInt32(szResolution[cboScanResolution.SelectedIndex]);
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            // && binds tighter than ||, so the test is (flatbed and above 600 dpi) or dpi equal to
            // MainWindow.SR_100. A flatbed at 400 dpi fails the first part, so only the SR_100
            // comparison can turn the option off there.
            if (strScanSource.ToLower().Contains("flatbed") && iDpi > 600 || iDpi == MainWindow.SR_100)
                bEnablePunchHolesRemoval = true;

            if (bEnablePunchHolesRemoval)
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
        /// At MainWindow.SR_100 dpi, orientation entries whose host name contains
        /// "textorientation", such as "TextOrientationDetect", are hidden, and a selection on one
        /// returns to index 0. At other resolutions they are shown again. Combo items are addressed
        /// by the host array's positions, since InitializeSettings built them from that array.
        /// </summary>
        private void vSetDocumentOrientation()
        {
            int i;
            Int32 iDpi = System.Convert.ToInt32(szResolution[cboScanResolution.SelectedIndex]);

            if (iDpi == MainWindow.SR_100)
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
                {
                    ComboBoxItem cmbItem = cboDocumentOrientation.Items[i] as ComboBoxItem;
                    var value = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    if (value.ToLower().Contains("textorientation"))
                    {
                        cmbItem.IsEnabled = false;
                        cmbItem.Visibility = System.Windows.Visibility.Collapsed;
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
                    ComboBoxItem cmbItem = cboDocumentOrientation.Items[i] as ComboBoxItem;
                    var value = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    if (value.ToLower().Contains("textorientation"))
                    {
                        cmbItem.IsEnabled = true;
                        cmbItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Thick media is cleared, disabled and stored as 0 for a flatbed source, and re-enabled
        /// with its state kept otherwise.
        /// </summary>
        private void vCheckThickMedia()
        {
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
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
