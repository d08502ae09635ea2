/*
 * Builds a subtitle for a bound OnlinePlayer from the first data that is present. A highest score
 * comes first, as rank and beaten rate; a level comes next, with the follower count when it is
 * positive; a profile alone is shown as level "0" with its followers. With none of these it
 * returns an empty string, and ConvertBack returns null.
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
    public class OnlineSubtitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            OnlinePlayer onlinePlayer = value as OnlinePlayer;

            if (onlinePlayer.HighestScore != null)
            {
                // The int cast truncates the scaled rate, so a BeatenRate of 0.999 shows as 99.
                return string.Format(AppResources.OnlinePlayerPage_RankAndBeatenRateText, onlinePlayer.HighestScore.Rank, (int)(onlinePlayer.HighestScore.BeatenRate * 100));
            }
            else if (onlinePlayer.Level != null)
            {
                // A profile with zero followers, or no profile, drops the follower part and uses
                // the level-only template.
                if (onlinePlayer.Profile != null && onlinePlayer.Profile.Followers > 0)
                    return string.Format(AppResources.OnlinePlayerPage_LevelAndFollowersText,
                        onlinePlayer.Level.Value,
                        onlinePlayer.Profile.Followers);
                else
                    return string.Format(AppResources.OnlinePlayerPage_LevelText, onlinePlayer.Level.Value);
            }
            else if (onlinePlayer.Profile != null)
            {
                // The literal "0" fills the level slot so the level-and-followers template can be
                // reused, and it is used here even when Followers is zero.
                return string.Format(AppResources.OnlinePlayerPage_LevelAndFollowersText, "0", onlinePlayer.Profile.Followers);
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
