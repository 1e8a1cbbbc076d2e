/*
 * Shows a message in a window that closes itself after about four seconds. The constructor puts
 * the text into txtMessage. Window_Loaded then starts a one-shot System.Threading.Timer, whose
 * callback runs off the UI thread and hands the Close call to the window's dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Threading;
using System.Printing;
using Microsoft.Win32;

namespace ADF2Setting
{
    /// <summary>
    /// Message.xaml 的互動邏輯
    /// </summary>
    public partial class Message : Window
    {
        private Timer m_ToolTipClosingTimer;
        private long m_TimerTicks = 4000;
        internal string m_strMessage = string.Empty;

        public Message(string strMessage)
        {
            InitializeComponent();
            m_strMessage = strMessage;
            m_TimerTicks = 4000;
            txtMessage.Text = m_strMessage;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The timer is created disabled, then armed by Change to fire once after m_TimerTicks
            // milliseconds (4000 ms = 4 s). A period of Timeout.Infinite means it does not repeat.
            m_ToolTipClosingTimer = new Timer(this.ToolTipClosingCallBack, null, Timeout.Infinite, Timeout.Infinite);
            m_ToolTipClosingTimer.Change(m_TimerTicks, Timeout.Infinite);
        }

        private void ToolTipClosingCallBack(object p_useless)
        {
            Action action = delegate()
            {
                this.Close();
            };

            // Invoke is needed because the timer thread cannot touch WPF objects directly.
            this.Dispatcher.Invoke(action);
        }
    }
}
