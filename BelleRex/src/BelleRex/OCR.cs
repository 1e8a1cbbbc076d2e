/*
 * Wraps the four stdcall exports of fr12.dll: three that report the library's name, language list
 * and output filter, and ProcOCR, which runs recognition. The constructor calls the three query
 * exports once. OCR_IsInstall repeats only the name call to learn whether the library can be
 * loaded. OCR_Execute turns its strings into buffers and hands them to ProcOCR.
 */
using System;
using System.Text;
using System.Windows;
using System.Runtime.InteropServices;

namespace BelleRex
{
    class OCR
    {
        /// <summary>
        /// Each value is a single bit, so formats can be combined with | and tested with &amp; in
        /// one UInt16.
        /// </summary>
        private const UInt16 OCR_DOC = 0x1;
        private const UInt16 OCR_RTF = 0x2;
        private const UInt16 OCR_XLS = 0x4;
        private const UInt16 OCR_TXT = 0x8;
        private const UInt16 OCR_HTM = 0x10;
        private const UInt16 OCR_PDF = 0x20;

        [DllImport("fr12.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GetName(StringBuilder szName);

        [DllImport("fr12.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int LangList(StringBuilder szLang);

        [DllImport("fr12.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void OutFilter(ref UInt16 wFilter);

        [DllImport("fr12.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern bool ProcOCR(StringBuilder szLang, StringBuilder szFileList, StringBuilder szOCRFile, StringBuilder szPDFFormat);


        public OCR()
        {
            StringBuilder szName = new StringBuilder(100);
            int nLangLength;
            StringBuilder szLangList;
            UInt16 wFilter = 0;

            // These calls run on construction; a missing or wrong-bitness fr12.dll is left for
            // OCR_IsInstall to report.
            try
            {
                GetName(szName);
                // Passing null asks for the needed length, which then sizes the buffer for the
                // second call that fills it.
                nLangLength = LangList(null);
                szLangList = new StringBuilder(nLangLength);
                LangList(szLangList);
                OutFilter(ref wFilter);
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }

        public bool OCR_Execute(int nSearchable, string strLang, string strSource, string strTarget, string strFormat)
        {
            StringBuilder szLang;
            // Only 1 selects the caller's language; any other value, 0 included, runs recognition
            // with "English".
            if(nSearchable == 1)
            {
                szLang = new StringBuilder(strLang);
            }
            else
            {
                szLang = new StringBuilder("English");
            }
            StringBuilder szSource = new StringBuilder(strSource);
            StringBuilder szTarget = new StringBuilder(strTarget);
            StringBuilder szFormat = new StringBuilder(strFormat);
            // ProcOCR's result is returned unchanged; no exception handling here, so a load
            // failure reaches the caller.
            bool returnValue = ProcOCR(szLang, szSource, szTarget, szFormat);

            return returnValue;
        }

        public bool OCR_IsInstall()
        {
            bool returnValue = false;

            try
            {
                StringBuilder szName = new StringBuilder(100);
                // The name call is only a probe: if it returns, the library loaded and its export
                // was found.
                GetName(szName);
                returnValue = true;
            }
            catch (BadImageFormatException BadImageFormat)
            {
                BadImageFormat.Message.ToString();
                returnValue = false;
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
                returnValue = false;
            }

            return returnValue;
        }
    }
}
