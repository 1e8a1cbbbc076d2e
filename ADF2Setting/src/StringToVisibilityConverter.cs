/*
 * WPF binding converter that shows an element only when the bound value is a non-empty string.
 * Null, empty or non-string values give Hidden, which still reserves the element's layout space.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace ADF2Setting
{
    [ValueConversion(typeof(string), typeof(Visibility))]
    public class StringToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                string item = value as string;
                if (!string.IsNullOrEmpty(item))
                    return Visibility.Visible;
            }
            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; converting back always throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
