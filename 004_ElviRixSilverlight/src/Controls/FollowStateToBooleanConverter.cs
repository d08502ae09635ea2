using System;
using System.Windows.Data;
using ElviRix.Features;
namespace ElviRix.Silverlight.Controls
{
    public class FollowStateToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// True only when the current user follows the player, which is Following or BothFollow.
        /// BeFollowed alone is false.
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
                // Unknown and any undefined value count as not followed.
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
