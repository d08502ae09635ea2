/*
 * Maps the follow state of a bound OnlinePlayer to a resource path string for an icon image.
 * Friends, FollowMe and FollowPlayer each get their own icon, and any other state leaves the
 * result null. ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;
using ElviRix.Features;
using ElviRix.Silverlight.LanguageResources;

namespace ElviRix.Silverlight.Controls
{
    public class OnlineFollowStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = null;
            OnlinePlayer onlinePlayer = value as OnlinePlayer;
            switch (onlinePlayer.FollowState)
            {
                case FollowState.Friends:
                    // The "/Assembly;component/path" form refers to a resource built into the
                    // named assembly, so these icons must stay in the ElviRix.Silverlight project
                    // under Images/PlayerProfile for the paths to resolve.
                    str = "/ElviRix.Silverlight;component/Images/PlayerProfile/FriendIcon.png";
                    break;
                case FollowState.FollowMe:
                    str = "/ElviRix.Silverlight;component/Images/PlayerProfile/FollowerIcon.png";
                    break;
                case FollowState.FollowPlayer:
                    str = "/ElviRix.Silverlight;component/Images/PlayerProfile/FollowingIcon.png";
                    break;
                default:
                    break;
            }

            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
