/*
 * Turns a status into the image shown for it: the publisher's photo for Normal statuses and the
 * game image for every other type. Conversion is one way; ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using ElviRix.Features;

namespace ElviRix.Silverlight.Controls
{
    public class StatusPublisherPhotoConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var status = value as NorroNexStatus;
            BitmapImage bi = null;
            if (status == null)
            {
                return bi;
            }
            // A Normal status whose PhotoUrl is not an absolute URI yields null, while a missing
            // publisher or PhotoUrl falls back to the bundled default picture.
            if (status.Type == StatusType.Normal)
            {
                if (status.Publisher!=null && (status.Publisher.PhotoUrl != null))
                {
                    Uri tryUrl = null;
                    Uri.TryCreate(status.Publisher.PhotoUrl, UriKind.Absolute, out tryUrl);
                    if (tryUrl != null)
                    {
                        bi = new BitmapImage(tryUrl);
                    }
                }
                else
                {
                    bi = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/PlayerDefault.png", UriKind.Relative));
                }
            }
            else
            {
                // Other status types have no fallback: a GameImage that does not parse as an
                // absolute URI yields null.
                Uri tryUrl = null;
                Uri.TryCreate(status.GameImage, UriKind.Absolute, out tryUrl);
                if (tryUrl != null)
                {
                    bi = new BitmapImage(tryUrl);
                }
            }
            return bi;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
