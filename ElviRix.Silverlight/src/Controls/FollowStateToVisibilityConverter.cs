/*
 * Maps a follow relationship to a Visibility for XAML bindings, and the binding's converter
 * parameter picks one of two rules. With false, only a mutual follow is shown. With true, every
 * state in which the current user has not yet followed the player is shown. Each branch names its
 * states explicitly, so an undefined enum value ends up Collapsed under the first rule and Visible
 * under the second.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ElviRix.Features;

namespace ElviRix.Silverlight.Controls
{
    public class FollowStateToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FollowState state = (FollowState)value;
            // A missing or non-string parameter becomes null here, and Convert.ToBoolean reads
            // null as false. A string other than "true" or "false" (case ignored) makes ToBoolean
            // throw a FormatException.
            bool recomended = System.Convert.ToBoolean(parameter as string);

            Visibility result = Visibility.Collapsed;
            // Parameter false: only mutual follows are visible. SearchPage passes "false" to its
            // follow icon, so it shows only for Friends.
            if (!recomended)
            {
                switch (state)
                {
                    case FollowState.None:
                        result = Visibility.Collapsed;
                        break;
                    case FollowState.FollowPlayer:
                    case FollowState.FollowMe:
                        result = Visibility.Collapsed;
                        break;
                    case FollowState.Friends:
                        result = Visibility.Visible;
                        break;
                    default:
                        result = Visibility.Collapsed;
                        break;
                }
            }
            else
            {
                // Parameter true: visible whenever the user does not yet follow the player. This
                // matches the states for which FollowRecommented_Tap sends a follow.
                switch (state)
                {
                    case FollowState.None:
                        result = Visibility.Visible;
                        break;
                    case FollowState.FollowPlayer:
                    case FollowState.Friends:
                        result = Visibility.Collapsed;
                        break;
                    case FollowState.FollowMe:
                        result = Visibility.Visible;
                        break;
                    default:
                        result = Visibility.Visible;
                        break;
                }
            }


            return result;
        }

        /// <summary>
        /// One-way only: returning null means a two-way binding cannot write a Visibility back into
        /// a FollowState.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
