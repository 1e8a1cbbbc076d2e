/*
 * Wraps an OCR engine exposed by fr9.dll through P/Invoke. InitSetting reads the engine name and
 * its "|"-separated language list, then stores the languages in OCRLanguageList, which
 * GetLanguageList returns. It reports true only when Sprint.exe is registered under the machine's
 * App Paths key and the file's major version is 9 or higher. Any exception during these steps,
 * such as BadImageFormatException when loading the DLL, makes it return false.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Win32;

namespace ADF2Setting
{
    class OCR
    {
        /// <summary>
        /// Single-bit flags, one per output format, so they can be combined with OR; for example
        /// DOC | PDF gives 0x0021.
        /// </summary>
        private const ushort OCR_DOC = 0x0001;
        private const ushort OCR_RTF = 0x0002;
        private const ushort OCR_XLS = 0x0004;
        private const ushort OCR_TXT = 0x0008;
        private const ushort OCR_HTM = 0x0010;
        private const ushort OCR_PDF = 0x0020;

        internal string[] OCRLanguageList;
        private Localization local;

        [DllImport("fr9.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetName(StringBuilder szName);

        [DllImport("fr9.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LangList(StringBuilder szLang);

        [DllImport("fr9.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void OutFilter(ref ushort wFilter);

        [DllImport("fr9.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern Boolean ProcOCR(StringBuilder szLang, StringBuilder szFileList, StringBuilder szOCRFile);

        public OCR()
        {
            local = new Localization();
            // Holds 100 null entries until InitSetting replaces it with the engine's list.
            OCRLanguageList = new string[100];
            Console.WriteLine("OCR language List is {0}", OCRLanguageList.Length);
        }

        public Boolean InitSetting()
        {
            try
            {
                StringBuilder szName = new StringBuilder(100);
                GetName(szName);

                // The first call passes null to learn the required buffer size. The second call
                // passes a StringBuilder of that capacity to receive the text.
                int nLangSize = LangList(null);
                if (nLangSize != 0)
                {
                    StringBuilder szLang = new StringBuilder(nLangSize);
                    LangList(szLang);

                    Debug.WriteLine("OCR language list: " + szLang);

                    // Converts the text to bytes in the system default code page, re-encodes those
                    // bytes as UTF-8, and decodes them back into a string.
                    byte[] bytes = Encoding.Default.GetBytes(szLang.ToString());
                    byte[] utf8Bytes = Encoding.Convert(Encoding.Default, Encoding.UTF8, bytes);
                    string UTF8_Str = Encoding.UTF8.GetString(utf8Bytes);
                    // Trailing separators and whitespace are trimmed so Split yields no empty last
                    // entry; for example "English|German|" becomes ["English", "German"].
                    UTF8_Str = UTF8_Str.TrimEnd(new char[] { '|', ' ', '\t' });

                    OCRLanguageList = UTF8_Str.Split(new char[] { '|' });
                }

                // Replaces the two Chinese-language entries with English names.
                for (int i = 0; i < OCRLanguageList.Length; i++)
                {
                    if (OCRLanguageList[i].ToString().Equals("簡体中文"))
                        OCRLanguageList[i] = "Simplified Chinese";
                    if (OCRLanguageList[i].ToString().Equals("繁體中文"))
                        OCRLanguageList[i] = "Traditional Chinese";
                }

                // Null means the App Paths key is absent, so the version check is skipped and the
                // method returns false.
                string strFR_EXE_Path = GetApplicationExePath("Sprint.exe");
                if (strFR_EXE_Path != null)
                {

                    Debug.WriteLine("Fine Reader is : " + strFR_EXE_Path);

                    // A version below 9 also falls through to the final return false.
                    if (GetFineReaderExeFileMajorPart(strFR_EXE_Path) >= 9)
                    {
                        return true;
                    }
                }
            }
            catch (BadImageFormatException badEX)
            {
                Debug.WriteLine("OCR has not installed.");
                return false;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("OCR has not installed.");
                return false;
            }

            return false;
        }

        public String[] GetLanguageList()
        {
            return OCRLanguageList;
        }


        /// <summary>
        /// Reads the default value of HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\App
        /// Paths\&lt;strAppName&gt;, which holds the executable's full path. Returns null when that
        /// key does not exist.
        /// </summary>
        private String GetApplicationExePath(string strAppName)
        {
            String strAppPath="";

            RegistryKey regkey = Registry.LocalMachine;
            string keypath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + strAppName;
            RegistryKey subkey = regkey.OpenSubKey(keypath);

            if (subkey != null)
            {
                String AppFullPath = subkey.GetValue("").ToString();
                strAppPath = AppFullPath;
            }
            else
            {
                 strAppPath=null;
            }

            return strAppPath;

        }


        private int GetFineReaderExeFileMajorPart(string strFineReaderExe)
        {
            string ProductVersion;
            string strTempResult;
            int iResultVersion;

            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(strFineReaderExe);
            ProductVersion = myFileVersionInfo.FileVersion;

            strTempResult = ProductVersion.Substring(0, ProductVersion.IndexOf("."));
            iResultVersion = System.Convert.ToInt16(strTempResult);


            Debug.WriteLine("Fine Reader version is : " + iResultVersion.ToString());

            return iResultVersion;
        }
    }
}
