/*
 * Builds a subtitle for a bound MyGame in a recent-games list. With a highest score it shows the
 * rank and beaten rate. Without one, it shows the last access date in local time, or the game's
 * developer when no date text was produced. A game without a profile gives an empty string.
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
    public class RecentGameSubtitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            MyGame game = value as MyGame;
            string subtitle = string.Empty;
            DateTime time = game.LastAccessTime.ToLocalTime();
            DateTime now = DateTime.Now;

            string accessTime = string.Empty;
            // A date in the current year shows month and day only, e.g. "03/14". Dates from any
            // other year from 2000 on, including later years, show the full date.
            if (time.Year == now.Year)
            {
                accessTime = time.ToString("MM/dd");
            }
            else if (time.Year >= 2000)
            {
                accessTime = time.ToString("yyyy/MM/dd");
            }

            if (game.Profile != null)
            {
                if (game.Profile.HighestScore == null)
                {
                    if (accessTime == string.Empty)
                    {
                        // This reads the game's own Developer, not the profile's.
                        subtitle = game.Developer;
                    }
                    else
                    {
                        subtitle = string.Format(AppResources.GameCenterPage_LastAccessTimeText, accessTime);
                    }                    
                }
                else
                {
                    subtitle = string.Format(AppResources.OnlinePlayerPage_RankAndBeatenRateText,
                        game.Profile.HighestScore.Rank,
                        (int)(game.Profile.HighestScore.BeatenRate * 100));
                }
            }

            return subtitle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
