namespace PanelScanApp.Module
{
    // The panel's codes. Values follow the combo order in MainWindow.SetupUIControlContent and the
    // 0/1 fields of the ini section unless a comment says otherwise.

    /// <summary>Rentelix.ini ScanMode, the index of ComboBox_ScanMode.</summary>
    public enum UISettingIniScanMode
    {
        ScanMode_Color = 0,
        ScanMode_Grayscale = 1,
        ScanMode_BlackWhite = 2,
        ScanMode_Mixmode = 3,
    }

    /// <summary>Output bit type, as ImageProcess, ConvertImage and ScanImageReady take it.</summary>
    public enum UIImageBitType
    {
        ImgBlackWhite = 0,
        ImgGray = 1,
        ImgColor = 2,
    }

    /// <summary>ADF_SETPARAMETERS.nScanSource, as its comment lists them.</summary>
    public enum ScanSourceType
    {
        FLATBED = 0,
        ADF_SIMPLEX = 4,
        ADF_DUPLEX = 5,
    }

    /// <summary>
    /// ADF_SETPARAMETERS.nScanMode: gray and color as its comment lists them. The filter values are
    /// the driver's (ADFSpi.dll) and no code here shows them.
    /// </summary>
    public enum ScanModeType
    {
        GRAY = 1,
        COLOR = 2,
        FILTER_GREEN = 3,
        FILTER_BLUE = 4,
    }

    /// <summary>ADF_SETPARAMETERS.nFileFormat: the driver's number, which no code here shows.</summary>
    public enum ScanFileFormat
    {
        FILE_BMP = 0,
    }

    /// <summary>The scanner's optical resolution: the driver's number, which no code here shows.</summary>
    public enum ADF_SCANNER_RESOLUTION
    {
        ADF_OPTICAL_RESOLUTION = 600,
    }

    /// <summary>
    /// The status ADFSpi.dll passes to the scanning callback. The driver's numbers are not in this
    /// repository: these are placeholders, numbered by the event each name's case in
    /// CSpiScan.ScanImgCallback handles, as one set with BtnMgr's WIAScanner.SCANSTATUSDEFINE (the
    /// same event has the same number in both). They must be replaced by ADFSpi.dll's values.
    /// </summary>
    public enum ADF_RET_STATUS
    {
        ADF_SCANNING_SUCCESS = 0,
        ADF_PAGE_SCANNED = 1,
        ADF_DOUBLE_SHEETS_FEEDED = 5,
        ADF_CHECK_PAPER = 3,
        ADF_SKEW_PAPER = 10,
        ADF_JAM_PAPER = 4,
        ADF_COVER_OPEN = 11,
        ADF_NOTALLOW_BOTHSIDES = 12,
        DEVICE_NOT_FOUND = 13,
    }

    /// <summary>
    /// bScanStatus of MainWindow.ScanImageReady, whose constants are SCANERROR 0, SCANNEXT 1,
    /// SCANFINISH 2, SCANCANCEL 3 and SCANFIRST 4. Only 0 re-enables the buttons after a preview;
    /// IS_SCANNING, the progress of each saved file, takes SCANCANCEL's 3 and sends nothing.
    /// </summary>
    public enum UIScanStatus
    {
        SCANNING_STOPED = 0,
        SCANNING_NEXT = 1,
        SCANNING_FINISHED = 2,
        IS_SCANNING = 3,
        SCANNING_START = 4,
    }

    /// <summary>OneImageProcess's return codes: 0 done, 1 blank, 2 out of memory, 3 any other failure.</summary>
    public enum UIImageProcessLibCropReturnCode
    {
        ODF_RET_SUCCESS = 0,
        ODF_RET_NO_SCAN_CONTENT = 1,
        ODF_RET_INSUFFICIENT_MEMORY = 2,
        ODF_RET_NG_OUT_OF_MEMORY = 3,
    }

    /// <summary>Rentelix.ini OriginalType, the index of ComboBox_DocType: Text, Photo, Text/Photo.</summary>
    public enum OriginalImageType
    {
        LineArt = 0,
        Photo = 1,
        Custom = 2,
    }

    /// <summary>Rentelix.ini ColorDropout, the index of ComboBox_ColorDropout.</summary>
    public enum UIDropoutColor
    {
        None = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
    }

    /// <summary>
    /// Rentelix.ini Orientation, the index of ComboBox_Orientation: None, 90 CW, 90 CCW (270), 180
    /// and text orientation detection. ImageProcessing turns them into RotateImage codes (1 is 180,
    /// 2 is 90 and 3 is 270 clockwise), swapping 90 and 270 for back pages.
    /// </summary>
    public enum OrientationType
    {
        Portrait = 0,
        Landscape = 1,
        upsidedown = 2,
        Rotate90Clockwise = 3,
        Auto = 4,
    }

    /// <summary>ColorDropout as the mix-mode conversions read it: None converts by green luminance.</summary>
    public enum UIConvert1BitColor
    {
        UIConvert1BitColorGreenFilterLuminance = 0,
        UIConvert1BitColorRed = 1,
        UIConvert1BitColorGreen = 2,
        UIConvert1BitColorBlue = 3,
    }

    /// <summary>ColorDropout as the advanced-setting filters read it.</summary>
    public enum UIConvert1BitGray
    {
        UIConvert1BitColorGreenFilterLuminance = 0,
        UIConvert1BitColorRedFilter = 1,
        UIConvert1BitColorGreenFilter = 2,
        UIConvert1BitColorBlueFilter = 3,
    }

    /// <summary>Rentelix.ini FrontColor, FrontGray and FrontBnW.</summary>
    public enum UIFrontSideIniColorSetting
    {
        Color = 1,
    }

    /// <summary>Rentelix.ini BackColor, BackGray and BackBnW.</summary>
    public enum UIBackSideIniColorSetting
    {
        Color = 1,
    }

    /// <summary>Rentelix.ini AdvancedSetting.</summary>
    public enum UIAdvancedSetting
    {
        Enable = 1,
    }

    /// <summary>Rentelix.ini UltrasonicMultiFeedDetection.</summary>
    public enum UIStopScanAfterUltrasonicSetting
    {
        Enable = 1,
    }

    /// <summary>Rentelix.ini StopScanWhenOverlap.</summary>
    public enum UIStopScanAfterOverlapSetting
    {
        Enabled = 1,
    }
}

namespace CommonInterface
{
    /// <summary>
    /// The preview's image type, as PreviewUI.DisplayPreviewImageByScanMode takes it: LINE, GRAY and
    /// COLOR are UIImageBitType's 0, 1 and 2. The custom types are shown like colour and gray.
    /// </summary>
    public enum ImageType
    {
        IMAGE_TYPE_LINE = 0,
        IMAGE_TYPE_GRAY = 1,
        IMAGE_TYPE_COLOR = 2,
        IMAGE_TYPE_CUSTOMCOLOR = 3,
        IMAGE_TYPE_CUSTOMGRAY = 4,
    }
}
