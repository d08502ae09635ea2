using System;
using System.Windows.Data;
using ElviRix.Features;
namespace ElviRix.Silverlight.Controls
{
    public class FollowStateToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// True only when the current user follows the player, which is FollowPlayer or Friends.
        /// FollowMe alone is false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FollowState state = (FollowState)value;
            bool result = false;
            switch (state)
            {
                case FollowState.None:
                    result = false;
                    break;
                case FollowState.FollowPlayer:  
                    result = true;
                    break;
                case FollowState.FollowMe:
                    result = false;
                    break;
                case FollowState.Friends:
                    result = true;
                    break;
                // Any undefined value counts as not followed.
                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// One-way converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
