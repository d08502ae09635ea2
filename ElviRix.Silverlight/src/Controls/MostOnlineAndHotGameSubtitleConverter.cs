/*
 * Produces a subtitle for a bound MyGame. Without a highest score it shows the online device count
 * over the download count, e.g. "12/340". With a highest score it formats the rank and beaten rate
 * through a localized template. A value that is not a MyGame or has no profile gives null, and
 * ConvertBack returns null.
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
    public class MostOnlineAndHotGameSubtitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            MyGame game = value as MyGame;
            if (game != null && game.Profile != null)
            {
                if (game.Profile.HighestScore == null)
                {
                    return string.Format("{0}/{1}", game.Profile.OnlineDeviceNumber, game.Profile.DownloadNumber);
                }
                else
                {
                    // BeatenRate is scaled by 100 and truncated by the int cast, so 0.876 shows as
                    // 87 and is never rounded up to 88.
                    return string.Format(AppResources.OnlinePlayerPage_RankAndBeatenRateText,
                        game.Profile.HighestScore.Rank,
                        (int)(game.Profile.HighestScore.BeatenRate * 100));
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
