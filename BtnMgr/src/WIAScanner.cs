namespace BtnMgr
{
    /// <summary>
    /// Definitions shared with the scanner driver.
    /// </summary>
    public class WIAScanner
    {
        /// <summary>
        /// The statuses the driver (ADFSpi.dll) reports to CSpicall.ScanImgCallback. The driver's
        /// own numbers are not in this repository: the values below only number the ten names in
        /// order and must be replaced by the driver's values.
        /// </summary>
        public enum SCANSTATUSDEFINE
        {
            SCAN_STATUS_COMPLETED = 0,          // last page stored
            SCAN_STATUS_ONESHEET_COMPLETED,     // one page stored, more follow
            SCAN_STATUS_FEEDERISEMPTY,          // page stored, the feeder ran out
            SCAN_STATUS_NOPAPERINFEEDER,
            SCAN_STATUS_PAGEJAM,
            SCAN_STATUS_MULTIPAGE,              // multi-feed detected
            SCAN_STATUS_DEVICEBUSY,
            SCAN_STATUS_CANCELED,
            SCAN_STATUS_UNSUPPORT_PAPER,
            SCAN_STATUS_IMAGE_PROCESS_ERROR
        }
    }
}
