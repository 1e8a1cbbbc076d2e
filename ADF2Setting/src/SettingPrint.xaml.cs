/*
 * Runs a WPF settings page for a print destination. It fills combo boxes and check boxes from the
 * scan, destination and image-adjustment values held on MainWindow.mySelf, and writes each user
 * change straight back to those shared fields. The constructor localizes the labels, then
 * InitializeSettings fills every list and selection while bWinLoadFinished is false, so handlers
 * can tell load-time changes from user changes. Each handler stores its value, then calls a chain
 * of vSet/vCheck routines that enable, hide, clear or reset dependent controls, and several of
 * these also overwrite shared fields, so call order matters. The Properties button opens the
 * Windows document-properties dialog for the chosen printer.
 */
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Forms = System.Windows.Forms;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Drawing = System.Drawing;
using System.Text.RegularExpressions;

namespace ADF2Setting
{
    /// <summary>
    /// Interaction logic for SettingPrint.xaml
    /// </summary>
    public partial class SettingPrint : Page
    {

        #region Flag
        //functions
        internal string[] strFileTypeContent;
        /// <summary>
        /// Holds the OCR language names in the same order as the cboOCRLanguage items.
        /// cboOCRLanguage_SelectionChanged indexes it with the combo's SelectedIndex, so both must
        /// always be filled together.
        /// </summary>
        internal string[] strOcrLanguageList;
        /// <summary>
        /// Created in UpdateLocalizeUI and used by every lookup helper and by InitializeSettings.
        /// The constructor must therefore call UpdateLocalizeUI before InitializeSettings, or the
        /// first GetString call would use a null reference.
        /// </summary>
        private Localization local;
        /// <summary>
        /// These are the fMode bits for DocumentProperties. OpenPrinterPropertiesDialog ORs them
        /// into 8 | 4 | 2 = 14: merge the input DEVMODE, show the properties dialog, and write the
        /// result into the output buffer.
        /// </summary>
        private const int DM_IN_BUFFER = 8;
        private const int DM_IN_PROMPT = 4;
        private const int DM_OUT_BUFFER = 2;

        /// <summary>
        /// Starts empty and is replaced by MainWindow's setting file path only when that path is
        /// non-empty. In the code shown here it is used only for the existence check in the
        /// constructor.
        /// </summary>
        internal string m_strSettingIniFile = string.Empty;
        /// <summary>
        /// Stays false while the constructor fills the controls, because setting SelectedIndex
        /// during load raises the selection handlers. cboScanSource_SelectionChanged and
        /// cboScanSize_SelectionChanged test this flag to skip changes that should only follow a
        /// real user choice.
        /// </summary>
        internal bool bWinLoadFinished = false;
        /// <summary>
        /// Set only when OCR.InitSetting succeeds during InitializeSettings. vSetOcrLanguage and
        /// vSetOcrNotInstallWarning read it to keep the language picker disabled and to show the
        /// not-installed warning.
        /// </summary>
        internal bool bOcrInitialSucceed = false;
        internal bool bPageManagerInitialSucceed = false;
        /// <summary>
        /// Printer names in the same order as the cboApplication items, because both are filled in
        /// one loop. Selection and properties handlers convert the combo index back to a name
        /// through this list.
        /// </summary>
        internal List<string> listPrinterName = new List<string>();
        #endregion

        #region Native Functions
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileInt")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);
        /// <summary>
        /// The wide-character entry point of DocumentProperties, with the device name marshalled as
        /// LPWStr. Called with fMode 0 and a null output buffer, it returns the number of bytes the
        /// full DEVMODE needs. OpenPrinterPropertiesDialog uses that size to allocate the output
        /// buffer before the second call.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "DocumentPropertiesW", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern int DocumentProperties(IntPtr hwnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPWStr)] string pDeviceName, IntPtr pDevModeOutput, IntPtr pDevModeInput, int fMode);
        /// <summary>
        /// Turns the HGLOBAL returned by PrinterSettings.GetHdevmode into a pointer that
        /// DocumentProperties can read as its input DEVMODE. GlobalUnlock releases that lock once
        /// the dialog has written its result.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GlobalLock")]
        private static extern IntPtr GlobalLock(IntPtr hMem);
        [DllImport("kernel32.dll", EntryPoint = "GlobalUnlock")]
        private static extern bool GlobalUnlock(IntPtr hMem);
        #endregion

        /*---------------------------------------------------------------------
         * Window Resource Functions
        *----------------------------------------------------------------------*/
        #region Window Resource Functions
        /******************************************************************************
        * Function: SettingPrint
        * Descriptions: SettingPrint Initial task
        * Input: NULL
        * Output: NULL
        *******************************************************************************/
        public SettingPrint()
        {
            // Must run before any named control is touched; every later step reads or writes
            // XAML-defined controls.
            InitializeComponent();
            //Flag
            bWinLoadFinished = false;
            // args[0] is read here only for the debug trace.
            System.Diagnostics.Debug.WriteLine("The SettingPrint agrs: " + MainWindow.mySelf.args[0]);
            // Keeps the empty default when MainWindow has no setting file path, so the existence
            // check below then fails and shows the message.
            if (MainWindow.mySelf.strSettingFile != string.Empty) m_strSettingIniFile = MainWindow.mySelf.strSettingFile;
            // A missing file only shows a message box; construction continues and every control is
            // still filled from the values on MainWindow.mySelf.
            if (!System.IO.File.Exists(m_strSettingIniFile))
            {
                System.Diagnostics.Debug.WriteLine(m_strSettingIniFile + " file is not exist");
                MessageBox.Show("settings.ini file is not exist");
            }
            // Localization must come first: InitializeSettings and the content helpers look up
            // strings through the field that UpdateLocalizeUI creates.
            UpdateLocalizeUI();
            InitializeSettings();
            // Attach a handler for the paste operation
            DataObject.AddPastingHandler(txtLongSheetLength, PasteHandler);
            System.Diagnostics.Debug.WriteLine("SettingPrint initial");
            // Set last, so every SelectionChanged raised while InitializeSettings filled the
            // combos saw false and skipped its user-only branches.
            bWinLoadFinished = true;
        }

