/*
 * Value converter that halves and negates a boxed double, so 100 becomes -50. ConvertBack throws
 * NotImplementedException, so only source-to-target conversion works.
 */
using System;

using System.Windows.Data;

namespace ElviRix.Silverlight.Controls.Converter
{
    public class DoubleNegativeOver2Converter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double; null or any other type makes the unboxing cast
            // throw.
            return (double)value * -0.5;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
