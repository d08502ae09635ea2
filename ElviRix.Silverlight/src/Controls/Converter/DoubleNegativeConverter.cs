/*
 * Value converter that negates a boxed double, so 40 becomes -40. ConvertBack throws
 * NotImplementedException, so only source-to-target conversion works.
 */
using System;

using System.Windows.Data;

namespace ElviRix.Silverlight.Controls.Converter
{
    public class DoubleNegativeConverter:IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double; null or any other type makes the unboxing cast
            // throw.
            return -(double)value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
