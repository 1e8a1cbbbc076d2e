/*
 * Shows scan progress by polling the INI file passed to the constructor. Window_Loaded merges the
 * language strings, sets the title, reads the [Progress] Step, Current and Total keys once to show
 * "Processing... Current/Total", and then starts a 500 ms WinForms timer. Each tick reads those
 * keys again and refreshes the text. In step 2, for some output file types, it adds a converting
 * line. When [Info] OutDone reads 1, the tick stops and releases the timer and then closes the
 * window.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using System.Runtime.InteropServices;	
using System.Windows.Interop;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Imaging;
using Microsoft.Win32;

namespace BtnMgr
{
    /// <summary>
    /// Interaction logic for CProcessingWnd.xaml
    /// </summary>
    public partial class CProcessingWnd : Window
    {
        // Variables
        private string m_strTitle;
        /// <summary>
        /// Path of the progress INI file that is read on load and on every timer tick.
        /// </summary>
        private string m_strProcIni;
        /// <summary>
        /// Null whenever no polling is running. Create and StopAndRelease both test for null, so
        /// only one timer exists at a time.
        /// </summary>
        private System.Windows.Forms.Timer m_timer_Check_OutDone;
        /// <summary>
        /// Last value read from [Progress] Step, or 1 if the key is absent. Step 2, together with a
        /// matching file type, adds the converting line.
        /// </summary>
        private int m_nProgress_Step;
        private int m_nProgresss_Current;
        private int m_nProgress_Total;

        // kernel32.dll DllImport
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(String section, String key, String def, StringBuilder retVal, int size, String filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        // CProcessingWnd
        public CProcessingWnd(string strTitle, string strProcIni)
        {
            InitializeComponent();

            m_strTitle = strTitle;
            m_strProcIni = strProcIni;
        }

        // Functions
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadLanguage(Resources);

            Title = (string)FindResource("Str_Scan_to") + " " + m_strTitle;

            // If the file or key is missing, the defaults apply: Step 1, Current 0 and Total 0.
            // The text then reads "Processing... 0/0".
            m_nProgress_Step = GetPrivateProfileInt("Progress", "Step", 1, m_strProcIni);
            m_nProgresss_Current = GetPrivateProfileInt("Progress", "Current", 0, m_strProcIni);
            m_nProgress_Total = GetPrivateProfileInt("Progress", "Total", 0, m_strProcIni);
            TextBlock_Processing.Text = (string)FindResource("Str_Processing") + "... " + m_nProgresss_Current.ToString() + "/" + m_nProgress_Total.ToString();

            // The timer starts only after the language dictionary is merged, because every tick
            // looks up Str_Processing and Str_Converting.
            m_timer_Check_OutDone_Create();
        }
        
        /// <summary>
        /// Reads the Lang setting and merges "&lt;lang&gt;.xaml" into the given resources, falling
        /// back to en.xaml. It is static and takes the dictionary as a parameter, so it does not
        /// depend on this window's instance.
        /// </summary>
        internal static void LoadLanguage(ResourceDictionary resources)
        {
            ResourceDictionary lang_dict = null;
            string strTemp;

            // Load the Language from the ini file
            StringBuilder sb = new StringBuilder(255);
            // The key is [Settings] Lang in the global language INI, with "en" as the default. The
            // 255-character buffer limits how long the value can be.
            GetPrivateProfileString("Settings", "Lang", "en", sb, 255, CScanGlobal.m_strLanguageIni);
            strTemp = sb.ToString();

            // Load the Language from the previous States
            try
            {
                // A missing or invalid "<lang>.xaml" throws. The exception is swallowed, so
                // lang_dict stays null and the English fallback below runs.
                lang_dict =
                    (ResourceDictionary)System.Windows.Application.LoadComponent(new Uri(strTemp + ".xaml",
                    System.UriKind.Relative));
            }
            catch
            {
            }

            if (lang_dict != null)
            {
                if (resources.MergedDictionaries.Count > 0)
                {
                    // Clearing first leaves exactly one language dictionary merged, so
                    // FindResource cannot return strings from an earlier language.
                    resources.MergedDictionaries.Clear();
                }
                resources.MergedDictionaries.Add(lang_dict);
            }
            else
            {
                // If en.xaml also fails to load, the resources stay unchanged, and a later
                // FindResource for a missing key throws.
                try
                {
                    lang_dict =
                        (ResourceDictionary)System.Windows.Application.LoadComponent(new Uri("en.xaml",
                        System.UriKind.Relative));
                }
                catch
                {
                }

                if (lang_dict != null)
                {
                    if (resources.MergedDictionaries.Count > 0)
                    {
                        resources.MergedDictionaries.Clear();
                    }
                    resources.MergedDictionaries.Add(lang_dict);
                }
            }
        }

        public void m_timer_Check_OutDone_Create()
        {
            if (m_timer_Check_OutDone == null)
            {
                m_timer_Check_OutDone = new System.Windows.Forms.Timer();
                // A WinForms timer raises Tick through the UI thread's message loop, so the
                // handler can update TextBlock_Processing directly.
                m_timer_Check_OutDone.Interval = 500; 
                m_timer_Check_OutDone.Tick += new EventHandler(m_timer_Check_OutDone_Tick);
                m_timer_Check_OutDone.Start();
            }
        }

        public void m_timer_Check_OutDone_StopAndRelease()
        {
            if (m_timer_Check_OutDone != null)
            {
                m_timer_Check_OutDone.Stop();
                m_timer_Check_OutDone.Dispose();
                // Setting the field to null lets m_timer_Check_OutDone_Create build a new timer
                // later.
                m_timer_Check_OutDone = null;
            }
        }


        private void m_timer_Check_OutDone_Tick(object sender, EventArgs e)
        {
            m_nProgress_Step = GetPrivateProfileInt("Progress", "Step", 1, m_strProcIni);
            m_nProgresss_Current = GetPrivateProfileInt("Progress", "Current", 0, m_strProcIni);
            m_nProgress_Total = GetPrivateProfileInt("Progress", "Total", 0, m_strProcIni);

            if (m_nProgress_Step == 1)
            {
                TextBlock_Processing.Text = (string)FindResource("Str_Processing") + "... " + m_nProgresss_Current.ToString() + "/" + m_nProgress_Total.ToString();
            }

            // The converting line is added only when the global file type string compares equal to
            // one of these seven labels. Example: Step 2, Current 3, Total 5 and "PDF(*.pdf)" give
            // "Processing... 3/5", a line break, and "Converting...".
            if ((m_nProgress_Step == 2) &&
                ((CScanGlobal.m_strScanTo_FileType.CompareTo("PDF(*.pdf)") == 0) ||
                 (CScanGlobal.m_strScanTo_FileType.CompareTo("RTF(*.rtf)") == 0) ||
                 (CScanGlobal.m_strScanTo_FileType.CompareTo("TXT(*.txt)") == 0) ||
                 (CScanGlobal.m_strScanTo_FileType.CompareTo("Excel(*.xls)") == 0) ||
                 (CScanGlobal.m_strScanTo_FileType.CompareTo("Excel(*.xlsx)") == 0) ||
                 (CScanGlobal.m_strScanTo_FileType.CompareTo("PDF/A(*.pdf)") == 0) ||
                 (CScanGlobal.m_strScanTo_FileType.CompareTo("Multi-TIFF(*.tif)") == 0)))
            {
                TextBlock_Processing.Text = (string)FindResource("Str_Processing") + "... " + m_nProgresss_Current.ToString() + "/" + m_nProgress_Total.ToString() + "\r\n" + (string)FindResource("Str_Converting") + "...";

            }
            else
            {
                TextBlock_Processing.Text = (string)FindResource("Str_Processing") + "... " + m_nProgresss_Current.ToString() + "/" + m_nProgress_Total.ToString();                    
            }             

            int nOutDone = GetPrivateProfileInt("Info", "OutDone", 0, m_strProcIni);
            if (nOutDone == 1)
            {
                // The timer is stopped before Close, so no later tick reads the INI or updates a
                // closed window.
                m_timer_Check_OutDone_StopAndRelease();
                Close();
            }
 	  }
    }

}
