/*
 * A dialog for choosing between the default and a custom scan file-name prefix, with a live
 * example of the resulting name. The constructors fill localized captions through UpdateLocalizeUI
 * and seed txtAnswer. Window_ContentRendered sets the radio buttons from
 * MainWindow.mySelf.m_intScanTo_CustomFilenameSelected, and btnDialogOk_Click writes the choice
 * back there before closing with DialogResult true. The typing, paste and text-change handlers
 * keep the prefix to ASCII letters and digits, at most 20 characters, and it is exposed through
 * Answer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace ADF2Setting
{
    /// <summary>
    /// NameDialog.xaml 的互動邏輯
    /// </summary>
    public partial class NameDialog : Window
    {
        Localization local;
        
        public NameDialog()
        {
            InitializeComponent();
            
            UpdateLocalizeUI();
            lblQuestion.Content = local.GetString("strSelectNameFormat");
            txtAnswer.Text = "test0000";
            txtAnswer.MaxLength = 20;
            string strExample = local.GetString("strExample");
            // With the seed test0000, the example is the localized example word, a space, then
            // test0000000001.jpg.
            txtFileNameExample.Text = strExample + " " + txtAnswer.Text.ToString() + "000001.jpg";
        }

        /// <summary>
        /// An empty question falls back to the localized file-name prompt. defaultAnswer seeds the
        /// prefix used in the example.
        /// </summary>
        public NameDialog(string question, string defaultAnswer = "")
        {
            InitializeComponent();
            
            UpdateLocalizeUI();
            lblQuestion.Content = question;
            if (question.Equals(""))
                lblQuestion.Content = local.GetString("strSelectFileNameFormat");

            txtAnswer.Text = defaultAnswer;
            txtAnswer.MaxLength = 20;
            string strExample = local.GetString("strExample");
            txtFileNameExample.Text = strExample+" " + txtAnswer.Text.ToString() + "000001.jpg";
        }

        private void UpdateLocalizeUI()
        {
            local = new Localization();
            this.Title = local.GetString("strFileNameSettings");
            radioNameCustom.Content = local.GetString("strCustom");
            lblFileName.Content = local.GetString("strFileName");
            btnDialogOk.Content = local.GetString("strOK");
            btnDialogCancel.Content = local.GetString("strCancel");
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so only an explicit true counts as custom. The value 1
            // marks custom and 0 marks default in the shared MainWindow field.
            if (radioNameCustom.IsChecked == true)
                MainWindow.mySelf.m_intScanTo_CustomFilenameSelected = 1;
            else
                MainWindow.mySelf.m_intScanTo_CustomFilenameSelected = 0;

            this.DialogResult = true;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Setting IsChecked fires the matching Checked handler, which enables or greys out the
            // name controls. Selecting all the text and focusing the box lets the user type
            // straight over the prefix.
            if (MainWindow.mySelf.m_intScanTo_CustomFilenameSelected == 0)// default
                radioNameDefault.IsChecked = true;
            else
                radioNameCustom.IsChecked = true;

            txtAnswer.SelectAll();
            txtAnswer.Focus();
        }

        private void btnDialogCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void radioNameDefault_Checked(object sender, RoutedEventArgs e)
        {
            lblFileName.IsEnabled = false;
            txtAnswer.IsEnabled = false;
            txtFileNameExample.IsEnabled = false;
            txtFileNameExample.Foreground = Brushes.Gray;
        }

        private void radioNameCustom_Checked(object sender, RoutedEventArgs e)
        {
            lblFileName.IsEnabled = true;
            txtAnswer.IsEnabled = true;
            txtFileNameExample.IsEnabled = true;
            txtFileNameExample.Foreground = Brushes.Black;
        }

        public string Answer
        {
            get { return (txtAnswer.Text); }
        }

        private void txtAnswer_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
          
              // Rejects the whole typed chunk if it contains anything other than ASCII letters or
              // digits, not just the offending characters. Pasted text does not raise this event
              // and is filtered in txtAnswer_Pasting instead.
              if(!Regex.IsMatch(e.Text,"^[0-9a-zA-Z]*$"))
              {
                  e.Handled = true;
              }
              
        }
        private void txtAnswer_Pasting(object sender, DataObjectPastingEventArgs e)
        {
           
                if (e.DataObject.GetDataPresent(typeof(String)))
                {
                    String text = e.DataObject.GetData(typeof(String)) as String;
                    // When pasted text contains disallowed characters, the original paste is
                    // cancelled. The filtered string, for example "ab-12 c" becoming "ab12c",
                    // replaces the clipboard contents and is pasted again. That second paste
                    // passes the match and goes through.
                    if (!Regex.IsMatch(text,"^[0-9a-zA-Z]*$"))
                    {
                        String NewString = Regex.Replace(text, "[^0-9a-zA-Z]+", String.Empty);
                        e.CancelCommand();
                        Clipboard.SetData(DataFormats.Text, NewString);
                        ApplicationCommands.Paste.Execute(NewString, e.Source as FrameworkElement);
                    }
                }
          

        }

        protected void txtAnswer_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            String strExample = "e.g. ";
            // local can be null if TextChanged fires before UpdateLocalizeUI creates it, hence the
            // "e.g. " fallback and the null check on txtFileNameExample.
            if (local != null)
                strExample = local.GetString("strExample");

            string text = txtAnswer.Text.ToString();
            Console.WriteLine("Length is : {0:G}", text.Length);
            // Over 20 characters, the character at index 20 is removed, so 21 characters become
            // 20. Reassigning Text raises TextChanged again, and that second pass updates the
            // example.
            if (text.Length > 20)
            {
                txtAnswer.Text = text.Remove(20, 1);
            }
            else
            {
                if (txtFileNameExample != null)
                    txtFileNameExample.Text = strExample + " " + txtAnswer.Text.ToString() + "000001.jpg";
            }
        }

        /// <summary>
        /// Returns true as soon as T contains any one of allowedCharacters, and false for an empty
        /// array.
        /// </summary>
        private System.Boolean textContainsAllowedCharacter(System.String T, System.Char[] allowedCharacters)
        {
            for (int i = 0; i < allowedCharacters.Length; i++)
                if (T.Contains(allowedCharacters[i])) return true;

            return false;
        }
    }
}
