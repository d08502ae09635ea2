/*
 * Turns an int count into a Visibility for bindings: zero or negative collapses the element, and
 * anything above zero shows it.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace ElviRix.Silverlight.Controls
{
    public class CountToVisibilityConverter : IValueConverter
    {

        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is not a boxed int, for example null or
            // a long.
            int _count = (int)value;
            return _count <= 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
