using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace BtnMgr
{
    /// <summary>
    /// The job behind ScanWindow: loads the button file into CScanGlobal, prepares the Proc.ini
    /// BelleRex works from, starts BelleRex, and hands BelleRex's output on to the button's
    /// destination. It holds no window; ScanWindow keeps the scanner and the dialogs.
    /// </summary>
    public class CScanJob
    {
        [DllImport("kernel32")]
        private extern static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        // With a null key the names of all keys of the section come back, each ending with a 0.
        [DllImport("kernel32", CharSet = CharSet.Unicode, EntryPoint = "GetPrivateProfileStringW")]
        private extern static int GetPrivateProfileKeyNames(string section, string key, string def, [Out] char[] retVal, int size, string filePath);

        [DllImport("kernel32")]
        private extern static int GetPrivateProfileInt(string section, string key, int def, string filePath);

        [DllImport("kernel32")]
        private extern static long WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// The sections of Button.ini whose keys are CScanGlobal fields. [Settings] belongs to
        /// ADF2Setting.
        /// </summary>
        private static readonly string[] m_strButtonSections = { "ScanTo", "ScanSettings", "ImageAdjustment" };

        /// <summary>
        /// The values of the loaded button file by key, as LoadButtonIni read them.
        /// </summary>
        private Dictionary<string, string> m_ButtonSettings = new Dictionary<string, string>();

        /// <summary>
        /// Reads every key of the button file's sections into the CScanGlobal field of its name,
        /// and copies the settings of the button's destination into the m_strScanTo_* fields.
        /// </summary>
        public void LoadButtonIni(string strButtonIni)
        {
            char[] keyNames = new char[32768];
            StringBuilder strBuilder = new StringBuilder(255);

            m_ButtonSettings.Clear();
            foreach (string strSection in m_strButtonSections)
            {
                int nLength = GetPrivateProfileKeyNames(strSection, null, "", keyNames, keyNames.Length, strButtonIni);
                foreach (string strKey in new string(keyNames, 0, nLength).Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    GetPrivateProfileString(strSection, strKey, "", strBuilder, 255, strButtonIni);
                    m_ButtonSettings[strKey] = strBuilder.ToString();
                    SetSetting(strKey, strBuilder.ToString());
                }
            }

            foreach (KeyValuePair<string, string> item in GetScanTo(m_ButtonSettings))
                SetSetting("ScanTo_" + item.Key, item.Value);
        }

        /// <summary>
        /// Stores one value in the CScanGlobal field named after its key with the prefix m_str,
        /// m_n or m_db, for example Folder_SavePath in m_strFolder_SavePath. A key with no such
        /// field, such as ScanSourceContent, is skipped.
        /// </summary>
        private static void SetSetting(string strKey, string strValue)
        {
            BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
            FieldInfo field;

            if ((field = typeof(CScanGlobal).GetField("m_str" + strKey, flags)) != null)
            {
                field.SetValue(null, strValue);
            }
            else if ((field = typeof(CScanGlobal).GetField("m_n" + strKey, flags)) != null)
            {
                field.SetValue(null, GetInt(strValue));
            }
            else if ((field = typeof(CScanGlobal).GetField("m_db" + strKey, flags)) != null)
            {
                double dbValue;
                if (!double.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out dbValue))
                    double.TryParse(strValue, out dbValue);
                field.SetValue(null, dbValue);
            }
        }

        private static int GetInt(string strValue)
        {
            int nValue;
            int.TryParse(strValue, out nValue);
            return nValue;
        }

        private static string GetSetting(IDictionary<string, string> button, string strKey, string strDefault)
        {
            string strValue;
            return button.TryGetValue(strKey, out strValue) ? strValue : strDefault;
        }

        /// <summary>
        /// The settings of the button's destination, by the names of the m_strScanTo_* fields:
        /// each is the key of the destination's prefix (PDF_SavePath for PDF). The file type is
        /// the FileTypeIdx-th word of FileTypeContent, JPEG where the file has none. OCR always
        /// reads text, so its language is always used.
        /// </summary>
        private static Dictionary<string, string> GetScanTo(IDictionary<string, string> button)
        {
            string strScanTo = GetSetting(button, "ScanTo", "");
            Dictionary<string, string> scanTo = new Dictionary<string, string>();

            scanTo["Title"] = GetSetting(button, strScanTo + "_Title", "");
            scanTo["SavePath"] = GetSetting(button, strScanTo + "_SavePath", "");
            scanTo["FileType"] = GetStringContentByIndex(GetSetting(button, strScanTo + "_FileTypeContent", "JPEG(*.jpg)"),
                GetInt(GetSetting(button, strScanTo + "_FileTypeIdx", "0")));
            scanTo["SearchablePDF"] = strScanTo == "OCR" ? "1" : GetSetting(button, strScanTo + "_SearchablePDF", "0");
            // GoogleDrive's key is spelt without the final e, and BCR's is BCR_Language, as their
            // CScanGlobal fields are.
            scanTo["OCRLanguage"] = GetSetting(button, strScanTo + (strScanTo == "GoogleDrive" ? "_OCRLanguag" : (strScanTo == "BCR" ? "_Language" : "_OCRLanguage")), "");
            scanTo["OpenAfterProcessingDone"] = GetSetting(button, strScanTo + "_OpenAfterProcessingDone", "0");
            scanTo["FileCompression"] = GetSetting(button, strScanTo + "_FileCompression", "1");
            return scanTo;
        }

        /// <summary>
        /// The nIndex-th word of a space-separated Content list, as MainWindow picks it: the last
        /// word when the index is past the end.
        /// </summary>
        private static string GetStringContentByIndex(string strContent, int nIndex)
        {
            string[] strWords = strContent.Split(' ');
            return strWords[Math.Max(0, Math.Min(nIndex, strWords.Length - 1))];
        }

        /// <summary>
        /// The [Info] keys of Proc.ini that BelleRex reads once at its start, from the button's
        /// settings. Source is 0 flatbed, 1 ADF simplex, 2 ADF duplex (SpiScanSource 0, 4, 5);
        /// Mode is 0 black and white, 1 gray, 2 colour (SpiScanMode), 3 mixed (ScanModeIdx 3);
        /// Rotation is RotationIdx: 1 turns 90 degrees clockwise, 2 counterclockwise, 3 by 180;
        /// RotationIdx 4 (TextOrientationDetect) asks for automatic rotation instead.
        /// </summary>
        internal static List<KeyValuePair<string, string>> GetProcInfo(IDictionary<string, string> button, string strSpiSaveMainFilename)
        {
            List<KeyValuePair<string, string>> info = new List<KeyValuePair<string, string>>();
            Dictionary<string, string> scanTo = GetScanTo(button);
            Action<string, string> add = (strKey, strValue) => info.Add(new KeyValuePair<string, string>(strKey, strValue));
            Action<string, string> copy = (strKey, strButtonKey) => add(strKey, GetSetting(button, strButtonKey, "0"));
            int nSpiScanSource = GetInt(GetSetting(button, "SpiScanSource", "0"));

            add("AutoCrop", GetSetting(button, "ScanSize", "").CompareTo("Auto") == 0 ? "1" : "0");
            copy("AutoDeskew", "Deskew");
            copy("BlankPageRemoval", "BlankPageRemoval");
            bool bAutoRotation = GetSetting(button, "RotationIdx", "0") == "4";
            add("AutoRotation", bAutoRotation ? "1" : "0");
            copy("TextEnhance", "TextEnhanced");
            copy("UnsharpMask", "UnsharpMask");
            copy("Descreen", "Descreen");
            copy("PunchHolesRemoval", "PunchHolesRemoval");
            add("Rotation", bAutoRotation ? "0" : GetSetting(button, "RotationIdx", "0"));
            copy("ColorDropOutIdx", "ColorDropOutIdx");
            copy("ColorDropOutFilterThreshold", "ColorDropOutFilterThreshold");
            copy("ColorDropOutFilterThresholdEnable", "ColorDropOutFilterThresholdEnable");
            copy("CustomFilenameSelected", "CustomFilenameSelected");
            add("CustomFilename", GetSetting(button, "CustomFilename", ""));
            copy("CustomSerial", "CustomFilenameStartSerialNum");
            add("ScanTo", GetSetting(button, "ScanTo", ""));
            add("FileType", scanTo["FileType"]);
            add("SavePath", scanTo["SavePath"]);
            add("SearchablePDF", scanTo["SearchablePDF"]);
            add("SearchableLang", scanTo["OCRLanguage"]);
            add("FileCompression", scanTo["FileCompression"]);
            copy("ScanModeIdx", "ScanModeIdx");
            copy("AS_C", "FrontSideColor");
            copy("AS_G", "FrontSideGray");
            copy("AS_L", "FrontSideBW");
            copy("BS_C", "RareSideColor");
            copy("BS_G", "RareSideGray");
            copy("BS_L", "RareSideBW");
            add("Source", nSpiScanSource == 0 ? "0" : (nSpiScanSource == 5 ? "2" : "1"));
            add("Mode", GetSetting(button, "ScanModeIdx", "0") == "3" ? "3" : GetSetting(button, "SpiScanMode", "2"));
            copy("Resolution", "SpiScanResolution");
            copy("Brightness", "Brightness");
            copy("Contrast", "Contrast");
            add("SpiSaveMainFilename", strSpiSaveMainFilename);
            copy("LineartBrightnessOffset", "LineartBrightnessOffset");
            copy("OriginalTypeIdx", "OriginalTypeIdx");
            return info;
        }

        /// <summary>
        /// Starts a new job: empties the file lists, names the scanner's files after the time,
        /// copies the Proc.ini template, writes the job's [Info] into it and starts BelleRex on it.
        /// </summary>
        public void StartJob()
        {
            CScanGlobal.m_strSpiScanFileList.Clear();
            CScanGlobal.m_strSpiPrvFileList.Clear();
            CScanGlobal.m_strImgProcFileList.Clear();
            CScanGlobal.m_strOutFileList.Clear();
            CScanGlobal.m_strSaveFileList.Clear();
            CScanGlobal.m_bSpiScanFileComplete = false;
            CScanGlobal.m_bContinueScan = false;
            CScanGlobal.m_strSpiSaveMainFilename = DateTime.Now.ToString("yyyyMMddHHmmss");

            File.Copy(CScanGlobal.m_strProcIniSrc, CScanGlobal.m_strProcIniDst, true);
            foreach (KeyValuePair<string, string> item in GetProcInfo(m_ButtonSettings, CScanGlobal.m_strSpiSaveMainFilename))
                WritePrivateProfileString("Info", item.Key, item.Value, CScanGlobal.m_strProcIniDst);

            Process.Start(CScanGlobal.m_strBelleRexExe,
                "\"" + CScanGlobal.m_strProcIniDst + "\" \"" + CScanGlobal.m_strProcPath + "\" \"" + CScanGlobal.m_strOutPath + "\"");
        }

        /// <summary>
        /// Output is made only when pages were scanned and the scan was not cancelled.
        /// </summary>
        internal static bool IsOutputWanted(bool bCancelled, int nScannedPages)
        {
            return !bCancelled && nScannedPages > 0;
        }

        /// <summary>
        /// Tells BelleRex the scan is over. DoOut goes first: BelleRex ends as soon as it sees
        /// ScanDone=1 with a DoOut of 0 or 1.
        /// </summary>
        public void EndScan(bool bDoOut)
        {
            WritePrivateProfileString("Info", "SpiScanFileComplete", "1", CScanGlobal.m_strProcIniDst);
            WritePrivateProfileString("Info", "DoOut", bDoOut ? "1" : "0", CScanGlobal.m_strProcIniDst);
            WritePrivateProfileString("Info", "ScanDone", "1", CScanGlobal.m_strProcIniDst);
        }

        /// <summary>
        /// Reads BelleRex's [Out] into m_strOutFileList and its processed pages ([Proc], one image
        /// file each) into m_strImgProcFileList, and stores the next file-name serial in the button
        /// file, so the next job does not reuse this job's names.
        /// </summary>
        public void ReadOutFiles(string strButtonIni)
        {
            int nOutFileCount = ReadFileList("Out", "OutFileCount", CScanGlobal.m_strOutFileList);
            ReadFileList("Proc", "ProcFileCount", CScanGlobal.m_strImgProcFileList);

            // BelleRex gives each separate page file the next serial and a single-file output
            // (PDF, Multi-TIFF, OCR) the first one, so the next job starts one past the files
            // written.
            if (CScanGlobal.m_nCustomFilenameSelected == 1 && nOutFileCount > 0)
            {
                CScanGlobal.m_nCustomFilenameStartSerialNum += nOutFileCount;
                WritePrivateProfileString("ScanTo", "CustomFilenameStartSerialNum", CScanGlobal.m_nCustomFilenameStartSerialNum.ToString(), strButtonIni);
            }
        }

        /// <summary>
        /// Fills files with the entries 1..[Info] strCountKey of Proc.ini's section strSection and
        /// returns their count.
        /// </summary>
        private static int ReadFileList(string strSection, string strCountKey, List<string> files)
        {
            StringBuilder strBuilder = new StringBuilder(255);
            int nCount = GetPrivateProfileInt("Info", strCountKey, 0, CScanGlobal.m_strProcIniDst);

            files.Clear();
            for (int i = 1; i <= nCount; i++)
            {
                GetPrivateProfileString(strSection, i.ToString(), "", strBuilder, 255, CScanGlobal.m_strProcIniDst);
                files.Add(strBuilder.ToString());
            }
            return nCount;
        }

        /// <summary>
        /// Hands the output files on by destination. Returns the started BCR program, or null.
        /// </summary>
        public Process HandOn()
        {
            List<string> files = CScanGlobal.m_strOutFileList;

            if (files.Count == 0)
                return null;

            switch (CScanGlobal.m_strScanTo)
            {
                case "Application":
                    Process.Start(CScanGlobal.m_strApplication_Path, JoinFiles(files));
                    break;
                case "BCR":
                    return Process.Start(CScanGlobal.m_strBCR_ApplicationPath, JoinFiles(files));
                case "Print":
                    // The saved file may be a PDF or a Multi-TIFF, so the processed pages are printed.
                    PrintFiles(CScanGlobal.m_strImgProcFileList, CScanGlobal.m_strPrint_Printer, CScanGlobal.m_nMaxPrintPage);
                    break;
                default:
                    // Folder, PDF, OCR, Dropbox and GoogleDrive: the files are already in SavePath.
                    if (CScanGlobal.m_nScanTo_OpenAfterProcessingDone == 1)
                    {
                        foreach (string strFile in files)
                            Process.Start(strFile);
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// The files as one argument line, each in double quotes.
        /// </summary>
        private static string JoinFiles(List<string> files)
        {
            return "\"" + string.Join("\" \"", files) + "\"";
        }

        /// <summary>
        /// Prints one image file a page on strPrinter (the default printer when empty), each fitted
        /// into the page margins, and at most nMaxPages pages.
        /// </summary>
        private static void PrintFiles(List<string> files, string strPrinter, int nMaxPages)
        {
            int nPages = Math.Min(files.Count, nMaxPages);
            int nPage = 0;

            if (nPages <= 0)
                return;

            PrintDocument doc = new PrintDocument();
            if (!string.IsNullOrEmpty(strPrinter))
                doc.PrinterSettings.PrinterName = strPrinter;

            doc.PrintPage += (sender, e) =>
            {
                using (Image img = Image.FromFile(files[nPage]))
                {
                    e.Graphics.DrawImage(img, FitRectangle(img.Size, e.MarginBounds));
                }
                nPage++;
                e.HasMorePages = nPage < nPages;
            };
            doc.Print();
            doc.Dispose();
        }

        /// <summary>
        /// The largest rectangle of the image's shape inside the bounds, centred.
        /// </summary>
        private static Rectangle FitRectangle(Size image, Rectangle bounds)
        {
            double dbScale = Math.Min((double)bounds.Width / image.Width, (double)bounds.Height / image.Height);
            int nWidth = (int)(image.Width * dbScale);
            int nHeight = (int)(image.Height * dbScale);
            return new Rectangle(bounds.X + (bounds.Width - nWidth) / 2, bounds.Y + (bounds.Height - nHeight) / 2, nWidth, nHeight);
        }
    }
}
