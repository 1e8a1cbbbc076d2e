/*
 * Backs a WPF settings page for a document scanner. It loads saved scan-to, scan and
 * image-adjustment values from the shared MainWindow.mySelf instance into localized controls,
 * writes user changes straight back to those shared fields, and keeps dependent controls enabled,
 * hidden or reset as choices change. The constructor checks the settings file, applies captions,
 * then runs InitializeSettings with bWinLoadFinished false so handlers fired while the controls
 * fill can tell startup from user edits. Most handlers store the new value, and many then call
 * vSet/vCheck helpers that recompute one control's availability from shared state, often clearing
 * a setting to 0 when it becomes unavailable. Combo boxes are index-aligned with string arrays,
 * and helpers match them by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Diagnostics;

namespace ADF2Setting
{
    /// <summary>
    /// Interaction logic for SettingFolder.xaml
    /// </summary>
    public partial class SettingFolder : Page
    {
        /// <summary>
        /// Raw file-type entries such as "JPEG(*.jpg)", index-aligned with the cboFileType items.
        /// Helpers look up the entry at cboFileType.SelectedIndex and test it with lower-case
        /// substring matches. The raw text, not the localized caption, decides PDF handling and the
        /// extension.
        /// </summary>
        internal string[] strFileTypeContent;
        /// <summary>
        /// OCR language names index-aligned with the cboOCRLanguage items.
        /// cboOCRLanguage_SelectionChanged reads the chosen name from here, so the list and the
        /// combo must be filled together.
        /// </summary>
        internal string[] strOcrLanguageList;
        /// <summary>
        /// Created in UpdateLocalizeUI. Every caption lookup needs it, including those in
        /// InitializeSettings and the strGet...Content helpers, so UpdateLocalizeUI has to run
        /// before any of them.
        /// </summary>
        private Localization local;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);
        
        /// <summary>
        /// Path of the settings file. It is replaced by MainWindow.mySelf.strSettingFile when that
        /// value is non-empty, and this class only checks it for existence.
        /// </summary>
        internal string m_strSettingIniFile = string.Empty;
        /// <summary>
        /// False while the constructor fills the controls, true afterwards. Handlers use it to skip
        /// side effects that should only follow a user's change, such as forcing an original type
        /// on a source change or writing deskew on a size change.
        /// </summary>
        internal bool bWinLoadFinished = false;
        /// <summary>
        /// Set only when OCR.InitSetting succeeds. It gates the OCR language combo and decides
        /// whether the OCR-not-installed warning can appear.
        /// </summary>
        internal bool bOcrInitialSucceed = false;
        internal bool bPageManagerInitialSucceed = false;
        
        // 上面是對於實體檔案設定函式
        public SettingFolder()
        {
            // InitializeComponent creates the named controls that every later step touches, so it
            // must run before anything else in the constructor.
            InitializeComponent();

            bWinLoadFinished = false;

            Debug.WriteLine("The SettingFolder agrs: " + (MainWindow.mySelf.args[0]));
            // An empty strSettingFile keeps the default empty path, which then fails the existence
            // check below.
            if (MainWindow.mySelf.strSettingFile != string.Empty)
                m_strSettingIniFile = MainWindow.mySelf.strSettingFile;

            // Check if the file exist.
            if (!System.IO.File.Exists(m_strSettingIniFile))
            {
                // A missing file only logs and shows a message. Construction continues with
                // whatever values MainWindow.mySelf already holds.
                Debug.WriteLine(m_strSettingIniFile + " file is not exist");
                MessageBox.Show("settings.ini file is not exist");
            }

            // Captions are set before InitializeSettings because this call also creates local,
            // which InitializeSettings uses to build its combo entries.
            UpdateLocalizeUI();
            
            InitializeSettings();
            // Routes pastes into txtLongSheetLength through PasteHandler, which cancels any paste
            // that is not made purely of ASCII letters.
            DataObject.AddPastingHandler(txtLongSheetLength, this.PasteHandler);

            Debug.WriteLine("SettingFolder initial");
            
            // From here on, SelectionChanged handlers treat changes as user edits.
            bWinLoadFinished = true;
        }
        /// <summary>
        /// Creates the Localization instance and fills every static caption and tooltip by resource
        /// key. It sets text only and reads no shared settings, so it does not depend on the loaded
        /// values.
        /// </summary>
        private void UpdateLocalizeUI()
        {
            local = new Localization();

            itemScanTo.Header = local.GetString("strDestination");
            itemScanSetting.Header = local.GetString("strScanSetting");
            itemImageAdjustment.Header = local.GetString("strImageAdjustment");

            // Scan To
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

            // Scan Setting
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
            // The same three mode keys label both the front-side and the rear-side output check
            // boxes.
            chkFrontSideColor.Content = local.GetString("strColor");
            chkFrontSideGray.Content = local.GetString("strGray");
            chkFrontSideBW.Content = local.GetString("strLineart");
            chkRearSideColor.Content = local.GetString("strColor");
            chkRearSideGray.Content = local.GetString("strGray");
            chkRearSideBW.Content = local.GetString("strLineart");

            // Image Adjustment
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
        /// Parses a stored numeric string and caps it at MaxValue. Null, empty, non-numeric or
        /// out-of-Int32-range text yields 0. Only the upper bound is enforced, so negative text
        /// passes through. Examples: ("7", 2) gives 2, ("1", 2) gives 1, ("abc", 2) gives 0, ("-1",
        /// 2) gives -1.
        /// </summary>
        private int iGetValidValue(string strValue, int MaxValue)
        {
            int iValue = 0;

            if (!string.IsNullOrEmpty(strValue))
            {
                try
                {
                    // Convert.ToInt32 throws FormatException for non-numeric text and
                    // OverflowException for values beyond Int32; both are caught below and give 0.
                    iValue = Convert.ToInt32(strValue);
                }
                catch (Exception exp)
                {
                    Debug.WriteLine(exp.Message);
                    iValue = 0;
                }
            }
            if (iValue > MaxValue) iValue = MaxValue;

            return iValue;
        }

        /// <summary>
        /// Maps a stored scan-source keyword to its localized caption by position in two parallel
        /// arrays. The match must be exact and case-sensitive: "Duplex" gives the strDuplex
        /// caption, while "duplex" or an unknown value comes back unchanged.
        /// </summary>
        private string strGetScanSourceContent(string strContent)
        {
            string[] strSouce = { "Simplex", "Duplex", "Flatbed" };
            string[] strCaption = { local.GetString("strSimplex"), local.GetString("strDuplex"), local.GetString("strFlatbed") };

            for (int i = 0; i < strSouce.Length; i++)
            {
                if (0 == strContent.CompareTo(strSouce[i])) return strCaption[i];
            }
            return strContent;
        }
       
        /// <summary>
        /// Same positional lookup for rotation keywords. "90CW" becomes the strRotation90CW caption
        /// and "TextOrientationDetect" the text-orientation caption; anything else passes through
        /// as it is.
        /// </summary>
        private string strGetDocumentOrientationContent(string strContent)
        {
            string[] strDocumentOrientation = { "None", "90CW", "90CCW", "180", "TextOrientationDetect" };
            string[] strCaption = { local.GetString("strNone"), local.GetString("strRotation90CW"), local.GetString("strRotation90CCW"), local.GetString("strRotation180"), local.GetString("strTextOrientationDetection") };

            for (int i = 0; i < strDocumentOrientation.Length; i++)
            {
                if (0 == strContent.CompareTo(strDocumentOrientation[i])) return strCaption[i];
            }
            return strContent;
        }

        /// <summary>
        /// Same lookup for original-type keywords. The third keyword contains a slash,
        /// "Text/Photo", and must match exactly to be localized.
        /// </summary>
        private string strGetOriginalTypeContent(string strContent)
        {
            string[] strOriginalType = { "Text", "Photo", "Text/Photo" };
            string[] strCaption = { local.GetString("strText"), local.GetString("strPhoto"), local.GetString("strTextPhoto") };

            for (int i = 0; i < strOriginalType.Length; i++)
            {
                if (0 == strContent.CompareTo(strOriginalType[i])) return strCaption[i];
            }
            return strContent;
        }

        /// <summary>
        /// Derives the extension from an entry like "JPEG(*.jpg)" by taking the first dot and the
        /// three characters after it. Trace: '.' is at index 6 of the 11-character string, and 6
        /// &lt;= 11 - 4, so Substring(6, 4) gives ".jpg". "PDF/A(*.pdf)" gives ".pdf" the same way.
        /// With no dot, a dot at index 0, or fewer than three characters after the dot, it falls
        /// back to ".jpg".
        /// </summary>
        private string strGetFileTypeExtension(string strFileType)
        {
            string strExt = ".jpg";
            int iPos = 0;

            iPos = strFileType.IndexOf('.');
            if (iPos > 0 && iPos <= strFileType.Length - 4)
                strExt = strFileType.Substring(iPos, 4);

            return strExt;
        }

        /// <summary>
        /// Extension for the current file-type selection. It needs SelectedIndex to be a valid
        /// index into strFileTypeContent, so it must not run before the file-type combo is filled
        /// and a selection is made.
        /// </summary>
        private string strGetCurrentFileTypeExtension()
        {
            return strGetFileTypeExtension(strFileTypeContent[cboFileType.SelectedIndex]);
        }

        /// <summary>
        /// Fills every combo box, check box and slider from MainWindow.mySelf, then runs the
        /// dependency helpers once so the enabled states match the loaded values. The order
        /// matters: the file-type list is built before anything that reads strFileTypeContent, and
        /// OCR is probed before the OCR and PDF/A helpers run.
        /// </summary>
        private void InitializeSettings()
        {
            int i;
            char[] splitter = { ' ' };
            // Copies of the saved output flags for each side. Assigning SelectedIndex on
            // cboScanSource and cboScanMode below can run their SelectionChanged handlers, which
            // reach vSetMultiColorOutput and overwrite all six shared flags. These copies let the
            // block after the check boxes put the loaded values back.
            bool bFSCSet = false, bFSGSet = false, bFSBSet = false;
            bool bRSCSet = false, bRSGSet = false, bRSBSet = false;

            // --------------------------------------------------------
            // Front side output
            // --------------------------------------------------------
            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1) bFSCSet = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1) bFSGSet = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1) bFSBSet = true;

            // --------------------------------------------------------
            // Rear side output
            // --------------------------------------------------------
            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1) bRSCSet = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1) bRSGSet = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1) bRSBSet = true;

            // --------------------------------------------------------
            // TAB Scan To
            // --------------------------------------------------------
            int iSearchable = 0;
            int iOpenAfterOCR = 0;

            // A non-empty value counts as on when it parses to any non-zero number, so "2" checks
            // the box; an empty value leaves it off.
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_SearchablePDF))
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_SearchablePDF) != 0)
                iSearchable = 1;
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_OpenAfterDone))
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_OpenAfterDone) != 0)
                iOpenAfterOCR = 1;

            txtSavePath.Text = MainWindow.mySelf.m_strScanTo_SavePath;
            if (iSearchable == 0) chkSearchablePDF.IsChecked = false;
            else chkSearchablePDF.IsChecked = true;
            if (iOpenAfterOCR == 0) chkOpenAfterOCR.IsChecked = false;
            else chkOpenAfterOCR.IsChecked = true;

            // Compression is stored as text. iGetValidValue caps it at 2, so "5" loads as 2 and
            // non-numeric text as 0.
            sliderCompressionRatio.Value = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileCompression, 2);

            // Scan-size captions in a fixed order that the tags below depend on: 0 Auto, 1 A4, 2
            // A5, 3 A6, 4 B5, 5 B6, 6 Letter, 7 Legal, 8 Long Sheet.
            string[] strSelectValue = { local.GetString("strSizeAuto"), local.GetString("strSizeA4"), local.GetString("strSizeA5"),
                                          local.GetString("strSizeA6"), local.GetString("strSizeB5"), local.GetString("strSizeB6"), local.GetString("strSizeLetter"),
                                          local.GetString("strSizeLegal"), local.GetString("strSizeLongSheet") };
            for (i = 0; i < strSelectValue.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // Tags drive later filtering. "A5B5" (indices 2 to 5) marks what vSetScanSizeA5B5
                // hides at one resolution, and "longsheet" (index 8) is what vSetScanSizeLength
                // and vSetStopScanAfterMultiFeed test. All other sizes are tagged "normal".
                if (i >= 2 && i <= 5) item.Tag = "A5B5";
                else if (i == 8) item.Tag = "longsheet";
                else item.Tag = "normal";
                item.Content = strSelectValue[i];
                item.IsEnabled = true;
                cboScanSize.Items.Add(item);
            }
            // Setting this can run cboScanSize_SelectionChanged, which writes 0 to the shared
            // deskew value for any non-Auto size even during load. The deskew check box is loaded
            // from that shared value further down.
            cboScanSize.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSize;
            txtLongSheetLength.Text = MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString();
            // A four-character limit caps a typed length at 9999.
            txtLongSheetLength.MaxLength = 4;

            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_FileTypeContent))
                strFileTypeContent = MainWindow.mySelf.m_strScanTo_FileTypeContent.Split(splitter);
            else
                strFileTypeContent = new string[5] { "JPEG(*.jpg)", "BMP(*.bmp)", "PDF(*.pdf)", "TIFF(*.tif)", "Multi-TIFF(*.tif)" };   // 產生了default的strFileTypeContent值

            for (i = 0; i < strFileTypeContent.Length; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                // The displayed text comes from local.GetFileType, but the helpers test the raw
                // strFileTypeContent entry at the same index.
                cbi.Content = local.GetFileType(strFileTypeContent[i]);
                cbi.IsEnabled = true;
                cboFileType.Items.Add(cbi); // 產生了comboBox可供選擇項目的值
            }
            // The stored index is clamped to the last entry, so an index larger than the list
            // selects the final type, and unparsable text selects the first.
            cboFileType.SelectedIndex = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileTypeIdx, strFileTypeContent.Length - 1);

            // Orientation items are added in the order of MainWindow's array, so
            // vSetDocumentOrientation can address combo item i by array index i.
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = strGetDocumentOrientationContent(MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i]);
                cbi.IsEnabled = true;
                cboDocumentOrientation.Items.Add(cbi);
            }
            cboDocumentOrientation.SelectedIndex = MainWindow.mySelf.m_intScanSettings_DocumentOrientation;

            // Resolution items mirror m_strScanSettings_ScanResolution one-to-one, with " dpi"
            // appended for display. The resolution checks convert the array text at the selected
            // index back to a number rather than reading the caption.
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanResolution.Length; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = MainWindow.mySelf.m_strScanSettings_ScanResolution[i] + " dpi";
                cbi.IsEnabled = true;
                cboScanResolution.Items.Add(cbi);
            }
            cboScanResolution.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanResolution;

            // Scan-source captions are localized, but every source test elsewhere reads the raw
            // array entry and searches it, in lower case, for "flatbed" or "duplex".
            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSource.Length; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = strGetScanSourceContent(MainWindow.mySelf.m_strScanSettings_ScanSource[i]);
                cbi.IsEnabled = true;
                cboScanSource.Items.Add(cbi);
            }
            cboScanSource.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSource;

            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 0)
                chkMergeImages.IsChecked = false;
            else
                chkMergeImages.IsChecked = true;

            // Two choices, where index 0 is the strUseProtectiveYes entry.
            // vSetStopScanAfterMultiFeed treats merging switched on with index 0 as blocking the
            // multi-feed stop.
            string[] strMergeImagesContent = { local.GetString("strUseProtectiveYes"), local.GetString("strUseProtectiveNo") };
            for (i = 0; i < strMergeImagesContent.Length; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = strMergeImagesContent[i];
                cbi.IsEnabled = true;
                cboMergeImages.Items.Add(cbi);
            }
            cboMergeImages.SelectedIndex = MainWindow.mySelf.m_intScanSettings_MergeImagesIdx;

            for (i = 0; i < MainWindow.mySelf.m_strScanSettings_OriginalType.Length; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = strGetOriginalTypeContent(MainWindow.mySelf.m_strScanSettings_OriginalType[i]);
                cbi.IsEnabled = true;
                cboOriginalType.Items.Add(cbi);
            }
            cboOriginalType.SelectedIndex = MainWindow.mySelf.m_intScanSettings_OrigianlType;

            if (MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled == 0)
                chkDropoutAdvanced.IsChecked = false;
            else
                chkDropoutAdvanced.IsChecked = true;

            // Index 0 is None. vSetDropoutAdvanced treats index 0 as no dropout and clears the
            // Advanced option.
            string[] strColorDropoutContent = { local.GetString("strNone"), local.GetString("strColorRed"), local.GetString("strColorGreen"), local.GetString("strColorBlue") };
            for (i = 0; i < strColorDropoutContent.Length; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = strColorDropoutContent[i];
                cbi.IsEnabled = true;
                cboColorDropout.Items.Add(cbi);
            }
            cboColorDropout.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx;

            // Code elsewhere compares this combo's index directly with MainWindow.SM_COLOR,
            // SM_GRAY, SM_LINEART and SM_MULTICOLOROUTPUT, so the caption order here must match
            // those constants.
            string[] strScanModeContent = { local.GetString("strColor"), local.GetString("strGray"), local.GetString("strLineart"), local.GetString("strMultiColorOutput") };
            for (i = 0; i < strScanModeContent.Length; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = strScanModeContent[i];
                cbi.IsEnabled = true;
                cboScanMode.Items.Add(cbi);
            }
            cboScanMode.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanMode;

            // The rotation list has four fixed entries, separate from the document-orientation
            // list built from MainWindow's array, and it has no text-orientation entry.
            string[] strRotation = { local.GetString("strNone"), local.GetString("strRotation90CW"), local.GetString("strRotation90CCW"), local.GetString("strRotation180") };
            for (i = 0; i < strRotation.Length; i++)
            {
                ComboBoxItem cbi = new ComboBoxItem();
                cbi.Content = strRotation[i];
                cbi.IsEnabled = true;
                cboRotation.Items.Add(cbi);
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

            // The alarm is editable only while stop-scanning is checked; chkStopScanning_Click
            // keeps this link after load.
            chkMultiFeedAlarmOn.IsEnabled = (bool)chkStopScanning.IsChecked ? true : false;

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

            // Reset bVerify
            if (bFSCSet) MainWindow.mySelf.m_intScanSettings_FrontSideColor = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideColor = 0;
            if (bFSGSet) MainWindow.mySelf.m_intScanSettings_FrontSideGray = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideGray = 0;
            if (bFSBSet) MainWindow.mySelf.m_intScanSettings_FrontSideBW = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideBW = 0;
            if (bRSCSet) MainWindow.mySelf.m_intScanSettings_RearSideColor = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideColor = 0;
            if (bRSGSet) MainWindow.mySelf.m_intScanSettings_RearSideGray = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideGray = 0;
            if (bRSBSet) MainWindow.mySelf.m_intScanSettings_RearSideBW = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideBW = 0;

            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 0) chkFrontSideColor.IsChecked = false;
            else chkFrontSideColor.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 0) chkFrontSideGray.IsChecked = false;
            else chkFrontSideGray.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 0) chkFrontSideBW.IsChecked = false;
            else chkFrontSideBW.IsChecked = true;

            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 0) chkRearSideColor.IsChecked = false;
            else chkRearSideColor.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 0) chkRearSideGray.IsChecked = false;
            else chkRearSideGray.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 0) chkRearSideBW.IsChecked = false;
            else chkRearSideBW.IsChecked = true;

            // These run after the flags are restored, so the last-remaining-output lock and the
            // dropout, descreen and contrast states reflect the loaded values rather than what the
            // combo handlers set.
            vCheckFrontSideOutput();
            vCheckRearSideOutput();

            // OCR is probed once here. Success fills the language list from the engine and sets
            // bOcrInitialSucceed. Failure leaves a single "English" item, and vSetOcrLanguage then
            // keeps the language combo disabled.
            OCR ocr = new OCR();
            if (ocr.InitSetting())
            {
                int iIdx = 0, iSelected = 0;
                string strSelected = MainWindow.mySelf.m_strScanTo_OCRLanguage;

                strOcrLanguageList = ocr.GetLanguageList();
                foreach (string strItem in strOcrLanguageList)
                {
                    ComboBoxItem cbi = new ComboBoxItem();
                    cbi.Content = strItem;
                    cbi.IsEnabled = true;
                    cboOCRLanguage.Items.Add(cbi);

                    // Selects the entry equal to the saved language. With no match the first entry
                    // stays selected; with duplicate names the last match wins.
                    if (strSelected.Equals(strItem)) iSelected = iIdx;
                    iIdx++;     // Item1: List[0], Item2: List[1], Item3: List[2]
                }

                cboOCRLanguage.SelectedIndex = iSelected;
                bOcrInitialSucceed = true;
            }
            else // OCR language for English
            {
                strOcrLanguageList = new string[1] { "English" };
                foreach (string strItem in strOcrLanguageList)
                {
                    ComboBoxItem cbi = new ComboBoxItem();
                    cbi.Content = strItem;
                    cbi.IsEnabled = true;
                    cboOCRLanguage.Items.Add(cbi);
                };
                cboOCRLanguage.SelectedIndex = 0;
            }

            // These four run after bOcrInitialSucceed is known. vSetManagerForPDFA runs last so
            // that a PDF/A file type can force searchable PDF and open-after on, over whatever
            // vSetSearchablePDF set.
            vSetOcrLanguage();
            vSetOcrNotInstallWarning(iSearchable == 1);
            vSetSearchablePDF();
            vSetManagerForPDFA();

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

            // Without ultrasonic support, stop-scanning is forced off for the life of the page.
            // vSetStopScanAfterMultiFeed returns early in that case, so nothing re-enables it.
            if (!MainWindow.mySelf.bUltrasonicExist)
            {
                chkStopScanning.IsChecked = false;
                chkStopScanning.IsEnabled = false;
                chkStopScanning.Foreground = Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = 0;
            }
            // Document protection and the threshold text box are hidden on this page whatever
            // their loaded values.
            chkDocumentProtection.Visibility = Visibility.Hidden;
            txtFilterThreshold.Visibility = Visibility.Hidden;
            // Shows the invalid-path warning at load if the saved folder does not exist.
            vCheckSavePathExist(txtSavePath.Text);

            vSetFileSaveName();

            // If merging was loaded as on, this disables document orientation and resets it to the
            // first entry.
            vCheckDocumentOrientation();
        }

        /// <summary>
        /// Builds a preview name in txtCustomName. Default naming uses the current time text plus
        /// "0001"; a custom name uses that name plus "000001". Both end with the selected type's
        /// extension. Example: custom name "Scan" with "PDF(*.pdf)" gives the strExample caption, a
        /// space, then "Scan000001.pdf".
        /// </summary>
        private void vSetFileSaveName()
        {
            string strExample = local.GetString("strExample");

            if (MainWindow.mySelf.m_intScanTo_CustomFilenameSelected == 0)
                txtCustomName.Text = strExample + " " + MainWindow.mySelf.CurrentTimeToString() + "0001" + strGetCurrentFileTypeExtension();
            else
                txtCustomName.Text = strExample + " " + MainWindow.mySelf.m_strScanTo_CustomFilename + "000001" + strGetCurrentFileTypeExtension();
        }

        /// <summary>
        /// Shows the warning grid when the folder does not exist. Directory.Exists also returns
        /// false for null, empty or malformed paths, so those show the warning too.
        /// </summary>
        private void vCheckSavePathExist(string strPath)
        {
            bool bExist = false;

            if (System.IO.Directory.Exists(strPath))
                bExist = true;

            if (!bExist)
            {
                txtSavePathInvalid.Text = local.GetString("strSavePathInvalid");
                gridSavePathWarning.Visibility = Visibility.Visible;
            }
            else
            {
                gridSavePathWarning.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Preview handler for the long-sheet digits. Typed text containing any non-digit is
        /// swallowed. For digits, it parses the box's text as it stands before the new character is
        /// inserted and stores that number as the shared long-sheet length; if that text does not
        /// parse, the keystroke is swallowed too. txtLongSheetLength_KeyUp records the text after
        /// the character lands.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Console.WriteLine("NumberValidationTextBox");
            // Matches one or more non-digit characters anywhere in the typed text, so "1a" is
            // rejected while "12" passes.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
            if (!e.Handled)
            {
                int iLength = MainWindow.mySelf.m_intScanSettings_LongSheetLength;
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
        /// Records the full text after each key release. Text that does not parse, including an
        /// empty box, is only logged, and the previous length stays.
        /// </summary>
        private void txtLongSheetLength_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                MainWindow.mySelf.m_intScanSettings_LongSheetLength = Convert.ToInt32(txtLongSheetLength.Text);
                Console.WriteLine("txtLongSheetLength_KeyUp LongSheetLength is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
            }
            catch (Exception exp)
            {
                Debug.WriteLine(exp.Message);
            }
        }
        /// <summary>
        /// True only for one or more ASCII letters. Empty strings, digits, spaces and accented
        /// letters all give false.
        /// </summary>
        private Boolean IsAlphabetic(string s)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z]+$");
            return regex.IsMatch(s);
        }
        /// <summary>
        /// Swallows typed text that is not purely ASCII letters.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!IsAlphabetic(e.Text))
                e.Handled = true;
        }

        /// <summary>
        /// Space is blocked separately at key-down.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Allows a paste only when the data offers a string made solely of ASCII letters. Anything
        /// else, including non-text data, cancels the paste command.
        /// </summary>
        private void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            Console.WriteLine("PasteHandler");
            TextBox txt = sender as TextBox;
            Boolean isText = false;

            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string strText = e.DataObject.GetData(typeof(String)) as string;
                if (IsAlphabetic(strText))
                    isText = true;
            }
            if (!isText) e.CancelCommand();
        }

        /// <summary>
        /// Opens the Windows Forms folder picker at the current path. Any result other than Cancel
        /// copies the chosen folder into the text box and the shared save path, then re-runs the
        /// existence check.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();
            folderDlg.SelectedPath = txtSavePath.Text;
            System.Windows.Forms.DialogResult result = folderDlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                Console.WriteLine("User cancel the save process.");
            }
            else
            {
                string strDir = folderDlg.SelectedPath;
                
                txtSavePath.Text = strDir;

                MainWindow.mySelf.m_strScanTo_SavePath = strDir;

                Console.WriteLine("User select the {0}:directory.", strDir);

                vCheckSavePathExist(txtSavePath.Text);
            }
        }

        /// <summary>
        /// Edits the custom file-name pattern through NameDialog, seeded with the current value. On
        /// OK, an empty answer keeps the old name, but the preview is refreshed either way.
        /// </summary>
        private void btnCustomName_Click(object sender, RoutedEventArgs e)
        {
            string strOrig = MainWindow.mySelf.m_strScanTo_CustomFilename;
            string strStartupInfo = local.GetString("strSelectFileNameFormat");
            NameDialog custDlg = new NameDialog(strStartupInfo, strOrig);
            bool? dlgResult = custDlg.ShowDialog();
            if (dlgResult == true)
            {
                if (!string.IsNullOrEmpty(custDlg.Answer))
                {
                    MainWindow.mySelf.m_strScanTo_CustomFilename = custDlg.Answer.ToString();
                }
                vSetFileSaveName();
            }
        }

        /// <summary>
        /// Stores the new source and re-evaluates every option that depends on it. After load, a
        /// source containing "flatbed" selects original-type index 1 and any other source selects
        /// index 0; during load the saved original type is kept.
        /// </summary>
        private void cboScanSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboScanSource.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_ScanSource = iItem;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (bWinLoadFinished)
            {
                if (strScanSource.ToLower().Contains("flatbed")) cboOriginalType.SelectedIndex = 1;
                else cboOriginalType.SelectedIndex = 0;
            }

            Console.WriteLine("change Scan Source {0:G}", iItem);

            // vSetMergeImages runs first because it may clear MergeImages, which the later
            // stop-scanning, blank-page and orientation checks read.
            vSetMergeImages();
            vSetScanSizeLongSheet();
            vSetScanSizeLegal();
            vSetScanSizeLength();

            vSetStopScanAfterMultiFeed();
            // Re-applies the side outputs for the new source, because rear-side outputs only stay
            // on when the source is duplex.
            vSetMultiColorOutput();
            vSetDescreen();
            vSetContrast();
            // Drops resolutions above 600 dpi unless the source is flatbed, falling back to index
            // 0 if the chosen resolution was dropped.
            vSetScanResolution();

            vCheckBlankPageRemoval();
            vCheckThickMedia();
            vCheckDocumentOrientation();
        }

        /// <summary>
        /// vSetMultiColorOutput runs first because it sets the side-output check boxes that the
        /// dropout, descreen and contrast helpers read.
        /// </summary>
        private void cboScanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboScanMode.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanMode = iItem;
            Console.WriteLine("change Scan Mode {0:G}", iItem);
            vSetMultiColorOutput();
            vSetColorDropout();
            vSetFileCompression();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }

        /// <summary>
        /// Auto (index 0) enables and checks deskew; any other size forces deskew off and greys it
        /// out. The shared deskew value is set to 1 only after load, so an Auto size at startup
        /// keeps the saved value.
        /// </summary>
        private void cboScanSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboScanSize.SelectedIndex;
            
            if (iItem == 0)
            {
                chkDeskew.IsEnabled = true;
                chkDeskew.IsChecked = true;
                chkDeskew.Foreground = Brushes.Black;
                if(bWinLoadFinished)
                    MainWindow.mySelf.m_intScanSettings_Deskew = 1;
            }
            else
            {
                chkDeskew.IsChecked = false;
                chkDeskew.IsEnabled = false;
                chkDeskew.Foreground = Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_Deskew = 0;
            }

            MainWindow.mySelf.m_intScanSettings_ScanSize = iItem;
            Console.WriteLine("change Scan Size {0:G}", iItem);

            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
        }

        /// <summary>
        /// Stores the new resolution and refreshes everything tied to it: the long-sheet and A5/B5
        /// sizes, the length fields, the multi-feed stop, punch-hole removal and text-orientation
        /// detection.
        /// </summary>
        private void cboScanResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboScanResolution.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanResolution = iItem;
            Console.WriteLine("change resolution {0:G}", iItem);

            vSetScanSizeLongSheet();
            vSetScanSizeA5B5();
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
            vCheckPunchHolesRemoval();
            vSetDocumentOrientation();
        }

        private void cboDocumentOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboDocumentOrientation.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_DocumentOrientation = iItem;
            Console.WriteLine("change Document Orientation {0:G}", iItem);
        }

        private void cboOriginalType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboOriginalType.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_OrigianlType = iItem;
            Console.WriteLine("change Original Type {0:G}", iItem);
        }

        private void chkDeskew_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkDeskew.IsChecked;
            // The bool cast expects a two-state check box. The shared field holds 1 for checked
            // and 0 otherwise, the same encoding the other click handlers here use.
            MainWindow.mySelf.m_intScanSettings_Deskew = (bool)bChecked ? 1 : 0;
        }

        private void chkRemoveBlankPage_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkRemoveBlankPage.IsChecked;
            MainWindow.mySelf.m_intScanSettings_BlankPageRemoval = (bool)bChecked ? 1 : 0;
        }

        /// <summary>
        /// The alarm follows stop-scanning. Checking it enables and checks the alarm; unchecking
        /// disables and clears it. The shared alarm value is written to match.
        /// </summary>
        private void chkStopScanning_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkStopScanning.IsChecked;
            MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = (bool)bChecked ? 1 : 0;

            chkMultiFeedAlarmOn.IsEnabled = (bool)bChecked ? true : false;
            chkMultiFeedAlarmOn.IsChecked = (bool)bChecked ? true : false;
            if (chkMultiFeedAlarmOn.IsChecked == true) MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = 1;
            else MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = 0;
        }

        private void chkMultiFeedAlarmOn_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkMultiFeedAlarmOn.IsChecked;
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = (bool)bChecked ? 1 : 0;
        }

        private void chkContinueScan_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkContinueScan.IsChecked;
            MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage = (bool)bChecked ? 1 : 0;
        }

        private void chkDocumentProtection_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkDocumentProtection.IsChecked;
            MainWindow.mySelf.m_intScanSettings_DocumentProtection = (bool)bChecked ? 1 : 0;
        }

        /// <summary>
        /// Thick media blocks the multi-feed stop, so that option is re-evaluated.
        /// </summary>
        private void chkThickMedia_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkThickMedia.IsChecked;
            MainWindow.mySelf.m_intScanSettings_ThickMediaMode = (bool)bChecked ? 1 : 0;
            vSetStopScanAfterMultiFeed();
        }

        /// <summary>
        /// Merging changes which options are allowed, so long-sheet availability, blank-page
        /// removal, the multi-feed stop and document orientation are all re-checked.
        /// </summary>
        private void chkMergeImages_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkMergeImages.IsChecked;
            MainWindow.mySelf.m_intScanSettings_MergeImages = (bool)bChecked ? 1 : 0;
            vSetScanSizeLongSheet();
            vCheckBlankPageRemoval();
            vSetStopScanAfterMultiFeed();
            vCheckDocumentOrientation();
        }

        /// <summary>
        /// Only the merge index changes here. The multi-feed stop depends on merging being on with
        /// index 0, so it is re-checked.
        /// </summary>
        private void cboMergeImages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboMergeImages.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_MergeImagesIdx = iItem;
            Console.WriteLine("change MergeImages Idx {0:G}", iItem);
            vSetStopScanAfterMultiFeed();
        }

        /// <summary>
        /// Keeps at least one front-side output on. With two or three checked, all three boxes are
        /// enabled; with exactly one checked, that box is disabled so it cannot be cleared.
        /// Example: Color and Gray are on and the user clears Gray, so the count drops to 1 and
        /// Color locks. With none checked, nothing changes. Dropout, descreen and contrast are then
        /// refreshed, since they depend on the side outputs.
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
        /// Each side-output click stores its flag and then re-runs the lock and dependent checks
        /// for that side.
        /// </summary>
        private void chkFrontSideColor_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkFrontSideColor.IsChecked;
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = (bool)bChecked ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void chkFrontSideGray_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkFrontSideGray.IsChecked;
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = (bool)bChecked ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void chkFrontSideBW_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkFrontSideBW.IsChecked;
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = (bool)bChecked ? 1 : 0;
            vCheckFrontSideOutput();
        }

        /// <summary>
        /// Same rule as vCheckFrontSideOutput, applied to the rear-side boxes and flags.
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
            bool? bChecked = chkRearSideColor.IsChecked;
            MainWindow.mySelf.m_intScanSettings_RearSideColor = (bool)bChecked ? 1 : 0;
            vCheckRearSideOutput();
        }

        private void chkRearSideGray_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkRearSideGray.IsChecked;
            MainWindow.mySelf.m_intScanSettings_RearSideGray = (bool)bChecked ? 1 : 0;
            vCheckRearSideOutput();
        }

        private void chkRearSideBW_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkRearSideBW.IsChecked;
            MainWindow.mySelf.m_intScanSettings_RearSideBW = (bool)bChecked ? 1 : 0;
            vCheckRearSideOutput();
        }

        /// <summary>
        /// The cast truncates toward zero, so 12.7 stores 12 and -3.9 stores -3; the text box shows
        /// the same integer.
        /// </summary>
        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double doubleValue = sliderBrightness.Value;
            int value = (int)doubleValue;
            txtBrightness.Text = value.ToString();

            MainWindow.mySelf.m_intImageAdjustment_Brightness = value;
        }

        private void sliderContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double doubleValue = sliderContrast.Value;
            int value = (int)doubleValue;
            txtContrast.Text = value.ToString();

            MainWindow.mySelf.m_intImageAdjustment_Contrast = value;
        }

        private void sliderFilterThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double doubleValue = sliderFilterThreshold.Value;
            int value = (int)doubleValue;

            MainWindow.mySelf.m_intImageAdjustment_FilterThreshold = value;
        }

        private void chkUnsharpMask_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkUnsharpMask.IsChecked;
            MainWindow.mySelf.m_intImageAdjustment_UnsharpMask = (bool)bChecked ? 1 : 0;
        }

        private void chkDescreen_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkDescreen.IsChecked;
            MainWindow.mySelf.m_intImageAdjustment_Descreen = (bool)bChecked ? 1 : 0;
        }

        private void chkTextEnhanced_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkTextEnhanced.IsChecked;
            MainWindow.mySelf.m_intImageAdjustment_TextEnhanced = (bool)bChecked ? 1 : 0;
        }

        private void chkPunchHolesRemoval_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkPunchHolesRemoval.IsChecked;
            MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval = (bool)bChecked ? 1 : 0;
        }

        /// <summary>
        /// Choosing a dropout colour re-enables Advanced unless the choice is None, then matches
        /// the threshold controls to the Advanced box.
        /// </summary>
        private void cboColorDropout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboColorDropout.SelectedIndex;
            MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx = iItem;
            Console.WriteLine("change Color Dropout {0:G}", iItem);

            vSetDropoutAdvanced(true);
            vSetFilterThreshold((bool)chkDropoutAdvanced.IsChecked);
        }

        private void cboRotation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboRotation.SelectedIndex;
            MainWindow.mySelf.m_intImageAdjustment_RotationIdx = iItem;
            Console.WriteLine("change Rotation {0:G}", iItem);
        }

        /// <summary>
        /// Stored as "1" or "0" text. The OCR language, compression, open-after option and OCR
        /// warning are then recomputed for the new state.
        /// </summary>
        private void chkSearchablePDF_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkSearchablePDF.IsChecked;
            MainWindow.mySelf.m_strScanTo_SearchablePDF = (bool)bChecked ? "1" : "0";
            Debug.WriteLine("chkSearchablePDF_Click : " + MainWindow.mySelf.m_strScanTo_SearchablePDF);

            vSetOcrLanguage();
            vSetFileCompression();
            vSetSearchablePDF();
            vSetOcrNotInstallWarning((bool)bChecked);
        }

        private void chkOpenAfterOCR_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkOpenAfterOCR.IsChecked;
            MainWindow.mySelf.m_strScanTo_OpenAfterDone = (bool)bChecked ? "1" : "0";
            Console.WriteLine("chkOpenAfterOCR_Click : " + MainWindow.mySelf.m_strScanTo_OpenAfterDone);
        }

        private void chkDropoutAdvanced_Click(object sender, RoutedEventArgs e)
        {
            bool? bChecked = chkDropoutAdvanced.IsChecked;
            MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = (bool)bChecked ? 1 : 0;

            vSetFilterThreshold((bool)bChecked);
            Console.WriteLine("chkDropoutAdvanced_Click : " + MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled.ToString());
        }

        /// <summary>
        /// Compression is kept as the text of the truncated slider value.
        /// </summary>
        private void sliderCompressionRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double doubleValue = sliderCompressionRatio.Value;
            int value = (int)doubleValue;
            MainWindow.mySelf.m_strScanTo_FileCompression = value.ToString();
            Debug.WriteLine("sliderCompressionRatio_ValueChanged : " + MainWindow.mySelf.m_strScanTo_FileCompression);
        }

        /// <summary>
        /// Stores the selected item's displayed content as text. With no selection, ?. yields null
        /// and Convert.ToString returns an empty string.
        /// </summary>
        private void cboApplication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboApplication.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_Application = Convert.ToString((cboApplication.SelectedItem as ComboBoxItem)?.Content);
            Console.WriteLine("change Application {0:G}", iItem);
        }

        /// <summary>
        /// Hides the OCR warning before re-running the chain, so that only vSetManagerForPDFA can
        /// re-show it for PDF/A. For the open-after box, vSetSearchablePDF, vSetOpenAfterOCR and
        /// vSetManagerForPDFA each set the enabled state in turn, and the last one decides.
        /// </summary>
        private void cboFileType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboFileType.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_FileTypeIdx = iItem.ToString();
            Debug.WriteLine("change File Type {0:G}", iItem);

            gridOcrWarning.Visibility = Visibility.Hidden;
            vSetScanSizeLongSheet();
            vSetSearchablePDF();
            vSetOpenAfterOCR();
            vSetManagerForPDFA();
            vSetOcrLanguage();
            vSetFileCompression();
            vSetFileSaveName();
        }

        /// <summary>
        /// Reads the language name by index from strOcrLanguageList, which must stay aligned with
        /// the combo's items.
        /// </summary>
        private void cboOCRLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iItem = cboOCRLanguage.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_OCRLanguage = strOcrLanguageList[iItem];
            Console.WriteLine("change OCR Language {0:G}", strOcrLanguageList[iItem]);
        }

        /// <summary>
        /// Descreen is allowed in colour or gray mode, or in multi-colour output when any colour or
        /// gray side box is checked. Otherwise it is disabled, cleared and stored as 0. Example:
        /// multi-colour output with only the lineart boxes checked turns it off.
        /// </summary>
        private void vSetDescreen()
        {
            int iMode = MainWindow.mySelf.m_intScanSettings_ScanMode;
            bool bHalfTone = false;

            if (iMode == MainWindow.SM_COLOR || iMode == MainWindow.SM_GRAY)
            {
                bHalfTone = true;
            }
            else if (iMode == MainWindow.SM_MULTICOLOROUTPUT)
            {
                bool? bChecked = chkFrontSideColor.IsChecked;
                if ((bool)bChecked == true)
                    bHalfTone = true;
                bChecked = chkFrontSideGray.IsChecked;
                if ((bool)bChecked == true)
                    bHalfTone = true;
                bChecked = chkRearSideColor.IsChecked;
                if ((bool)bChecked == true)
                    bHalfTone = true;
                bChecked = chkRearSideGray.IsChecked;
                if ((bool)bChecked == true)
                    bHalfTone = true;
            }

            if (bHalfTone)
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
        /// Searchable PDF is offered only for an entry containing "pdf(*.pdf)" in lower case.
        /// "PDF/A(*.pdf)" lowers to "pdf/a(*.pdf)" and does not match, so PDF/A is left to
        /// vSetManagerForPDFA. While searchable is on, open-after is forced on and locked. Any
        /// other type clears and disables searchable and stores "0".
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
        /// For a PDF/A entry, searchable PDF and open-after are both forced on, locked and stored
        /// as "1", and the OCR warning shows if OCR failed to initialise. For other types,
        /// open-after is editable only for a PDF type with searchable off.
        /// </summary>
        private void vSetManagerForPDFA()
        {
            Debug.WriteLine("vSetManagerForPDFA");
            string strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            
            if (strFileType.ToLower().Contains("pdf/a(*.pdf)"))
            {
                if (bOcrInitialSucceed)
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
                chkOpenAfterOCR.IsEnabled = strFileType.ToLower().Contains("pdf") && !MainWindow.mySelf.m_strScanTo_SearchablePDF.Equals("1");
            }
        }

        /// <summary>
        /// Language selection is enabled only when searchable PDF is checked and OCR initialised.
        /// </summary>
        private void vSetOcrLanguage()
        {
            Debug.WriteLine("vSetOcrLanguage");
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

        /// <summary>
        /// Enables open-after for any entry containing "pdf", including PDF/A. Helpers that run
        /// after it may lock it again.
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
        /// Shows the OCR-not-installed warning only when asked to and OCR failed to initialise;
        /// otherwise the warning is hidden.
        /// </summary>
        private void vSetOcrNotInstallWarning(bool bDisplay)
        {
            Debug.WriteLine("vSetOcrNotInstallWarning");
            if (bDisplay && !bOcrInitialSucceed)
            {
                gridOcrWarning.Visibility = Visibility.Visible;
                txtOcrNotInstalled.Text = local.GetString("strOcrHasNotInstalled");
            }
            else
            {
                gridOcrWarning.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// Compression is editable only in colour or gray mode, for a JPEG or PDF entry, with
        /// searchable PDF unchecked. Example: Gray with "JPEG(*.jpg)" enables it, while Lineart, a
        /// TIFF type or a checked searchable PDF disables it. The slider keeps its value while
        /// disabled.
        /// </summary>
        private void vSetFileCompression()
        {
            Debug.WriteLine("vSetFileCompression");
            bool bEnable = false;
            
            string strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            if (cboScanMode.SelectedIndex == MainWindow.SM_COLOR || cboScanMode.SelectedIndex == MainWindow.SM_GRAY)
            {
                if (strFileType.ToLower().Contains("jpg") ||
                    strFileType.ToLower().Contains("pdf"))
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
        /// Colour dropout applies in gray or lineart mode, or in multi-colour output when any gray
        /// or lineart side box is checked. When it does not apply, Advanced is cleared and its
        /// shared flag set to 0. Advanced and the threshold controls are then brought in line with
        /// the dropout combo.
        /// </summary>
        private void vSetColorDropout()
        {
            bool bEnable = false;

            if (cboScanMode.SelectedIndex == MainWindow.SM_GRAY || cboScanMode.SelectedIndex == MainWindow.SM_LINEART)
                bEnable = true;

            if (cboScanMode.SelectedIndex == MainWindow.SM_MULTICOLOROUTPUT)
            {
                if (chkFrontSideGray.IsChecked == true) bEnable = true;
                if (chkFrontSideBW.IsChecked == true) bEnable = true;
                if (chkRearSideGray.IsChecked == true) bEnable = true;
                if (chkRearSideBW.IsChecked == true) bEnable = true;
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
            vSetFilterThreshold((bool)chkDropoutAdvanced.IsChecked);
        }
        private void vSetOriginalType()
        {
        }

        /// <summary>
        /// Applies one state to the colour output. The front box is always set; the rear box
        /// follows only for a source containing "duplex", and for any other source the rear colour
        /// output is forced off and disabled.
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
        /// Gray counterpart of vSetColorOutput, with the same duplex rule for the rear box.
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
        /// Lineart counterpart of vSetColorOutput, stored in the BW fields, with the same duplex
        /// rule.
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
        /// Multi-colour mode turns on every output on both sides (rear only for duplex) and enables
        /// the output grid; any other mode clears all outputs and disables the grid. Because this
        /// runs on every mode or source change, earlier manual side selections are replaced.
        /// </summary>
        private void vSetMultiColorOutput()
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
                vSetColorOutput(false, false);
                vSetGrayOutput(false, false);
                vSetLineartOutput(false, false);
                gridMultiPageOutput.IsEnabled = false;
            }
        }

        private void vSetStopScanAfterMultiFeed()
        {
            bool bEnable = true;
            // The item is read before the ultrasonic check, so a valid scan-size selection is
            // needed even when the method returns early.
            ComboBoxItem cbi = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;

            // The multi-feed stop is allowed only with ultrasonic support, a non-flatbed source,
            // merging not on with index 0, a size not tagged "longsheet" and thick media off. When
            // blocked, stop-scanning and the alarm are both cleared, disabled and stored as 0.
            // When allowed, only stop-scanning is re-enabled, leaving the alarm to
            // chkStopScanning_Click.
            if (!MainWindow.mySelf.bUltrasonicExist) return;

            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("flatbed"))
            {
                bEnable = false;
            }
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1 &&
                MainWindow.mySelf.m_intScanSettings_MergeImagesIdx == 0)
            {
                bEnable = false;
            }
            if (cbi.Tag == "longsheet" || MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 1)   // SpecialLengthMediaMode is "Long Sheet"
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
        /// The length fields are enabled only for the "longsheet" size. Their visibility is set to
        /// Hidden afterwards in both cases.
        /// </summary>
        private void vSetScanSizeLength()
        {
            ComboBoxItem cbi = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
            
            if (cbi.Tag == "longsheet")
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

        /// <summary>
        /// At the resolution equal to MainWindow.SR_100, sizes tagged "A5B5" are disabled and
        /// hidden, and a selected one falls back to Auto (index 0). At any other resolution they
        /// are shown again. The resolution is the number parsed from MainWindow's array at the
        /// selected combo index.
        /// </summary>
        private void vSetScanSizeA5B5()
        {
            int i, iReso = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);

            if (iReso == MainWindow.SR_100)
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem cbi = cboScanSize.Items[i] as ComboBoxItem;
                    if (cbi.Tag == "A5B5")
                    {
                        cbi.IsEnabled = false;
                        cbi.Visibility = Visibility.Hidden;
                    }
                }
                
                ComboBoxItem cbiLongSheet = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
                if (cbiLongSheet.Tag == "A5B5")
                    cboScanSize.SelectedIndex = 0;
            }
            else
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem cbi = cboScanSize.Items[i] as ComboBoxItem;
                    if (cbi.Tag == "A5B5")
                    {
                        cbi.IsEnabled = true;
                        cbi.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Hides resolutions above 600 dpi for non-flatbed sources and shows all of them for
        /// flatbed. Example: a list of 300, 600 and 1200 on a duplex source hides 1200, and if 1200
        /// was selected the selection falls back to index 0.
        /// </summary>
        private void vSetScanResolution()
        {
            bool bFlatbed = false;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strScanSource.ToLower().Contains("flatbed"))
            {
                bFlatbed = true;
            }
            for (int i = 0; i < cboScanResolution.Items.Count; i++)
            {
                ComboBoxItem cbi = cboScanResolution.Items[i] as ComboBoxItem;
                int iReso = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[i]);

                if (iReso > 600 && !bFlatbed)
                {
                    if (cboScanResolution.SelectedIndex == i)
                        cboScanResolution.SelectedIndex = 0;
                    cbi.IsEnabled = false;
                    cbi.Visibility = Visibility.Hidden;
                }
                else
                {
                    cbi.IsEnabled = true;
                    cbi.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Shows or hides the long-sheet size according to MainWindow.bIsLongSheetCanEnable for the
        /// selected file type. Items are matched by position: entry i of m_strScanSettings_ScanSize
        /// containing "longsheet" controls cboScanSize item i. That array must follow the caption
        /// order and be no longer than the item list. Hiding a selected long sheet falls back to
        /// Auto.
        /// </summary>
        private void vSetScanSizeLongSheet()
        {
            Debug.WriteLine("vSetScanSizeLongSheet");
            int i;
            string strTarget = null;

            if (MainWindow.mySelf.bIsLongSheetCanEnable(strFileTypeContent[cboFileType.SelectedIndex]))
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cbi = cboScanSize.Items[i] as ComboBoxItem;
                    strTarget = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (strTarget.ToLower().Contains("longsheet"))
                    {
                        cbi.IsEnabled = true;
                        cbi.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cbi = cboScanSize.Items[i] as ComboBoxItem;
                    strTarget = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (strTarget.ToLower().Contains("longsheet"))
                    {
                        cbi.IsEnabled = false;
                        cbi.Visibility = Visibility.Hidden;
                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Same position-based pattern for entries containing "legal", driven by
        /// MainWindow.bIsLegalCanEnable; hiding a selected Legal size falls back to Auto.
        /// </summary>
        private void vSetScanSizeLegal()
        {
            Debug.WriteLine("vSetScanSizeLegal");
            int i;
            string strTarget = null;

            if (MainWindow.mySelf.bIsLegalCanEnable())
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cbi = cboScanSize.Items[i] as ComboBoxItem;
                    strTarget = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (strTarget.ToLower().Contains("legal"))
                    {
                        cbi.IsEnabled = true;
                        cbi.Visibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem cbi = cboScanSize.Items[i] as ComboBoxItem;
                    strTarget = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (strTarget.ToLower().Contains("legal"))
                    {
                        cbi.IsEnabled = false;
                        cbi.Visibility = Visibility.Hidden;
                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }
        /// <summary>
        /// With no dropout (index 0), Advanced is disabled, cleared and its shared flag zeroed.
        /// Otherwise it is enabled when bEnable is true; a false bEnable leaves its state untouched
        /// here.
        /// </summary>
        private void vSetDropoutAdvanced(bool bEnable)
        {
            int iItem = cboColorDropout.SelectedIndex;

            if (iItem == 0)
            {
                chkDropoutAdvanced.IsEnabled = false;
                chkDropoutAdvanced.IsChecked = false;
                MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = 0;
            }
            else
            {
                if (bEnable) chkDropoutAdvanced.IsEnabled = true;
            }
        }

        /// <summary>
        /// Enables the threshold slider and restores it from the shared value, or disables it and
        /// moves it to 30. The threshold text box stays hidden either way.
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

        /// <summary>
        /// Uses the same eligibility rule as vSetDescreen. When contrast does not apply, the slider
        /// is set to 0, the controls are disabled and the text box is dimmed with a gray brush.
        /// </summary>
        private void vSetContrast()
        {
            int iMode = MainWindow.mySelf.m_intScanSettings_ScanMode;
            bool bEnable = false;
            
            if(iMode == MainWindow.SM_COLOR || iMode == MainWindow.SM_GRAY)    // Color or Grayscale
            {
                bEnable = true;
            }
            else if(iMode == MainWindow.SM_MULTICOLOROUTPUT) // Mixed
            {
                bool? bChecked = chkFrontSideColor.IsChecked;
                if ((bool)bChecked == true)
                    bEnable = true;
                bChecked = chkFrontSideGray.IsChecked;
                if ((bool)bChecked == true)
                    bEnable = true;
                bChecked = chkRearSideColor.IsChecked;
                if ((bool)bChecked == true)
                    bEnable = true;
                bChecked = chkRearSideGray.IsChecked;
                if ((bool)bChecked == true)
                    bEnable = true;
            }

            if (bEnable)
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
        /// Merging images needs a source containing "duplex". For other sources both merge controls
        /// are disabled, and merging is cleared in the check box and in shared state.
        /// </summary>
        private void vSetMergeImages()
        {
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            
            if(strScanSource.ToLower().Contains("duplex"))  // Duplex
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
        /// Blank-page removal is unavailable for a flatbed source or while merging is on; it is
        /// then cleared, greyed and stored as 0.
        /// </summary>
        private void vCheckBlankPageRemoval()
        {
            bool bEnable = true;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            
            if (strScanSource.ToLower().Contains("flatbed"))    // Flatbed
                bEnable = false;
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1)   // MergeImages
                bEnable = false;

            if (!bEnable)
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
        /// While merging is on, document orientation is locked to index 0, its first entry;
        /// otherwise it is editable again.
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
        /// Punch-hole removal is disabled and cleared for a flatbed source above 600 dpi, or at the
        /// SR_100 resolution on any source. Example: flatbed at 1200 disables it, while a
        /// non-flatbed source at 1200 keeps it available.
        /// </summary>
        private void vCheckPunchHolesRemoval()
        {
            bool bDisable = false;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            int iReso = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            
            if ((strScanSource.ToLower().Contains("flatbed") && iReso > 600) || iReso == MainWindow.SR_100)
                bDisable = true;

            if (bDisable)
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
        /// At the SR_100 resolution, orientation entries containing "textorientation" (such as
        /// "TextOrientationDetect") are hidden and a selected one falls back to index 0; at other
        /// resolutions they are shown. Combo item i is matched to entry i of MainWindow's
        /// orientation array, the order InitializeSettings used.
        /// </summary>
        private void vSetDocumentOrientation()
        {
            int i, iReso = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            
            if (iReso == MainWindow.SR_100)
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
                {
                    ComboBoxItem cbi = cboDocumentOrientation.Items[i] as ComboBoxItem;
                    string strTarget = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    if (strTarget.ToLower().Contains("textorientation"))
                    {
                        cbi.IsEnabled = false;
                        cbi.Visibility = Visibility.Hidden;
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
                    ComboBoxItem cbi = cboDocumentOrientation.Items[i] as ComboBoxItem;
                    string strTarget = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    if (strTarget.ToLower().Contains("textorientation"))
                    {
                        cbi.IsEnabled = true;
                        cbi.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        
        /// <summary>
        /// Thick media is cleared, disabled and stored as 0 for a flatbed source; for other sources
        /// it is enabled and keeps its checked state.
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
