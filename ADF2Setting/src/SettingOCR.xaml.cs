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
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace ADF2Setting
{
    /// <summary>
    /// SettingOCR.xaml 的互動邏輯
    /// </summary>
    public partial class SettingOCR : System.Windows.Controls.Page
    {
        /// <summary>
        /// Path of the settings INI file. It is only taken over when
        /// MainWindow.mySelf.strSettingFile is non-empty, and the constructor checks it with
        /// File.Exists.
        /// </summary>
        internal String m_strSettingIniFile = string.Empty;
        /// <summary>
        /// Raw file-type entries, index-aligned with cboFileType items. vSetFileCompression,
        /// vSetManagerForPDFA, vSetScanSizeLongSheet and the file-name preview all read the entry
        /// at cboFileType.SelectedIndex, so the combo must have a selection before they run.
        /// </summary>
        internal string[] strFileTypeContent = null;
        /// <summary>
        /// OCR language names, index-aligned with cboOCRLanguage items.
        /// cboOCRLanguage_SelectionChanged stores the entry at the selected index as the saved
        /// language.
        /// </summary>
        internal string[] strOcrLanguageList = null;
        /// <summary>
        /// Created by UpdateLocalizeUI. Every GetString lookup on this page goes through it, so it
        /// must exist before InitializeSettings or any content converter runs.
        /// </summary>
        private Localization local = null;
        /// <summary>
        /// False while the constructor is filling controls and true afterwards. Handlers test it so
        /// that selections made during loading do not overwrite stored choices; for example, the
        /// scan-source handler only forces the original type once loading has finished.
        /// </summary>
        internal bool bWinLoadFinished = false;
        /// <summary>
        /// Set to true only when OCR.InitSetting succeeds in InitializeSettings. It decides whether
        /// the OCR-not-installed warning appears for searchable or PDF/A output.
        /// </summary>
        internal bool bOcrInitialSucceed = false;
        internal bool bPageManagerInitialSucceed = false;
        /// <summary>
        /// Win32 private-profile functions from kernel32 for INI files. The writer stores one key
        /// in a section; the string reader fills a caller-sized StringBuilder and returns the
        /// number of characters copied.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(String section, String key, String val, String filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(String section, String key, String def, StringBuilder retVal, int size, String filePath);

        /// <summary>
        /// Reads an integer entry from an INI file, returning def when the key is absent.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(String section, String key, int def, String filePath);

        #region Initial UI resource
        public SettingOCR()
        {
            InitializeComponent();
            // Kept false until the end, so that selection handlers raised while InitializeSettings
            // assigns SelectedIndex values treat those changes as loading, not user edits.
            bWinLoadFinished = false;
            // Logs the first startup argument held by MainWindow.
            System.Diagnostics.Debug.WriteLine("The SettingOCR agrs: " + MainWindow.mySelf.args[0]);
            // When MainWindow has no path the field stays empty, File.Exists then returns false
            // and the message box appears. Loading still continues with the values already held on
            // MainWindow.
            if (MainWindow.mySelf.strSettingFile != string.Empty)
                m_strSettingIniFile = MainWindow.mySelf.strSettingFile;
            if (System.IO.File.Exists(m_strSettingIniFile) == false)
            {
                System.Diagnostics.Debug.WriteLine(m_strSettingIniFile + " file is not exist");
                MessageBox.Show("settings.ini file is not exist");
            }
            // Must run before InitializeSettings: it creates local, and the settings code builds
            // its combo lists from localized strings.
            UpdateLocalizeUI();
            InitializeSettings();
            // Routes every paste into the long-sheet length box through PasteHandler, which can
            // cancel it.
            System.Windows.DataObject.AddPastingHandler(
                         this.txtLongSheetLength, new DataObjectPastingEventHandler(PasteHandler));
            System.Diagnostics.Debug.WriteLine("SettingOCR initial");
            bWinLoadFinished = true;
        }

        /// <summary>
        /// Creates a new Localization and sets every header, label, check-box caption and the
        /// thick-media tooltip from string keys. The front and rear output boxes share the
        /// strColor, strGray and strLineart captions.
        /// </summary>
        private void UpdateLocalizeUI()
        {
            local = new Localization();
            //------------------- Destination ---------------------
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
            txtOcrNotInstalled.Text = local.GetString("strOcrHasNotInstalled");
            //------------------- Scan ---------------------
            lblScanSource.Content = local.GetString("strScanSource");
            lblScanMode.Content = local.GetString("strScanMode");
            lblScanSize.Content = local.GetString("strScanSize");
            lblScanResolution.Content = local.GetString("strScanResolution");
            lblLength.Content = local.GetString("strLength");
            lblDocumentOrientation.Content = local.GetString("strRotation");
            lblOriginalType.Content = local.GetString("strOriginalType");
            //-- Page Setting --
            lblPageSetting.Content = local.GetString("strPageSetting");
            chkThickMedia.Content = local.GetString("strThickMedia");
            chkThickMedia.ToolTip = local.GetString("strThickMediaTooltip");
            chkMergeImages.Content = local.GetString("strMergeImages");
            //-- Detection --
            lblDetection.Content = local.GetString("strDetection");
            chkDeskew.Content = local.GetString("strDeskew");
            chkRemoveBlankPage.Content = local.GetString("strRemoveBlankPage");
            chkStopScanning.Content = local.GetString("strStopScanning");
            chkMultiFeedAlarmOn.Content = local.GetString("strMultiFeedAlarmOn");
            chkContinueScan.Content = local.GetString("strContinueScan");
            chkDocumentProtection.Content = local.GetString("strDocumentProtection");
            //-- Multi-PageOutput --
            lblFrontSide.Content = local.GetString("strFrontSide");
            lblRearSide.Content = local.GetString("strRearSide");
            chkFrontSideColor.Content = local.GetString("strColor");
            chkFrontSideGray.Content = local.GetString("strGray");
            chkFrontSideBW.Content = local.GetString("strLineart");
            chkRearSideColor.Content = local.GetString("strColor");
            chkRearSideGray.Content = local.GetString("strGray");
            chkRearSideBW.Content = local.GetString("strLineart");
            //------------------- Image Adjustment ---------------------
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

        #region UI functions
        /// <summary>
        /// Parses strValue as an Int32 and caps it at MaxValue. Null, empty or unparsable text
        /// yields 0, because the conversion exception is logged and swallowed. Examples: ("7", 2)
        /// gives 2, ("1", 2) gives 1, and ("abc", 2) gives 0.
        /// </summary>
        private Int32 iGetValidValue(string strValue, int MaxValue)
        {
            Int32 iValue = 0;
            if (strValue != null && strValue != string.Empty)
            {
                try
                {
                    iValue = System.Convert.ToInt32(strValue);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex.Message);
                    iValue = 0;
                }
            }

            if (iValue > MaxValue)
                iValue = MaxValue;

            return iValue;
        }
        #endregion

        #region convert content 
        /// <summary>
        /// Turns a scanner source value into its display text. A value that CompareTo reports equal
        /// to Simplex, Duplex or Flatbed returns the localized string at the same position in
        /// Source2. Any other value is returned as it is, so unknown sources still show their raw
        /// name. Both arrays must keep the same order.
        /// </summary>
        private string strGetScanSourceContent(string strContent)
        {
            string[] Source1 = new string[] {
                "Simplex",
                "Duplex",
                "Flatbed" };
            string[] Source2 = new string[] {
                local.GetString("strSimplex"),
                local.GetString("strDuplex"),
                local.GetString("strFlatbed") };

            for (int i = 0; i < Source1.Length; i++)
            {
                if (0 == strContent.CompareTo(Source1[i]))
                    return Source2[i];
            }
            return strContent;
        }

        /// <summary>
        /// Same mapping pattern for document-orientation values; for example, "90CCW" becomes the
        /// strRotation90CCW text. "TextOrientationDetect" is the entry that vSetDocumentOrientation
        /// later hides, found by searching the raw value for "textorientation".
        /// </summary>
        private string strGetDocumentOrientationContent(string strContent)
        {
            string[] Rotation1 = new string[] {
                "None",
                "90CW",
                "90CCW",
                "180",
                "TextOrientationDetect" };
            string[] Rotation2 = new string[] {
                local.GetString("strNone"),
                local.GetString("strRotation90CW"),
                local.GetString("strRotation90CCW"),
                local.GetString("strRotation180"),
                local.GetString("strTextOrientationDetection") };

            for (int i = 0; i < Rotation1.Length; i++)
            {
                if (0 == strContent.CompareTo(Rotation1[i]))
                    return Rotation2[i];
            }
            return strContent;
        }

        /// <summary>
        /// Same pattern for original-type values. "Text/Photo" must match including the slash,
        /// otherwise it is shown unchanged.
        /// </summary>
        private string strGetOriginalTypeContent(string strContent)
        {
            string[] OriginalType1 = new string[] {
                "Text",
                "Photo",
                "Text/Photo"};
            string[] OriginalType2 = new string[] {
                local.GetString("strText"),
                local.GetString("strPhoto"),
                local.GetString("strTextPhoto")};

            for (int i = 0; i < OriginalType1.Length; i++)
            {
                if (0 == strContent.CompareTo(OriginalType1[i]))
                    return OriginalType2[i];
            }
            return strContent;
        }
        /// <summary>
        /// Takes the dot and the next three characters of a file-type entry. For "JPEG(*.jpg)" the
        /// dot is at index 6 of 11 characters, 6 &lt;= 7, so the result is ".jpg". For
        /// "Multi-TIFF(*.tif)" the dot is at index 12 of 17, giving ".tif". With no dot, a dot at
        /// index 0, or fewer than three characters after the dot, the result is ".jpg".
        /// </summary>
        private string strGetFileTypeExtension(string strFileType)
        {
            string strFileExtension = ".jpg";
            int pos = 0;
            pos = strFileType.IndexOf('.');
            if (pos > 0 && pos <= (strFileType.Length - 4))
                strFileExtension = strFileType.Substring(pos, 4);

            return strFileExtension;
        }
        /// <summary>
        /// Extension of the selected file type. It needs cboFileType to have a valid selection,
        /// because the index is used directly on strFileTypeContent.
        /// </summary>
        private string strGetCurrentFileTypeExtension()
        {
            return strGetFileTypeExtension(strFileTypeContent[cboFileType.SelectedIndex]);
        }
        #endregion

        #region initial settings
        /// <summary>
        /// Fills every control from MainWindow.mySelf in a fixed order, which matters because
        /// assigning SelectedIndex can run the matching change handler, and those handlers read
        /// other controls. Scan sizes and file types are loaded before the source and resolution,
        /// whose helpers read the selected size item and strFileTypeContent at
        /// cboFileType.SelectedIndex. Document orientation is filled before resolution, whose
        /// handler walks its items.
        /// </summary>
        private void InitializeSettings()
        {
            // Separator for splitting the stored file-type list.
            char[] charSeparators = new char[] { ' ' };
            bool bFrontSideColor = false;
            bool bFrontSideGray = false;
            bool bFrontSideBW = false;
            bool bRearSideColor = false;
            bool bRearSideGray = false;
            bool bRearSideBW = false;
            // Normalized to 0 or 1 from the stored strings below.
            int ScanToSearchablePDF = 0;
            int ScanToOpenAfterDone = 0;

            #region Initial scan output properties
            // The six output flags are copied into locals before any combo selection is made. The
            // scan-mode and scan-source handlers call vSetMultiColorOutput, which rewrites all six
            // shared fields. The saved values are written back in the multi-page output region.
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
            #endregion
            // Any non-zero number counts as on, so "2" gives 1. A null or empty value leaves the
            // flag at 0.
            if (MainWindow.mySelf.m_strScanTo_SearchablePDF != null && MainWindow.mySelf.m_strScanTo_SearchablePDF != string.Empty)
            {
                if (System.Convert.ToInt32(MainWindow.mySelf.m_strScanTo_SearchablePDF) != 0)
                    ScanToSearchablePDF = 1;
            }
            if (MainWindow.mySelf.m_strScanTo_OpenAfterDone != null && MainWindow.mySelf.m_strScanTo_OpenAfterDone != string.Empty)
            {
                if (System.Convert.ToInt32(MainWindow.mySelf.m_strScanTo_OpenAfterDone) != 0)
                    ScanToOpenAfterDone = 1;
            }
            txtSavePath.Text = MainWindow.mySelf.m_strScanTo_SavePath;
            
            if (ScanToSearchablePDF == 0)
                chkSearchablePDF.IsChecked = false;
            else
                chkSearchablePDF.IsChecked = true;
            if (ScanToOpenAfterDone == 0)
                chkOpenAfterOCR.IsChecked = false;
            else
                chkOpenAfterOCR.IsChecked = true;

            // The compression slider gets the stored value capped at 2; empty or non-numeric text
            // gives 0.
            sliderCompressionRatio.Value = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileCompression, 2);

            #region Application
            // Display list for the scan-size combo. Its positions fix the tags below, so
            // reordering it means changing the index tests too.
            string[] strAppList = new string[] {
                local.GetString("strSizeAuto"),
                local.GetString("strSizeA4"),
                local.GetString("strSizeA5"),
                local.GetString("strSizeA6"),
                local.GetString("strSizeB5"),
                local.GetString("strSizeB6"),
                local.GetString("strSizeLetter"),
                local.GetString("strSizeLegal"),
                local.GetString("strSizeLongSheet")};

            for (int i = 0; i < strAppList.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();

                // Indices 2 to 5 are A5, A6, B5 and B6, tagged "A5B5" so that vSetScanSizeA5B5 can
                // hide them together. Index 8, the long sheet, is tagged "longsheet" for
                // vSetScanSizeLength and vSetStopScanAfterMultiFeed.
                if (i >= 2 && i <= 5)
                    item.Tag = "A5B5";
                else if (i == 8)
                    item.Tag = "longsheet";
                else
                    item.Tag = "normal";

                item.Content = strAppList[i];
                item.IsEnabled = true;
                cboScanSize.Items.Add(item);
            }
            // Selecting a size runs the size logic: any size other than Auto (index 0) disables
            // deskew and stores 0 for it.
            cboScanSize.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSize;
            #endregion

            txtLongSheetLength.Text = MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString();
            // Limits typed input to four characters, so the length is at most 9999.
            txtLongSheetLength.MaxLength = 4;

            //------------------- Scan To ---------------------
            if (MainWindow.mySelf.m_strScanTo_FileTypeContent != null && MainWindow.mySelf.m_strScanTo_FileTypeContent != string.Empty)
            {
                // The stored list is split on single spaces, so "JPEG(*.jpg) PDF(*.pdf)" gives two
                // entries. Two spaces in a row would produce an empty entry, and an entry name
                // cannot contain a space.
                strFileTypeContent = MainWindow.mySelf.m_strScanTo_FileTypeContent.Split(charSeparators);
            }
            else
            {
                // Fallback list used when nothing is stored. Its order defines what each stored
                // file-type index means.
                strFileTypeContent = new string[] {
                    "JPEG(*.jpg)",
                    "BMP(*.bmp)",
                    "PDF(*.pdf)",
                    "TIFF(*.tif)",
                    "Multi-TIFF(*.tif)"
                };
            }
            for (int i = 0; i < strFileTypeContent.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // The combo shows the text returned by local.GetFileType, while strFileTypeContent
                // keeps the raw entry that the helpers match on, such as "jpg" or "pdf/a(*.pdf)".
                item.Content = local.GetFileType(strFileTypeContent[i]);
                item.IsEnabled = true;
                cboFileType.Items.Add(item);
            }
            // Clamped to the last entry: with five types, a stored "9" selects index 4.
            cboFileType.SelectedIndex = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileTypeIdx, strFileTypeContent.Length - 1);

            //------------------- Scan Settings ---------------------
            #region Document Orientation
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
            {
                // One item per raw orientation value, in the same order, so
                // vSetDocumentOrientation can pair Items[i] with
                // m_strScanSettings_DocumentOrientation[i].
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strGetDocumentOrientationContent(MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i]);
                item.IsEnabled = true;
                cboDocumentOrientation.Items.Add(item);
            }
            cboDocumentOrientation.SelectedIndex = MainWindow.mySelf.m_intScanSettings_DocumentOrientation;
            #endregion

            #region Resolution
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanResolution.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // The raw resolution strings stay in m_strScanSettings_ScanResolution and are
                // parsed with Convert.ToInt32 elsewhere, so they must be integer text. Only the
                // display adds " dpi"; for example, "300" shows as "300 dpi".
                item.Content = MainWindow.mySelf.m_strScanSettings_ScanResolution[i] + " dpi";
                item.IsEnabled = true;
                cboScanResolution.Items.Add(item);
            }
            // Selecting a resolution runs its handler, which also adjusts long-sheet, A5/B5 and
            // text-orientation availability for that resolution.
            cboScanResolution.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanResolution;
            #endregion
            
            #region Source
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSource.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                // Items are created in the order of m_strScanSettings_ScanSource, and every helper
                // looks the raw name up by m_intScanSettings_ScanSource rather than by the display
                // text.
                item.Content = strGetScanSourceContent(MainWindow.mySelf.m_strScanSettings_ScanSource[i]);
                item.IsEnabled = true;
                cboScanSource.Items.Add(item);
            }
            // Runs the source handler while bWinLoadFinished is still false, so the original type
            // keeps its stored value. The handler still updates merge, size, multi-feed, output,
            // resolution, blank-page and thick-media controls.
            cboScanSource.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSource;
            #endregion
            
            #region MergeImages
            // For a non-duplex source, vSetMergeImages has already stored 0 during the source
            // handler, so this box reflects that result.
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 0)
                chkMergeImages.IsChecked = false;
            else
                chkMergeImages.IsChecked = true;

            // Merge mode list. vSetStopScanAfterMultiFeed treats index 0 specially when merging is
            // on.
            string[] strmergeImagesList = new string[] {
                local.GetString("strUseProtectiveYes"),
                local.GetString("strUseProtectiveNo") };

            for (int i = 0; i < strmergeImagesList.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strmergeImagesList[i];
                item.IsEnabled = true;
                cboMergeImages.Items.Add(item);
            }
            cboMergeImages.SelectedIndex = MainWindow.mySelf.m_intScanSettings_MergeImagesIdx;
            #endregion

            #region OriginalType
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_OriginalType.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strGetOriginalTypeContent(MainWindow.mySelf.m_strScanSettings_OriginalType[i]);
                item.IsEnabled = true;
                cboOriginalType.Items.Add(item);
            }
            cboOriginalType.SelectedIndex = MainWindow.mySelf.m_intScanSettings_OrigianlType;
            #endregion
            //------------------- Image Adjustment ---------------------
            #region FilterThreshold Advanced Enabled
            if (MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled == 0)
                chkDropoutAdvanced.IsChecked = false;
            else
                chkDropoutAdvanced.IsChecked = true;
            #endregion
            #region ColorDropOut
            // Index 0 is None, and vSetDropoutAdvanced disables the advanced option whenever that
            // entry is selected.
            string[] strColorDropoutList = new string[] {
                local.GetString("strNone"),
                local.GetString("strColorRed"),
                local.GetString("strColorGreen"),
                local.GetString("strColorBlue") };

            for (int i = 0; i < strColorDropoutList.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strColorDropoutList[i];
                item.IsEnabled = true;
                cboColorDropout.Items.Add(item);
            }
            cboColorDropout.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx;
            #endregion
            #region Scan Mode
            // The positions must match MainWindow.SM_COLOR, SM_GRAY, SM_LINEART and
            // SM_MULTICOLOROUTPUT. vSetFileCompression and vSetColorDropout compare
            // cboScanMode.SelectedIndex directly with those constants.
            string[] strScanModeList = new string[] {
                local.GetString("strColor"),
                local.GetString("strGray"),
                local.GetString("strLineart"),
                local.GetString("strMultiColorOutput") };

            for (int i = 0; i < strScanModeList.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strScanModeList[i];
                item.IsEnabled = true;
                cboScanMode.Items.Add(item);
            }
            // Selecting the mode runs vSetMultiColorOutput, which checks or clears all six output
            // boxes and their fields. The restore further down puts the captured values back.
            cboScanMode.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanMode;
            #endregion
            #region Rotation
            string[] strRotationList = new string[] {
                local.GetString("strNone"),
                local.GetString("strRotation90CW"),
                local.GetString("strRotation90CCW"),
                local.GetString("strRotation180") };

            for (int i = 0; i < strRotationList.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = strRotationList[i];
                item.IsEnabled = true;
                cboRotation.Items.Add(item);
            }
            cboRotation.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_RotationIdx;
            #endregion

            #region Detection control
            // Set after the scan-size selection above, so a non-Auto size has already stored 0 for
            // deskew and the box shows it unchecked.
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

            // The alarm option is only usable while stop-scanning is checked.
            chkMultiFeedAlarmOn.IsEnabled = (bool)(chkStopScanning.IsChecked) ? true : false;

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
            #endregion

            #region Mulri-PageOutput control

            // Writes back the output flags captured at the start, undoing whatever
            // vSetMultiColorOutput stored while the combos were being selected.
            if (bFrontSideColor)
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

            // The boxes are then set from the restored fields.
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

            // Recounts each side so that the last remaining checked output is locked, then
            // refreshes the mode-dependent image controls.
            vCheckFrontSideOutput();
            vCheckRearSideOutput();

            #endregion

            #region Scan to OCR setting.
            // Whether the OCR setup succeeds decides whether the real language list is offered.
            OCR ocr = new OCR();
            if (ocr.InitSetting() == true)
            {
                int i = 0;
                int iSavedLanguageIdx = 0;
                string strLanguage = MainWindow.mySelf.m_strScanTo_OCRLanguage;

                // Assigned before items are added and before SelectedIndex is set, because the
                // language selection handler looks up strOcrLanguageList at the selected index.
                strOcrLanguageList = ocr.GetLanguageList();
                foreach (string strContent in strOcrLanguageList)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = strContent;
                    item.IsEnabled = true;
                    cboOCRLanguage.Items.Add(item);

                    // Remembers the position that matches the stored language. With no match, the
                    // first language is selected; if the same name appears twice, the later
                    // position wins.
                    if (strLanguage.Equals(strContent))
                        iSavedLanguageIdx = i;

                    i++;
                }
                cboOCRLanguage.SelectedIndex = iSavedLanguageIdx;
                bOcrInitialSucceed = true;
            }
            else //OCR not install ready.
            {
                // Without a working OCR setup only "English" is offered and bOcrInitialSucceed
                // stays false, which makes the warning visible below.
                strOcrLanguageList = new string[] { "English" };
                foreach (string strContent in strOcrLanguageList)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = strContent;
                    item.IsEnabled = true;
                    cboOCRLanguage.Items.Add(item);
                }
                cboOCRLanguage.SelectedIndex = 0;
            }

            // Applies the OCR-related states. The language controls are enabled, open-after-save
            // and searchable PDF are checked and locked, and the not-installed warning appears
            // when OCR setup failed. Finally, the PDF/A rule is applied for the current file type.
            vSetOcrLanguage();
            vSetOpenAfterOCR();
            vSetOcrNotInstallWarning(true);
            vSetSearchablePDF();
            vSetManagerForPDFA();
            #endregion

            #region Image Adjustment settings
            // The brightness and contrast text boxes mirror the slider values as integers.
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

            // Without the ultrasonic sensor, stop-scanning is forced off and locked.
            // vSetStopScanAfterMultiFeed returns early in that case, so later changes do not
            // re-enable it.
            if (!MainWindow.mySelf.bUltrasonicExist)
            {
                chkStopScanning.IsChecked = false;
                chkStopScanning.IsEnabled = false;
                chkStopScanning.Foreground = Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = 0;
            }

            // Document protection and the threshold text are hidden whatever the stored values
            // are.
            this.chkDocumentProtection.Visibility = System.Windows.Visibility.Hidden;
            this.txtFilterThreshold.Visibility = System.Windows.Visibility.Hidden;
            // Final refreshes: the save-path warning, the file-name preview and the
            // merge-dependent orientation state.
            vCheckSavePathExist(txtSavePath.Text);
            vSetFileSaveName();
            vCheckDocumentOrientation();
            #endregion
        }

        /// <summary>
        /// Set the saved file name.
        /// </summary>
        private void vSetFileSaveName()
        {
            // With no custom name selected, the preview is the example label, a space, the current
            // time string, "0001" and the extension. Otherwise the stored custom name is followed
            // by "000001"; for example, the custom name "Scan" with a PDF type ends in
            // "Scan000001.pdf".
            string strCWH = local.GetString("strExample"); ;

            if (MainWindow.mySelf.m_intScanTo_CustomFilenameSelected == 0)
                txtCustomName.Text = strCWH + " " + MainWindow.mySelf.CurrentTimeToString() + "0001" + strGetCurrentFileTypeExtension();
            else
                txtCustomName.Text = strCWH + " " + MainWindow.mySelf.m_strScanTo_CustomFilename + "000001" + strGetCurrentFileTypeExtension();
        }

        /// <summary>
        /// Shows the invalid-path warning grid when the folder does not exist. Null or empty paths
        /// count as missing, since Directory.Exists returns false for them.
        /// </summary>
        private void vCheckSavePathExist(string strPath)
        {
            bool bexist = false;
            if (System.IO.Directory.Exists(strPath))
                bexist = true;

            if (bexist == false)
            {
                txtSavePathInvalid.Text = local.GetString("strSavePathInvalid");
                gridSavePathWarning.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                gridSavePathWarning.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        #endregion

        #region UI control
        /// <summary>
        /// PreviewTextInput filter for the long-sheet length. e.Text holds only the newly typed
        /// characters, so any non-digit is rejected. For accepted digits, it parses the box's
        /// current text, which does not yet include the new character, and stores it;
        /// txtLongSheetLength_KeyUp parses again after the key has been applied.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            System.Console.WriteLine("NumberValidationTextBox");
            Regex regex = new Regex("[^0-9]+");
            
            //If the key is not number, set true.
            e.Handled = regex.IsMatch(e.Text);
            if (!e.Handled)
            {
                int newlength = MainWindow.mySelf.m_intScanSettings_LongSheetLength;
                try
                {
                    newlength = System.Convert.ToInt32(txtLongSheetLength.Text);
                }
                catch
                {
                    e.Handled = true;
                }
                finally
                {
                    // Stores the value only when the input was accepted and the current text
                    // parsed.
                    if (!e.Handled)
                    {
                        MainWindow.mySelf.m_intScanSettings_LongSheetLength = newlength;
                        System.Console.WriteLine("NumberValidationTextBox value is {0:G}",
                            MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Re-reads the whole box after each key, so the stored length includes the last digit.
        /// Text that does not parse, such as an empty box, leaves the stored value unchanged.
        /// </summary>
        private void txtLongSheetLength_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                MainWindow.mySelf.m_intScanSettings_LongSheetLength = System.Convert.ToInt32(txtLongSheetLength.Text);
                System.Console.WriteLine("txtLongSheetLength_KeyUp LongSheetLength is {0:G}",
                    MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// True only for one or more ASCII letters. An empty string, digits, spaces or accented
        /// letters all fail.
        /// </summary>
        private bool IsAlphabetic(string s)
        {
            Regex regex = new Regex("^[a-zA-Z]+$");
            return regex.IsMatch(s);
        }

        /// <summary>
        /// Lets typed text through only when every character is an ASCII letter.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (!IsAlphabetic(e.Text))
                e.Handled = true;
        }

        /// <summary>
        /// Blocks the space key at key-down level, separately from the letter filter in
        /// TextBox_PreviewTextInput.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Cancels any paste whose data is not a string made only of ASCII letters, the same test
        /// that IsAlphabetic applies to typed input.
        /// </summary>
        private void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            System.Console.WriteLine("PasteHandler");
            System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;
            bool isText = false;

            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // Handle text paste
                string text = e.DataObject.GetData(typeof(string)) as string;
                if (IsAlphabetic(text))
                    isText = true;
            }

            // Cancel if not a text
            if (!isText)
                e.CancelCommand();
        }
        #endregion

        #region Code activated by UI events.
        // -------------------------- UI Control.
        //------------------ Browse the file save path -------------
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            // Opens the WinForms folder picker at the current path. Any result other than Cancel
            // is taken as acceptance: the path is shown, stored and checked for the warning.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.SelectedPath = txtSavePath.Text;
            System.Windows.Forms.DialogResult dr = dialog.ShowDialog();
            if ((dr == System.Windows.Forms.DialogResult.Cancel))
            {
                System.Console.WriteLine("User cancel the save process.");
            }
            else//Press the ok botton
            {
                String selectedPath = dialog.SelectedPath;
                txtSavePath.Text = selectedPath;
                MainWindow.mySelf.m_strScanTo_SavePath = selectedPath;
                System.Console.WriteLine("User select the {0}:directory.", selectedPath);
                vCheckSavePathExist(txtSavePath.Text);
            }
        }
        //------------------ Set the file name -------------
        private void btnCustomName_Click(object sender, RoutedEventArgs e)
        {
            // Opens NameDialog with the stored custom name as its default. Only a non-empty answer
            // replaces the stored name, but the preview is refreshed whenever the dialog is
            // confirmed.
            string strDefaultValue = MainWindow.mySelf.m_strScanTo_CustomFilename;
            string strQuestion = local.GetString("strSelectFileNameFormat");
            NameDialog dlg = new NameDialog(strQuestion, strDefaultValue);

            if (dlg.ShowDialog() == true)
            {
                if (dlg.Answer != string.Empty && dlg.Answer != null)
                {
                    MainWindow.mySelf.m_strScanTo_CustomFilename = dlg.Answer.ToString();
                }
                vSetFileSaveName();
            }
        }
        //---------------------------------Scan Setting -------------------------
        //-------------------Scan Source
        private void cboScanSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the source index, then looks up its raw name to drive everything else. After
            // loading, a source whose name contains "flatbed" in any case selects original type 1,
            // and any other source selects type 0.
            int iSelectScanSource = cboScanSource.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanSource = iSelectScanSource;
            string newContent = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (bWinLoadFinished)
            {
                if (newContent.ToLower().Contains("flatbed"))
                    cboOriginalType.SelectedIndex = 1;
                else
                    cboOriginalType.SelectedIndex = 0;
            }
            

            System.Console.WriteLine("change Scan Source {0:G}",
                iSelectScanSource);

            // The order matters here. vSetMultiColorOutput runs before vSetDescreen and
            // vSetContrast, which read the output boxes it has just set. vCheckBlankPageRemoval
            // and vCheckDocumentOrientation then read the merge flag that vSetMergeImages may have
            // cleared.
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
        //-------------------Scan Mode
        private void cboScanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the mode first, because vSetMultiColorOutput, vSetDescreen and vSetContrast
            // read the stored field, while vSetColorDropout and vSetFileCompression read the
            // combo.
            int iSelectScanMode = cboScanMode.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanMode = iSelectScanMode;

            System.Console.WriteLine("change Scan Mode {0:G}",
                iSelectScanMode);

            // The output boxes are reset before the dependent image controls are recomputed from
            // them.
            vSetMultiColorOutput();
            vSetColorDropout();
            vSetFileCompression();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }
        //-------------------Scan Size
        private void cboScanSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iSelectScanSize = cboScanSize.SelectedIndex;

            // Deskew is only available for Auto. During loading the box is checked but the stored
            // value is left alone, so the later assignment from m_intScanSettings_Deskew restores
            // the saved choice. Other sizes always store 0.
            if (iSelectScanSize == 0)//Auto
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

            MainWindow.mySelf.m_intScanSettings_ScanSize = iSelectScanSize;
            System.Console.WriteLine("change Scan Size {0:G}",
                iSelectScanSize);

            // The length input and the multi-feed stop both depend on whether the long-sheet size
            // is selected.
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
        }
        //-------------------Scan Resolution
        private void cboScanResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the index, then re-evaluates every option that depends on resolution:
            // long-sheet availability, the A5/B5 sizes, the length box, multi-feed stop,
            // punch-hole removal and text-orientation detection.
            int iSelectScanResolution = cboScanResolution.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_ScanResolution = iSelectScanResolution;
            System.Console.WriteLine("change resolution {0:G}",
                iSelectScanResolution);

            vSetScanSizeLongSheet();
            vSetScanSizeA5B5();
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
            vCheckPunchHolesRemoval();
            vSetDocumentOrientation();
        }
        //-------------------Rotation 
        private void cboDocumentOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iSelectDocumentOrientation= cboDocumentOrientation.SelectedIndex;

            // The selected position is stored as an index into
            // m_strScanSettings_DocumentOrientation.
            MainWindow.mySelf.m_intScanSettings_DocumentOrientation = iSelectDocumentOrientation;
            System.Console.WriteLine("change Document Orientation {0:G}",
                iSelectDocumentOrientation);
        }
        //-------------------Original Type
        private void cboOriginalType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iSelectOriginalType = cboOriginalType.SelectedIndex;

            MainWindow.mySelf.m_intScanSettings_OrigianlType = iSelectOriginalType;
            System.Console.WriteLine("change Original Type {0:G}",
                iSelectOriginalType);
        }
        //-------------------Deskew 
        private void chkDeskew_Click(object sender, RoutedEventArgs e)
        {
            // Check boxes store 1 when checked and 0 when cleared; the other simple click handlers
            // below follow the same mapping.
            MainWindow.mySelf.m_intScanSettings_Deskew = ((bool)chkDeskew.IsChecked) ? 1 : 0;
        }
        //-------------------Remove Blank Page 
        private void chkRemoveBlankPage_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_BlankPageRemoval = ((bool)chkRemoveBlankPage.IsChecked) ? 1 : 0;
        }
        //-------------------Stop Scanning 
        private void chkStopScanning_Click(object sender, RoutedEventArgs e)
        {
            // The alarm box follows stop-scanning. Checking stop-scanning also enables and checks
            // the alarm, clearing it disables and clears the alarm, and the alarm field is stored
            // from the result.
            MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = ((bool)chkStopScanning.IsChecked) ? 1 : 0;

            chkMultiFeedAlarmOn.IsEnabled = ((bool)chkStopScanning.IsChecked) ? true : false;
            chkMultiFeedAlarmOn.IsChecked = ((bool)chkStopScanning.IsChecked) ? true : false;
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = ((bool)chkMultiFeedAlarmOn.IsChecked) ? 1 : 0;
        }
        //-------------------Multi-Feed Alarm On
        private void chkMultiFeedAlarmOn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = ((bool)chkMultiFeedAlarmOn.IsChecked) ? 1 : 0;
        }
        //-------------------Continute Scan After Last Page 
        private void chkContinueScan_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage = ((bool)chkContinueScan.IsChecked) ? 1 : 0;
        }
        //-------------------Document Protection 
        private void chkDocumentProtection_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_DocumentProtection = ((bool)chkDocumentProtection.IsChecked) ? 1 : 0;
        }
        //-------------------Thick Media 
        private void chkThickMedia_Click(object sender, RoutedEventArgs e)
        {
            // Thick media blocks the multi-feed stop, so that state is re-evaluated.
            MainWindow.mySelf.m_intScanSettings_ThickMediaMode = ((bool)chkThickMedia.IsChecked) ? 1 : 0;
            vSetStopScanAfterMultiFeed();
        }
        //-------------------Merge Images 
        private void chkMergeImages_Click(object sender, RoutedEventArgs e)
        {
            // Merging affects long-sheet size, blank-page removal, multi-feed stop and
            // orientation, so all four are recomputed here.
            MainWindow.mySelf.m_intScanSettings_MergeImages = ((bool)chkMergeImages.IsChecked) ? 1 : 0;
            vSetScanSizeLongSheet();
            vCheckBlankPageRemoval();
            vSetStopScanAfterMultiFeed();
            vCheckDocumentOrientation();
        }
        private void cboMergeImages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The merge mode index matters to vSetStopScanAfterMultiFeed, which blocks the stop
            // when merging is on and index 0 is selected.
            int iSelectMerge = cboMergeImages.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_MergeImagesIdx = iSelectMerge;
            System.Console.WriteLine("change MergeImages Idx {0:G}",
                    iSelectMerge);
            vSetStopScanAfterMultiFeed();
        }
        //---------------------------------Multi-Page Output------------------------
        private void vCheckFrontSideOutput()
        {
            // Counts the checked front outputs. With two or more, all three boxes are enabled;
            // with exactly one, that box is disabled so the last output cannot be cleared; with
            // none, the enabled states are left as they are. For example, with Color and Gray
            // checked, clearing Gray drops the count to 1 and Color is locked.
            int iCount = 0;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1)
                iCount++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1)
                iCount++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1)
                iCount++;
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

            // Dropout, descreen and contrast availability depend on which outputs are checked.
            vSetColorDropout();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }

        private void chkFrontSideColor_Click(object sender, RoutedEventArgs e)
        {
            // Stores the new state, then recounts the front side so the lock on the last checked
            // output is updated.
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = ((bool)chkFrontSideColor.IsChecked) ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void chkFrontSideGray_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = ((bool)chkFrontSideGray.IsChecked) ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void chkFrontSideBW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = ((bool)chkFrontSideBW.IsChecked) ? 1 : 0;
            vCheckFrontSideOutput();
        }

        private void vCheckRearSideOutput()
        {
            // Same counting rule as vCheckFrontSideOutput, applied to the rear-side boxes.
            int iCount = 0;
            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1)
                iCount++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1)
                iCount++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1)
                iCount++;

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
            MainWindow.mySelf.m_intScanSettings_RearSideColor = ((bool)chkRearSideColor.IsChecked) ? 1 : 0;
            vCheckRearSideOutput();
        }

        private void chkRearSideGray_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_RearSideGray = ((bool)chkRearSideGray.IsChecked) ? 1 : 0;
            vCheckRearSideOutput();
        }

        private void chkRearSideBW_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intScanSettings_RearSideBW = ((bool)chkRearSideBW.IsChecked) ? 1 : 0;
            vCheckRearSideOutput();
        }

        //---------------------------------Image Adjustment------------------------
        //-------------------Brightness
        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated toward zero, so 12.7 stores 12, and the text box shows
            // the same integer.
            Double valueDouble = sliderBrightness.Value;
            int valueInt = (int)valueDouble;
            txtBrightness.Text = valueInt.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Brightness = valueInt;
        }
        //-------------------Contrast
        private void sliderContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Double valueDouble = sliderContrast.Value;
            int valueInt = (int)valueDouble;
            txtContrast.Text = valueInt.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Contrast = valueInt;
        }
        //-------------------Filter Threshold
        private void sliderFilterThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only the stored threshold changes; txtFilterThreshold stays hidden and is not
            // updated.
            Double valueDouble = sliderFilterThreshold.Value;
            int valueInt = (int)valueDouble;

            MainWindow.mySelf.m_intImageAdjustment_FilterThreshold = valueInt;
        }
        private void chkUnsharpMask_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_UnsharpMask = ((bool)chkUnsharpMask.IsChecked) ? 1 : 0;
        }
        private void chkDescreen_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_Descreen = ((bool)chkDescreen.IsChecked) ? 1 : 0;
        }
        private void chkTextEnhanced_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_TextEnhanced = ((bool)chkTextEnhanced.IsChecked) ? 1 : 0;
        }
        private void chkPunchHolesRemoval_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval = ((bool)chkPunchHolesRemoval.IsChecked) ? 1 : 0;
        }
        //-------------------Color Dropout
        private void cboColorDropout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reapplies the advanced option for the new dropout colour. Choosing None (index 0)
            // clears it, and the threshold slider is enabled only while advanced is checked.
            int iSelectColorDropout = cboColorDropout.SelectedIndex;

            MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx = iSelectColorDropout;
            System.Console.WriteLine("change Color Dropout {0:G}",
                iSelectColorDropout);

            vSetDropoutAdvanced(true);
            vSetFilterThreshold(((bool)chkDropoutAdvanced.IsChecked) ? true : false);
        }
        //-------------------Rotation
        private void cboRotation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iSelectRotation = cboRotation.SelectedIndex;

            // Stored as the index into the rotation list built in InitializeSettings.
            MainWindow.mySelf.m_intImageAdjustment_RotationIdx = iSelectRotation;
            System.Console.WriteLine("change Rotation {0:G}",
                iSelectRotation);
        }
        //---------------------------------Save to PC------------------------
        //-------------------Searchable PDF
        private void chkSearchablePDF_Click(object sender, RoutedEventArgs e)
        {
            // Stores "1" or "0"; vSetSearchablePDF then checks and locks the box again and stores
            // "1". The warning is shown only if the clicked value requests searchable output and
            // OCR setup failed.
            bool bSearchablePDF = (bool)chkSearchablePDF.IsChecked;
            MainWindow.mySelf.m_strScanTo_SearchablePDF = bSearchablePDF ? "1" : "0";
            System.Diagnostics.Debug.WriteLine("chkSearchablePDF_Click : " + MainWindow.mySelf.m_strScanTo_SearchablePDF);

            vSetOcrLanguage();
            vSetFileCompression();
            vSetSearchablePDF();
            vSetOcrNotInstallWarning(bSearchablePDF);
        }
        //-------------------Open After Done
        private void chkOpenAfterOCR_Click(object sender, RoutedEventArgs e)
        {
            // Stored as the string "1" or "0", the same form InitializeSettings reads back with
            // Convert.ToInt32.
            MainWindow.mySelf.m_strScanTo_OpenAfterDone = ((bool)chkOpenAfterOCR.IsChecked) ? "1" : "0";
            System.Console.WriteLine("chkOpenAfterOCR_Click : " + MainWindow.mySelf.m_strScanTo_OpenAfterDone);
        }
        //-------------------FilterThreshold
        private void chkDropoutAdvanced_Click(object sender, RoutedEventArgs e)
        {
            // Stores the advanced flag and enables the threshold slider only while it is checked;
            // clearing it sets the slider to 30.
            MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = ((bool)chkDropoutAdvanced.IsChecked) ? 1 : 0;

            vSetFilterThreshold((bool)chkDropoutAdvanced.IsChecked);
            System.Console.WriteLine("chkDropoutAdvanced_Click : " + MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled.ToString());
        }
        //-------------------Compression Ratio
        private void sliderCompressionRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The compression setting is stored as a string of the truncated slider value, the
            // same form read back with iGetValidValue.
            Double valueDouble = sliderCompressionRatio.Value;
            int valueInt = (int)valueDouble;
            MainWindow.mySelf.m_strScanTo_FileCompression = valueInt.ToString();
            System.Diagnostics.Debug.WriteLine("sliderCompressionRatio_ValueChanged : " + MainWindow.mySelf.m_strScanTo_FileCompression);
        }
        //-------------------Application
        private void cboApplication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iSelectProg = cboApplication.SelectedIndex;
            // Stores the selected item's content as text. With no selection the null-conditional
            // yields null, and Convert.ToString turns that into an empty string.
            MainWindow.mySelf.m_strScanTo_Application = System.Convert.ToString((cboApplication.SelectedItem as ComboBoxItem)?.Content);
            System.Console.WriteLine("change Application {0:G}", iSelectProg);
        }
        //-------------------File Type
        private void cboFileType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iSelectFileType = cboFileType.SelectedIndex;
            // The index is stored as a string, matching how it is read back with iGetValidValue.
            MainWindow.mySelf.m_strScanTo_FileTypeIdx = iSelectFileType.ToString();

            System.Diagnostics.Debug.WriteLine("change File Type {0:G}", iSelectFileType);
            // The OCR warning is hidden first; vSetManagerForPDFA shows it again for PDF/A when
            // OCR setup failed.
            gridOcrWarning.Visibility = System.Windows.Visibility.Hidden;

            // Each helper reads strFileTypeContent at the new index, and the preview picks up the
            // new extension.
            vSetScanSizeLongSheet();
            vSetSearchablePDF();
            vSetOcrLanguage();
            vSetOpenAfterOCR();
            vSetManagerForPDFA();
            vSetFileCompression();
            vSetFileSaveName();
        }
        //-------------------OCR Language
        private void cboOCRLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iSelectOcrLanguage = cboOCRLanguage.SelectedIndex;
            // Stores the language name rather than the index, and the load code finds it again by
            // name.
            MainWindow.mySelf.m_strScanTo_OCRLanguage = strOcrLanguageList[iSelectOcrLanguage];
            System.Console.WriteLine("change OCR Language {0:G}", strOcrLanguageList[iSelectOcrLanguage]);
        }

        #endregion
        #region Scan Setting UI event
        //--------------- Descreen ------------
        private void vSetDescreen()
        {
            // Descreen is allowed in colour and gray modes, and in multi-output mode when any
            // colour or gray box on either side is checked. In line-art mode, or in multi-output
            // with only line-art boxes checked, it is disabled.
            int iScanMode = MainWindow.mySelf.m_intScanSettings_ScanMode;
            bool bEnable = false;
            if (iScanMode == MainWindow.SM_COLOR || iScanMode == MainWindow.SM_GRAY)
            {
                bEnable = true;
            }
            else if (iScanMode == MainWindow.SM_MULTICOLOROUTPUT)//IDF_MULTI_COLOR_OUTPUT
            {
                if ((bool)chkFrontSideColor.IsChecked)
                    bEnable = true;
                if ((bool)chkFrontSideGray.IsChecked)
                    bEnable = true;
                if ((bool)chkRearSideColor.IsChecked)
                    bEnable = true;
                if ((bool)chkRearSideGray.IsChecked)
                    bEnable = true;
            }

            if (bEnable)
            {
                chkDescreen.IsEnabled = true;
            }
            else
            {
                // Clearing the box also stores descreen as off.
                chkDescreen.IsEnabled = false;
                chkDescreen.IsChecked = false;
                MainWindow.mySelf.m_intImageAdjustment_Descreen = 0;
            }
        }
        //-------------------- Searchable PDF -------------
        private void vSetSearchablePDF()
        {
            System.Diagnostics.Debug.WriteLine("vSetSearchablePDF");
            
            // Always checks and locks the box, whatever the file type, and stores it as on.
            chkSearchablePDF.IsChecked = true;
            chkSearchablePDF.IsEnabled = false;
            MainWindow.mySelf.m_strScanTo_SearchablePDF = "1";
        }
        //-------------------Save to PC------------------------
        private void vSetManagerForPDFA()
        {
            // Acts only when the selected raw file type contains "pdf/a(*.pdf)", ignoring case. In
            // that case the warning grid reflects the OCR setup result, and open-after-save and
            // searchable PDF are checked, locked and stored as "1". For other types nothing is
            // changed here.
            System.Diagnostics.Debug.WriteLine("vSetManagerForPDFA");
            string strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            if (strFileType.ToLower().Contains("pdf/a(*.pdf)"))
            {
                if (bOcrInitialSucceed)
                    gridOcrWarning.Visibility = System.Windows.Visibility.Hidden;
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
        }
        //-------------------Language------------------------
        private void vSetOcrLanguage()
        {
            System.Diagnostics.Debug.WriteLine("vSetOcrLanguage");
            // The language controls are always enabled, whatever the file type or OCR state.
            lblOCRLanguage.IsEnabled = true;
            cboOCRLanguage.IsEnabled = true;
        }
        //-------------------Open after scan and save------------------------
        private void vSetOpenAfterOCR()
        {
            string strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            {
                // Checks and locks open-after-save and stores "1" for every file type.
                chkOpenAfterOCR.IsChecked = true;
                chkOpenAfterOCR.IsEnabled = false;
                MainWindow.mySelf.m_strScanTo_OpenAfterDone = "1";
            }
        }
        //-------------------Message------------------------
        private void vSetOcrNotInstallWarning(bool bDisplay)
        {
            System.Diagnostics.Debug.WriteLine("vSetOcrNotInstallWarning");
            // Shown only when the caller asks for it and OCR setup did not succeed; any other call
            // hides it.
            if (bDisplay == true
                && bOcrInitialSucceed == false)
            {
                gridOcrWarning.Visibility = System.Windows.Visibility.Visible;
                txtOcrNotInstalled.Text = local.GetString("strOcrHasNotInstalled");
            }
            else
            {
                gridOcrWarning.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        //-------------------set state of control
        private void vSetFileCompression()
        {
            System.Diagnostics.Debug.WriteLine("vSetFileCompression");
            // The compression slider and its labels are enabled only in colour or gray mode, for a
            // file type whose raw entry contains "jpg" or "pdf", while searchable PDF is
            // unchecked. For example, gray mode with "JPEG(*.jpg)" and searchable cleared enables
            // it, while line art or BMP disables it.
            bool bEnable = false;
            // The local name shadows the field, so the field is reached through this.
            string strFileTypeContent = this.strFileTypeContent[cboFileType.SelectedIndex];

            // Compares the combo index with the SM_ constants, relying on the list order built in
            // InitializeSettings.
            if (cboScanMode.SelectedIndex == MainWindow.SM_COLOR || cboScanMode.SelectedIndex == MainWindow.SM_GRAY)//color & gray
            {
                if (strFileTypeContent.ToLower().Contains("jpg") ||
                    strFileTypeContent.ToLower().Contains("pdf"))
                {
                    if (!(bool)chkSearchablePDF.IsChecked)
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

        private void vSetColorDropout()
        {
            // Dropout is available in gray and line-art modes, and in multi-output mode when any
            // gray or line-art box is checked; colour mode alone disables it. Disabling also
            // clears the advanced option and stores 0 for it.
            bool bEnable = false;
            if (cboScanMode.SelectedIndex == MainWindow.SM_GRAY) //Gray
                bEnable = true;
            else if (cboScanMode.SelectedIndex == MainWindow.SM_LINEART) //Line Art
                bEnable = true;
            else if (cboScanMode.SelectedIndex == MainWindow.SM_MULTICOLOROUTPUT) //Multi Output
            {
                if ((bool)chkFrontSideGray.IsChecked)
                    bEnable = true;
                if ((bool)chkFrontSideBW.IsChecked)
                    bEnable = true;
                if ((bool)chkRearSideGray.IsChecked)
                    bEnable = true;
                if ((bool)chkRearSideBW.IsChecked)
                    bEnable = true;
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
            // The advanced option then follows the dropout combo's state and selected colour, and
            // the threshold slider follows the advanced box. For example, in colour mode the
            // slider ends up disabled at 30.
            vSetDropoutAdvanced((bool)cboColorDropout.IsEnabled);
            vSetFilterThreshold((bool)chkDropoutAdvanced.IsChecked);
        }

        private void vSetOriginalType()
        {

        }
        //----------------------Merge Images---------------
        private void vSetMergeImages()
        {
            // Merging is offered only when the raw source name contains "duplex" in any case.
            // Otherwise the box is cleared and merging is stored as 0.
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

            if (chkMergeImages.IsEnabled == false)
            {
                chkMergeImages.IsChecked = false;
                MainWindow.mySelf.m_intScanSettings_MergeImages = 0;
            }
        }

        private void vCheckBlankPageRemoval()
        {
            // Blank-page removal is blocked for a flatbed source and while merging is on. Blocking
            // clears it, greys the caption and stores 0; when it is allowed, the box is enabled
            // and its checked state is kept.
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

        private void vCheckDocumentOrientation()
        {
            // Merging locks the orientation combo on its first entry; turning merge off re-enables
            // the combo without changing the selection.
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

        private void vCheckPunchHolesRemoval()
        {
            // Here bEnable set to true means the option is turned off: that happens for a flatbed
            // source above 600 dpi, or for a resolution equal to MainWindow.SR_100. For example, a
            // flatbed source at 1200 clears and locks it, while a non-flatbed source at 1200
            // leaves it available. The resolution comes from parsing the raw string at the
            // selected index.
            bool bEnable = false;
            int iResolution = System.Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if ((strSource.ToLower().Contains("flatbed") && iResolution > 600)
                || iResolution == MainWindow.SR_100)
                bEnable = true;

            if (bEnable == true)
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
            // At MainWindow.SR_100, every orientation whose raw value contains "textorientation"
            // is disabled and hidden, and if one of them is selected the combo falls back to entry
            // 0. At other resolutions those entries are shown again. Items are paired with the raw
            // array by index, so both must have the same length and order.
            int iResolution = System.Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            if (iResolution == MainWindow.SR_100)
            {
                for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
                {
                    ComboBoxItem itm = cboDocumentOrientation.Items[i] as ComboBoxItem;
                    string strContent = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    if (strContent.ToLower().Contains("textorientation"))
                    {
                        itm.IsEnabled = false;
                        itm.Visibility = System.Windows.Visibility.Hidden;
                        if (cboDocumentOrientation.SelectedIndex == i)
                        {
                            cboDocumentOrientation.SelectedIndex = 0;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
                {
                    ComboBoxItem itm = cboDocumentOrientation.Items[i] as ComboBoxItem;
                    string strContent = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    if (strContent.ToLower().Contains("textorientation"))
                    {
                        itm.IsEnabled = true;
                        itm.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        private void vCheckThickMedia()
        {
            // Thick media is unavailable for a flatbed source; switching to flatbed clears it and
            // stores 0.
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
        #region Scan Setting Setup
        //------------------------ Stop After Multi-Feed --------------
        private void vSetStopScanAfterMultiFeed()
        {
            bool bEnable = true;
            // The selected size item is read before the sensor test, so cboScanSize needs a
            // selection even when the method returns early. Without the ultrasonic sensor nothing
            // changes here, which leaves the lock set in InitializeSettings.
            System.Windows.Controls.ComboBoxItem cbiScanSize = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;

            if(!MainWindow.mySelf.bUltrasonicExist)
                return;

            // Stop-after-multi-feed is blocked by a flatbed source, by merging with merge mode
            // index 0, by the long-sheet size, or by thick-media mode.
            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strSource.ToLower().Contains("flatbed"))
            {
                bEnable = false;
            }

            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1
                && MainWindow.mySelf.m_intScanSettings_MergeImagesIdx == 0)
            {
                bEnable = false;
            }

            if (cbiScanSize.Tag == "longsheet" 
                || MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 1)
            {
                bEnable = false;
            }

            // Disabling clears both boxes and stores 0 for both. The enabled branch
            // leaves chkMultiFeedAlarmOn as it is; only chkStopScanning_Click enables it.
            if (bEnable == false)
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
        //------------------------ Source Length---------
        private void vSetScanSizeLength()
        {
            // The length label, unit and box are enabled only for the long-sheet size item, but
            // all three are then hidden whatever the size.
            System.Windows.Controls.ComboBoxItem cbiScanSize = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
            if (cbiScanSize.Tag == "longsheet")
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
            lblLength.Visibility = System.Windows.Visibility.Hidden;
            lblUnitMM.Visibility = System.Windows.Visibility.Hidden;
            txtLongSheetLength.Visibility = System.Windows.Visibility.Hidden;
        }
        //-------------------------- A5/B5 --------------
        private void vSetScanSizeA5B5()
        {
            int i;
            // At MainWindow.SR_100, every size tagged "A5B5" (A5, A6, B5 and B6) is disabled and
            // hidden, and if one of them was selected the combo falls back to Auto. At other
            // resolutions they are shown again.
            int iScanResolution = System.Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            if (iScanResolution == MainWindow.SR_100)
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem itm = cboScanSize.Items[i] as ComboBoxItem;
                    if ((string)itm.Tag == "A5B5")
                    {
                        itm.IsEnabled = false;
                        itm.Visibility = System.Windows.Visibility.Hidden;
                    }
                }

                ComboBoxItem curItm = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
                if ((string)curItm.Tag == "A5B5")
                    cboScanSize.SelectedIndex = 0;
            }
            else
            {
                for (i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem itm = cboScanSize.Items[i] as ComboBoxItem;
                    if ((string)itm.Tag == "A5B5")
                    {
                        itm.IsEnabled = true;
                        itm.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        //-----------------Base On Source Change Resolution List Enabled
        private void vSetScanResolution()
        {
            int i;
            bool bEnable = false;
            int iResolution;

            // Resolutions above 600 are only offered for a flatbed source. For other sources each
            // such item is disabled and hidden, and if it was selected the combo first falls back
            // to index 0. For example, switching from flatbed at 1200 to duplex resets the
            // resolution to the first entry; items are matched to m_strScanSettings_ScanResolution
            // by index.
            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strSource.ToLower().Contains("flatbed"))
            {
                bEnable = true;
            }

            for (i = 0; i < cboScanResolution.Items.Count; i++)
            {
                ComboBoxItem itemR = cboScanResolution.Items[i] as ComboBoxItem;
                iResolution = System.Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[i]);
                if (iResolution > 600 && !bEnable)
                {
                    if (cboScanResolution.SelectedIndex == i)
                        cboScanResolution.SelectedIndex = 0;

                    itemR.IsEnabled = false;
                    itemR.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    itemR.IsEnabled = true;
                    itemR.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        //----------------------Scan Size Long Sheet---------------
        private void vSetScanSizeLongSheet()
        {
            System.Diagnostics.Debug.WriteLine("vSetScanSizeLongSheet");
            int i;
            string strContent = null;

            // MainWindow decides from the raw selected file type whether long sheet is allowed.
            // Items are paired by index with m_strScanSettings_ScanSize and matched on "longsheet"
            // in the raw name. When long sheet is not allowed, a selected long-sheet size falls
            // back to Auto (index 0).
            if (MainWindow.mySelf.bIsLongSheetCanEnable(strFileTypeContent[cboFileType.SelectedIndex]))
            {
                //Set LongSheet Scan Size can be selected.
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem itm = cboScanSize.Items[i] as ComboBoxItem;
                    strContent = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (strContent.ToLower().Contains("longsheet"))
                    {
                        itm.IsEnabled = true;
                        itm.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem itm = cboScanSize.Items[i] as ComboBoxItem;
                    strContent = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (strContent.ToLower().Contains("longsheet"))
                    {
                        itm.IsEnabled = false;
                        itm.Visibility = System.Windows.Visibility.Hidden;
                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }
        //----------------------Scan Size Legal ---------------
        private void vSetScanSizeLegal()
        {
            System.Diagnostics.Debug.WriteLine("vSetScanSizeLegal");
            int i;
            string strContent = null;

            // Same pattern for entries containing "legal"; the decision comes from
            // MainWindow.bIsLegalCanEnable, which takes no file-type argument.
            if (MainWindow.mySelf.bIsLegalCanEnable())
            {
                //Set Legal Scan Size can be selected.
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    System.Windows.Controls.ComboBoxItem itm = cboScanSize.Items[i] as ComboBoxItem;
                    strContent = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (strContent.ToLower().Contains("legal"))
                    {
                        itm.IsEnabled = true;
                        itm.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    System.Windows.Controls.ComboBoxItem itm = cboScanSize.Items[i] as ComboBoxItem;
                    strContent = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (strContent.ToLower().Contains("legal"))
                    {
                        itm.IsEnabled = false;
                        itm.Visibility = System.Windows.Visibility.Hidden;
                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }
        //-------------------Filter Threshold Advanced------------------------
        private void vSetDropoutAdvanced(bool bEnable)
        {
            // With dropout None (index 0), the advanced option is disabled, cleared and stored as
            // 0. With a colour chosen, it is enabled only when bEnable is true, and bEnable false
            // leaves its state unchanged.
            int iSelectColorDropout = cboColorDropout.SelectedIndex;
            if (iSelectColorDropout == 0)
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
        //-------------------Filter Threshold Value------------------------
        private void vSetFilterThreshold(bool bEnable)
        {
            // When enabled, the slider shows the stored threshold; when disabled, it is set to 30.
            // txtFilterThreshold stays hidden in both branches.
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
        //-------------------Contrast And Brightness------------------------
        private void vSetContrast()
        {
            // Same availability rule as vSetDescreen: colour or gray mode, or multi-output with
            // any colour or gray box checked. When contrast is unavailable, the slider is reset to
            // 0 before being disabled and the text is greyed.
            int iScanMode = MainWindow.mySelf.m_intScanSettings_ScanMode;
            bool bEnable = false;
            if (iScanMode == MainWindow.SM_COLOR || iScanMode == MainWindow.SM_GRAY)
            {
                bEnable = true;
            }
            else if (iScanMode == MainWindow.SM_MULTICOLOROUTPUT)//IDF_MULTI_COLOR_OUTPUT
            {
                if ((bool)chkFrontSideColor.IsChecked)
                    bEnable = true;
                if ((bool)chkFrontSideGray.IsChecked)
                    bEnable = true;
                if ((bool)chkRearSideColor.IsChecked)
                    bEnable = true;
                if ((bool)chkRearSideGray.IsChecked)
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
        #endregion
        #region Multi-Page Output
        //-------------------MultiPageOutput---------------------------
        private void vSetMultiColorOutput()
        {
            // In multi-output mode, MultiPageOutput is stored as 1 and every output box is checked
            // and enabled. In any other mode, the grid is disabled and every box is cleared, with
            // 0 stored. Rear-side boxes follow the front only for a duplex source.
            if (MainWindow.mySelf.m_intScanSettings_ScanMode == MainWindow.SM_MULTICOLOROUTPUT)//IDF_MULTI_COLOR_OUTPUT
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

        private void vSetColorOutput(bool bCheck, bool bEnable)
        {
            // Sets the front colour box and field from the arguments. The rear box copies them
            // only when the raw source name contains "duplex"; otherwise it is cleared, disabled
            // and stored as 0.
            chkFrontSideColor.IsChecked = bCheck;
            chkFrontSideColor.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = (bCheck ? 1 : 0);

            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strSource.ToLower().Contains("duplex"))
            {
                chkRearSideColor.IsChecked = bCheck;
                chkRearSideColor.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideColor = (bCheck ? 1 : 0);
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
            // Same front/rear rule as vSetColorOutput, applied to the gray boxes.
            chkFrontSideGray.IsChecked = bCheck;
            chkFrontSideGray.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = (bCheck ? 1 : 0);

            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strSource.ToLower().Contains("duplex"))
            {
                chkRearSideGray.IsChecked = bCheck;
                chkRearSideGray.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideGray = (bCheck ? 1 : 0);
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
            // Same front/rear rule as vSetColorOutput, applied to the line-art boxes.
            chkFrontSideBW.IsChecked = bCheck;
            chkFrontSideBW.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = (bCheck ? 1 : 0);

            string strSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strSource.ToLower().Contains("duplex"))
            {
                chkRearSideBW.IsChecked = bCheck;
                chkRearSideBW.IsEnabled = bEnable;
                MainWindow.mySelf.m_intScanSettings_RearSideBW = (bCheck ? 1 : 0);
            }
            else
            {
                chkRearSideBW.IsChecked = false;
                chkRearSideBW.IsEnabled = false;
                MainWindow.mySelf.m_intScanSettings_RearSideBW = 0;
            }
        }
        #endregion
    }

}