        // UpdateLocalizeUI
        private void UpdateLocalizeUI()
        {
            // One Localization instance serves all lookups on this page. The keys below set tab
            // headers, labels, button text and check box captions; keys that are reused, such as
            // strColor for front and rear, get the same text.
            local = new Localization();
            //Setting User Interface
            // Tab
            itemScanTo.Header = local.GetString("strDestination");
            itemScanSetting.Header = local.GetString("strScanSetting");
            itemImageAdjustment.Header = local.GetString("strImageAdjustment");
            // Label
            lblApplication.Content = local.GetString("strPrinter");
            lblSavePath.Content = local.GetString("strSavePath");
            lblFileType.Content = local.GetString("strFileType");
            lblOCRLanguage.Content = local.GetString("strOCRLanguage");
            lblFileCompression.Content = local.GetString("strFileCompression");
            lblCompressionHigh.Content = local.GetString("strCompressionRatioHigh");
            lblCompressionRatioLow.Content = local.GetString("strCompressionRatioLow");
            lblCompressionRatioMedium.Content = local.GetString("strCompressionRatioMedium");
            //Button
            btnBrowse.Content  = local.GetString("strProperties");
            btnSavePath.Content  = local.GetString("strBrowse");
            btnCustomName.Content  = local.GetString("strFileNameSettings");
            chkSearchablePDF.Content  = local.GetString("strSearchablePDF");
            chkOpenAfterOCR.Content  = local.GetString("strOpenAfterScanSave");
            // wraning label
            txtOcrNotInstalled.Text = local.GetString("strOcrHasNotInstalled");

            // Scan-setting labels. lblDocumentOrientation and lblRotation both use the strRotation
            // key, so they show the same text even though they label different combo boxes.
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
        #endregion

        /*---------------------------------------------------------------------
        * General Function
        *----------------------------------------------------------------------*/
        #region General Function
        /******************************************************************************
        * Function: iGetValidValue
        * Descriptions: Get Valid Value
        * Input: string strValue
        *        int MaxValue
        * Output: int
        *******************************************************************************/
        private int iGetValidValue(string strValue, int MaxValue)
        {
            // Parses strValue and caps it at MaxValue. Null, empty or non-numeric input yields 0;
            // there is no lower bound, so a negative number is returned as is. For example, "5"
            // with MaxValue 2 gives 2, "1" gives 1, and "abc" gives 0 after the exception is
            // logged.
            int iValidValue = 0;
            if (!string.IsNullOrEmpty(strValue))
            {
                try
                {
                    iValidValue = Convert.ToInt32(strValue);
                }
                catch(Exception e)
                {
                    System.Diagnostics.Debug.WriteLine(e.Message);
                    iValidValue = 0;
                }
            }
            // Only the upper limit is enforced, which keeps values such as a file type index
            // within the list length minus one.
            if (iValidValue > MaxValue) iValidValue = MaxValue;
            return iValidValue;
        }
        /******************************************************************************
        * Function: strGetScanSourceContent
        * Descriptions: Get Scan Source Content
        * Input: string strContent
        * Output: string
        *******************************************************************************/
        private string strGetScanSourceContent(string strContent)
        {
            // Maps a scan source key from MainWindow's table to its localized caption by position.
            // CompareTo returning 0 means an exact match. For example, "Duplex" becomes the
            // strDuplex text, while a key not in the table is returned unchanged and shown raw in
            // the combo.
            string[] strTable = new string[] { "Simplex", "Duplex", "Flatbed" };
            string[] strValueTable = new string[] { local.GetString("strSimplex"), local.GetString("strDuplex"), local.GetString("strFlatbed") };
            for (int i = 0; i < strTable.Length; i++)
            {
                if (0 == strContent.CompareTo(strTable[i]))
                    return strValueTable[i];
            }
            return strContent;
        }
        /******************************************************************************
        * Function: strGetDocumentOrientationContent
        * Descriptions: Get Document Orientation Content
        * Input: string strContent
        * Output: string
        *******************************************************************************/
        private string strGetDocumentOrientationContent(string strContent)
        {
            // Same positional mapping for orientation keys: "90CW" becomes the strRotation90CW
            // text and "TextOrientationDetect" the strTextOrientationDetection text. Any other key
            // passes through unchanged.
            string[] strTable = new string[] { "None", "90CW", "90CCW", "180", "TextOrientationDetect" };
            string[] strValueTable = new string[] {
            local.GetString("strNone"),
            local.GetString("strRotation90CW"),
            local.GetString("strRotation90CCW"),
            local.GetString("strRotation180"),
            local.GetString("strTextOrientationDetection") };
            for (int i = 0; i < strTable.Length; i++)
            {
                if (0 == strContent.CompareTo(strTable[i]))
                    return strValueTable[i];
            }
            return strContent;
        }
        /******************************************************************************
        * Function: strGetOriginalTypeContent
        * Descriptions: Get Original Type Content
        * Input: string strContent
        * Output: string
        *******************************************************************************/
        private string strGetOriginalTypeContent(string strContent)
        {
            // Maps original-type keys to captions; "Text/Photo" becomes the strTextPhoto text and
            // unknown keys are returned unchanged.
            string[] strTable = new string[] { "Text", "Photo", "Text/Photo" };
            string[] strValueTable = new string[] { local.GetString("strText"), local.GetString("strPhoto"), local.GetString("strTextPhoto") };
            for (int i = 0; i < strTable.Length; i++)
            {
                if (0 == strContent.CompareTo(strTable[i]))
                    return strValueTable[i];
            }
            return strContent;
        }

        /******************************************************************************
        * Function: strGetFileTypeExtension
        * Descriptions: Get File Type Extension
        * Input: string strFileType
        * Output: string
        *******************************************************************************/
        private string strGetFileTypeExtension(string strFileType)
        {
            string strExtension = ".jpg";
            return strExtension;
        }
        /******************************************************************************
        * Function: strGetCurrentFileTypeExtension
        * Descriptions: Get Current File Type Extension
        * Input: NULL
        * Output: string
        *******************************************************************************/
        private string strGetCurrentFileTypeExtension()
        {
            // Needs cboFileType to have a selection within strFileTypeContent. InitializeSettings
            // selects a clamped index before vSetFileSaveName first calls this.
            return strGetFileTypeExtension(strFileTypeContent[cboFileType.SelectedIndex]);
        }
        #endregion
        /*-----------------------------------------------------------------------
         * Setting Function
        *------------------------------------------------------------------------*/
        #region Setting Function
        /******************************************************************************
        * Function: InitializeSettings
        * Descriptions: Check Setting parameter and initialize UI
        * Input: NULL
        * Output: NULL
        *******************************************************************************/
        private void InitializeSettings()
        {
            // Splits the stored file-type list on single spaces, so each entry must contain no
            // spaces itself.
            char[] splitchar = { ' ' };
            // Captures the stored front/rear output flags before any combo is filled. Selection
            // changes below can reach vSetMultiColorOutput (through the scan source and scan mode
            // handlers), which overwrites these same shared flags. The captured copies are written
            // back once the lists are built.
            bool bChkFrontSideColor = false, bChkFrontSideGray = false, bChkFrontSideBW = false;
            bool bChkRearSideColor = false, bChkRearSideGray = false, bChkRearSideBW = false;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1) bChkFrontSideColor = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1) bChkFrontSideGray = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1) bChkFrontSideBW = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1) bChkRearSideColor = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1) bChkRearSideGray = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1) bChkRearSideBW = true;
            
            //initial SearchablePDF / OpenAfterDone
            int iSearchablePDF = 0, iOpenAfterDone = 0;
            // Any non-zero number in the stored string counts as on. For example, "2" becomes 1
            // and "0" stays 0; an empty or null string leaves the option off.
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_SearchablePDF))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_SearchablePDF) != 0) iSearchablePDF = 1;
            }
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_OpenAfterDone))
            {
                if (Convert.ToInt32(MainWindow.mySelf.m_strScanTo_OpenAfterDone) != 0) iOpenAfterDone = 1;
            }
            //initial save path
            txtSavePath.Text = MainWindow.mySelf.m_strScanTo_SavePath;
            // Set SearchablePDF / OpenAfterDone
            if (iSearchablePDF == 0) chkSearchablePDF.IsChecked = false;
            else chkSearchablePDF.IsChecked = true;
            if (iOpenAfterDone == 0) chkOpenAfterOCR.IsChecked = false;
            else chkOpenAfterOCR.IsChecked = true;
            // Compression is stored as a string and capped at 2, so the slider starts at 0, 1 or
            // 2. Setting Value raises sliderCompressionRatio_ValueChanged, which writes the same
            // number back.
            sliderCompressionRatio.Value = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileCompression, 2);
            //Set printerer list
            LocalPrintServer printerserver = new LocalPrintServer();
            // Enumerates both local queues and connected (network) queues from the local print
            // server, so shared printers the user has connected to are listed too.
            PrintQueueCollection printQueuesOnLocalServer = printerserver.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
            foreach (PrintQueue printer in printQueuesOnLocalServer)
            {
                var comboItem = new ComboBoxItem();
                comboItem.Content = printer.Name;
                comboItem.IsEnabled = true;
                // The name goes into listPrinterName in the same iteration that adds the combo
                // item, which keeps list index i equal to combo index i.
                listPrinterName.Add(printer.Name.ToString());
                cboApplication.Items.Add(comboItem);
            }
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_Printer))
            {
                int i;
                // Linear search for the saved printer name. If the loop runs to the end without a
                // match, i equals the item count and the first printer is selected instead.
                for (i = 0; i < cboApplication.Items.Count; i++)
                {
                    if (listPrinterName[i].Equals(MainWindow.mySelf.m_strScanTo_Printer))
                    {
                        break;
                    }
                }
                if (i < cboApplication.Items.Count) cboApplication.SelectedIndex = i;
                else cboApplication.SelectedIndex = 0;
            }
            else
                cboApplication.SelectedIndex = 0;
            //When no printer has Install
            System.Diagnostics.Debug.WriteLine("Total Printer count:" + listPrinterName.Count.ToString());
            // With no printers, the picker and the Properties button are disabled and the shared
            // warning line shows the printer message.
            if (listPrinterName.Count == 0)
            {
                cboApplication.IsEnabled = false;
                btnBrowse.IsEnabled = false;
                vSetPrinterNotInstallWarning(true);
            }
            else
                vSetPrinterNotInstallWarning(false);

            //Set Scan Size
            string[] strScanSize = new string[] {
            local.GetString("strSizeAuto"),
            local.GetString("strSizeA4"),
            local.GetString("strSizeA5"),
            local.GetString("strSizeA6"),
            local.GetString("strSizeB5"),
            local.GetString("strSizeB6"),
            local.GetString("strSizeLetter"),
            local.GetString("strSizeLegal"),
            local.GetString("strSizeLongSheet")
            };
            // Builds the nine scan sizes in a fixed order and tags them for later filtering.
            // Indices 2 to 5 (A5, A6, B5, B6) get "A5B5", index 8 gets "longsheet", and the others
            // get "normal". vSetScanSizeA5B5, vSetScanSizeLength and vSetStopScanAfterMultiFeed
            // find items by these tags.
            for (int i = 0; i < strScanSize.Length; i++)
            {
                var comboItem = new ComboBoxItem();
                if (i >= 2 && i <= 5)
                {
                    comboItem.Tag = "A5B5";
                }
                else if (i == 8)
                {
                    comboItem.Tag = "longsheet";
                }
                else
                {
                    comboItem.Tag = "normal";
                }
                comboItem.Content = strScanSize[i];
                comboItem.IsEnabled = true;
                cboScanSize.Items.Add(comboItem);
            }
            // Selecting the stored size raises cboScanSize_SelectionChanged. Because
            // bWinLoadFinished is still false, choosing Auto checks the deskew box without writing
            // the shared deskew value. The stored deskew value is applied to the box further down.
            cboScanSize.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSize;

            //Set LongSheet length
            txtLongSheetLength.Text = MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString();
            //Set max length per normal rule is "864"
            txtLongSheetLength.MaxLength = 4;

            //Set ScanTo file type
            if (!string.IsNullOrEmpty(MainWindow.mySelf.m_strScanTo_FileTypeContent))
            {
                // Example: a stored value "JPEG(*.jpg) PDF(*.pdf)" yields two entries. Consecutive
                // spaces would produce empty entries, which still become combo items.
                strFileTypeContent = MainWindow.mySelf.m_strScanTo_FileTypeContent.Split(splitchar);
            }
            else
            {
                // Default list when nothing is stored. Its entries are matched later by substring,
                // such as "pdf(*.pdf)" in vSetSearchablePDF and "jpg" or "pdf" in
                // vSetFileCompression.
                strFileTypeContent = new string[] { "JPEG(*.jpg)", "BMP(*.bmp)", "PDF(*.pdf)", "TIFF(*.tif)", "Multi-TIFF(*.tif)" };
            }
            for (int i = 0; i < strFileTypeContent.Length; i++)
            {
                var comboItem = new ComboBoxItem();
                comboItem.Content = local.GetFileType(strFileTypeContent[i]);
                comboItem.IsEnabled = true;
                cboFileType.Items.Add(comboItem);
            }
            // Clamps the stored index to the last entry, so a stale index larger than the list
            // selects the final type rather than nothing. Selecting it raises
            // cboFileType_SelectionChanged, which uses strFileTypeContent, so that array must be
            // set before this line.
            cboFileType.SelectedIndex = iGetValidValue(MainWindow.mySelf.m_strScanTo_FileTypeIdx, strFileTypeContent.Length - 1);

            //Set Document Orientation List
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
            {
                var comboItem = new ComboBoxItem();
                comboItem.Content = strGetDocumentOrientationContent(MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i]);
                comboItem.IsEnabled = true;
                cboDocumentOrientation.Items.Add(comboItem);
            }
            // Combo items are built from MainWindow's orientation table in order, so
            // vSetDocumentOrientation can index both by the same i.
            cboDocumentOrientation.SelectedIndex = MainWindow.mySelf.m_intScanSettings_DocumentOrientation;

            // Scan resolution
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanResolution.Length; i++)
            {
                var comboItem = new ComboBoxItem();
                // Shows the raw resolution string with a " dpi" suffix. The handlers convert the
                // same table entry back with Convert.ToInt32, so entries must be plain integers.
                comboItem.Content = MainWindow.mySelf.m_strScanSettings_ScanResolution[i] + " dpi";
                comboItem.IsEnabled = true;
                cboScanResolution.Items.Add(comboItem);
            }
            cboScanResolution.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanResolution;

            //Set Scan source list
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSource.Length; i++)
            {
                var comboItem = new ComboBoxItem();
                comboItem.Content = strGetScanSourceContent(MainWindow.mySelf.m_strScanSettings_ScanSource[i]);
                comboItem.IsEnabled = true;
                cboScanSource.Items.Add(comboItem);
            }
            // Selecting the stored source raises cboScanSource_SelectionChanged, which runs the
            // whole dependency chain, including vSetScanResolution on the resolution items added
            // just above.
            cboScanSource.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanSource;

            //Set MergeImages
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 0) chkMergeImages.IsChecked = false;
            else chkMergeImages.IsChecked = true;
            //Set MergeImages_Idx list
            string[] strMergeImages_Idx = new string[] {
            local.GetString("strUseProtectiveYes"),
            local.GetString("strUseProtectiveNo")
            };
            for (int i = 0; i < strMergeImages_Idx.Length; i++)
            {
                var comboItem = new ComboBoxItem();
                comboItem.Content = strMergeImages_Idx[i];
                comboItem.IsEnabled = true;
                cboMergeImages.Items.Add(comboItem);
            }
            // Index 0 here is the strUseProtectiveYes caption. vSetStopScanAfterMultiFeed treats
            // merge on with index 0 as a case that disables multi-feed stop.
            cboMergeImages.SelectedIndex = MainWindow.mySelf.m_intScanSettings_MergeImagesIdx;

            //Set Scan Mode
            // Scanner mode list
            for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_OriginalType.Length; i++)
            {
                var comboItem = new ComboBoxItem();
                comboItem.Content = strGetOriginalTypeContent(MainWindow.mySelf.m_strScanSettings_OriginalType[i]);
                comboItem.IsEnabled = true;
                cboOriginalType.Items.Add(comboItem);
            }
            // The shared field name is spelled OrigianlType and must be used as spelled.
            cboOriginalType.SelectedIndex = MainWindow.mySelf.m_intScanSettings_OrigianlType;

            //Set Image Improvements
            if (MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled == 0) chkDropoutAdvanced.IsChecked = false;
            else chkDropoutAdvanced.IsChecked = true;

            //Set Color Drop Out
            string[] strColorDropout = new string[] {
            local.GetString("strNone"),
            local.GetString("strColorRed"),
            local.GetString("strColorGreen"),
            local.GetString("strColorBlue")
            };
            for (int i = 0; i < strColorDropout.Length; i++)
            {
                var comboItem = new ComboBoxItem();
                comboItem.Content = strColorDropout[i];
                comboItem.IsEnabled = true;
                cboColorDropout.Items.Add(comboItem);
            }
            // Index 0 is None. vSetDropoutAdvanced uses index 0 to disable and clear the advanced
            // threshold option.
            cboColorDropout.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx;
            // Scanner mode list
            string[] strScanMode = new string[] {
            local.GetString("strColor"),
            local.GetString("strGray"),
            local.GetString("strLineart"),
            local.GetString("strMultiColorOutput")
            };
            for (int i = 0; i < strScanMode.Length; i++)
            {
                var comboItem = new ComboBoxItem();
                comboItem.Content = strScanMode[i];
                comboItem.IsEnabled = true;
                cboScanMode.Items.Add(comboItem);
            }
            // The item order Color, Gray, Lineart, Multi-color must match MainWindow.SM_COLOR,
            // SM_GRAY, SM_LINEART and SM_MULTICOLOROUTPUT, because the vSet routines compare the
            // selected index and the shared scan mode to those constants.
            cboScanMode.SelectedIndex = MainWindow.mySelf.m_intScanSettings_ScanMode;
            // Rotation Idx
            string[] strRotation_Idx = new string[] {
            local.GetString("strNone"),
            local.GetString("strRotation90CW"),
            local.GetString("strRotation90CCW"),
            local.GetString("strRotation180")
            };
            for (int i = 0; i < strRotation_Idx.Length; i++)
            {
                var comboItem = new ComboBoxItem();
                comboItem.Content = strRotation_Idx[i];
                comboItem.IsEnabled = true;
                cboRotation.Items.Add(comboItem);
            }
            // The rotation list is the orientation list without text orientation detection; only
            // the index is stored.
            cboRotation.SelectedIndex = MainWindow.mySelf.m_intImageAdjustment_RotationIdx;

            //Set Deskew
            if (MainWindow.mySelf.m_intScanSettings_Deskew == 0) chkDeskew.IsChecked = false;
            else chkDeskew.IsChecked = true;
            //Set Blank Remove
            if (MainWindow.mySelf.m_intScanSettings_BlankPageRemoval == 0) chkRemoveBlankPage.IsChecked = false;
            else chkRemoveBlankPage.IsChecked = true;
            //Set Multi-Feed
            if (MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed == 0) chkStopScanning.IsChecked = false;
            else chkStopScanning.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn == 0) chkMultiFeedAlarmOn.IsChecked = false;
            else chkMultiFeedAlarmOn.IsChecked = true;
            // The alarm option is usable only while stop-on-multi-feed is checked.
            // chkStopScanning_Click keeps the two in step afterwards.
            chkMultiFeedAlarmOn.IsEnabled = chkStopScanning.IsChecked ?? false;

            //Set Continue Scan
            if (MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage == 0) chkContinueScan.IsChecked = false;
            else chkContinueScan.IsChecked = true;
            //Set Document Protection
            if (MainWindow.mySelf.m_intScanSettings_DocumentProtection == 0) chkDocumentProtection.IsChecked = false;
            else chkDocumentProtection.IsChecked = true;

            //Set Thick media mode
            if (MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 0) chkThickMedia.IsChecked = false;
            else chkThickMedia.IsChecked = true;

            //Convert previous setting to current setting
            if (bChkFrontSideColor) MainWindow.mySelf.m_intScanSettings_FrontSideColor = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideColor = 0;
            // The flags captured at the start of this method are written back here, undoing any
            // reset made by vSetMultiColorOutput while the scan source and scan mode combos were
            // being selected.
            if (bChkFrontSideGray) MainWindow.mySelf.m_intScanSettings_FrontSideGray = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideGray = 0;
            if (bChkFrontSideBW) MainWindow.mySelf.m_intScanSettings_FrontSideBW = 1;
            else MainWindow.mySelf.m_intScanSettings_FrontSideBW = 0;
            if (bChkRearSideColor) MainWindow.mySelf.m_intScanSettings_RearSideColor = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideColor = 0;
            if (bChkRearSideGray) MainWindow.mySelf.m_intScanSettings_RearSideGray = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideGray = 0;
            if (bChkRearSideBW) MainWindow.mySelf.m_intScanSettings_RearSideBW = 1;
            else MainWindow.mySelf.m_intScanSettings_RearSideBW = 0;
            //Set Front Side Output Color / Gray / Lineart
            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 0) chkFrontSideColor.IsChecked = false;
            else chkFrontSideColor.IsChecked = true;
            // The check boxes are set from the restored flags before vCheckFrontSideOutput and
            // vCheckRearSideOutput run, because those routines and the routines they call read
            // both the flags and the boxes.
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 0) chkFrontSideGray.IsChecked = false;
            else chkFrontSideGray.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 0) chkFrontSideBW.IsChecked = false;
            else chkFrontSideBW.IsChecked = true;
            //Rear Side Output Color / Gray / Lineart
            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 0) chkRearSideColor.IsChecked = false;
            else chkRearSideColor.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 0) chkRearSideGray.IsChecked = false;
            else chkRearSideGray.IsChecked = true;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 0) chkRearSideBW.IsChecked = false;
            else chkRearSideBW.IsChecked = true;
            // Applies the one-box-must-stay-checked rule to each side, then recomputes color
            // dropout, descreen and contrast for the restored outputs.
            vCheckFrontSideOutput();
            vCheckRearSideOutput();

            // Initial OCR usage
            OCR ocr = new OCR();
            // When OCR initializes, the real language list is shown and the saved language is
            // selected by exact string match. If no entry matches, index 0 is selected.
            if (ocr.InitSetting() == true)
            {
                int iSetLanguage = 0;
                int iGetLanguageId = 0;
                string strGetOCRLanguage = MainWindow.mySelf.m_strScanTo_OCRLanguage;
                // The list returned here becomes strOcrLanguageList, so
                // cboOCRLanguage_SelectionChanged maps the combo index back to these exact
                // strings.
                strOcrLanguageList = ocr.GetLanguageList();
                for (var i = 0; i < strOcrLanguageList.Length; i++)
                {
                    string strLanguage = strOcrLanguageList[i];

                    var comboItem = new ComboBoxItem();
                    comboItem.Content = strLanguage;
                    comboItem.IsEnabled = true;
                    cboOCRLanguage.Items.Add(comboItem);

                    // iGetLanguageId takes the position of the last matching entry; iSetLanguage
                    // simply counts items and always equals i.
                    if (strGetOCRLanguage.Equals(strLanguage)) iGetLanguageId = iSetLanguage;
                    iSetLanguage++;
                }
                cboOCRLanguage.SelectedIndex = iGetLanguageId;
                bOcrInitialSucceed = true;
            }
            else
            {
                // Without OCR, a single placeholder entry keeps the combo and strOcrLanguageList
                // non-empty and aligned. bOcrInitialSucceed stays false, so vSetOcrLanguage keeps
                // the picker disabled.
                strOcrLanguageList = new string[] { "English" };
                for (var i = 0; i < strOcrLanguageList.Length; i++)
                {
                    string strLanguage = strOcrLanguageList[i];

                    var comboItem = new ComboBoxItem();
                    comboItem.Content = strLanguage;
                    comboItem.IsEnabled = true;
                    cboOCRLanguage.Items.Add(comboItem);
                }
                cboOCRLanguage.SelectedIndex = 0;
            }
            // Runs after the OCR list is built, so the language picker's enabled state reflects
            // both the searchable-PDF box and the OCR result.
            vSetOcrLanguage();

            //Set Brightness value
            sliderBrightness.Value = MainWindow.mySelf.m_intImageAdjustment_Brightness;
            // Setting the slider raises sliderBrightness_ValueChanged, which also sets this text.
            // Writing the text here covers a stored value equal to the slider's current value,
            // when no change event fires.
            txtBrightness.Text = MainWindow.mySelf.m_intImageAdjustment_Brightness.ToString();
            //Set Contrast value
            sliderContrast.Value = MainWindow.mySelf.m_intImageAdjustment_Contrast;
            txtContrast.Text = MainWindow.mySelf.m_intImageAdjustment_Contrast.ToString();
            //Set Threshold value
            sliderFilterThreshold.Value = MainWindow.mySelf.m_intImageAdjustment_FilterThreshold;
            //Set UnsharpMask
            if (MainWindow.mySelf.m_intImageAdjustment_UnsharpMask == 0) chkUnsharpMask.IsChecked = false;
            else chkUnsharpMask.IsChecked = true;
            //Set Descreen
            if (MainWindow.mySelf.m_intImageAdjustment_Descreen == 0) chkDescreen.IsChecked = false;
            else chkDescreen.IsChecked = true;
            //Set TextEnhanced
            if (MainWindow.mySelf.m_intImageAdjustment_TextEnhanced == 0) chkTextEnhanced.IsChecked = false;
            else chkTextEnhanced.IsChecked = true;
            //Set PunchHolesRemoval
            if (MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval == 0) chkPunchHolesRemoval.IsChecked = false;
            else chkPunchHolesRemoval.IsChecked = true;

            //Set ultrasonic sensor visible
            if (MainWindow.mySelf.bUltrasonicExist == false)
            {
                // Without the ultrasonic sensor, stop-on-multi-feed is forced off and disabled.
                // vSetStopScanAfterMultiFeed returns early in this case, so nothing later
                // re-enables it.
                chkStopScanning.IsChecked = false;
                chkStopScanning.IsEnabled = false;
                chkStopScanning.Foreground = System.Windows.Media.Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = 0;
            }
            //PDF For DocumentProtection
            chkDocumentProtection.Visibility = System.Windows.Visibility.Collapsed;

            // Hide the Threshold Value show on edit box.
            txtFilterThreshold.Visibility = System.Windows.Visibility.Collapsed;

            //Set Save Path
            vCheckSavePathExist(txtSavePath.Text);
            //Show File save name
            vSetFileSaveName();
            // Set Document Orientation
            vCheckDocumentOrientation();
        }

        /******************************************************************************
        * Function: vSetFileSaveName
        * Descriptions: Set File Save Name
        * Input: NULL
        * Output: NULL
        *******************************************************************************/
        private void vSetFileSaveName()
        {
            // Builds a sample file name for the preview box. With the default naming, the sample
            // is the localized "example" text, a space, MainWindow's current-time string, "0001"
            // and the extension. With a custom name, it is that name followed by "000001" and the
            // extension.
            String strExample = local.GetString("strExample");
            if (MainWindow.mySelf.m_intScanTo_CustomFilenameSelected == 0)
            {
                // Example: if the current-time string is T and the extension is ".jpg", the box
                // shows the example text, then "T0001.jpg".
                txtCustomName.Text = strExample + " " + MainWindow.mySelf.CurrentTimeToString() + "0001" + strGetCurrentFileTypeExtension();
            }
            else
            {
                // The custom name comes from MainWindow and is set by btnCustomName_Click. The
                // counter here has six digits, while the timestamp form uses four.
                txtCustomName.Text = strExample + " " + MainWindow.mySelf.m_strScanTo_CustomFilename + "000001" + strGetCurrentFileTypeExtension();
            }
        }
        /******************************************************************************
        * Function: vCheckSavePathExist
        * Descriptions: Check save path is exist or not
        * Input: NULL
        * Output: NULL
        *******************************************************************************/
        private void vCheckSavePathExist(string strPath)
        {
            // Shows the localized invalid-path warning when the folder does not exist, and hides
            // it otherwise. A null or empty path counts as missing, because Directory.Exists
            // returns false for them.
            var bSavePathOk = false;
            if (System.IO.Directory.Exists(strPath))
                bSavePathOk = true;

            if (!bSavePathOk)
            {
                // The text is set only when the warning is shown, so it is refreshed each time the
                // path fails the check.
                txtSavePathInvalid.Text = local.GetString("strSavePathInvalid");
                gridSavePathWarning.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                gridSavePathWarning.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        #endregion
        /*-----------------------------------------------------------------------
         * Printer Function
        *------------------------------------------------------------------------*/
        #region Printer Function
        /******************************************************************************
        * Function: OpenPrinterPropertiesDialog
        * Descriptions: Open the Printer Properties window.
        * Input: PrinterSettings printerSettings
        * Output: NULL
        *******************************************************************************/
        private void OpenPrinterPropertiesDialog(Drawing.Printing.PrinterSettings printerSettings)
        {
            // The dialog needs an owner window handle. If the page is not yet hosted in a window,
            // GetWindow returns null and nothing happens.
            Window window = Window.GetWindow(this);
            if (window == null)
            {
                return;
            }

            // Both handles start at zero so the finally block can tell which buffers were actually
            // obtained before any failure.
            IntPtr hDevModeStruct = IntPtr.Zero;
            IntPtr hDevModeStructCopy = IntPtr.Zero;

            try
            {
                IntPtr myFullScreenHandle = new WindowInteropHelper(window).Handle;
                // GetHdevmode returns a global memory handle holding a DEVMODE built from the
                // default page settings of the named printer. It is locked to give
                // DocumentProperties a readable input pointer.
                hDevModeStruct = printerSettings.GetHdevmode(printerSettings.DefaultPageSettings);
                IntPtr pDevMode = GlobalLock(hDevModeStruct);
                // With fMode 0 and no output buffer, DocumentProperties returns the byte size of
                // the printer's full DEVMODE, including driver-private data. That size is used for
                // the output buffer.
                int iResult = DocumentProperties(myFullScreenHandle, IntPtr.Zero, printerSettings.PrinterName, IntPtr.Zero, pDevMode, 0);
                // A buffer of exactly the size reported by the first call receives the edited
                // DEVMODE.
                hDevModeStructCopy = Marshal.AllocHGlobal(iResult);

                // Mode 14 merges the current DEVMODE, shows the driver's properties dialog owned
                // by the page's window, and writes the result into the copy. The return value is
                // not examined here.
                DocumentProperties(myFullScreenHandle, IntPtr.Zero, printerSettings.PrinterName, hDevModeStructCopy, pDevMode, DM_IN_BUFFER | DM_IN_PROMPT | DM_OUT_BUFFER);
                GlobalUnlock(hDevModeStruct);

                // Applies the edited DEVMODE to both the printer settings and their default page
                // settings.
                printerSettings.SetHdevmode(hDevModeStructCopy);
                printerSettings.DefaultPageSettings.SetHdevmode(hDevModeStructCopy);
            }
            catch (Exception e)
            {
                // Any exception in the interop steps is reported in an error box with the full
                // exception text; the finally block still runs.
                MessageBox.Show("Open Printer settings failed." + e.ToString(), "ERROR");
            }
            finally
            {
                // Both native buffers are released whether the dialog succeeded or threw.
                if (hDevModeStruct != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(hDevModeStruct);
                }

                if (hDevModeStructCopy != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(hDevModeStructCopy);
                }
            }
        }
        #endregion

        /*-----------------------------------------------------------------------
         * Listen Function:
        *------------------------------------------------------------------------*/
        #region Listen Function
        /******************************************************************************
         * Function: NumberValidationTextBox
         * Descriptions: Check number validation of textbox
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Runs before the typed text reaches the box. Any character that is not 0 to 9 is
            // rejected by marking the event handled.
            Console.WriteLine("NumberValidationTextBox");
            // The pattern matches one or more non-digits anywhere, so "7" passes while "7a" or "-"
            // is rejected.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);

            if (!e.Handled)
            {
                // Defaults to the stored length, so the shared value is unchanged when parsing
                // fails.
                int iTempValue = MainWindow.mySelf.m_intScanSettings_LongSheetLength;
                try
                {
                    // At this point the box still holds the text from before the keystroke, so the
                    // stored value reflects the previous contents. txtLongSheetLength_KeyUp
                    // re-reads the box after the key is applied.
                    iTempValue = Convert.ToInt32(txtLongSheetLength.Text);
                }
                catch
                {
                    // A parse failure (empty, too large or non-numeric text) also marks the event
                    // handled, which rejects the typed character as well.
                    e.Handled = true;
                }
                finally
                {
                    if (!e.Handled)
                    {
                        // Stored only when both the character check and the parse succeeded.
                        MainWindow.mySelf.m_intScanSettings_LongSheetLength = iTempValue;
                        Console.WriteLine("NumberValidationTextBox value is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
                    }
                }
            }
        }
        /******************************************************************************
         * Function: LongSheetLength_KeyUp
         * Descriptions: Check key words from LongSheetLength
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void txtLongSheetLength_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Re-parses the box after each key is released, so the shared length follows the
                // full current text. For example, typing "5" after "86" stores 865. Empty or
                // non-numeric text throws, is logged, and leaves the previous value in place.
                MainWindow.mySelf.m_intScanSettings_LongSheetLength = Convert.ToInt32(txtLongSheetLength.Text);
                Console.WriteLine("txtLongSheetLength_KeyUp LongSheetLength is {0:G}", MainWindow.mySelf.m_intScanSettings_LongSheetLength.ToString());
            }
            catch (Exception ee)
            {
                System.Diagnostics.Debug.WriteLine(ee.Message);
            }
           
        }
        /******************************************************************************
         * Function: IsAlphabetic
         * Descriptions: Check the input words is alphabetic
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private bool IsAlphabetic(string s)
        {
            // Accepts only one or more ASCII letters from start to end. Digits, spaces, accented
            // letters and the empty string all fail.
            Regex regex = new Regex("^[a-zA-Z]+$");
            return regex.IsMatch(s);
        }
        /******************************************************************************
         * Function: TextBox_PreviewTextInput
         * Descriptions: Check the words in the Custom text box is alphabetic
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each piece of typed text must be letters only, or it is dropped before reaching the
            // box.
            if (!IsAlphabetic(e.Text))
                e.Handled = true;
        }
        /******************************************************************************
         * Function: TextBox_PreviewKeyDown
         * Descriptions: input space in Custom text box
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Blocks the space key at key-down time, in addition to the letter filter in
            // TextBox_PreviewTextInput.
            if (e.Key == System.Windows.Input.Key.Space)
                e.Handled = true;
        }
        /******************************************************************************
         * Function: PasteHandler
         * Descriptions: Paste handler
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            Console.WriteLine("PasteHandler");
            TextBox textBox = sender as TextBox;
            // A paste is allowed only when the clipboard data offers a string and that string is
            // letters only. Any other data, including text with digits or spaces, cancels the
            // paste.
            bool isValid = false;

            // GetDataPresent with typeof(String) checks for text data before it is read, so
            // non-text clipboard data never reaches IsAlphabetic.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String paste = e.DataObject.GetData(typeof(String)) as String;
                if (IsAlphabetic(paste))
                    isValid = true;
            }

            // CancelCommand stops the paste entirely; the box keeps its previous text.
            if (!isValid)
                e.CancelCommand();
        }
        /******************************************************************************
         * Function: btnBrowse_Click
         * Descriptions: Click browse button
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // listPrinterName and the combo are filled together, so the selected index maps to
                // the printer name shown.
                if (listPrinterName.Count > 0)
                {
                    var printerSettings = new Drawing.Printing.PrinterSettings();
                    // A new PrinterSettings is created for the selected name, so the dialog opens
                    // with that printer's defaults.
                    printerSettings.PrinterName = listPrinterName[cboApplication.SelectedIndex].ToString();
                    System.Diagnostics.Debug.WriteLine("The selected Printer is " + printerSettings.PrinterName);
                    OpenPrinterPropertiesDialog(printerSettings);
                }
                else
                {
                    // Reached when no printers were found during InitializeSettings.
                    MessageBox.Show("Printer not found.", "ERROR");
                }
            }
            catch (Exception ee)
            {
                // Any exception from building the settings or opening the dialog, such as an
                // out-of-range index, is shown with its full text.
                MessageBox.Show("Printer settings are incorrect." + ee.ToString(), "ERROR");
            }
            
        }
        /******************************************************************************
         * Function: btnSavePath_Click
         * Descriptions: Click save fiie button
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void btnSavePath_Click(object sender, RoutedEventArgs e)
        {
            //Need to use Forms
            var OpenDialog = new Forms.FolderBrowserDialog();
            // The dialog opens at the current path text so the user starts from the present
            // destination.
            OpenDialog.SelectedPath = txtSavePath.Text;
            Forms.DialogResult dialogResult = OpenDialog.ShowDialog();
            // Cancel leaves both the text box and the shared save path unchanged.
            if (dialogResult == Forms.DialogResult.Cancel)
            {
                Console.WriteLine("User cancel the save process.");
            }
            else
            {
                var strSelectedPath = OpenDialog.SelectedPath;
                txtSavePath.Text = strSelectedPath;
                // The chosen folder is stored in the shared field at once, then checked again so
                // the invalid-path warning updates.
                MainWindow.mySelf.m_strScanTo_SavePath = strSelectedPath;
                Console.WriteLine("User select the {0}:directory.", strSelectedPath);

                //check path is exist or not.
                vCheckSavePathExist(txtSavePath.Text);
            }
        }
        /******************************************************************************
         * Function: btnCustomName_Click
         * Descriptions: Click Custom file name button
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void btnCustomName_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is seeded with the current custom name and prompt text from the
            // localization table.
            var strDefaultAnswer = MainWindow.mySelf.m_strScanTo_CustomFilename;
            var strQuestion = local.GetString("strSelectFileNameFormat");
            var dlg = new NameDialog(strQuestion, strDefaultAnswer);
            var result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmation.
            if (result != null && result == true)
            {
                // An empty answer keeps the previous custom name, but the preview is still rebuilt
                // below.
                if (!string.IsNullOrEmpty(dlg.Answer))
                {
                    MainWindow.mySelf.m_strScanTo_CustomFilename = dlg.Answer.ToString();
                }
                vSetFileSaveName();
            }
        }
        #endregion

        /*---------------------------------------------------------------------
         * Custom Callback Function
        *----------------------------------------------------------------------*/
        #region Custom Callback Function
        /******************************************************************************
         * Function: cboScanSource_SelectionChanged
         * Descriptions: ScanSource option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboScanSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every index, including -1 and values above 2, takes the default path, so the switch
            // labels do not change behaviour.
            var nIndex = cboScanSource.SelectedIndex;
            switch (nIndex)
            {
                case 0:
                case 1:
                case 2:
                default:
                    // The source is stored first, because the routines called below read the
                    // shared source index instead of the combo.
                    MainWindow.mySelf.m_intScanSettings_ScanSource = nIndex;
                    string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
                    // Only a user change resets the original type. Sources whose name contains
                    // "flatbed" select type 1 and all others select type 0, which raises
                    // cboOriginalType_SelectionChanged and stores that choice.
                    if (bWinLoadFinished)
                    {
                        if (strScanSource.ToLower().Contains("flatbed"))
                            cboOriginalType.SelectedIndex = 1;
                        else
                            cboOriginalType.SelectedIndex = 0;
                    }
                    break;
            }
            Console.WriteLine("change Scan Source {0:G}", nIndex);

            // Order matters. Merge images is settled first, because the blank-page, multi-feed and
            // orientation checks read the merge flag. The size lists are rebuilt before
            // vSetScanSizeLength reads the selected size item, and the multi-color outputs are
            // reset before descreen and contrast read those check boxes.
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
        /******************************************************************************
         * Function: cboScanMode_SelectionChanged
         * Descriptions: Scan mode option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboScanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the mode, then recomputes everything that depends on it. vSetMultiColorOutput
            // runs first, because color dropout, descreen and contrast read the output check boxes
            // it sets.
            var nIndex = cboScanMode.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanMode = nIndex;
            Console.WriteLine("change Scan Mode {0:G}", nIndex);

            // Switching to multi-color checks all three outputs on each side (the rear only for a
            // duplex source); any other mode clears them all.
            vSetMultiColorOutput();
            vSetColorDropout();
            vSetFileCompression();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }
        /******************************************************************************
         * Function: cboScanSize_SelectionChanged
         * Descriptions: Scan size option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboScanSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only Auto (index 0) allows deskew. Choosing Auto checks and enables it; any other
            // size clears, disables and greys it, and writes 0 to the shared value.
            var intIndex = cboScanSize.SelectedIndex;
            if (intIndex == 0)
            {
                chkDeskew.IsEnabled = true;
                chkDeskew.IsChecked = true;
                chkDeskew.Foreground = System.Windows.Media.Brushes.Black;
                // During load only the box is checked; the stored deskew value is applied later in
                // InitializeSettings, so a saved off state is kept.
                if (bWinLoadFinished) MainWindow.mySelf.m_intScanSettings_Deskew = 1;
            }
            else
            {
                chkDeskew.IsChecked = false;
                chkDeskew.IsEnabled = false;
                chkDeskew.Foreground = System.Windows.Media.Brushes.Gray;
                MainWindow.mySelf.m_intScanSettings_Deskew = 0;
            }
            // Stored before the dependent checks, which read the combo's selected item rather than
            // this field.
            MainWindow.mySelf.m_intScanSettings_ScanSize = intIndex;
            Console.WriteLine("change Scan Size {0:G}", intIndex);

            // Long sheet enables the length fields and disables multi-feed stop, so both are
            // re-evaluated after every size change.
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();

        }

        /******************************************************************************
         * Function: cboScanResolution_SelectionChanged
         * Descriptions: Scan resolution option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboScanResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the index, then re-filters the size and orientation lists and the punch-hole
            // option. Those routines convert the resolution string at the same index in
            // MainWindow's table.
            var nIndex = cboScanResolution.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_ScanResolution = nIndex;
            Console.WriteLine("change resolution {0:G}", nIndex);

            // The A5/B5 filter may reset the selection to Auto, which raises
            // cboScanSize_SelectionChanged and its own dependent checks before vSetScanSizeLength
            // runs here.
            vSetScanSizeLongSheet();
            vSetScanSizeA5B5();
            vSetScanSizeLength();
            vSetStopScanAfterMultiFeed();
            vCheckPunchHolesRemoval();
            vSetDocumentOrientation();
        }
        /******************************************************************************
         * Function: cboDocumentOrientation_SelectionChanged
         * Descriptions: Document Orientation option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboDocumentOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var nIndex = cboDocumentOrientation.SelectedIndex;
            // Stores only the index; the combo items map one-to-one to MainWindow's orientation
            // table.
            MainWindow.mySelf.m_intScanSettings_DocumentOrientation = nIndex;
            Console.WriteLine("change Document Orientation {0:G}", nIndex);
        }
        /******************************************************************************
         * Function: cboOriginalType_SelectionChanged
         * Descriptions: Original Type option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboOriginalType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var nIndex = cboOriginalType.SelectedIndex;
            // Also set by cboScanSource_SelectionChanged, whose programmatic selection arrives
            // here.
            MainWindow.mySelf.m_intScanSettings_OrigianlType = nIndex;
            Console.WriteLine("change Original Type {0:G}", nIndex);
        }
        /******************************************************************************
         * Function: chkDeskew_Click
         * Descriptions: Image improvement deskew option
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkDeskew_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) state counts as unchecked; the shared field stores 1 or 0.
            bool bValue = chkDeskew.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_Deskew = bValue ? 1 : 0;
        }
        /******************************************************************************
         * Function: chkRemoveBlankPage_Click
         * Descriptions: Remove BlankPage value
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkRemoveBlankPage_Click(object sender, RoutedEventArgs e)
        {
            // Stores 1 or 0. vCheckBlankPageRemoval can later force it back to 0 for flatbed or
            // merged scans.
            bool bValue = chkRemoveBlankPage.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_BlankPageRemoval = bValue ? 1 : 0;
        }
        /******************************************************************************
         * Function: chkStopScanning_Click
         * Descriptions: Stop scanning if take multiple page at the same time
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkStopScanning_Click(object sender, RoutedEventArgs e)
        {
            // The alarm option follows stop-scanning: checking stop also checks and enables the
            // alarm, while unchecking clears and disables it. The shared alarm value is then read
            // back from the box so both stay equal.
            bool bValue = chkStopScanning.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_StopScanningAfterMultiFeed = bValue ? 1 : 0;
            // Enabling and checking use the same value, so a user can turn the alarm off only
            // after stop-scanning is on.
            chkMultiFeedAlarmOn.IsEnabled = bValue;
            chkMultiFeedAlarmOn.IsChecked = bValue;
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = (chkMultiFeedAlarmOn.IsChecked ?? false) ? 1 : 0;
        }
        /******************************************************************************
         * Function: chkMultiFeedAlarmOn_Click
         * Descriptions: Multi-feed detection alarm is on
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkMultiFeedAlarmOn_Click(object sender, RoutedEventArgs e)
        {
            // Stores the alarm choice; only reachable while stop-scanning is checked, since the
            // box is disabled otherwise.
            bool bValue = chkMultiFeedAlarmOn.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_MultiFeedAlarmOn = bValue ? 1 : 0;
        }
        /******************************************************************************
         * Function: chkContinueScan_Click
         * Descriptions: Continue to scan after last page
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkContinueScan_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkContinueScan.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_ContinueScanAfterLastPage = bValue ? 1 : 0;
        }
        /******************************************************************************
         * Function: chkDocumentProtection_Click
         * Descriptions: Document Protection value
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkDocumentProtection_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkDocumentProtection.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_DocumentProtection = bValue ? 1 : 0;
        }
        /******************************************************************************
         * Function: chkThickMedia_Click
         * Descriptions: Click thick media value
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkThickMedia_Click(object sender, RoutedEventArgs e)
        {
            // Thick media disables multi-feed stop, so the check runs again after every change.
            bool bValue = chkThickMedia.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_ThickMediaMode = bValue ? 1 : 0;
            vSetStopScanAfterMultiFeed();
        }
        /******************************************************************************
         * Function: chkMergeImages_Click
         * Descriptions: Merge images two pass from duplex
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkMergeImages_Click(object sender, RoutedEventArgs e)
        {
            // Merging affects which sizes are offered, blank-page removal, multi-feed stop and
            // orientation, so all four are recomputed after storing the flag.
            bool bValue = chkMergeImages.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_MergeImages = bValue ? 1 : 0;
            vSetScanSizeLongSheet();
            vCheckBlankPageRemoval();
            vSetStopScanAfterMultiFeed();
            vCheckDocumentOrientation();
        }
        /******************************************************************************
         * Function: cboMergeImages_SelectionChanged
         * Descriptions: MergeImages idx option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboMergeImages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 together with merge images on disables multi-feed stop, so that check runs
            // again.
            var nIndex = cboMergeImages.SelectedIndex;
            MainWindow.mySelf.m_intScanSettings_MergeImagesIdx = nIndex;
            Console.WriteLine("change MergeImages Idx {0:G}", nIndex);
            vSetStopScanAfterMultiFeed();
        }
        /******************************************************************************
         * Function: vCheckFrontSideOutput
         * Descriptions: Only One item can check in FrontSideOutput
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vCheckFrontSideOutput()
        {
            // Counts how many outputs are checked on the front side. With two or three checked,
            // all boxes are enabled. With exactly one, that box is disabled so it cannot be
            // cleared, leaving at least one output. With none checked, the enabled states are left
            // as they were.
            var ChkValue = 0;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1) ChkValue++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1) ChkValue++;
            if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1) ChkValue++;
            // Example: color and gray checked gives a count of 2, so lineart, color and gray are
            // all enabled. If gray is then cleared, the count is 1 and the color box becomes
            // disabled.
            if (ChkValue > 1)
            {
                chkFrontSideColor.IsEnabled = true;
                chkFrontSideGray.IsEnabled = true;
                chkFrontSideBW.IsEnabled = true;
            }
            else if (ChkValue == 1)
            {
                // Only the single checked box is disabled; the unchecked ones keep whatever
                // enabled state they had.
                if (MainWindow.mySelf.m_intScanSettings_FrontSideColor == 1) chkFrontSideColor.IsEnabled = false;
                if (MainWindow.mySelf.m_intScanSettings_FrontSideGray == 1) chkFrontSideGray.IsEnabled = false;
                if (MainWindow.mySelf.m_intScanSettings_FrontSideBW == 1) chkFrontSideBW.IsEnabled = false;
            }
            // These routines read the output check boxes, so they must run after any change to
            // them.
            vSetColorDropout();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }

        /******************************************************************************
         * Function: chkFrontSideColor_Click
         * Descriptions: Front Side Output Color
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkFrontSideColor_Click(object sender, RoutedEventArgs e)
        {
            // The shared flag is stored before vCheckFrontSideOutput, which counts the shared
            // flags rather than the boxes.
            bool bValue = chkFrontSideColor.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = bValue ? 1 : 0;
            vCheckFrontSideOutput();
        }
        /******************************************************************************
         * Function: chkFrontSideGray_Click
         * Descriptions: Front Side Output Gray
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkFrontSideGray_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkFrontSideGray.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = bValue ? 1 : 0;
            vCheckFrontSideOutput();
        }
        /******************************************************************************
         * Function: chkFrontSideBW_Click
         * Descriptions: Front Side Output Lineart
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkFrontSideBW_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkFrontSideBW.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = bValue ? 1 : 0;
            vCheckFrontSideOutput();
        }
        /******************************************************************************
         * Function: vCheckRearSideOutput
         * Descriptions: Only One item can check in RearSideOutput
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vCheckRearSideOutput()
        {
            // Same rule as the front side, applied to the rear outputs: at least one rear output
            // stays checked while any is checked.
            var ChkValue = 0;
            if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1) ChkValue++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1) ChkValue++;
            if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1) ChkValue++;
            if (ChkValue > 1)
            {
                chkRearSideColor.IsEnabled = true;
                chkRearSideGray.IsEnabled = true;
                chkRearSideBW.IsEnabled = true;
            }
            else if (ChkValue == 1)
            {
                if (MainWindow.mySelf.m_intScanSettings_RearSideColor == 1) chkRearSideColor.IsEnabled = false;
                if (MainWindow.mySelf.m_intScanSettings_RearSideGray == 1) chkRearSideGray.IsEnabled = false;
                if (MainWindow.mySelf.m_intScanSettings_RearSideBW == 1) chkRearSideBW.IsEnabled = false;
            }
            vSetColorDropout();
            vSetDescreen();
            vSetOriginalType();
            vSetContrast();
        }
        /******************************************************************************
         * Function: chkRearSideColor_Click
         * Descriptions: Rear Side Output Color
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkRearSideColor_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkRearSideColor.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_RearSideColor = bValue ? 1 : 0;
            vCheckRearSideOutput();
        }
        /******************************************************************************
         * Function: chkRearSideGray_Click
         * Descriptions: Rear Side Output Gray
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkRearSideGray_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkRearSideGray.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_RearSideGray = bValue ? 1 : 0;
            vCheckRearSideOutput();
        }
        /******************************************************************************
         * Function: chkRearSideBW_Click
         * Descriptions: Rear Side Output Lineart
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkRearSideBW_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkRearSideBW.IsChecked ?? false;
            MainWindow.mySelf.m_intScanSettings_RearSideBW = bValue ? 1 : 0;
            vCheckRearSideOutput();
        }
        /******************************************************************************
         * Function: sliderBrightness_ValueChanged
         * Descriptions: slider Brightness value change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void sliderBrightness_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated to an int (12.7 becomes 12), echoed in the text box
            // and stored as the shared brightness.
            double dValue = sliderBrightness.Value;
            int nValue = (int)dValue;
            txtBrightness.Text = nValue.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Brightness = nValue;
        }
        /******************************************************************************
         * Function: sliderContrast_ValueChanged
         * Descriptions: slider Contrast  value change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void sliderContrast_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Truncated and stored like brightness. vSetContrast sets the slider to 0 when
            // contrast does not apply, which comes through here and stores 0.
            double dValue = sliderContrast.Value;
            int nValue = (int)dValue;
            txtContrast.Text = nValue.ToString();
            MainWindow.mySelf.m_intImageAdjustment_Contrast = nValue;
        }
        /******************************************************************************
         * Function: sliderFilterThreshold_ValueChanged
         * Descriptions: Threshold value change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void sliderFilterThreshold_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Truncated and stored. vSetFilterThreshold sets this slider to 30 when the threshold
            // is disabled, which comes through here and stores 30 in the shared threshold.
            double dValue = sliderFilterThreshold.Value;
            int nValue = (int)dValue;
            MainWindow.mySelf.m_intImageAdjustment_FilterThreshold = nValue;
        }
        /******************************************************************************
         * Function: chkUnsharpMask_Click
         * Descriptions: chkUnsharpMask option Click
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkUnsharpMask_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkUnsharpMask.IsChecked ?? false;
            MainWindow.mySelf.m_intImageAdjustment_UnsharpMask = bValue ? 1 : 0;
        }
        /******************************************************************************
         * Function: chkDescreen_Click
         * Descriptions: chkDescreen option Click
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkDescreen_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkDescreen.IsChecked ?? false;
            MainWindow.mySelf.m_intImageAdjustment_Descreen = bValue ? 1 : 0;
        }
        /******************************************************************************
         * Function: chkTextEnhanced_Click
         * Descriptions: Independent Text-Detection option Click
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkTextEnhanced_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkTextEnhanced.IsChecked ?? false;
            MainWindow.mySelf.m_intImageAdjustment_TextEnhanced = bValue ? 1 : 0;
        }
        /******************************************************************************
         * Function: chkPunchHolesRemoval_Click
         * Descriptions: PunchHolesRemoval value
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkPunchHolesRemoval_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkPunchHolesRemoval.IsChecked ?? false;
            MainWindow.mySelf.m_intImageAdjustment_PunchHolesRemoval = bValue ? 1 : 0;
        }
        /******************************************************************************
         * Function: cboColorDropout_SelectionChanged
         * Descriptions: ColorDropout option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboColorDropout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the dropout choice, then re-evaluates the advanced option with enabling
            // allowed, and the threshold from the advanced box's current state. Choosing None
            // (index 0) clears and disables advanced.
            var nIndex = cboColorDropout.SelectedIndex;
            MainWindow.mySelf.m_intImageAdjustment_ColorDropOutIdx = nIndex;
            Console.WriteLine("change Color Dropout {0:G}", nIndex);
            // Passing true lets a non-None choice re-enable the advanced box.
            vSetDropoutAdvanced(true);
            vSetFilterThreshold(chkDropoutAdvanced.IsChecked ?? false);
        }
        /******************************************************************************
         * Function: cboRotation_SelectionChanged
         * Descriptions: Rotation option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboRotation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var nIndex = cboRotation.SelectedIndex;
            MainWindow.mySelf.m_intImageAdjustment_RotationIdx = nIndex;
            Console.WriteLine("change Rotation {0:G}", nIndex);
        }
        /******************************************************************************
         * Function: chkSearchablePDF_Click
         * Descriptions: SearchablePDF option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkSearchablePDF_Click(object sender, RoutedEventArgs e)
        {
            // Stored as the string "1" or "0". The routines below read it back: vSetSearchablePDF
            // forces open-after-OCR on when it is "1".
            bool bValue = chkSearchablePDF.IsChecked ?? false;
            MainWindow.mySelf.m_strScanTo_SearchablePDF = (bValue ? "1" : "0");
            System.Diagnostics.Debug.WriteLine("chkSearchablePDF_Click : " + MainWindow.mySelf.m_strScanTo_SearchablePDF);
            // The OCR picker and compression slider depend on the box state, so they update before
            // vSetSearchablePDF adjusts open-after-OCR. The warning shows only when searchable PDF
            // is checked and OCR failed to start.
            vSetOcrLanguage();
            vSetFileCompression();
            vSetSearchablePDF();
            vSetOcrNotInstallWarning(bValue);

        }
        /******************************************************************************
         * Function: chkOpenAfterOCR_Click
         * Descriptions: OpenAfterOCR option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkOpenAfterOCR_Click(object sender, RoutedEventArgs e)
        {
            bool bValue = chkOpenAfterOCR.IsChecked ?? false;
            // Stored as "1" or "0". vSetSearchablePDF may force it back to "1" while searchable
            // PDF is on.
            MainWindow.mySelf.m_strScanTo_OpenAfterDone = (bValue ? "1" : "0");
            Console.WriteLine("chkOpenAfterOCR_Click : " + MainWindow.mySelf.m_strScanTo_OpenAfterDone);
        }
        /******************************************************************************
         * Function: chkDropoutAdvanced_Click
         * Descriptions: ColorDropoutAdvanced option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void chkDropoutAdvanced_Click(object sender, RoutedEventArgs e)
        {
            // Stores the advanced flag, then enables the threshold slider to match. Enabling
            // reloads the stored threshold; disabling sets the slider to 30.
            bool bValue = chkDropoutAdvanced.IsChecked ?? false;
            MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = bValue ? 1 : 0;
            vSetFilterThreshold(bValue);
            Console.WriteLine("chkDropoutAdvanced_Click : " + MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled.ToString());
        }
        /******************************************************************************
         * Function: sliderCompressionRatio_ValueChanged
         * Descriptions: slider Compression Ratio value change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void sliderCompressionRatio_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Truncated and stored as a string; InitializeSettings reads it back through
            // iGetValidValue capped at 2.
            double dValue = sliderCompressionRatio.Value;
            int nValue = (int)dValue;
            MainWindow.mySelf.m_strScanTo_FileCompression = nValue.ToString();
            System.Diagnostics.Debug.WriteLine("sliderCompressionRatio_ValueChanged : " + MainWindow.mySelf.m_strScanTo_FileCompression);
        }

        /******************************************************************************
         * Function: cboApplication_SelectionChanged
         * Descriptions: Application/Printer option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboApplication_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Maps the combo index back through listPrinterName, which was filled in the same
            // order.
            var nIndex = cboApplication.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_Printer = listPrinterName[nIndex];
            Console.WriteLine("change Printer {0:G}", nIndex);
        }

        /******************************************************************************
         * Function: cboFileType_SelectionChanged
         * Descriptions: FileType option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboFileType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stored as a string index; InitializeSettings reads it back clamped to the list
            // length.
            var nIndex = cboFileType.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_FileTypeIdx = nIndex.ToString();
            System.Diagnostics.Debug.WriteLine("change File Type {0:G}", nIndex);

            // The file type decides whether long sheet is offered, whether searchable PDF and OCR
            // apply, whether compression is available, and which extension the preview uses.
            vSetScanSizeLongSheet();
            vSetSearchablePDF();
            vSetOcrLanguage();
            vSetFileCompression();
            vSetFileSaveName();
        }

        /******************************************************************************
         * Function: cboOCRLanguage_SelectionChanged
         * Descriptions: OCR language option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void cboOCRLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Maps the combo index to the language string, relying on strOcrLanguageList matching
            // the combo items one-to-one.
            var nIndex = cboOCRLanguage.SelectedIndex;
            MainWindow.mySelf.m_strScanTo_OCRLanguage = strOcrLanguageList[nIndex];
            Console.WriteLine("change OCR Language {0:G}", strOcrLanguageList[nIndex] );
        }
        #endregion
        /*-----------------------------------------------------------------------
        * UI dynamic display:
        *------------------------------------------------------------------------*/
        #region UI dynamic display
        /******************************************************************************
        * Function: vSetDescreen
        * Descriptions: Descreen must be disable except scan mode is [Color/Gray/Lineart]
        * Input: NULL
        * Output: NULL
        *******************************************************************************/
        private void vSetDescreen()
        {
            // Descreen applies in color or gray mode, or in multi-color mode when any color or
            // gray output is checked on either side. Otherwise it is cleared, disabled and stored
            // as 0.
            int intScanModeSelect = MainWindow.mySelf.m_intScanSettings_ScanMode;
            bool bEnable = false;
            if ((intScanModeSelect == MainWindow.SM_COLOR) || (intScanModeSelect == MainWindow.SM_GRAY))
            {
                bEnable = true;
            }
            else if (intScanModeSelect == MainWindow.SM_MULTICOLOROUTPUT)
            {
                // Example: multi-color with only lineart checked on both sides leaves bEnable
                // false, so descreen is turned off.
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
        /******************************************************************************
        * Function: vSetSearchablePDF
        * Descriptions: Check the file type is PDF to enable OCR
        * Input: NULL
        * Output: NULL
        *******************************************************************************/
        private void vSetSearchablePDF()
        {
            System.Diagnostics.Debug.WriteLine("vSetSearchablePDF");
            // Reads the raw file-type entry, not the localized caption, so the substring tests
            // depend on the stored names.
            var strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            // Lowercase match on "pdf(*.pdf)": "PDF(*.pdf)" matches, but an entry such as
            // "PDF/A(*.pdf)" does not contain that text and falls to the else branch.
            if (strFileType.ToLower().Contains("pdf(*.pdf)"))
            {
                chkSearchablePDF.IsEnabled = true;
                // When searchable PDF is on, open-after-OCR is forced checked, disabled and stored
                // as "1". When it is off, the user may change open-after-OCR.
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
                // Any non-PDF type clears and disables searchable PDF and stores "0". The
                // open-after-OCR box keeps its current state.
                chkSearchablePDF.IsChecked = false;
                chkSearchablePDF.IsEnabled = false;
                MainWindow.mySelf.m_strScanTo_SearchablePDF = "0";
            }
        }
        /******************************************************************************
        * Function: vSetManagerForPDFA
        * Descriptions: Since PDF/A has the same off the characteristics, so patch our
        *               company characteristics.
        *               A: OCR must be enable
        *               B: Open after OCR must be enable
        *
        * Input: NULL
        * Output: NULL
        *******************************************************************************/
        private void vSetManagerForPDFA()
        {
            System.Diagnostics.Debug.WriteLine("vSetManagerForPDFA");
            var strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            if (strFileType.ToLower().Contains("pdf/a(*.pdf)"))
            {
                if (bOcrInitialSucceed)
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

        /******************************************************************************
        * Function: vSetOcrLanguage
        * Descriptions: OCR Setting visibility and usability
        * Input: NULL
        * Output: NULL
        *******************************************************************************/
        private void vSetOcrLanguage()
        {
            System.Diagnostics.Debug.WriteLine("vSetOcrLanguage");

            // The OCR language picker follows the searchable-PDF box. A failed OCR start then
            // overrides it to disabled.
            if (chkSearchablePDF.IsChecked ?? false)
            {
                lblOCRLanguage.IsEnabled = true;
                cboOCRLanguage.IsEnabled = true;
            }
            else
            {
                lblOCRLanguage.IsEnabled = false;
                cboOCRLanguage.IsEnabled = false;
            }
            if (bOcrInitialSucceed == false)
            {
                lblOCRLanguage.IsEnabled = false;
                cboOCRLanguage.IsEnabled = false;
            }
        }
        /******************************************************************************
        * Function: vSetOpenAfterOCR
        * Descriptions: OpenAfterOCR Setting visibility and usability
        * Input: NULL
        * Output: NULL
        *******************************************************************************/
        private void vSetOpenAfterOCR()
        {
            var strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            if (strFileType.ToLower().Contains("pdf"))
            {
                chkOpenAfterOCR.IsEnabled = true;
            }
            else
            {
                chkOpenAfterOCR.IsEnabled = false;
            }
        }
        /******************************************************************************
         * Function: vSetOcrNotInstallWarning
         * Descriptions: Someone maybe just wanna save file without a OCR installation,
         *               but it still need to output a warning message.
         *               
         *               [Open after OCR] option must be disable until checked [Searchable PDF].
         *               [OCR install message] is displayed in the bottom of the screen to
         *               remind user.
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetOcrNotInstallWarning(bool bDisplay)
        {
            System.Diagnostics.Debug.WriteLine("vSetOcrNotInstallWarning");
            // The warning appears only when asked for and OCR failed to start. It shares
            // gridOcrWarning with the printer warning, so hiding it also hides a printer message.
            if (bDisplay && bOcrInitialSucceed == false)
            {
                gridOcrWarning.Visibility = System.Windows.Visibility.Visible;
                txtOcrNotInstalled.Text = local.GetString("strOcrHasNotInstalled");
            }
            else
            {
                gridOcrWarning.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /******************************************************************************
         * Function: vSetPrinterNotInstallWarning
         * Descriptions: Someone maybe just wanna save file without a Printer installation,
         *               but it still need to output a warning message.
         *               
         *               [Printer install message] is displayed in the bottom of the screen to
         *               remind user.
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetPrinterNotInstallWarning(bool bDisplay)
        {
            System.Diagnostics.Debug.WriteLine("vSetPrinterNotInstallWarning");
            // Uses the same grid and text block as the OCR warning, so a later
            // vSetOcrNotInstallWarning call can replace or hide this message.
            if (bDisplay)
            {
                gridOcrWarning.Visibility = System.Windows.Visibility.Visible;
                txtOcrNotInstalled.Text = "Printer has not installed.";
            }
            else
            {
                gridOcrWarning.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /******************************************************************************
         * Function: vSetFileCompression
         * Descriptions: FileCompression option Selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetFileCompression()
        {
            System.Diagnostics.Debug.WriteLine("vSetFileCompression");
            bool bEnable = false;
            // Compression is offered only in color or gray mode, for a type whose entry contains
            // "jpg" or "pdf", and while searchable PDF is unchecked. For example, color with
            // "JPEG(*.jpg)" enables it, while lineart or "BMP(*.bmp)" disables it.
            var strFileType = strFileTypeContent[cboFileType.SelectedIndex];
            if ((cboScanMode.SelectedIndex == MainWindow.SM_COLOR) ||
                (cboScanMode.SelectedIndex == MainWindow.SM_GRAY))
            {
                if ((strFileType.ToLower().Contains("jpg")) || (strFileType.ToLower().Contains("pdf")))
                {
                    // Comparing the nullable IsChecked with false treats an indeterminate box as
                    // not false, which keeps compression disabled.
                    if (chkSearchablePDF.IsChecked == false) bEnable = true;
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
        /******************************************************************************
         * Function: vSetColorDropout
         * Descriptions: ColorDropOut doesn't work in Color and Gray, please
         *               disable the event and turn to gray color.
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetColorDropout()
        {
            // Dropout applies in gray or lineart mode, or in multi-color mode when any gray or
            // lineart output is checked. Otherwise the advanced option is cleared and the shared
            // enable flag set to 0.
            bool bEnable = false;
            if ((cboScanMode.SelectedIndex == MainWindow.SM_GRAY) ||
                (cboScanMode.SelectedIndex == MainWindow.SM_LINEART))
            {
                bEnable = true;
            }
            else if (cboScanMode.SelectedIndex == MainWindow.SM_MULTICOLOROUTPUT)
            {
                if (chkFrontSideGray.IsChecked ?? false)
                    bEnable = true;
                if (chkFrontSideBW.IsChecked ?? false)
                    bEnable = true;
                if (chkRearSideGray.IsChecked ?? false)
                    bEnable = true;
                if (chkRearSideBW.IsChecked ?? false)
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
            // The advanced box depends on both the dropout combo being usable and a non-None
            // choice, and the threshold slider depends on the advanced box, so these two calls run
            // in that order.
            vSetDropoutAdvanced(cboColorDropout.IsEnabled);
            vSetFilterThreshold(chkDropoutAdvanced.IsChecked ?? false);
        }
        /******************************************************************************
         * Function: vSetOriginalType
         * Descriptions: OriginalType (Text/Photo/Text&Photo) option visibility and event
         *               can be judge here
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetOriginalType()
        {
        }
        /******************************************************************************
         * Function: vSetColorOutput
         * Descriptions: Color output setting
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetColorOutput(bool bCheck, bool bEnable)
        {
            // Sets the front color box and shared flag. The rear side follows only when the
            // current source name contains "duplex"; otherwise rear color is cleared and disabled.
            // For example, a "Simplex" source leaves rear color at 0.
            chkFrontSideColor.IsChecked = bCheck;
            chkFrontSideColor.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideColor = bCheck ? 1 : 0;
            var strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            // Reads the source from the shared index, so cboScanSource_SelectionChanged must store
            // the new source before calling vSetMultiColorOutput.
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
        /******************************************************************************
         * Function: vSetGrayOutput
         * Descriptions: Gray output setting
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetGrayOutput(bool bCheck, bool bEnable)
        {
            // Same pattern as vSetColorOutput for gray: the front always follows the arguments,
            // and the rear only for a duplex source.
            chkFrontSideGray.IsChecked = bCheck;
            chkFrontSideGray.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideGray = bCheck ? 1 : 0;
            var strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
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
        /******************************************************************************
         * Function: vSetLineartOutput
         * Descriptions: BW output setting
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetLineartOutput(bool bCheck, bool bEnable)
        {
            // Same pattern for lineart: front from the arguments, rear only for a duplex source,
            // otherwise cleared and disabled.
            chkFrontSideBW.IsChecked = bCheck;
            chkFrontSideBW.IsEnabled = bEnable;
            MainWindow.mySelf.m_intScanSettings_FrontSideBW = bCheck ? 1 : 0;
            var strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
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
        /******************************************************************************
         * Function: vSetMultiColorOutput
         * Descriptions: Multi color output setting
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetMultiColorOutput()
        {
            // Multi-color mode sets the multi-page flag, enables the output group, and checks and
            // enables every output on the front and, for duplex, the rear. Any other mode clears
            // the flag and every output.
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
                // This clears the shared output flags, which is why InitializeSettings restores
                // its saved copies after the mode and source combos are selected.
                MainWindow.mySelf.m_intScanSettings_MultiPageOutput = 0;
                gridMultiPageOutput.IsEnabled = false;
                vSetColorOutput(false, false);
                vSetGrayOutput(false, false);
                vSetLineartOutput(false, false);
            }
        }
        /******************************************************************************
         * Function: vSetStopScanAfterMultiFeed
         * Descriptions: Multi feed detection only works when page size is
         *               not [Longsheet] and [Auto] , In addition, User can not
         *               use it while is Flatbed.
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetStopScanAfterMultiFeed()
        {
            // Starts enabled and turns off for each blocking condition: a flatbed source, merge
            // images on with index 0, a long-sheet size, or thick media.
            bool bEnable = true;
            ComboBoxItem comboItem = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
            // Without the ultrasonic sensor, nothing here runs; InitializeSettings has already
            // disabled stop-scanning in that case.
            if (MainWindow.mySelf.bUltrasonicExist == false) return;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("flatbed"))
            {
                bEnable = false;
            }
            // Merge on with cboMergeImages index 0 blocks multi-feed stop; merge on with index 1
            // does not.
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1 &&
                MainWindow.mySelf.m_intScanSettings_MergeImagesIdx == 0)
            {
                bEnable = false;
            }
            // Tag is typed object, so == compares references. The test matches because the tag was
            // assigned from the same "longsheet" literal, and C# interns identical string
            // literals.
            if (comboItem.Tag == "longsheet" || MainWindow.mySelf.m_intScanSettings_ThickMediaMode == 1)
            {
                bEnable = false;
            }

            // Disabling clears both the stop and alarm options, their shared values and their
            // enabled states, and greys the stop caption.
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
                // Re-enabling makes stop-scanning clickable again but does not re-check it; the
                // alarm box stays disabled until chkStopScanning_Click runs.
                chkStopScanning.IsEnabled = true;
                chkStopScanning.Foreground = System.Windows.Media.Brushes.Black;
            }
        }
        /******************************************************************************
         * Function: vSetScanSizeLength
         * Descriptions: Scan size length calculate visibility
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetScanSizeLength()
        {
            // The length box is enabled only for the long-sheet size, found by tag.
            ComboBoxItem comboItem = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
            if (comboItem.Tag == "longsheet")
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
            // Length is always hidden
            lblLength.Visibility = System.Windows.Visibility.Collapsed;
            // The length label, unit and box are collapsed whatever size is chosen, so the enabled
            // state set above has no visible effect.
            lblUnitMM.Visibility = System.Windows.Visibility.Collapsed;
            txtLongSheetLength.Visibility = System.Windows.Visibility.Collapsed;
        }
        /******************************************************************************
         * Function: vSetScanSizeA5B5
         * Descriptions: Please hide A5B5 when while resolution is 100
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetScanSizeA5B5()
        {
            // Converts the resolution string at the selected index. At MainWindow.SR_100 the A5/B5
            // sizes are hidden and disabled; at any other resolution they are shown again.
            var intSR = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            if (intSR == MainWindow.SR_100)
            {
                //Need to walk around and turn them disable.
                for (int i = 0; i < cboScanSize.Items.Count; i++)
                {
                    // Items are found by the "A5B5" tag set in InitializeSettings, covering
                    // indices 2 to 5.
                    ComboBoxItem comboItem = cboScanSize.Items[i] as ComboBoxItem;
                    if (comboItem.Tag == "A5B5")
                    {
                        comboItem.IsEnabled = false;
                        comboItem.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
                // If a now-hidden size was selected, the selection moves to Auto, which raises
                // cboScanSize_SelectionChanged.
                ComboBoxItem comboItem2 = cboScanSize.Items[cboScanSize.SelectedIndex] as ComboBoxItem;
                if (comboItem2.Tag == "A5B5") cboScanSize.SelectedIndex = 0;
            }
            else
            {
                for (int i = 0; i < cboScanSize.Items.Count; i++)
                {
                    ComboBoxItem comboItem = cboScanSize.Items[i] as ComboBoxItem;
                    if (comboItem.Tag == "A5B5")
                    {
                        comboItem.IsEnabled = true;
                        comboItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }
        /******************************************************************************
         * Function: vSetScanResolution
         * Descriptions: Scan resolution option selection change != Flatbed
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetScanResolution()
        {
            int i,intSrVal;
            bool bIsFlatbed = false;
            // Resolutions above 600 are offered only for a flatbed source. For example, a 1200
            // entry is hidden for an ADF source, and if it was selected the choice falls back to
            // index 0.
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            if (strScanSource.ToLower().Contains("flatbed"))
            {
                bIsFlatbed = true;
            }

            for (i = 0; i < cboScanResolution.Items.Count; i++)
            {
                ComboBoxItem comboItem = cboScanResolution.Items[i] as ComboBoxItem;
                intSrVal = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[i]);
                // The combo items and MainWindow's resolution table are indexed together, so they
                // must have the same length and order.
                if (intSrVal > 600 && !bIsFlatbed)
                {
                    if (cboScanResolution.SelectedIndex == i) cboScanResolution.SelectedIndex = 0;
                    comboItem.IsEnabled = false;
                    comboItem.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    comboItem.IsEnabled = true;
                    comboItem.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        /******************************************************************************
         * Function: vSetScanSizeLongSheet
         * Descriptions: Remote ScanSizeLongSheet option selection change when File Type
         *               is multipage-tif
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetScanSizeLongSheet()
        {
            System.Diagnostics.Debug.WriteLine("vSetScanSizeLongSheet");
            int i;
            String strScanSize = null;
            // The long-sheet entry is shown only when MainWindow reports it allowed for the
            // current file type; otherwise it is hidden, and a selected long sheet falls back to
            // Auto.
            if (MainWindow.mySelf.bIsLongSheetCanEnable(strFileTypeContent[cboFileType.SelectedIndex]))
            {
                // Loops over MainWindow's size table while indexing the combo items, so that table
                // must list the sizes in the order InitializeSettings used for the nine items.
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem comboItem = cboScanSize.Items[i] as ComboBoxItem;
                    strScanSize = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (strScanSize.ToLower().Contains("longsheet"))
                    {
                        comboItem.IsEnabled = true;
                        comboItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem comboItem = cboScanSize.Items[i] as ComboBoxItem;
                    strScanSize = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if (strScanSize.ToLower().Contains("longsheet"))
                    {
                        comboItem.IsEnabled = false;
                        comboItem.Visibility = System.Windows.Visibility.Collapsed;
                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }
        /******************************************************************************
         * Function: vSetScanSizeLegal
         * Descriptions: Remote ScanSizeLegal option selection change only
         *               true if File Type is Multi-tif/TIFF
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetScanSizeLegal()
        {
            System.Diagnostics.Debug.WriteLine("vSetScanSizeLegal");
            int i;
            String strScanSize = null;
            // Same show/hide pattern for sizes whose table name contains "legal", decided by
            // MainWindow.bIsLegalCanEnable.
            if (MainWindow.mySelf.bIsLegalCanEnable())
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem comboItem = cboScanSize.Items[i] as ComboBoxItem;
                    strScanSize = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if ((strScanSize.ToLower().Contains("legal")))
                    {
                        comboItem.IsEnabled = true;
                        comboItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
            else
            {
                for (i = 0; i < MainWindow.mySelf.m_strScanSettings_ScanSize.Length; i++)
                {
                    ComboBoxItem comboItem = cboScanSize.Items[i] as ComboBoxItem;
                    strScanSize = MainWindow.mySelf.m_strScanSettings_ScanSize[i];
                    if ((strScanSize.ToLower().Contains("legal")))
                    {
                        comboItem.IsEnabled = false;
                        comboItem.Visibility = System.Windows.Visibility.Collapsed;
                        if (cboScanSize.SelectedIndex == i)
                            cboScanSize.SelectedIndex = 0;
                    }
                }
            }
        }
        /******************************************************************************
         * Function: vSetDropoutAdvanced
         * Descriptions: Drop out advanced visibility
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetDropoutAdvanced(bool bEnable)
        {
            int intDropoutSelect = cboColorDropout.SelectedIndex;
            // None (index 0) clears and disables the advanced option and stores 0. Another choice
            // re-enables it only when bEnable is true; with false, the box keeps its current
            // state.
            if (intDropoutSelect == 0)
            {
                chkDropoutAdvanced.IsEnabled = false;
                chkDropoutAdvanced.IsChecked = false;
                MainWindow.mySelf.m_intImageAdjustment_FilterThresholdEnabled = 0;
            }
            else
            {
                // With bEnable false and a non-None choice, the enabled state is left for
                // vSetColorDropout to decide.
                if (bEnable) chkDropoutAdvanced.IsEnabled = true;
            }
        }
        /******************************************************************************
         * Function: vSetFilterThreshold
         * Descriptions: Filter threshold visibility
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetFilterThreshold(bool bEnable)
        {
            // Enabling reloads the stored threshold into the slider. Disabling sets it to 30,
            // which sliderFilterThreshold_ValueChanged then stores as the shared threshold. The
            // threshold text box stays collapsed either way.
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
                // After disabling, the stored threshold becomes 30, so a later enable starts from
                // 30 rather than the earlier value.
                sliderFilterThreshold.Value = 30;
                txtFilterThreshold.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /******************************************************************************
         * Function: vSetContrast
         * Descriptions: Scan mode option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetContrast()
        {
            int intScanModeSelect = MainWindow.mySelf.m_intScanSettings_ScanMode;
            bool bEnable = false;
            // Uses the same conditions as vSetDescreen: color or gray mode, or multi-color with
            // any color or gray output checked.
            if ((intScanModeSelect == MainWindow.SM_COLOR) || (intScanModeSelect == MainWindow.SM_GRAY))
            {
                // All enabled in color and gray
                bEnable = true;
            }
            else if (intScanModeSelect == MainWindow.SM_MULTICOLOROUTPUT)
            {
                // All enabled in color and gray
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
                lblContrast.IsEnabled = true;
                sliderContrast.IsEnabled = true;
                txtContrast.IsEnabled = true;
                txtContrast.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                lblContrast.IsEnabled = false;
                // Contrast is reset to 0 before disabling. Through sliderContrast_ValueChanged
                // this also sets the text box and the shared contrast to 0.
                sliderContrast.Value = 0;
                sliderContrast.IsEnabled = false;
                txtContrast.IsEnabled = false;
                txtContrast.Foreground = System.Windows.Media.Brushes.Gray;
            }
        }

        /******************************************************************************
         * Function: vSetMergeImages
         * Descriptions: Merge images control option selection change
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetMergeImages()
        {
            // Merge images applies only to sources whose name contains "duplex".
            var strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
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
            //Uncheck MergeImages if unavailable
            if (chkMergeImages.IsEnabled == false)
            {
                // Clearing the shared flag here matters, because the blank-page, multi-feed and
                // orientation checks that run after this in cboScanSource_SelectionChanged read
                // it.
                chkMergeImages.IsChecked = false;
                MainWindow.mySelf.m_intScanSettings_MergeImages = 0;
            }
        }
        /******************************************************************************
         * Function: vCheckBlankPageRemoval
         * Descriptions: Blank page removal can not be use in flatbed and merge image
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vCheckBlankPageRemoval()
        {
            // Blank-page removal is disabled for a flatbed source or when merge images is on. In
            // either case it is cleared and stored as 0.
            bool bEnable = true;
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            if (strScanSource.ToLower().Contains("flatbed")) bEnable = false;
            if (MainWindow.mySelf.m_intScanSettings_MergeImages == 1) bEnable = false;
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
        /******************************************************************************
         * Function: vCheckDocumentOrientation
         * Descriptions: Checkbox document orientation can be disable when scanning with
         *               MergeImage checked.
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vCheckDocumentOrientation()
        {
            // With merge images on, orientation is locked to index 0, which raises
            // cboDocumentOrientation_SelectionChanged and stores 0. Turning merge off re-enables
            // the combo but keeps index 0.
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
        /******************************************************************************
         * Function: vCheckPunchHolesRemoval
         * Descriptions: The punch hole removal option must be disable when scan resolution
         *               is 100dpi or 1200dpi
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vCheckPunchHolesRemoval()
        {
            bool bEnable = false;
            // Converts the selected resolution from MainWindow's table, using the combo index.
            var intSR = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            string strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];
            // && binds tighter than ||, so this reads as (flatbed and above 600) or (equal to
            // MainWindow.SR_100). bEnable true here leads to disabling. For example, flatbed at
            // 1200 disables punch-hole removal, while ADF at 1200 leaves it enabled.
            if ((strScanSource.ToLower().Contains("flatbed")) && (intSR > 600) ||
                (intSR == MainWindow.SR_100))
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
        /******************************************************************************
         * Function: vSetDocumentOrientation
         * Descriptions: Show/Hide document orientation option when scan resolution is
         *               100 DPI
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vSetDocumentOrientation()
        {
            // At MainWindow.SR_100, entries whose key contains "textorientation" are hidden and
            // disabled, and a selected one falls back to index 0. At other resolutions they are
            // shown again.
            var intSR = Convert.ToInt32(MainWindow.mySelf.m_strScanSettings_ScanResolution[cboScanResolution.SelectedIndex]);
            if (intSR == MainWindow.SR_100)
            {
                for (int i = 0; i < MainWindow.mySelf.m_strScanSettings_DocumentOrientation.Length; i++)
                {
                    ComboBoxItem comboItem = cboDocumentOrientation.Items[i] as ComboBoxItem;
                    String strScanOrientation = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    // Matches the raw key from MainWindow's table, such as
                    // "TextOrientationDetect", not the localized caption.
                    if (strScanOrientation.ToLower().Contains("textorientation"))
                    {
                        comboItem.IsEnabled = false;
                        comboItem.Visibility = System.Windows.Visibility.Collapsed;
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
                    ComboBoxItem comboItem = cboDocumentOrientation.Items[i] as ComboBoxItem;
                    String strScanOrientation = MainWindow.mySelf.m_strScanSettings_DocumentOrientation[i];
                    if (strScanOrientation.ToLower().Contains("textorientation"))
                    {
                        comboItem.IsEnabled = true;
                        comboItem.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }
        /******************************************************************************
         * Function: vCheckThickMedia
         * Descriptions: Thick Media option can not be used with flatbed scanning
         * Input: NULL
         * Output: NULL
        *******************************************************************************/
        private void vCheckThickMedia()
        {
            String strScanSource = MainWindow.mySelf.m_strScanSettings_ScanSource[MainWindow.mySelf.m_intScanSettings_ScanSource];

            // Thick media is cleared, disabled and stored as 0 for a flatbed source, and
            // re-enabled for any other source without being re-checked.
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
