using System;
using System.Text;
using System.Threading;
using System.Windows;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Windows.Documents;

namespace BtnMgr
{
    public class App : Application
    {
        private const UInt16 WM_USER = 0x400;
        public const int WM_CLOSE = 0x10;
        public const int WM_COMMAND = 0x111;
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(
              string section,
              string key,
              string def,
              System.Text.StringBuilder retVal,
              int size,
              string filePath
        );

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(
              string section,
              string key,
              string val,
              string filePath
        );

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        Mutex m_Mutex;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public App()
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder(255);
            string strExePath, strButtonIni, strModelName, strModulNavi, strPathApp, strPathModel;
            strExePath = System.AppDomain.CurrentDomain.BaseDirectory.ToString();
            strButtonIni = strExePath + "BtnMgr.ini";
            
            GetPrivateProfileString("Info", "AppDataLocalDir", "", buf, 255, strButtonIni);
            strModulNavi = buf.ToString();
            GetPrivateProfileString("Info", "Model", "", buf, 255, strButtonIni);
            strModelName = buf.ToString();
            strPathApp = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            strPathModel = strPathApp + "\\" + strModulNavi + "\\BtnMgr.ini";

            // if model ini file or directory does not exist.
            string strPathTemp = strPathApp + "\\" + strModulNavi;

            if (!Directory.Exists(strPathTemp))
                Directory.CreateDirectory(strPathTemp);
            if (!File.Exists(strPathModel))
                File.Copy(strButtonIni, strPathModel);

            bool createNew;
            m_Mutex = new Mutex(true, strModulNavi, out createNew);
            if (!createNew)
            {
                IntPtr hWnd = FindWindow(null, strModelName);
                if (hWnd != IntPtr.Zero)
                {
                    PostMessage(hWnd, (WM_USER + 2), IntPtr.Zero, IntPtr.Zero);
                }
                Environment.Exit(0);
            }
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }

        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.STAThreadAttribute()]
        public static void Main() {
            App app = new App();
            app.InitializeComponent();
            app.Run();

        }
    }
}
