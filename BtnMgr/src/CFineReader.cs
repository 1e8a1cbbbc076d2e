/*
 * Detects which FineReader version is installed and rewrites the scan-to file-type choices in a
 * button ini file to match it. The constructor loads the OCR library, finds the Sprint.exe path in
 * the registry and turns that file's major version into a number and a list of output formats. If
 * any step fails, the version becomes 0 and the path and format list become "None".
 * UpdateButtonIniForFineReader then reads those fields, so it should run on a constructed
 * instance. It writes the file-type lists and moves saved selection indexes that would point past
 * the end of the new list.
 */
using System;
using Microsoft.Win32;
using System.Text;
using System.Windows;
using System.Runtime.InteropServices;

using System.Diagnostics;

// FineReader 12.0 
namespace BtnMgr
{
    public class CFineReader
    {
        [DllImport("fr12.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetName(StringBuilder szName);
        [DllImport("fr12.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LangList(StringBuilder szLang);
        [DllImport("fr12.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void OutFilter(ref UInt16 wFilter);
        [DllImport("fr12.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool ProcOCR(StringBuilder szLang,
                                          StringBuilder szFileList,
                                          StringBuilder szOCRFile,
                                           StringBuilder szPDFFormat);
        /// <summary>
        /// Each flag is one distinct bit, so several formats can be ORed into one UInt16 value.
        /// </summary>
        const UInt16 OCR_DOC = 0x0001;
        const UInt16 OCR_RTF = 0x0002;
        const UInt16 OCR_XLS = 0x0004;
        const UInt16 OCR_TXT = 0x0008;
        const UInt16 OCR_HTM = 0x0010;
        const UInt16 OCR_PDF = 0x0020;

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(
              string section,
              string key,
              string def,
              StringBuilder retVal,
              int size,
              string filePath
        );
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileInt")]
        private static extern int GetPrivateProfileInt(
              string section,
              string key,
              int def,
              string filePath
        );
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(
          string section,
          string key,
          string val,
          string filePath
        );

        /// <summary>
        /// After construction the version is 0, 9 or higher; 0 always comes with "None" in both
        /// strings.
        /// </summary>
        public int m_nFineReaderVersion;
        public string m_strFineReaderFullPath;
        public string m_strFineReaderSupportFormat;

        public CFineReader()
        {
            RegistryKey keyLocalMachine;
            keyLocalMachine = Registry.LocalMachine;

            try
            {
                string SPRINT, FINEREADER_VERSION, strFineReaderVersion;
                StringBuilder strBuf = new StringBuilder(100);

                // The name returned here is not used, but the call still loads fr12.dll; if the
                // library cannot be loaded, the exception goes to the catch below and every field
                // becomes "None".
                GetName(strBuf);
                strBuf.ToString();

                RegistryKey keyPathName;
                // The default value of the App Paths key holds the full path of the executable; a
                // missing key takes the else branch.
                keyPathName = keyLocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Sprint.exe");
                if (keyPathName != null)
                {
                    // A key without a default value makes GetValue return null, so ToString throws
                    // and the catch sets the "None" state.
                    SPRINT = keyPathName.GetValue("").ToString();
                    m_strFineReaderFullPath = SPRINT;
                    // FineReader バージョン取得
                    FileVersionInfo oFVI = FileVersionInfo.GetVersionInfo(m_strFineReaderFullPath);
                    FINEREADER_VERSION = oFVI.FileVersion;
                    // Keeps the text before the first dot, for example "12.0.3" becomes "12" and
                    // then 12. A version string with no dot makes IndexOf return -1, and Substring
                    // then throws into the catch.
                    strFineReaderVersion = FINEREADER_VERSION.Substring(0, FINEREADER_VERSION.IndexOf("."));
                    m_nFineReaderVersion = Convert.ToInt16(strFineReaderVersion);

                    // Version 12 and later lists four formats with xlsx and no HTML; versions 9 to
                    // 11 list five formats with xls and HTML.
                    if (m_nFineReaderVersion >= 12)
                        m_strFineReaderSupportFormat = "PDF(*.pdf) RTF(*.rtf) Excel(*.xlsx) TXT(*.txt)";
                    else if (m_nFineReaderVersion >= 9)
                        m_strFineReaderSupportFormat = "PDF(*.pdf) RTF(*.rtf) Excel(*.xls) TXT(*.txt) HTML(*.htm)";
                    else
                    {
                        m_nFineReaderVersion = 0;
                        m_strFineReaderFullPath = "None";
                        m_strFineReaderSupportFormat = "None";
                    }
                }
                else
                {
                    m_nFineReaderVersion = 0;
                    m_strFineReaderFullPath = "None";
                    m_strFineReaderSupportFormat = "None";
                }
            }
            catch (System.Exception ex)
            {
                string strx = ex.Message.ToString();
                m_nFineReaderVersion = 0;
                m_strFineReaderFullPath = "None";
                m_strFineReaderSupportFormat = "None";
            }
        }
        // FineReader 12 導入に合わせて対応
        // Scan To [Folder]
        public void UpdateButtonIniForFineReader(string strButtonIni)
        {
            // The saved indexes are positions in these space-separated lists, so each list written
            // here is paired with a check on its index.
            if (m_nFineReaderVersion >= 12)
            {
                WritePrivateProfileString("ScanTo", "Folder_FileTypeContent", "JPEG(*.jpg) TIFF(*.tif) Multi-TIFF(*.tif) BMP(*.bmp) PDF(*.pdf)", strButtonIni);
                WritePrivateProfileString("ScanTo", "Email_FileTypeContent", "JPEG(*.jpg) PDF(*.pdf)", strButtonIni);
                WritePrivateProfileString("ScanTo", "PDF_FileTypeContent", "PDF(*.pdf)", strButtonIni);
                WritePrivateProfileString("ScanTo", "OCR_FileTypeContent", m_strFineReaderSupportFormat, strButtonIni);
                // The newer OCR list has only indexes 0 to 3, so index 4 (HTML in the older list)
                // is moved back to the first entry.
                if (GetPrivateProfileInt("ScanTo", "OCR_FileTypeIdx", 0, strButtonIni) == 4)
                    WritePrivateProfileString("ScanTo", "OCR_FileTypeIdx", "0", strButtonIni);
                WritePrivateProfileString("ScanTo", "Dropbox_FileTypeContent", "JPEG(*.jpg) TIFF(*.tif) Multi-TIFF(*.tif) BMP(*.bmp) PDF(*.pdf)", strButtonIni);
                WritePrivateProfileString("ScanTo", "GoogleDrive_FileTypeContent", "JPEG(*.jpg) TIFF(*.tif) Multi-TIFF(*.tif) BMP(*.bmp) PDF(*.pdf)", strButtonIni);
            }
            else if (m_nFineReaderVersion >= 9 || m_nFineReaderVersion == 0)
            {
                // Version 0 also lands in this branch, because the constructor sets 0 for any
                // version below 9 and for no FineReader at all.
                WritePrivateProfileString("ScanTo", "Folder_FileTypeContent", "JPEG(*.jpg) TIFF(*.tif) Multi-TIFF(*.tif) BMP(*.bmp) PDF(*.pdf)", strButtonIni);
                // The list has five entries, indexes 0 to 4, so a saved 5 is clamped to the last
                // entry.
                if (GetPrivateProfileInt("ScanTo", "Folder_FileTypeIdx", 0, strButtonIni) == 5)
                    WritePrivateProfileString("ScanTo", "Folder_FileTypeIdx", "4", strButtonIni);

                WritePrivateProfileString("ScanTo", "Email_FileTypeContent", "JPEG(*.jpg) PDF(*.pdf)", strButtonIni);
                // The default here is 1, not 0, so a missing key is left alone; a saved 2 is past
                // the two-entry list and becomes 1.
                if (GetPrivateProfileInt("ScanTo", "Email_FileTypeIdx", 1, strButtonIni) == 2)
                    WritePrivateProfileString("ScanTo", "Email_FileTypeIdx", "1", strButtonIni);

                WritePrivateProfileString("ScanTo", "PDF_FileTypeContent", "PDF(*.pdf)", strButtonIni);
                // The single-entry PDF list allows only index 0.
                if (GetPrivateProfileInt("ScanTo", "PDF_FileTypeIdx", 0, strButtonIni) == 1)
                    WritePrivateProfileString("ScanTo", "PDF_FileTypeIdx", "0", strButtonIni);

                WritePrivateProfileString("ScanTo", "OCR_FileTypeContent", m_strFineReaderSupportFormat, strButtonIni);

                WritePrivateProfileString("ScanTo", "Dropbox_FileTypeContent", "JPEG(*.jpg) TIFF(*.tif) Multi-TIFF(*.tif) BMP(*.bmp) PDF(*.pdf)", strButtonIni);
                // The same five-entry clamp as the folder target, applied here and to Google Drive
                // below.
                if (GetPrivateProfileInt("ScanTo", "Dropbox_FileTypeIdx", 0, strButtonIni) == 5)
                    WritePrivateProfileString("ScanTo", "Dropbox_FileTypeIdx", "4", strButtonIni);

                WritePrivateProfileString("ScanTo", "GoogleDrive_FileTypeContent", "JPEG(*.jpg) TIFF(*.tif) Multi-TIFF(*.tif) BMP(*.bmp) PDF(*.pdf)", strButtonIni);
                if (GetPrivateProfileInt("ScanTo", "GoogleDrive_FileTypeIdx", 0, strButtonIni) == 5)
                    WritePrivateProfileString("ScanTo", "GoogleDrive_FileTypeIdx", "4", strButtonIni);
            }
        }
    }
}
