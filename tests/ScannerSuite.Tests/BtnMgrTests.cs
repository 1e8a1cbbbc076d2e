using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BtnMgr;
using Xunit;

namespace ScannerSuite.Tests
{
    /// <summary>
    /// BtnMgr's scan job as far as it runs under Mono: CScanGlobal holds WPF windows and the INI
    /// calls need kernel32, so the tests read the shipped Button.ini themselves.
    /// </summary>
    public class BtnMgrTests
    {
        /// <summary>
        /// The settings of the shipped Button.ini beside the exe ([Settings] is ADF2Setting's
        /// own), with the given key and value pairs changed.
        /// </summary>
        private static Dictionary<string, string> ButtonSettings(params string[] overrides)
        {
            Dictionary<string, string> button = new Dictionary<string, string>();
            bool bJobSection = false;

            foreach (string strLine in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Button.ini")))
            {
                if (strLine.StartsWith("["))
                    bJobSection = strLine.Trim() != "[Settings]";
                else if (bJobSection && strLine.Contains("=") && !strLine.StartsWith(";"))
                    button[strLine.Substring(0, strLine.IndexOf('='))] = strLine.Substring(strLine.IndexOf('=') + 1).Trim();
            }
            for (int i = 0; i < overrides.Length; i += 2)
                button[overrides[i]] = overrides[i + 1];
            return button;
        }

        private static Dictionary<string, string> Job(Dictionary<string, string> button)
        {
            return CScanJob.GetProcInfo(button, "20240102030405").ToDictionary(kv => kv.Key, kv => kv.Value);
        }

        [Fact]
        public void ButtonSettingsBecomeBelleRexJob()
        {
            Dictionary<string, string> job = Job(ButtonSettings(
                "ScanTo", "PDF", "PDF_SavePath", @"C:\Scans", "PDF_FileTypeContent", "PDF(*.pdf) PDF/A(*.pdf)", "PDF_FileTypeIdx", "0",
                "PDF_SearchablePDF", "1", "PDF_OCRLanguage", "German",
                "ScanSize", "Auto", "SpiScanSource", "5", "ScanModeIdx", "1", "SpiScanMode", "1", "RotationIdx", "2",
                "CustomFilenameSelected", "1", "CustomFilename", "Invoice", "CustomFilenameStartSerialNum", "7"));

            Assert.Equal("PDF", job["ScanTo"]);
            Assert.Equal("PDF(*.pdf)", job["FileType"]);
            Assert.Equal(@"C:\Scans", job["SavePath"]);
            Assert.Equal("1", job["SearchablePDF"]);
            Assert.Equal("German", job["SearchableLang"]);
            Assert.Equal("1", job["AutoCrop"]);
            Assert.Equal("2", job["Source"]);
            Assert.Equal("1", job["Mode"]);
            Assert.Equal("2", job["Rotation"]);
            Assert.Equal("1", job["CustomFilenameSelected"]);
            Assert.Equal("Invoice", job["CustomFilename"]);
            Assert.Equal("7", job["CustomSerial"]);
            Assert.Equal("20240102030405", job["SpiSaveMainFilename"]);
            Assert.Equal("0", job["AutoRotation"]);

            // TextOrientationDetect, the last orientation, is BelleRex's automatic rotation.
            job = Job(ButtonSettings("RotationIdx", "4"));
            Assert.Equal("1", job["AutoRotation"]);
            Assert.Equal("0", job["Rotation"]);
        }

        [Fact]
        public void EachDestinationTakesItsOwnFileSettings()
        {
            // OCR always reads text in its language.
            Dictionary<string, string> job = Job(ButtonSettings("ScanTo", "OCR", "OCR_OCRLanguage", "French", "OCR_FileTypeContent", "RTF(*.rtf) TXT(*.txt)", "OCR_FileTypeIdx", "1"));
            Assert.Equal("TXT(*.txt)", job["FileType"]);
            Assert.Equal("1", job["SearchablePDF"]);
            Assert.Equal("French", job["SearchableLang"]);

            // GoogleDrive's language key lacks its final e.
            job = Job(ButtonSettings("ScanTo", "GoogleDrive", "GoogleDrive_OCRLanguag", "Spanish", "GoogleDrive_FileTypeContent", "JPEG(*.jpg) PDF(*.pdf)", "GoogleDrive_FileTypeIdx", "5"));
            Assert.Equal("Spanish", job["SearchableLang"]);
            Assert.Equal("PDF(*.pdf)", job["FileType"]);

            // BCR's language key is BCR_Language.
            job = Job(ButtonSettings("ScanTo", "BCR", "BCR_Language", "German"));
            Assert.Equal("German", job["SearchableLang"]);

            // Print starts on JPEG, its first file type: it prints JPEG pages saved in its own folder.
            job = Job(ButtonSettings("ScanTo", "Print", "Print_SavePath", @"C:\Print", "ScanModeIdx", "3", "SpiScanSource", "0"));
            Assert.Equal("JPEG(*.jpg)", job["FileType"]);
            Assert.Equal(@"C:\Print", job["SavePath"]);
            Assert.Equal("3", job["Mode"]);
            Assert.Equal("0", job["Source"]);
        }

        [Fact]
        public void ScanEndsWithoutOutputWhenNothingWasScannedOrItWasCancelled()
        {
            Assert.True(CScanJob.IsOutputWanted(false, 3));
            Assert.False(CScanJob.IsOutputWanted(false, 0));
            Assert.False(CScanJob.IsOutputWanted(true, 3));
        }
    }
}
