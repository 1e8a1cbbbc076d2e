using System;
using System.Text;
using System.Threading;
using System.Resources;
using System.Runtime.InteropServices;

namespace PanelScanApp
{
    /// <summary>
    /// The panel's strings, from NewScanUI.Properties.Resources, in the language named by Language in
    /// the DS section of the Rentelix.ini beside the exe (the same key MainWindow reads). The
    /// constructor sets the calling thread's culture, so worker threads make their own instance.
    /// </summary>
    public class Localization
    {
        private ResourceManager rm;

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public Localization()
        {
            StringBuilder temp = new StringBuilder(255);
            string strIni = AppDomain.CurrentDomain.BaseDirectory + @"Rentelix.ini";
            GetPrivateProfileString(@"CaseInfo", @"DSSectionName", "", temp, 255, strIni);
            string strDSSection = temp.ToString();
            // A missing file, section or key yields the empty default, which matches no code and
            // so falls back to en-US.
            GetPrivateProfileString(strDSSection, @"Language", "", temp, 255, strIni);
            string culture = temp.ToString();
            // Index i of shortCulture maps to index i of longCulture; "sc" is zh-Hans, "tc" zh-Hant.
            string[] shortCulture = { "en", "de", "es", "fr", "it", "ja", "tr", "ko", "nl", "pt", "ru", "sc", "tc", "pl" };
            string[] longCulture = { "en-US", "de-DE", "es-ES", "fr-FR", "it-IT", "ja-JP", "tr-TR", "ko-KR", "nl-NL", "pt-PT", "ru-RU", "zh-Hans", "zh-Hant", "pl-PL" };
            int counter = Array.IndexOf(shortCulture, culture);
            string strCulture = counter < 0 ? "en-US" : longCulture[counter];
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(strCulture);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(strCulture);
            // Only the neutral (English) resources ship, so every culture falls back to them.
            this.rm = NewScanUI.Properties.Resources.ResourceManager;
        }

        /// <summary>
        /// Returns null when the key is absent.
        /// </summary>
        public String GetString(string strForLocalization)
        {
            return this.rm.GetString(strForLocalization);
        }
    }
}
