using System.Windows;

namespace WpfPanel3
{
    /// <summary>
    /// The scan panel's start: opens mainwindow.xaml, which reads Rentelix.ini beside the exe.
    /// </summary>
    public partial class App : Application
    {
    }
}
