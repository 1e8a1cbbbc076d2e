namespace NewScanUI.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NewScanUI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string strAdd {
            get {
                return ResourceManager.GetString("strAdd", resourceCulture);
            }
        }
        
        internal static string strADFDuplex {
            get {
                return ResourceManager.GetString("strADFDuplex", resourceCulture);
            }
        }
        
        internal static string strADFSimplex {
            get {
                return ResourceManager.GetString("strADFSimplex", resourceCulture);
            }
        }
        
        internal static string strAdvanced {
            get {
                return ResourceManager.GetString("strAdvanced", resourceCulture);
            }
        }
        
        internal static string strApplication {
            get {
                return ResourceManager.GetString("strApplication", resourceCulture);
            }
        }
        
        internal static string strApply {
            get {
                return ResourceManager.GetString("strApply", resourceCulture);
            }
        }
        
        internal static string strAuto {
            get {
                return ResourceManager.GetString("strAuto", resourceCulture);
            }
        }
        
        internal static string strAutoDetection {
            get {
                return ResourceManager.GetString("strAutoDetection", resourceCulture);
            }
        }
        
        internal static string strAutoSave {
            get {
                return ResourceManager.GetString("strAutoSave", resourceCulture);
            }
        }
        
        internal static string strBCR {
            get {
                return ResourceManager.GetString("strBCR", resourceCulture);
            }
        }
        
        internal static string strBCRApplication {
            get {
                return ResourceManager.GetString("strBCRApplication", resourceCulture);
            }
        }
        
        internal static string strBcrHasNotInstalled {
            get {
                return ResourceManager.GetString("strBcrHasNotInstalled", resourceCulture);
            }
        }
        
        internal static string strBCRLanguage {
            get {
                return ResourceManager.GetString("strBCRLanguage", resourceCulture);
            }
        }
        
        internal static string strBrightness {
            get {
                return ResourceManager.GetString("strBrightness", resourceCulture);
            }
        }
        
        internal static string strBrightnessAndContrast {
            get {
                return ResourceManager.GetString("strBrightnessAndContrast", resourceCulture);
            }
        }
        
        internal static string strBrowse {
            get {
                return ResourceManager.GetString("strBrowse", resourceCulture);
            }
        }
        
        internal static string strButtonSettings {
            get {
                return ResourceManager.GetString("strButtonSettings", resourceCulture);
            }
        }
        
        internal static string strCalibrate {
            get {
                return ResourceManager.GetString("strCalibrate", resourceCulture);
            }
        }
        
        internal static string strCalibration {
            get {
                return ResourceManager.GetString("strCalibration", resourceCulture);
            }
        }
        
        internal static string strCalibrationDone {
            get {
                return ResourceManager.GetString("strCalibrationDone", resourceCulture);
            }
        }
        
        internal static string strCalibrationInProgress {
            get {
                return ResourceManager.GetString("strCalibrationInProgress", resourceCulture);
            }
        }
        
        internal static string strCalibrationRequired {
            get {
                return ResourceManager.GetString("strCalibrationRequired", resourceCulture);
            }
        }
        
        internal static string strCancel {
            get {
                return ResourceManager.GetString("strCancel", resourceCulture);
            }
        }
        
        internal static string strCCW90 {
            get {
                return ResourceManager.GetString("strCCW90", resourceCulture);
            }
        }
        
        internal static string strClose {
            get {
                return ResourceManager.GetString("strClose", resourceCulture);
            }
        }
        
        internal static string strColor {
            get {
                return ResourceManager.GetString("strColor", resourceCulture);
            }
        }
        
        internal static string strColorBlue {
            get {
                return ResourceManager.GetString("strColorBlue", resourceCulture);
            }
        }
        
        internal static string strColorDropout {
            get {
                return ResourceManager.GetString("strColorDropout", resourceCulture);
            }
        }
        
        internal static string strColorGreen {
            get {
                return ResourceManager.GetString("strColorGreen", resourceCulture);
            }
        }
        
        internal static string strColorProperties {
            get {
                return ResourceManager.GetString("strColorProperties", resourceCulture);
            }
        }
        
        internal static string strColorRed {
            get {
                return ResourceManager.GetString("strColorRed", resourceCulture);
            }
        }
        
        internal static string strCompleted {
            get {
                return ResourceManager.GetString("strCompleted", resourceCulture);
            }
        }
        
        internal static string strCompressionRatioHigh {
            get {
                return ResourceManager.GetString("strCompressionRatioHigh", resourceCulture);
            }
        }
        
        internal static string strCompressionRatioLow {
            get {
                return ResourceManager.GetString("strCompressionRatioLow", resourceCulture);
            }
        }
        
        internal static string strCompressionRatioMedium {
            get {
                return ResourceManager.GetString("strCompressionRatioMedium", resourceCulture);
            }
        }
        
        internal static string strConfigureEmailClient {
            get {
                return ResourceManager.GetString("strConfigureEmailClient", resourceCulture);
            }
        }
        
        internal static string strContinueScan {
            get {
                return ResourceManager.GetString("strContinueScan", resourceCulture);
            }
        }
        
        internal static string strContrast {
            get {
                return ResourceManager.GetString("strContrast", resourceCulture);
            }
        }
        
        internal static string strCoverOpen {
            get {
                return ResourceManager.GetString("strCoverOpen", resourceCulture);
            }
        }
        
        internal static string strCrop {
            get {
                return ResourceManager.GetString("strCrop", resourceCulture);
            }
        }
        
        internal static string strCustom {
            get {
                return ResourceManager.GetString("strCustom", resourceCulture);
            }
        }
        
        internal static string strCW90 {
            get {
                return ResourceManager.GetString("strCW90", resourceCulture);
            }
        }
        
        internal static string strDefault {
            get {
                return ResourceManager.GetString("strDefault", resourceCulture);
            }
        }
        
        internal static string strDefaultFilesLocation {
            get {
                return ResourceManager.GetString("strDefaultFilesLocation", resourceCulture);
            }
        }
        
        internal static string strDelete {
            get {
                return ResourceManager.GetString("strDelete", resourceCulture);
            }
        }
        
        internal static string strDescreen {
            get {
                return ResourceManager.GetString("strDescreen", resourceCulture);
            }
        }
        
        internal static string strDeskew {
            get {
                return ResourceManager.GetString("strDeskew", resourceCulture);
            }
        }
        
        internal static string strDeskewToolTip {
            get {
                return ResourceManager.GetString("strDeskewToolTip", resourceCulture);
            }
        }
        
        internal static string strDestination {
            get {
                return ResourceManager.GetString("strDestination", resourceCulture);
            }
        }
        
        internal static string strDetect {
            get {
                return ResourceManager.GetString("strDetect", resourceCulture);
            }
        }
        
        internal static string strDetection {
            get {
                return ResourceManager.GetString("strDetection", resourceCulture);
            }
        }
        
        internal static string strDetectSavePath {
            get {
                return ResourceManager.GetString("strDetectSavePath", resourceCulture);
            }
        }
        
        internal static string strDocumentOrientation {
            get {
                return ResourceManager.GetString("strDocumentOrientation", resourceCulture);
            }
        }
        
        internal static string strDocumentProtection {
            get {
                return ResourceManager.GetString("strDocumentProtection", resourceCulture);
            }
        }
        
        internal static string strDoubleFeedOccurred {
            get {
                return ResourceManager.GetString("strDoubleFeedOccurred", resourceCulture);
            }
        }
        
        internal static string strDropbox {
            get {
                return ResourceManager.GetString("strDropbox", resourceCulture);
            }
        }
        
        internal static string strDuplex {
            get {
                return ResourceManager.GetString("strDuplex", resourceCulture);
            }
        }
        
        internal static string strEdit {
            get {
                return ResourceManager.GetString("strEdit", resourceCulture);
            }
        }
        
        internal static string strEmail {
            get {
                return ResourceManager.GetString("strEmail", resourceCulture);
            }
        }
        
        internal static string strEmailClient {
            get {
                return ResourceManager.GetString("strEmailClient", resourceCulture);
            }
        }
        
        internal static string strEnglish {
            get {
                return ResourceManager.GetString("strEnglish", resourceCulture);
            }
        }
        
        internal static string strEnterJobName {
            get {
                return ResourceManager.GetString("strEnterJobName", resourceCulture);
            }
        }
        
        internal static string strErrorOccured {
            get {
                return ResourceManager.GetString("strErrorOccured", resourceCulture);
            }
        }
        
        internal static string strExample {
            get {
                return ResourceManager.GetString("strExample", resourceCulture);
            }
        }
        
        internal static string strExit {
            get {
                return ResourceManager.GetString("strExit", resourceCulture);
            }
        }
        
        internal static string strFileCompression {
            get {
                return ResourceManager.GetString("strFileCompression", resourceCulture);
            }
        }
        
        internal static string strFileName {
            get {
                return ResourceManager.GetString("strFileName", resourceCulture);
            }
        }
        
        internal static string strFileNameSettings {
            get {
                return ResourceManager.GetString("strFileNameSettings", resourceCulture);
            }
        }
        
        internal static string strFileSavePath {
            get {
                return ResourceManager.GetString("strFileSavePath", resourceCulture);
            }
        }
        
        internal static string strFileType {
            get {
                return ResourceManager.GetString("strFileType", resourceCulture);
            }
        }
        
        internal static string strFilterThreshold {
            get {
                return ResourceManager.GetString("strFilterThreshold", resourceCulture);
            }
        }
        
        internal static string strFit {
            get {
                return ResourceManager.GetString("strFit", resourceCulture);
            }
        }
        
        internal static string strFlatbed {
            get {
                return ResourceManager.GetString("strFlatbed", resourceCulture);
            }
        }
        
        internal static string strFlipH {
            get {
                return ResourceManager.GetString("strFlipH", resourceCulture);
            }
        }
        
        internal static string strFlipV {
            get {
                return ResourceManager.GetString("strFlipV", resourceCulture);
            }
        }
        
        internal static string strFolder {
            get {
                return ResourceManager.GetString("strFolder", resourceCulture);
            }
        }
        
        internal static string strFrontSide {
            get {
                return ResourceManager.GetString("strFrontSide", resourceCulture);
            }
        }
        
        internal static string strGoogleDrive {
            get {
                return ResourceManager.GetString("strGoogleDrive", resourceCulture);
            }
        }
        
        internal static string strGray {
            get {
                return ResourceManager.GetString("strGray", resourceCulture);
            }
        }
        
        internal static string strHelpFile {
            get {
                return ResourceManager.GetString("strHelpFile", resourceCulture);
            }
        }
        
        internal static string strImageAdjustment {
            get {
                return ResourceManager.GetString("strImageAdjustment", resourceCulture);
            }
        }
        
        internal static string strImageChanged {
            get {
                return ResourceManager.GetString("strImageChanged", resourceCulture);
            }
        }
        
        internal static string strImageControl {
            get {
                return ResourceManager.GetString("strImageControl", resourceCulture);
            }
        }
        
        internal static string strImageProcessing {
            get {
                return ResourceManager.GetString("strImageProcessing", resourceCulture);
            }
        }
        
        internal static string strImages {
            get {
                return ResourceManager.GetString("strImages", resourceCulture);
            }
        }
        
        internal static string strImprovementAndSetting {
            get {
                return ResourceManager.GetString("strImprovementAndSetting", resourceCulture);
            }
        }
        
        internal static string strInformation {
            get {
                return ResourceManager.GetString("strInformation", resourceCulture);
            }
        }
        
        internal static string strInsertCalibrationSheet {
            get {
                return ResourceManager.GetString("strInsertCalibrationSheet", resourceCulture);
            }
        }
        
        internal static string strInsufficientDiskSpace {
            get {
                return ResourceManager.GetString("strInsufficientDiskSpace", resourceCulture);
            }
        }
        
        internal static string strInsufficientMemory {
            get {
                return ResourceManager.GetString("strInsufficientMemory", resourceCulture);
            }
        }
        
        internal static string strJobSetting {
            get {
                return ResourceManager.GetString("strJobSetting", resourceCulture);
            }
        }
        
        internal static string strLanguage {
            get {
                return ResourceManager.GetString("strLanguage", resourceCulture);
            }
        }
        
        internal static string strLength {
            get {
                return ResourceManager.GetString("strLength", resourceCulture);
            }
        }
        
        internal static string strLineart {
            get {
                return ResourceManager.GetString("strLineart", resourceCulture);
            }
        }
        
        internal static string strLongSheet {
            get {
                return ResourceManager.GetString("strLongSheet", resourceCulture);
            }
        }
        
        internal static string strMaximum {
            get {
                return ResourceManager.GetString("strMaximum", resourceCulture);
            }
        }
        
        internal static string strMaximumFilesAllowed {
            get {
                return ResourceManager.GetString("strMaximumFilesAllowed", resourceCulture);
            }
        }
        
        internal static string strMergeImages {
            get {
                return ResourceManager.GetString("strMergeImages", resourceCulture);
            }
        }
        
        internal static string strMergeWithFolder {
            get {
                return ResourceManager.GetString("strMergeWithFolder", resourceCulture);
            }
        }
        
        internal static string strMergeWithoutFolder {
            get {
                return ResourceManager.GetString("strMergeWithoutFolder", resourceCulture);
            }
        }
        
        internal static string strMinimum {
            get {
                return ResourceManager.GetString("strMinimum", resourceCulture);
            }
        }
        
        internal static string strMultiColorOutput {
            get {
                return ResourceManager.GetString("strMultiColorOutput", resourceCulture);
            }
        }
        
        internal static string strMultiFeedAlarmOn {
            get {
                return ResourceManager.GetString("strMultiFeedAlarmOn", resourceCulture);
            }
        }
        
        internal static string strMultiPageOutput {
            get {
                return ResourceManager.GetString("strMultiPageOutput", resourceCulture);
            }
        }
        
        internal static string strMultiTiff {
            get {
                return ResourceManager.GetString("strMultiTiff", resourceCulture);
            }
        }
        
        internal static string strNameCard {
            get {
                return ResourceManager.GetString("strNameCard", resourceCulture);
            }
        }
        
        internal static string strNone {
            get {
                return ResourceManager.GetString("strNone", resourceCulture);
            }
        }
        
        internal static string strNoPaper {
            get {
                return ResourceManager.GetString("strNoPaper", resourceCulture);
            }
        }
        
        internal static string strOCR {
            get {
                return ResourceManager.GetString("strOCR", resourceCulture);
            }
        }
        
        internal static string strOCRCancel {
            get {
                return ResourceManager.GetString("strOCRCancel", resourceCulture);
            }
        }
        
        internal static string strOcrHasNotInstalled {
            get {
                return ResourceManager.GetString("strOcrHasNotInstalled", resourceCulture);
            }
        }
        
        internal static string strOCRLanguage {
            get {
                return ResourceManager.GetString("strOCRLanguage", resourceCulture);
            }
        }
        
        internal static string strOCRNotInstalled {
            get {
                return ResourceManager.GetString("strOCRNotInstalled", resourceCulture);
            }
        }
        
        internal static string strOCRProcessingDone {
            get {
                return ResourceManager.GetString("strOCRProcessingDone", resourceCulture);
            }
        }
        
        internal static string strOK {
            get {
                return ResourceManager.GetString("strOK", resourceCulture);
            }
        }
        
        internal static string strOpenAfterOCR {
            get {
                return ResourceManager.GetString("strOpenAfterOCR", resourceCulture);
            }
        }
        
        internal static string strOpenAfterScanSave {
            get {
                return ResourceManager.GetString("strOpenAfterScanSave", resourceCulture);
            }
        }
        
        internal static string strOpenDone {
            get {
                return ResourceManager.GetString("strOpenDone", resourceCulture);
            }
        }
        
        internal static string strOriginal {
            get {
                return ResourceManager.GetString("strOriginal", resourceCulture);
            }
        }
        
        internal static string strOriginalType {
            get {
                return ResourceManager.GetString("strOriginalType", resourceCulture);
            }
        }
        
        internal static string strPage {
            get {
                return ResourceManager.GetString("strPage", resourceCulture);
            }
        }
        
        internal static string strPageManagerNotInstalled {
            get {
                return ResourceManager.GetString("strPageManagerNotInstalled", resourceCulture);
            }
        }
        
        internal static string strPageSetting {
            get {
                return ResourceManager.GetString("strPageSetting", resourceCulture);
            }
        }
        
        internal static string strPaperJam {
            get {
                return ResourceManager.GetString("strPaperJam", resourceCulture);
            }
        }
        
        internal static string strPaperSkew {
            get {
                return ResourceManager.GetString("strPaperSkew", resourceCulture);
            }
        }
        
        internal static string strPDF {
            get {
                return ResourceManager.GetString("strPDF", resourceCulture);
            }
        }
        
        internal static string strPDFSetting {
            get {
                return ResourceManager.GetString("strPDFSetting", resourceCulture);
            }
        }
        
        internal static string strPhoto {
            get {
                return ResourceManager.GetString("strPhoto", resourceCulture);
            }
        }
        
        internal static string strPreview {
            get {
                return ResourceManager.GetString("strPreview", resourceCulture);
            }
        }
        
        internal static string strPrint {
            get {
                return ResourceManager.GetString("strPrint", resourceCulture);
            }
        }
        
        internal static string strPrinter {
            get {
                return ResourceManager.GetString("strPrinter", resourceCulture);
            }
        }
        
        internal static string strProperties {
            get {
                return ResourceManager.GetString("strProperties", resourceCulture);
            }
        }
        
        internal static string strPunchHolesRemoval {
            get {
                return ResourceManager.GetString("strPunchHolesRemoval", resourceCulture);
            }
        }
        
        internal static string strRearSide {
            get {
                return ResourceManager.GetString("strRearSide", resourceCulture);
            }
        }
        
        internal static string strRecognitionOptions {
            get {
                return ResourceManager.GetString("strRecognitionOptions", resourceCulture);
            }
        }
        
        internal static string strRemoveBlankPage {
            get {
                return ResourceManager.GetString("strRemoveBlankPage", resourceCulture);
            }
        }
        
        internal static string strReset {
            get {
                return ResourceManager.GetString("strReset", resourceCulture);
            }
        }
        
        internal static string strResolution {
            get {
                return ResourceManager.GetString("strResolution", resourceCulture);
            }
        }
        
        internal static string strRotation {
            get {
                return ResourceManager.GetString("strRotation", resourceCulture);
            }
        }
        
        internal static string strRotation180 {
            get {
                return ResourceManager.GetString("strRotation180", resourceCulture);
            }
        }
        
        internal static string strRotation90CCW {
            get {
                return ResourceManager.GetString("strRotation90CCW", resourceCulture);
            }
        }
        
        internal static string strRotation90CW {
            get {
                return ResourceManager.GetString("strRotation90CW", resourceCulture);
            }
        }
        
        internal static string strSave {
            get {
                return ResourceManager.GetString("strSave", resourceCulture);
            }
        }
        
        internal static string strSaveAs {
            get {
                return ResourceManager.GetString("strSaveAs", resourceCulture);
            }
        }
        
        internal static string strSavePath {
            get {
                return ResourceManager.GetString("strSavePath", resourceCulture);
            }
        }
        
        internal static string strSavePathDetected {
            get {
                return ResourceManager.GetString("strSavePathDetected", resourceCulture);
            }
        }
        
        internal static string strSavePathInvalid {
            get {
                return ResourceManager.GetString("strSavePathInvalid", resourceCulture);
            }
        }
        
        internal static string strScan {
            get {
                return ResourceManager.GetString("strScan", resourceCulture);
            }
        }
        
        internal static string strScanMode {
            get {
                return ResourceManager.GetString("strScanMode", resourceCulture);
            }
        }
        
        internal static string strScannedPages {
            get {
                return ResourceManager.GetString("strScannedPages", resourceCulture);
            }
        }
        
        internal static string strScannerBusy {
            get {
                return ResourceManager.GetString("strScannerBusy", resourceCulture);
            }
        }
        
        internal static string strScannerNotFound {
            get {
                return ResourceManager.GetString("strScannerNotFound", resourceCulture);
            }
        }
        
        internal static string strScannerNotReady {
            get {
                return ResourceManager.GetString("strScannerNotReady", resourceCulture);
            }
        }
        
        internal static string strScannerReady {
            get {
                return ResourceManager.GetString("strScannerReady", resourceCulture);
            }
        }
        
        internal static string strScanning {
            get {
                return ResourceManager.GetString("strScanning", resourceCulture);
            }
        }
        
        internal static string strScanningInProgress {
            get {
                return ResourceManager.GetString("strScanningInProgress", resourceCulture);
            }
        }
        
        internal static string strScanPause {
            get {
                return ResourceManager.GetString("strScanPause", resourceCulture);
            }
        }
        
        internal static string strScanResolution {
            get {
                return ResourceManager.GetString("strScanResolution", resourceCulture);
            }
        }
        
        internal static string strScanSetting {
            get {
                return ResourceManager.GetString("strScanSetting", resourceCulture);
            }
        }
        
        internal static string strScanSize {
            get {
                return ResourceManager.GetString("strScanSize", resourceCulture);
            }
        }
        
        internal static string strScanSource {
            get {
                return ResourceManager.GetString("strScanSource", resourceCulture);
            }
        }
        
        internal static string strScanTo {
            get {
                return ResourceManager.GetString("strScanTo", resourceCulture);
            }
        }
        
        internal static string strSearchablePDF {
            get {
                return ResourceManager.GetString("strSearchablePDF", resourceCulture);
            }
        }
        
        internal static string strSelectApplication {
            get {
                return ResourceManager.GetString("strSelectApplication", resourceCulture);
            }
        }
        
        internal static string strSelected {
            get {
                return ResourceManager.GetString("strSelected", resourceCulture);
            }
        }
        
        internal static string strSelectFileNameFormat {
            get {
                return ResourceManager.GetString("strSelectFileNameFormat", resourceCulture);
            }
        }
        
        internal static string strSelectOneImageFirst {
            get {
                return ResourceManager.GetString("strSelectOneImageFirst", resourceCulture);
            }
        }
        
        internal static string strSetting {
            get {
                return ResourceManager.GetString("strSetting", resourceCulture);
            }
        }
        
        internal static string strSimplex {
            get {
                return ResourceManager.GetString("strSimplex", resourceCulture);
            }
        }
        
        internal static string strSize {
            get {
                return ResourceManager.GetString("strSize", resourceCulture);
            }
        }
        
        internal static string strSizeA4 {
            get {
                return ResourceManager.GetString("strSizeA4", resourceCulture);
            }
        }
        
        internal static string strSizeA5 {
            get {
                return ResourceManager.GetString("strSizeA5", resourceCulture);
            }
        }
        
        internal static string strSizeA6 {
            get {
                return ResourceManager.GetString("strSizeA6", resourceCulture);
            }
        }
        
        internal static string strSizeAuto {
            get {
                return ResourceManager.GetString("strSizeAuto", resourceCulture);
            }
        }
        
        internal static string strSizeB5 {
            get {
                return ResourceManager.GetString("strSizeB5", resourceCulture);
            }
        }
        
        internal static string strSizeB6 {
            get {
                return ResourceManager.GetString("strSizeB6", resourceCulture);
            }
        }
        
        internal static string strSizeLegal {
            get {
                return ResourceManager.GetString("strSizeLegal", resourceCulture);
            }
        }
        
        internal static string strSizeLetter {
            get {
                return ResourceManager.GetString("strSizeLetter", resourceCulture);
            }
        }
        
        internal static string strSizeLongSheet {
            get {
                return ResourceManager.GetString("strSizeLongSheet", resourceCulture);
            }
        }
        
        internal static string strSizeNameCard {
            get {
                return ResourceManager.GetString("strSizeNameCard", resourceCulture);
            }
        }
        
        internal static string strStampRemoval {
            get {
                return ResourceManager.GetString("strStampRemoval", resourceCulture);
            }
        }
        
        internal static string strStopScanning {
            get {
                return ResourceManager.GetString("strStopScanning", resourceCulture);
            }
        }
        
        internal static string strText {
            get {
                return ResourceManager.GetString("strText", resourceCulture);
            }
        }
        
        internal static string strTextEnhanced {
            get {
                return ResourceManager.GetString("strTextEnhanced", resourceCulture);
            }
        }
        
        internal static string strTextOrientation {
            get {
                return ResourceManager.GetString("strTextOrientation", resourceCulture);
            }
        }
        
        internal static string strTextOrientationDetection {
            get {
                return ResourceManager.GetString("strTextOrientationDetection", resourceCulture);
            }
        }
        
        internal static string strTextPhoto {
            get {
                return ResourceManager.GetString("strTextPhoto", resourceCulture);
            }
        }
        
        internal static string strThickMedia {
            get {
                return ResourceManager.GetString("strThickMedia", resourceCulture);
            }
        }
        
        internal static string strThickMediaMode {
            get {
                return ResourceManager.GetString("strThickMediaMode", resourceCulture);
            }
        }
        
        internal static string strThickMediaTooltip {
            get {
                return ResourceManager.GetString("strThickMediaTooltip", resourceCulture);
            }
        }
        
        internal static string strUnsharpMask {
            get {
                return ResourceManager.GetString("strUnsharpMask", resourceCulture);
            }
        }
        
        internal static string strUseProtectiveNo {
            get {
                return ResourceManager.GetString("strUseProtectiveNo", resourceCulture);
            }
        }
        
        internal static string strUseProtectiveYes {
            get {
                return ResourceManager.GetString("strUseProtectiveYes", resourceCulture);
            }
        }
        
        internal static string strVersion {
            get {
                return ResourceManager.GetString("strVersion", resourceCulture);
            }
        }
        
        internal static string strZoomIn {
            get {
                return ResourceManager.GetString("strZoomIn", resourceCulture);
            }
        }
        
        internal static string strZoomOut {
            get {
                return ResourceManager.GetString("strZoomOut", resourceCulture);
            }
        }
    }
}
