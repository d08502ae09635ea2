/*
 * Turns a message thread bound in XAML into a color string: the blue value when the thread has
 * unread messages, the light grey one otherwise; converting back gives null.
 */
using System;
using ElviRix.Features;
using System.Windows.Data;

namespace ElviRix.Silverlight.Controls
{
    public class ReadStatusToColorConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a MessageThread; a value of any other type makes this cast
            // throw.
            MessageThread thread = (MessageThread)value;

            if (thread.UnreadCount > 0)
            {
                return "#FF0071C5";
            }
            else
            {
                return "#FFD2D2D2";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
