/*
 * Drives a document scanner through the native ADFSpi.dll library using P/Invoke. SpiStartScan
 * first fills this object's parameter struct and brightness, contrast and gamma fields from the
 * shared CScanGlobal settings. It then opens the device with up to five attempts, sends the
 * shading path, gamma table and parameters, and starts the scan with ScanImgCallback as the native
 * callback. The callback copies each scanned file to a ".jpg" name and appends both names to
 * CScanGlobal lists. It may also record the file in an INI file read by a separate process, then
 * reports the status to CScanGlobal.scanWindow. The remaining public methods are thin
 * pass-throughs to single native calls for key status, open, close, stop, cancel and the power-off
 * timer.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Drawing.Printing;
using Microsoft.Win32;
using System.Windows.Resources;

namespace BtnMgr
{
    /// <summary>
    /// Holds per-scan state between calls. PrepareSetParameters and PrepareSetGamma write the
    /// fields that SpiStartScan later sends to the device, so those two must run before the native
    /// set calls.
    /// </summary>
    public class CSpicall
    {

        /// <summary>
        /// Delegate handed to ADF_StartScan. Keeping it in a field keeps it reachable for as long
        /// as this object is, so it is not collected while the native side may still invoke it.
        /// </summary>
        PFSCANNINGCALLBACK m_fScanningCallback = null;
        /// <summary>
        /// Filled by PrepareSetParameters and passed by value to ADF_SetParameters in SpiStartScan.
        /// </summary>
        ADF_SETPARAMETERS m_SetParameters;
        /// <summary>
        /// Brightness for the gamma table, chosen and clamped to -127..127 by PrepareSetGamma. This
        /// is separate from CScanGlobal.m_nBrightness, which goes into the parameter struct
        /// instead.
        /// </summary>
        int m_nBrightness = 0;
        /// <summary>
        /// Contrast for the gamma table, also clamped to -127..127 by PrepareSetGamma.
        /// </summary>
        int m_nContrast = 0;
        /// <summary>
        /// Gamma exponent for the table. Every branch of PrepareSetGamma overwrites all three
        /// values, so these initial values only hold until the first SpiStartScan. Unlike
        /// brightness and contrast, gamma is never clamped.
        /// </summary>
        double m_dbGamma = 1.0;

        /// <summary>
        /// Win32 INI reader for a string value, declared alongside the INI writer below.
        /// </summary>
        [DllImport("kernel32")]
        private extern static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Win32 INI reader for an integer value.
        /// </summary>
        [DllImport("kernel32")]
        private extern static int GetPrivateProfileInt(string section, string key, int def, string filePath);

        /// <summary>
        /// Win32 INI writer. ScanImgCallback uses it to publish scanned files and completion flags
        /// to the file named by CScanGlobal.m_strProcIniDst, creating the section or key if it does
        /// not exist.
        /// </summary>
        [DllImport("kernel32")]
        private extern static long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Passed by value to ADF_SetParameters, so the order and types of the fields must match
        /// what the native function expects. As a C# struct it is laid out sequentially, and each
        /// bool marshals as a 4-byte Win32 BOOL by default.
        /// </summary>
        public struct ADF_SETPARAMETERS
        {
            /// <summary>
            /// Scan mode sent to the device. PrepareSetParameters sets it from the requested mode
            /// and colour drop-out settings, giving 1, 2, 3, 4 or the raw requested mode.
            /// </summary>
            public int nScanMode;
            /// <summary>
            /// Resolution copied from CScanGlobal.m_nSpiScanResolution.
            /// </summary>
            public int nScanDPI;
            /// <summary>
            /// Source selector; PrepareSetGamma treats 0 as flatbed and any other value as the
            /// feeder.
            /// </summary>
            public int nScanSource;
            /// <summary>
            /// The area's top-left corner is always set to 0,0 by PrepareSetParameters.
            /// </summary>
            public int nScanArea_x1;
            public int nScanArea_y1;
            /// <summary>
            /// The area's far corner is set to the configured width and height, so the area always
            /// starts at the origin.
            /// </summary>
            public int nScanArea_x2;
            public int nScanArea_y2;
            public int nBrightness;
            /// <summary>
            /// Set to 1 when the page size is "Auto" or deskew is on, otherwise 0.
            /// </summary>
            public int nSoftwareDeskewExtraLength;
            public bool bAutoBrightnessContrast;
            public bool bUltrasonicDetect;
            public bool bContinueScan;
            public bool bDeskewDetect;
            public bool bPreviewScan;
            /// <summary>
            /// Always 0 as set by PrepareSetParameters.
            /// </summary>
            public int nFileFormat;
        };

        /// <summary>
        /// Fills the byte passed by reference and returns a success flag; SpiGetKeyStatus turns the
        /// pair into one int.
        /// </summary>
        [DllImport("ADFSpi.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "GetKeyStatus")]
        public extern static bool GetKeyStatus( ref byte param );

        /// <summary>
        /// Returns 1 on success; SpiStartScan's retry loop treats any other value as failure.
        /// </summary>
        [DllImport("ADFSpi.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "ADF_Open")]
        public extern static Int32 ADF_Open();

        [DllImport("ADFSpi.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "ADF_Close")]
        public extern static Int32 ADF_Close();

        /// <summary>
        /// Declared with CharSet.Unicode, so both path strings are marshalled as UTF-16. The struct
        /// is copied into the call.
        /// </summary>
        [DllImport("ADFSpi.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, EntryPoint = "ADF_SetParameters")]
        public extern static Int32 ADF_SetParameters(string strSaveParh, string strSaveFilename, ADF_SETPARAMETERS param);

        /// <summary>
        /// Signature of the native progress callback. nStatus is compared against
        /// WIAScanner.SCANSTATUSDEFINE values, and strFile is a file name relative to
        /// CScanGlobal.m_strTempPath.
        /// </summary>
        public delegate bool PFSCANNINGCALLBACK(int nStatus, string strFile);
        /// <summary>
        /// Starts scanning and reports each page or terminal status through the supplied delegate.
        /// </summary>
        [DllImport("ADFSpi.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "ADF_StartScan")]
        public extern static Int32 ADF_StartScan(PFSCANNINGCALLBACK pfScanningCallback);

        [DllImport("ADFSpi.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "ADF_StopScan")]
        public extern static Int32 ADF_StopScan();

        /// <summary>
        /// Takes a pointer to an unmanaged gamma table. Spicall_SetGamma allocates that buffer and
        /// frees it as soon as this call returns, so the pointer is only valid during the call.
        /// </summary>
        [DllImport("ADFSpi.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "ADF_SetGamma")]
        public extern static Int32 ADF_SetGamma(IntPtr nGamma);

        [DllImport("ADFSpi.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "ADF_CancelScan")]
        public extern static Int32 ADF_CancelScan();

        /// <summary>
        /// Wrapped by SpiResetPoweroffTimeCounter.
        /// </summary>
        [DllImport("ADFSpi.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Auto, EntryPoint = "ResetTimeCount")]
        public extern static Int32 ResetTimeCount();

        /// <summary>
        /// Declared with CharSet.Unicode; SpiStartScan passes the user temp folder to it.
        /// </summary>
        [DllImport("ADFSpi.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, EntryPoint = "ADF_SetShadingPath")]
        public extern static Int32 ADF_SetShadingPath(string strShadingPath);

        /// <summary>
        /// Only clears the callback. No device is opened until SpiStartScan or SpiOpen runs.
        /// </summary>
        public CSpicall()
        {
            m_fScanningCallback = null;
        }

        /// <summary>
        /// Native progress callback. It splits statuses into three groups: final page, one page
        /// with more to follow, and error or cancel. Any status not listed falls through the switch
        /// with no effect. It returns true in every case.
        /// </summary>
        public bool ScanImgCallback(int nStatus, string strFile)
        {

            Debug.WriteLine("<< --- CSpicall::ScanImgCallback, nStatus=" + nStatus + ", strFile=" + strFile);

            // Set to the scan list's count after the new file is added, so INI keys number from 1.
            int nScanFileCount = 0;

            switch (nStatus)
            {
                // Both the completed and feeder-empty statuses treat strFile as the last page of
                // the job.
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_COMPLETED:
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_FEEDERISEMPTY:

                    // Copies the scanned file, overwriting any earlier copy, to the same name with
                    // ".jpg" appended. For strFile "P1", TempPath\P1 is copied to TempPath\P1.jpg
                    // and the original stays in place. The preview list gets the ".jpg" name and
                    // the scan list gets the raw name.
                    File.Copy(CScanGlobal.m_strTempPath + "\\" + strFile, CScanGlobal.m_strTempPath + "\\" + strFile + ".jpg", true);
                    CScanGlobal.m_strSpiPrvFileList.Add(strFile + ".jpg");
                    CScanGlobal.m_strSpiScanFileList.Add(strFile);

                    // The INI hand-off only happens when image processing runs in a separate
                    // process and not in a thread.
                    if (CScanGlobal.m_bImgProcByProcess == true && CScanGlobal.m_bImgProcByThread == false)
                    {
                        nScanFileCount = CScanGlobal.m_strSpiScanFileList.Count;
                        // Writes the quoted full path under section In with the file's position as
                        // the key. The second file, for example, becomes key "2". This is written
                        // before the count below, so when SpiScanFileCount reaches n, key n
                        // already exists.
                        WritePrivateProfileString("In", nScanFileCount.ToString(), "\"" + CScanGlobal.m_strTempPath + "\\" + strFile + "\"", CScanGlobal.m_strProcIniDst);
                        WritePrivateProfileString("Info", "SpiScanFileCount", nScanFileCount.ToString(), CScanGlobal.m_strProcIniDst);
                        // "1" marks this page as the last one of the job.
                        WritePrivateProfileString("Info", "SpiScanFileComplete", "1", CScanGlobal.m_strProcIniDst);
                    }

                    // Also tells in-process readers that no further pages follow.
                    CScanGlobal.m_bSpiScanFileComplete = true;
                    // Passes the raw status on so the window can show the matching message.
                    CScanGlobal.scanWindow.UpdateScanningCompletedMessage(nStatus);
                    break;

                // A page finished but more may follow. The steps are the same as the final-page
                // case, except the completion markers are set to "0" and false.
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_ONESHEET_COMPLETED:

                    File.Copy(CScanGlobal.m_strTempPath + "\\" + strFile, CScanGlobal.m_strTempPath + "\\" + strFile + ".jpg", true);
                    CScanGlobal.m_strSpiPrvFileList.Add(strFile + ".jpg");
                    CScanGlobal.m_strSpiScanFileList.Add(strFile);

                    if (CScanGlobal.m_bImgProcByProcess == true && CScanGlobal.m_bImgProcByThread == false)
                    {
                        nScanFileCount = CScanGlobal.m_strSpiScanFileList.Count;
                        WritePrivateProfileString("In", nScanFileCount.ToString(), "\"" + CScanGlobal.m_strTempPath + "\\" + strFile + "\"", CScanGlobal.m_strProcIniDst);
                        WritePrivateProfileString("Info", "SpiScanFileCount", nScanFileCount.ToString(), CScanGlobal.m_strProcIniDst);
                        // "0" tells the reading process to keep waiting for more entries.
                        WritePrivateProfileString("Info", "SpiScanFileComplete", "0", CScanGlobal.m_strProcIniDst);
                    }

                    CScanGlobal.m_bSpiScanFileComplete = false;
                    CScanGlobal.scanWindow.UpdateScanningCompletedMessage(nStatus);
                    break;

                // Error or cancel statuses copy no file and do not touch the file lists or
                // m_bSpiScanFileComplete.
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_CANCELED:
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_DEVICEBUSY:
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_NOPAPERINFEEDER:
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_PAGEJAM:
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_MULTIPAGE:
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_IMAGE_PROCESS_ERROR:
                case (int)WIAScanner.SCANSTATUSDEFINE.SCAN_STATUS_UNSUPPORT_PAPER:
                
                    // Marks the job as finished in the INI file. Unlike the cases above, this
                    // write is not conditioned on m_bImgProcByProcess or m_bImgProcByThread.
                    WritePrivateProfileString("Info", "SpiScanFileComplete", "1", CScanGlobal.m_strProcIniDst);
                    CScanGlobal.scanWindow.UpdateScanningCompletedMessage(nStatus);
                    break;
            }

            Debug.WriteLine("CSpicall::ScanImgCallback --- >>");
            return true;
        }

        /// <summary>
        /// Returns the byte reported by GetKeyStatus as 0..255, or 0 when the native call returns
        /// false. A failed call and a key byte of 0 therefore look the same to the caller.
        /// </summary>
        public int SpiGetKeyStatus()
        {
            byte param = 0x00;
            bool nStatus = GetKeyStatus(ref param);
            if (nStatus == false) return 0;
            return (int)param;
        }

        /// <summary>
        /// Each of these wrappers returns the native status code unchanged.
        /// </summary>
        public int SpiOpen()
        {
            return ADF_Open();
        }

        public int SpiClose()
        {
            return ADF_Close();
        }

        public int SpiStopScan()
        {
            return ADF_StopScan();
        }

        public int SpiCancelScan()
        {
            return ADF_CancelScan();
        }

        public int SpiResetPoweroffTimeCounter()
        {
            return ResetTimeCount();
        }

        /// <summary>
        /// Runs the whole start sequence. Whether the device opened is reported through
        /// CScanGlobal.m_nSpiOpenResult (1 opened, 0 gave up) rather than a return value. Pages and
        /// status arrive later through ScanImgCallback.
        /// </summary>
        public void SpiStartScan()
        {
            bool nRetrySpiOpen = true;
            bool nSpiOpenStatus = false;
            int nSpiOpenRetryCount = 0;
            int nStatus;
            // Path.GetTempPath returns the user temp folder with a trailing backslash. It is used
            // as the shading data location.
            string m_strShadingPath = Path.GetTempPath();

            // Both preparation steps run before opening the device, so the fields they fill are
            // ready when the set calls below read them.
            PrepareSetParameters();
            PrepareSetGamma();

            // Makes at most five open attempts. After a failed attempt it closes the device and,
            // unless that was the fifth attempt, waits one second. If all five fail, that is 5
            // opens, 5 closes and 4 sleeps, about four seconds.
            while (nRetrySpiOpen == true)
            {

                // Retry
                nStatus = Spicall_Open();
                // Only a return of exactly 1 counts as opened; any other value goes to the retry
                // path.
                if (nStatus == 1)      // Open is ok
                {
                    nSpiOpenStatus = true;
                    break;
                }

                // Closes before the next attempt so each retry starts from a closed device.
                Spicall_Close();
                nSpiOpenRetryCount++;
                if (nSpiOpenRetryCount == 5)
                {
                    nSpiOpenStatus = false;
                    break;
                }
                Thread.Sleep(1000);
            }

            // When opening fails, nothing is configured and no callback is registered, so
            // ScanImgCallback will not run for this attempt.
            if (nSpiOpenStatus == false)
            {
                CScanGlobal.m_nSpiOpenResult = 0;
                return;
            }
            CScanGlobal.m_nSpiOpenResult = 1;

            // Each status below is overwritten by the next call, and only the StartScan status is
            // logged.
            nStatus = Spicall_SetShadingPath( m_strShadingPath );

            // Uses the values PrepareSetGamma stored, which Spicall_SetGamma clamps again.
            nStatus = Spicall_SetGamma(m_nBrightness, m_nContrast, m_dbGamma);

            // Appends a backslash to the temp path, so the device writes files into the same
            // folder that ScanImgCallback copies from.
            nStatus = Spicall_SetParameters(CScanGlobal.m_strTempPath + "\\", CScanGlobal.m_strSpiSaveMainFilename, m_SetParameters);
            
            // Registers a fresh callback bound to this instance and starts the scan.
            nStatus = Spicall_StartScan();
            Debug.WriteLine("*** Spicall_StartScan return:" +nStatus + " ***");

        }

        /// <summary>
        /// Private open and close used by the retry loop in SpiStartScan.
        /// </summary>
        private Int32 Spicall_Open()
        {
            return ADF_Open();
        }

        private Int32 Spicall_Close()
        {
            return ADF_Close();
        }

        /// <summary>
        /// Builds the gamma table in managed memory, copies it to an unmanaged buffer, hands the
        /// pointer to the device and frees the buffer. It returns ADF_SetGamma's status.
        /// </summary>
        private Int32 Spicall_SetGamma( int nBrightness, int nContrast, double dbGamma )
        {
            Int32 nRet;
            // Holds 0x300 = 768 32-bit entries, which GetGammaTable fills in place through the ref
            // parameter.
            UInt32[] unGammaValue = new UInt32[0x300];

            ScannerImage.ImageProcess imgProc = new ScannerImage.ImageProcess();
     
            // Clamps brightness and contrast to -127..127 here as well, so any caller gets bounded
            // values. For example, 150 becomes 127 and -200 becomes -127.
            if( nBrightness < -127 )
                nBrightness = -127;

            if( nBrightness > 127 )
                nBrightness = 127;

            if (nContrast < -127)
                nContrast = -127;

            if (nContrast > 127)
                nContrast = 127;

            // Contrast is passed before brightness, the reverse of this method's parameter order.
            imgProc.GetGammaTable(ref unGammaValue, nContrast, nBrightness, dbGamma);

            // Four bytes per UInt32, so 768 entries give 3072 bytes.
            byte[] destData = new byte[unGammaValue.Length * 4];

            // Buffer.BlockCopy counts in bytes and copies the raw values in the machine's byte
            // order.
            Buffer.BlockCopy(unGammaValue, 0, destData, 0, destData.Length);

            // Marshal.SizeOf of a byte is 1, so size equals the array length, 3072.
            Int32 size = Marshal.SizeOf(destData[0]) * destData.Length;
            IntPtr pnt = Marshal.AllocHGlobal(size);

            Marshal.Copy(destData, 0, pnt, destData.Length);
            // The native side reads the table through this pointer during the call.
            nRet = ADF_SetGamma(pnt);

            // Frees the unmanaged buffer right after the call, so it is not held across scans.
            Marshal.FreeHGlobal(pnt);

            return nRet;
        }

        /// <summary>
        /// The struct is passed by value, so later changes to m_SetParameters do not affect what
        /// was already sent.
        /// </summary>
        private Int32 Spicall_SetParameters(string strSavePath, string strSaveFilename, ADF_SETPARAMETERS param)
        {
            return ADF_SetParameters(strSavePath, strSaveFilename, param);
        }

        /// <summary>
        /// Replaces any earlier delegate with a new one for ScanImgCallback and keeps it in the
        /// field before passing it to ADF_StartScan.
        /// </summary>
        private Int32 Spicall_StartScan()
        {
            if (m_fScanningCallback != null)
            {
                m_fScanningCallback = null;
            }

            m_fScanningCallback = new PFSCANNINGCALLBACK(ScanImgCallback);
            return ADF_StartScan(m_fScanningCallback);
        }

        private Int32 Spicall_SetShadingPath(string strShadingPath )
        {
            return ADF_SetShadingPath(strShadingPath);
        }

        /// <summary>
        /// Copies the shared scan settings into m_SetParameters. The only computed field is the
        /// scan mode; the rest are copied values, fixed values, or 0/1 flags.
        /// </summary>
        private void PrepareSetParameters()
        {
            // Starts from the requested mode, which the branches below may replace.
            m_SetParameters.nScanMode = CScanGlobal.m_nSpiScanMode;
            // When the drop-out threshold option is enabled, any nonzero value forces mode 2 and
            // skips the mapping.
            if (CScanGlobal.m_nColorDropOutFilterThresholdEnable == 0)
            {
                // For requested mode 1, drop-out index 0 or 2 gives mode 1, index 1 gives mode 3
                // and index 3 gives mode 4. Any other index keeps mode 1.
                if (CScanGlobal.m_nSpiScanMode == 1 && CScanGlobal.m_nColorDropOutIdx == 0)
                {
                    m_SetParameters.nScanMode = 1;
                }
                else if (CScanGlobal.m_nSpiScanMode == 1 && CScanGlobal.m_nColorDropOutIdx == 1)
                {
                    m_SetParameters.nScanMode = 3;
                }
                else if (CScanGlobal.m_nSpiScanMode == 1 && CScanGlobal.m_nColorDropOutIdx == 2)
                {
                    m_SetParameters.nScanMode = 1;
                }
                else if (CScanGlobal.m_nSpiScanMode == 1 && CScanGlobal.m_nColorDropOutIdx == 3)
                {
                    m_SetParameters.nScanMode = 4;
                }

                // Requested mode 0 uses the same mapping, so mode 0 with index 3 becomes 4. Any
                // requested mode other than 0 or 1 is left unchanged. For example, mode 2 with
                // index 1 stays 2.
                if (CScanGlobal.m_nSpiScanMode == 0 && CScanGlobal.m_nColorDropOutIdx == 0)
                {
                    m_SetParameters.nScanMode = 1;
                }
                else if (CScanGlobal.m_nSpiScanMode == 0 && CScanGlobal.m_nColorDropOutIdx == 1)
                {
                    m_SetParameters.nScanMode = 3;
                }
                else if (CScanGlobal.m_nSpiScanMode == 0 && CScanGlobal.m_nColorDropOutIdx == 2)
                {
                    m_SetParameters.nScanMode = 1;
                }
                else if (CScanGlobal.m_nSpiScanMode == 0 && CScanGlobal.m_nColorDropOutIdx == 3)
                {
                    m_SetParameters.nScanMode = 4;
                }
            }
            else
            {
                m_SetParameters.nScanMode = 2;
            }


            // The scan area runs from 0,0 to the configured width and height in whatever units the
            // device uses.
            m_SetParameters.nScanDPI = CScanGlobal.m_nSpiScanResolution;
            m_SetParameters.nScanSource = CScanGlobal.m_nSpiScanSource;
            m_SetParameters.nScanArea_x1 = 0;
            m_SetParameters.nScanArea_y1 = 0;
            m_SetParameters.nScanArea_x2 = CScanGlobal.m_nSpiScanWidth;
            m_SetParameters.nScanArea_y2 = CScanGlobal.m_nSpiScanHeight;
            m_SetParameters.nBrightness = CScanGlobal.m_nBrightness;
            
            // CompareTo is a case-sensitive, culture-aware comparison, so only exactly "Auto"
            // matches. m_strScanSize must not be null, or this call throws.
            if (CScanGlobal.m_strScanSize.CompareTo("Auto") == 0 || CScanGlobal.m_nDeskew == 1 )
            {
                m_SetParameters.nSoftwareDeskewExtraLength = 1;
            }
            else
            {
                m_SetParameters.nSoftwareDeskewExtraLength = 0;
            }
            m_SetParameters.bAutoBrightnessContrast = true;

            // Only the value 1 turns on multi-feed detection; any other value turns it off.
            if (CScanGlobal.m_nStopScanningAfterMultiFeed == 1)
            {
                m_SetParameters.bUltrasonicDetect = true;
            }
            else
            {
                m_SetParameters.bUltrasonicDetect = false;
            }

            // Copied as is from the shared flag.
            m_SetParameters.bContinueScan = CScanGlobal.m_bContinueScan;

            // bDeskewDetect follows m_nDocumentProtection, on only when it equals 1.
            if (CScanGlobal.m_nDocumentProtection == 1 )
            {
                m_SetParameters.bDeskewDetect = true;
            }
            else
            {
                m_SetParameters.bDeskewDetect = false;
            }
            
            // Every scan started here is a full scan, never a preview.
            m_SetParameters.bPreviewScan = false;
            m_SetParameters.nFileFormat = 0;     //只支持BMP格式扫描
        }

        /// <summary>
        /// Chooses one brightness, contrast and gamma triple from the shared settings and clamps
        /// brightness and contrast to -127..127. The choice depends on the scan mode pair, flatbed
        /// versus feeder (source 0 versus anything else), the original type and punch-hole removal.
        /// Every path assigns all three fields.
        /// </summary>
        private void PrepareSetGamma()
        {
            // The colour, grayscale and fallback blocks choose exactly the same globals. Only the
            // black-and-white block differs, because it ignores the original type.
            if (CScanGlobal.m_nScanModeIdx == 0 && CScanGlobal.m_nSpiScanMode == 2)         // Color
            {
                // Source 0 uses the Flatbed-prefixed globals; any other source uses the unprefixed
                // ones.
                if (CScanGlobal.m_nSpiScanSource == 0)     // Flatbed mode
                {
                    // Original type 0 uses the Text set, unless punch-hole removal is nonzero, in
                    // which case the Photo set is used.
                    if (CScanGlobal.m_nOriginalTypeIdx == 0)
                    {
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedTextBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedTextContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedTextGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedPhotoGamma;
                        }

                        // Clamps after the choice, so a stored brightness of 300 is sent as 127.
                        // Gamma is left as stored.
                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else if (CScanGlobal.m_nOriginalTypeIdx == 1)
                    {
                        // Original type 1 always uses the Photo set, whatever the punch-hole
                        // setting.
                        m_nBrightness = CScanGlobal.m_nFlatbedPhotoBrightness;
                        m_nContrast = CScanGlobal.m_nFlatbedPhotoContrast;
                        m_dbGamma = CScanGlobal.m_dbFlatbedPhotoGamma;

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else
                    {
                        // Any original type other than 0 or 1 uses the TextPhoto set, falling back
                        // to Photo when punch-hole removal is nonzero.
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedTextPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedTextPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedTextPhotoGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedPhotoGamma;
                        }

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                }
                else             // ADF mode
                {
                    // Feeder path with the same three-way choice, using the unprefixed Text, Photo
                    // and TextPhoto globals.
                    if (CScanGlobal.m_nOriginalTypeIdx == 0)
                    {
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nTextBrightness;
                            m_nContrast = CScanGlobal.m_nTextContrast;
                            m_dbGamma = CScanGlobal.m_dbTextGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbPhotoGamma;
                        }

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else if (CScanGlobal.m_nOriginalTypeIdx == 1)
                    {
                        // Feeder photo originals always use the Photo set.
                        m_nBrightness = CScanGlobal.m_nPhotoBrightness;
                        m_nContrast = CScanGlobal.m_nPhotoContrast;
                        m_dbGamma = CScanGlobal.m_dbPhotoGamma;

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else
                    {
                        // Example: the feeder with original type 2 and no punch-hole removal takes
                        // m_nTextPhotoBrightness, m_nTextPhotoContrast and m_dbTextPhotoGamma.
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nTextPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nTextPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbTextPhotoGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbPhotoGamma;
                        }

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                }
            }
            else if (CScanGlobal.m_nScanModeIdx == 1 && CScanGlobal.m_nSpiScanMode == 1)   // Grayscale
            {
                // Grayscale repeats the colour choice exactly for flatbed and feeder.
                if (CScanGlobal.m_nSpiScanSource == 0)    // Flatbed mode 
                {
                    // Flatbed grayscale, type 0: Text set, or Photo set when punch-hole removal is
                    // on.
                    if (CScanGlobal.m_nOriginalTypeIdx == 0)
                    {
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedTextBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedTextContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedTextGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedPhotoGamma;
                        }

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else if (CScanGlobal.m_nOriginalTypeIdx == 1)
                    {
                        // Flatbed grayscale, type 1: always Photo.
                        m_nBrightness = CScanGlobal.m_nFlatbedPhotoBrightness;
                        m_nContrast = CScanGlobal.m_nFlatbedPhotoContrast;
                        m_dbGamma = CScanGlobal.m_dbFlatbedPhotoGamma;

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else
                    {
                        // Flatbed grayscale, other types: TextPhoto set, or Photo set when
                        // punch-hole removal is on.
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedTextPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedTextPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedTextPhotoGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedPhotoGamma;
                        }

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                }
                else             // ADF mode 
                {
                    // Feeder grayscale uses the unprefixed globals with the same rules.
                    if (CScanGlobal.m_nOriginalTypeIdx == 0)
                    {
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nTextBrightness;
                            m_nContrast = CScanGlobal.m_nTextContrast;
                            m_dbGamma = CScanGlobal.m_dbTextGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbPhotoGamma;
                        }

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else if (CScanGlobal.m_nOriginalTypeIdx == 1)
                    {
                        // Feeder grayscale photo originals always take the Photo set.
                        m_nBrightness = CScanGlobal.m_nPhotoBrightness;
                        m_nContrast = CScanGlobal.m_nPhotoContrast;
                        m_dbGamma = CScanGlobal.m_dbPhotoGamma;

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else
                    {
                        // Feeder grayscale, other types: TextPhoto, or Photo when punch-hole
                        // removal is on.
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nTextPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nTextPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbTextPhotoGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbPhotoGamma;
                        }

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                }
            }
            else if (CScanGlobal.m_nScanModeIdx == 2 && CScanGlobal.m_nSpiScanMode == 0)   // Black and White
            {
                // Black and white does not look at the original type. Only punch-hole removal
                // decides between the Text set and the Photo set.
                if (CScanGlobal.m_nSpiScanSource == 0)    // Flatbed mode 
                {
                    // Flatbed black and white: Text set when punch-hole removal is 0, otherwise
                    // Photo.
                    if (CScanGlobal.m_nPunchHolesRemoval == 0)
                    {
                        m_nBrightness = CScanGlobal.m_nFlatbedTextBrightness;
                        m_nContrast = CScanGlobal.m_nFlatbedTextContrast;
                        m_dbGamma = CScanGlobal.m_dbFlatbedTextGamma;
                    }
                    else
                    {
                        m_nBrightness = CScanGlobal.m_nFlatbedPhotoBrightness;
                        m_nContrast = CScanGlobal.m_nFlatbedPhotoContrast;
                        m_dbGamma = CScanGlobal.m_dbFlatbedPhotoGamma;
                    }

                    if (m_nBrightness < -127)
                        m_nBrightness = -127;

                    if (m_nBrightness > 127)
                        m_nBrightness = 127;

                    if (m_nContrast < -127)
                        m_nContrast = -127;

                    if (m_nContrast > 127)
                        m_nContrast = 127;
                }
                else
                {

                    // Feeder black and white: same rule with the unprefixed globals.
                    if (CScanGlobal.m_nPunchHolesRemoval == 0)
                    {
                        m_nBrightness = CScanGlobal.m_nTextBrightness;
                        m_nContrast = CScanGlobal.m_nTextContrast;
                        m_dbGamma = CScanGlobal.m_dbTextGamma;
                    }
                    else
                    {
                        m_nBrightness = CScanGlobal.m_nPhotoBrightness;
                        m_nContrast = CScanGlobal.m_nPhotoContrast;
                        m_dbGamma = CScanGlobal.m_dbPhotoGamma;
                    }

                    if (m_nBrightness < -127)
                        m_nBrightness = -127;

                    if (m_nBrightness > 127)
                        m_nBrightness = 127;

                    if (m_nContrast < -127)
                        m_nContrast = -127;

                    if (m_nContrast > 127)
                        m_nContrast = 127;
                }
            }
            else
            {
                // Fallback for any mode pair not matched above, for example m_nScanModeIdx 0 with
                // m_nSpiScanMode 1. It uses the same choice as colour and grayscale.
                if (CScanGlobal.m_nSpiScanSource == 0)    // Flatbed mode 
                {
                    // Fallback flatbed, type 0: Text, or Photo when punch-hole removal is on.
                    if (CScanGlobal.m_nOriginalTypeIdx == 0)
                    {
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedTextBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedTextContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedTextGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedPhotoGamma;
                        }

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else if (CScanGlobal.m_nOriginalTypeIdx == 1)
                    {
                        // Fallback flatbed, type 1: always Photo.
                        m_nBrightness = CScanGlobal.m_nFlatbedPhotoBrightness;
                        m_nContrast = CScanGlobal.m_nFlatbedPhotoContrast;
                        m_dbGamma = CScanGlobal.m_dbFlatbedPhotoGamma;

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else
                    {
                        // Fallback flatbed, other types: TextPhoto, or Photo when punch-hole
                        // removal is on.
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedTextPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedTextPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedTextPhotoGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nFlatbedPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nFlatbedPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbFlatbedPhotoGamma;
                        }

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                }
                else             // ADF mode
                {
                    // Fallback feeder, type 0: Text, or Photo when punch-hole removal is on.
                    if (CScanGlobal.m_nOriginalTypeIdx == 0)
                    {
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nTextBrightness;
                            m_nContrast = CScanGlobal.m_nTextContrast;
                            m_dbGamma = CScanGlobal.m_dbTextGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbPhotoGamma;
                        }

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else if (CScanGlobal.m_nOriginalTypeIdx == 1)
                    {
                        // Fallback feeder, type 1: always Photo.
                        m_nBrightness = CScanGlobal.m_nPhotoBrightness;
                        m_nContrast = CScanGlobal.m_nPhotoContrast;
                        m_dbGamma = CScanGlobal.m_dbPhotoGamma;

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                    else
                    {
                        // Fallback feeder, other types: TextPhoto, or Photo when punch-hole
                        // removal is on. The values are then clamped like every other path.
                        if (CScanGlobal.m_nPunchHolesRemoval == 0)
                        {
                            m_nBrightness = CScanGlobal.m_nTextPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nTextPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbTextPhotoGamma;
                        }
                        else
                        {
                            m_nBrightness = CScanGlobal.m_nPhotoBrightness;
                            m_nContrast = CScanGlobal.m_nPhotoContrast;
                            m_dbGamma = CScanGlobal.m_dbPhotoGamma;
                        }

                        if (m_nBrightness < -127)
                            m_nBrightness = -127;

                        if (m_nBrightness > 127)
                            m_nBrightness = 127;

                        if (m_nContrast < -127)
                            m_nContrast = -127;

                        if (m_nContrast > 127)
                            m_nContrast = 127;
                    }
                }
            }
        }
    }


}
