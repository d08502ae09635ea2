/*
 * Turns a bound MyGame into a subtitle: the profile summary when it has text, otherwise the
 * profile's developer, and null when the value is not a MyGame or has no profile; ConvertBack
 * always yields null.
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
    public class FeaturedGameSubtitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            MyGame game = value as MyGame;
            if (game != null && game.Profile != null)
            {
                // An empty summary counts the same as a missing one, so "" falls back to the
                // developer.
                if (!string.IsNullOrEmpty(game.Profile.Summary))
                {
                    return game.Profile.Summary;
                }
                else
                {
                    return game.Profile.Developer;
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
