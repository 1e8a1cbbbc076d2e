/*
 * Holds static references to the main scan window, the preview window and the scanning dialog.
 * PreviewUI reads its settings through scanUI and clears previewUI when it closes.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Runtime;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using DAP.Adorners;
using System.Windows.Interop;
using System.Management;
using System.Net.Cache;
using System.Diagnostics.Eventing.Reader;
using System.Drawing.Printing;
using System.Windows.Markup;

namespace WpfPanel3
{
    public class Prescan
    {
        internal static MainWindow scanUI = null;
        internal static PreviewUI previewUI = null;
        internal static ScanningDlg scanningDlg = null;
    }
}
