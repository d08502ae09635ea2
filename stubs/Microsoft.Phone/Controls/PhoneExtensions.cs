// Stand-in for members that the phone's Silverlight has and WPF lacks: Application.RootVisual
// (here the main window's content), NavigationEventArgs.NavigationMode (from the frame that
// navigated), NavigationService.BackStack (the journal of the frame that owns the service),
// BitmapImage.SetSource(Stream), and the phone's WriteableBitmap.SaveJpeg.
#if WINDOWS
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace System.Windows
{
    public static class PhoneExtensions
    {
        extension(Application app)
        {
            public UIElement RootVisual
            {
                get { return app.MainWindow == null ? null : app.MainWindow.Content as UIElement; }
            }
        }

        extension(NavigationEventArgs e)
        {
            public NavigationMode NavigationMode
            {
                get
                {
                    PhoneApplicationFrame frame = e.Navigator as PhoneApplicationFrame;
                    return frame == null ? NavigationMode.New : frame.LastNavigationMode;
                }
            }
        }

        extension(NavigationService service)
        {
            /// <summary>The pages that going back would return to, from the frame that owns the service.</summary>
            public IEnumerable<JournalEntry> BackStack
            {
                get
                {
                    PhoneApplicationFrame frame = PhoneApplicationFrame.Frames.FirstOrDefault(f => f.NavigationService == service);
                    return frame == null || frame.BackStack == null ? Enumerable.Empty<JournalEntry>() : frame.BackStack.Cast<JournalEntry>();
                }
            }
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public static class Extensions
    {
        public static void SetSource(this BitmapImage image, Stream source)
        {
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = source;
            image.EndInit();
        }

        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            BitmapSource source = bitmap;
            if (targetWidth != bitmap.PixelWidth || targetHeight != bitmap.PixelHeight)
            {
                source = new TransformedBitmap(bitmap, new Media.ScaleTransform((double)targetWidth / bitmap.PixelWidth, (double)targetHeight / bitmap.PixelHeight));
            }
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.QualityLevel = quality;
            encoder.Frames.Add(BitmapFrame.Create(source));
            encoder.Save(targetStream);
        }
    }
}
#endif
