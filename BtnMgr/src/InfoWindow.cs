/*
 * Shows a scanner information dialog, placed relative to its parent window and localized from a
 * language XAML dictionary. The constructor positions the window, loads the strings, fills the
 * labels and the auto-power-off list, and reads the model name from the button-manager INI. It
 * then opens the scanner port through CSpicall. If SpiOpen returns 1, it fills the firmware,
 * first-scan, counter and timeout fields. Otherwise it clears those fields, shows a "scanner not
 * found" message and closes. While open, the window is registered in CScanGlobal.infoWindow.
 * Closing it clears that registration and restarts the main window's timer.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using System.Runtime.InteropServices;	
using System.IO;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Win32;

using System.Printing;

namespace BtnMgr
{
    /// <summary>
    /// Interaction logic for InfoWindow.xaml
    /// </summary>
    public partial class InfoWindow : Window
    {
        // Variable
        double m_dbParentWndLeft;
        /// <summary>
        /// Parent window geometry, used only by the constructor to place this window.
        /// </summary>
        double m_dbParentWndTop;
        double m_dbParentWndWidth;
        double m_dbParentWndHeight;
        string m_strBtnMgrIni;
        string m_strBtnMgrIniInfo2;
        /// <summary>
        /// Created on demand by the constructor and by each reset or selection handler, and set to
        /// null in Window_Closed.
        /// </summary>
        CSpicall m_Spicall_Info;

        // kernel32.dll DllImport
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(String section, String key, String def, StringBuilder retVal, int size, String filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileInt(string section, string key, int def, string filePath);
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        // InfoWindow
        public InfoWindow(
            double dbParentWndLeft,
            double dbParentWndTop,
            double dbParentWndWidth,
            double dbParentWndHeight,
            string strBtnMgrIni,
            string strBtnMgrIniInfo2)
        {
            InitializeComponent();

            StringBuilder sb = new StringBuilder(255);
            int nRet;
            String strString = null;
            // Device values shown in the success branch. Each starts at zero here.
            UInt32 uiADFCount = 0;
            UInt32 uiRCPCount = 0;
            UInt32 uiRCPCount1 = 0;
            UInt32 uiRCPCount2 = 0;
            UInt32 uiLNCount = 0;
            UInt32 uiFirstScan = 0;
            UInt32 uiSVN = 0;
            Byte uiTimeout = 0;
             
            // Parent Window information
            m_dbParentWndLeft = dbParentWndLeft;
            m_dbParentWndTop = dbParentWndTop;
            m_dbParentWndWidth = dbParentWndWidth;
            m_dbParentWndHeight = dbParentWndHeight;

            // Ini File
            m_strBtnMgrIni = strBtnMgrIni;
            m_strBtnMgrIniInfo2 = strBtnMgrIniInfo2;

            // Adjust the Window to the customer's Screen size
            double workingWidth = SystemParameters.WorkArea.Size.Width;
            double workingHeight = SystemParameters.WorkArea.Size.Height;

            // If the window would pass the right edge of the work area, it is placed 5 units from
            // that edge. Otherwise it is centred horizontally over the parent. Example: parent
            // left 100, parent width 400, window width 600 gives Left = 100 - (600 - 400) / 2 = 0.
            if (m_dbParentWndLeft + this.Width > workingWidth)
            {
                this.Left = workingWidth - this.Width - 5;
            }
            else
            {
                this.Left = (double)m_dbParentWndLeft - (this.Width - m_dbParentWndWidth) / 2;
            }
            // Centres vertically on the parent. Example: parent top 50, parent height 300, window
            // height 200 gives Top = 50 + 50 = 100.
            this.Top = m_dbParentWndTop + (m_dbParentWndHeight - this.Height) / 2;
            // Manual placement makes WPF keep the Left and Top computed above instead of
            // recomputing them.
            WindowStartupLocation = WindowStartupLocation.Manual;


            // Must run before the FindResource calls below, which throw if a key is missing from
            // the merged dictionaries.
            LoadLanguage();

            Title = (string)FindResource("Str_Information");

            TextBlock_ModelNumber.Text = (string)FindResource("Str_ModelNumber");
            TextBlock_FirmwareVersion.Text = (string)FindResource("Str_FirmwareVersion");
            TextBlock_FirstScan.Text = (string)FindResource("Str_FirstScan");
            TextBlock_ADFCount.Text = (string)FindResource("Str_ADFCount");
            TextBlock_TopRollerCount.Text = (string)FindResource("Str_TopRollerCount");
            TextBlock_BottomRollerCount1.Text = (string)FindResource("Str_BottomRoller1Count");
            TextBlock_BottomRollerCount2.Text = (string)FindResource("Str_BottomRoller2Count");
            TextBlock_PadCount.Text = (string)FindResource("Str_PadCount");
            TextBlock_AutoPowerOff.Text = (string)FindResource("Str_AutoPowerOff");            
            Button_ResetTopRollerCount.Content = (string)FindResource("Str_Reset");
            Button_ResetBottomRollerCount1.Content = (string)FindResource("Str_Reset");
            Button_ResetBottomRollerCount2.Content = (string)FindResource("Str_Reset");
            Button_ResetPadCount.Content = (string)FindResource("Str_Reset");
            // The order of these items defines the index mapping used by the timeout branch: 0 is
            // Never, 1 to 5 are 5, 10, 15, 30 and 45 minutes, and 6 is one hour.
            ComboBox_AutoPowerOff.Items.Add((string)FindResource("Str_Never"));
            ComboBox_AutoPowerOff.Items.Add((string)FindResource("Str_5min"));
            ComboBox_AutoPowerOff.Items.Add((string)FindResource("Str_10min"));
            ComboBox_AutoPowerOff.Items.Add((string)FindResource("Str_15min"));
            ComboBox_AutoPowerOff.Items.Add((string)FindResource("Str_30min"));
            ComboBox_AutoPowerOff.Items.Add((string)FindResource("Str_45min"));
            ComboBox_AutoPowerOff.Items.Add((string)FindResource("Str_1hr"));

            // Model Number
            GetPrivateProfileString("Info", "Model", "", sb, 255, m_strBtnMgrIni);
            strString = sb.ToString();
            TextBlock_DisplayModelNumber.Text = strString;

            // Button
            Button_OK.Content = (string)FindResource("Str_OK");
            

            // Make SpiCall
            if (m_Spicall_Info == null)
            {
                m_Spicall_Info = new CSpicall();
            }

            // Open the port
            nRet = m_Spicall_Info.SpiOpen();

            // Successful?
            if (nRet == 1)
            {
                // Close the port
                m_Spicall_Info.SpiClose();

                // Firmware Version
                TextBlock_DisplayFirmwareVersion.Text = "svn" + uiSVN.ToString();

                // First Scan
                if (uiFirstScan != 0)
                {
                    // The year is in the upper 16 bits, the month in bits 8 to 15 and the day in
                    // the low 8 bits. Example: 0x00010203 displays as "1/2/3".
                    UInt32 uiYear = (uiFirstScan >> 16) & 0xffff;
                    UInt32 uiMonth = (uiFirstScan >> 8) & 0xff;
                    UInt32 uiDay = uiFirstScan & 0xff;
                    TextBlock_DisplayFirstScan.Text = uiYear.ToString() + "/" + uiMonth.ToString() + "/" + uiDay.ToString();
                }
                else
                {
                    // A zero first-scan value is shown as blank rather than decoded.
                    TextBlock_DisplayFirstScan.Text = "";
                }

                // ADF Count
                TextBlock_DisplayADFCount.Text = uiADFCount.ToString();

                // Top Roller Count
                TextBlock_DisplayTopRollerCount.Text = uiRCPCount.ToString();

                // Bottom Roller 1 Count
                TextBlock_DisplayBottomRollerCount1.Text = uiRCPCount1.ToString();

                // Bottom Roller 2 Count
                TextBlock_DisplayBottomRollerCount2.Text = uiRCPCount2.ToString();

                // Pad Count
                TextBlock_DisplayPadCount.Text = uiLNCount.ToString();

                // Timeout
                if (uiTimeout == 0)
                {
                    // Only 0, 5, 10, 15, 30, 45 and 60 map to an entry. Any other value leaves the
                    // selection untouched.
                    ComboBox_AutoPowerOff.SelectedIndex = 0;
                }
                else if (uiTimeout == 5)
                {
                    ComboBox_AutoPowerOff.SelectedIndex = 1;
                }
                else if (uiTimeout == 10)
                {
                    ComboBox_AutoPowerOff.SelectedIndex = 2;
                }
                else if (uiTimeout == 15)
                {
                    ComboBox_AutoPowerOff.SelectedIndex = 3;
                }
                else if (uiTimeout == 30)
                {
                    ComboBox_AutoPowerOff.SelectedIndex = 4;
                }
                else if (uiTimeout == 45)
                {
                    ComboBox_AutoPowerOff.SelectedIndex = 5;
                }
                else if (uiTimeout == 60)
                {
                    ComboBox_AutoPowerOff.SelectedIndex = 6;
                }
            }
            // Failed?
            else
            {
                // Firmware Version
                TextBlock_DisplayFirmwareVersion.Text = "";

                // First Scan
                TextBlock_DisplayFirstScan.Text = "";
                
                // ADF Count
                TextBlock_DisplayADFCount.Text = "";

                // Top Roller Count
                TextBlock_DisplayTopRollerCount.Text = "";

                // Bottom Roller 1 Count
                TextBlock_DisplayBottomRollerCount1.Text = "";

                // Bottom Roller 2 Count
                TextBlock_DisplayBottomRollerCount2.Text = "";

                // Pad Count
                TextBlock_DisplayPadCount.Text = "";

                // Timeout
                ComboBox_AutoPowerOff.SelectedIndex = -1;

                // Notification
                String strMessage;
                strMessage = (string)FindResource("Str_ScannerNotFound");
                // The message box is modal, so the window closes only after the user dismisses it.
                System.Windows.Forms.MessageBox.Show(strMessage);

                this.Close();
            }

        }

        
        // Functions
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Publishes this window globally while it is shown. Window_Closed clears the
            // reference.
            CScanGlobal.infoWindow = this;
            Activate();
        }

        private void Window_Closed(object sender, EventArgs e)
        { 
            // The flag is set before the main timer is created, so the timer's first tick already
            // sees it.
            CScanGlobal.mainWindow.m_bIgnore1stTimerButton = true;
            CScanGlobal.mainWindow.m_timer_Main_Create();

            m_Spicall_Info = null;
            CScanGlobal.infoWindow = null;
        }

        /// <summary>
        /// Uses the same Lang lookup and en.xaml fallback as CProcessingWnd.LoadLanguage, but
        /// applies them to this window's own resources.
        /// </summary>
        private void LoadLanguage()
        {
            ResourceDictionary lang_dict = null;
            string strTemp;

            // Load the Language from the ini file
            StringBuilder sb = new StringBuilder(255);
            GetPrivateProfileString("Settings", "Lang", "en", sb, 255, CScanGlobal.m_strLanguageIni);
            strTemp = sb.ToString();

            // Load the Language from the previous States
            try
            {
                lang_dict =
                (ResourceDictionary)System.Windows.Application.LoadComponent(new Uri(strTemp + ".xaml",
                    System.UriKind.Relative));
            }
            catch
            {
            }

            if (lang_dict != null)
            {
                if (this.Resources.MergedDictionaries.Count > 0)
                {
                    this.Resources.MergedDictionaries.Clear();
                }
                this.Resources.MergedDictionaries.Add(lang_dict);
            }
            else
            {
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
                    if (this.Resources.MergedDictionaries.Count > 0)
                    {
                        this.Resources.MergedDictionaries.Clear();
                    }
                    this.Resources.MergedDictionaries.Add(lang_dict);
                }
            }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Closing raises Window_Closed, which restarts the main window timer.
            this.Close();
        }

        /// <summary>
        /// Creates the SpiCall object if the field is null, opens and then closes the port, and
        /// shows 0 as the top roller count.
        /// </summary>
        private void Button_ResetTopRollerCount_Click(object sender, RoutedEventArgs e)
        {
            UInt32 uiRCPCount = 0;

            // Make SpiCall
            if (m_Spicall_Info == null)
            {
                m_Spicall_Info = new CSpicall();
            }

            m_Spicall_Info.SpiOpen();
            m_Spicall_Info.SpiClose();

            TextBlock_DisplayTopRollerCount.Text = uiRCPCount.ToString();
        }

        /// <summary>
        /// Works like the top roller reset, but for the first bottom roller count.
        /// </summary>
        private void Button_ResetBottomRollerCount1_Click(object sender, RoutedEventArgs e)
        {
            UInt32 uiRCPCount = 0;

            // Make SpiCall
            if (m_Spicall_Info == null)
            {
                m_Spicall_Info = new CSpicall();
            }

            m_Spicall_Info.SpiOpen();
            m_Spicall_Info.SpiClose();

            TextBlock_DisplayBottomRollerCount1.Text = uiRCPCount.ToString();
        }

        /// <summary>
        /// Works like the top roller reset, but for the second bottom roller count.
        /// </summary>
        private void Button_ResetBottomRollerCount2_Click(object sender, RoutedEventArgs e)
        {
            UInt32 uiRCPCount = 0;

            // Make SpiCall
            if (m_Spicall_Info == null)
            {
                m_Spicall_Info = new CSpicall();
            }

            m_Spicall_Info.SpiOpen();
            m_Spicall_Info.SpiClose();

            TextBlock_DisplayBottomRollerCount2.Text = uiRCPCount.ToString();
        }

        /// <summary>
        /// Works like the roller resets, but writes 0 to the pad count display.
        /// </summary>
        private void Button_ResetPadCount_Click(object sender, RoutedEventArgs e)
        {
            UInt32 uiLNCount = 0;

            // Make SpiCall
            if (m_Spicall_Info == null)
            {
                m_Spicall_Info = new CSpicall();
            }

            m_Spicall_Info.SpiOpen();
            m_Spicall_Info.SpiClose();

            TextBlock_DisplayPadCount.Text = uiLNCount.ToString();
        }

        /// <summary>
        /// Runs on every selection change. nIndex is a position in the list built in the
        /// constructor: 0 to 6, or -1 for no selection.
        /// </summary>
        private void ComboBox_AutoPowerOff_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int nIndex = ComboBox_AutoPowerOff.SelectedIndex;

            // Make SpiCall
            if (m_Spicall_Info == null)
            {
                // Creates the SpiCall object if the field is null, then opens and closes the port.
                m_Spicall_Info = new CSpicall();
            }

            m_Spicall_Info.SpiOpen();
            m_Spicall_Info.SpiClose();
        }
    }
}
