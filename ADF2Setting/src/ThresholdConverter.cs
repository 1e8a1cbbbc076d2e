/*
 * One-way WPF converter that truncates a bound double toward zero and adds 10, so 37.8 gives 47; a
 * null value gives 0.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace ADF2Setting
{
    public class ThresholdConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Any boxed value other than a double, even an int, throws InvalidCastException
                // here.
                double dVal = (double)value;
                return ((int)dVal + 10);
            }
            else
                return 0;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
