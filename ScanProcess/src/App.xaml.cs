/*
 * Builds the main window from two command-line arguments, title then language, then initializes
 * and shows it.
 */
using System.Windows;

namespace ScanProcess
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void App_Startup(object sender, StartupEventArgs e)
        {
            MainWindow window = new MainWindow();
            // Needs at least two arguments; with fewer, indexing Args throws.
            window.Title = e.Args[0];
            window.m_strLang = e.Args[1];
            // Runs only after the title and language are set, so Initialize can read them.
            window.Initialize();
            window.Show();
        }
    }
}
