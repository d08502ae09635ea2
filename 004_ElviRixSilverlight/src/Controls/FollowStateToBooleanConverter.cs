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
                case FollowState.Unfollow:
                    result = false;
                    break;
                case FollowState.Following:  
                    result = true;
                    break;
                case FollowState.BeFollowed:
                    result = false;
                    break;
                case FollowState.BothFollow:
                    result = true;
                    break;
                // Unknown and any undefined value count as not followed.
                case FollowState.Unknown:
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
