/*
 * A progress window that shows a localized detecting message and closes itself after a set number
 * of one-second ticks, or when Cancel is pressed. Closing is refused while bBusy is true.
 * SearchingProcessClose is the only member that clears the flag before closing.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using System.Data;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Threading;
using System.Printing;

namespace ADF2Setting
{
    /// <summary>
    /// SearchProcess.xaml 的互動邏輯
    /// </summary>
    public partial class SearchProcess : Window
    {
        /// <summary>
        /// While true, OnClosing cancels every close request, including one from the title-bar
        /// button.
        /// </summary>
        internal Boolean bBusy = true;
        Localization local;
        internal int iDelay;
        internal int iDelayCount = 10;
        private DispatcherTimer dispatcherTimer;

        public SearchProcess()
        {
            InitializeComponent();
            local = new Localization();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock_Scanning.Text = "";
            Title = local.GetString("strDetect");
            bBusy = true;
            this.Closing += OnClosing;

            DoSomeWork(5);
        }

        /// <summary>
        /// Uses a DispatcherTimer, so its ticks run on the UI thread and can update controls
        /// directly.
        /// </summary>
        private void DoSomeWork(int delayCounter)
        {

            iDelay = 0;
            iDelayCount = delayCounter;

            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Start();

        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            iDelay++;

            String msg = local.GetString("strDetectSavePath");
            DisplayMessage(msg);
            
            // Closes on the first tick after iDelay passes iDelayCount. With 5, iDelay reaches 6
            // on the sixth tick, about six seconds after loading.
            if(iDelay > iDelayCount)
            {
                dispatcherTimer.Stop();
                SearchingProcessClose();
            }
            
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Console.WriteLine("Searching process closed");
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (bBusy)
            {
                e.Cancel = true;
            }
        }

        internal void DisplayMessage(string strMessage)
        {

            Action action = delegate()
            {
                TextBlock_Scanning.Text = strMessage;
            };

            this.Dispatcher.Invoke(action);

        }

        internal void SearchingProcessClose()
        {
            // Sleeps one second on the calling thread, which is the UI thread for both the tick
            // and the Cancel button. It then clears bBusy before Close so that OnClosing lets the
            // close through.
            Thread.Sleep(1000);
            bBusy = false;

            Action action = delegate()
            {
                this.Close();
            };

            this.Dispatcher.Invoke(action);

        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("User cancel the search process");
            SearchingProcessClose();
        }

    }
}
