/*
 * Value converter for bindings that shows a string in upper case and does not convert back.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace ElviRix.Silverlight.Controls
{
    //ToUpper转换器
    public class ToUpperConverter : IValueConverter
    {
        public object Convert(object value
            , Type targetType
            , object parameter
            , System.Globalization.CultureInfo culture)
        {
            string toUpper;
            toUpper = value as string;
            // Any value that is not a string, null included, converts to null rather than to text.
            if (toUpper == null)
                return null;
            // ToUpper with no argument uses the current culture; the culture parameter passed in
            // is ignored.
            return toUpper.ToUpper();
        }
        public object ConvertBack(object value
            , Type targetType
            , object parameter
            , CultureInfo culture)
        {
            // Converting back always yields null, so this converter only works from source to
            // target.
            return null;
        }

    }
}
