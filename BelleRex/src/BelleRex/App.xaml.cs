using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Windows;

namespace BelleRex
{
    public partial class App : Application
    {
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        private Mutex m_Mutex;

        public App()
        {
            StringBuilder retVal = new StringBuilder(255);
            string strExePath, strExeName, strLocalDir;
            bool instanceCountOne = false;

            strExePath = AppDomain.CurrentDomain.BaseDirectory.ToString();
            strExeName = strExePath + "BtnMgr.ini";
            // The key is read from BtnMgr.ini beside the executable; if it is missing the mutex
            // name is just "_BelleRex".
            GetPrivateProfileString("Info", "AppDataLocalDir", "", retVal, 255, strExeName);
            strLocalDir = retVal.ToString();

            // This application will be executed only, 
            // another application is not operated
            m_Mutex = new Mutex(true, strLocalDir + "_BelleRex", out instanceCountOne);
            if (!instanceCountOne)
            {
                // A second copy exits before any window is created.
                Environment.Exit(0);
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            ShareVars.m_nArgsCount = e.Args.Count();

            // Only three arguments are taken as the three paths; any other count is left for
            // Window_Loaded to report.
            if (ShareVars.m_nArgsCount == 3)
            {
                ShareVars.m_strProcIniDst = e.Args[0];
                ShareVars.m_strProcPath = e.Args[1];
                ShareVars.m_strOutPath = e.Args[2];
            }

            Application.Current.StartupUri = new Uri("MainWindow.xaml", UriKind.RelativeOrAbsolute);
        }
    }
}
