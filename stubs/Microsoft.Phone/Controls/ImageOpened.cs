// Stand-in for the phone's Image.ImageOpened event, which WPF's Image lacks: here an attached event
// (Images.ImageOpened), raised on every Image once the picture its Source names has been loaded.
#if WINDOWS
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Microsoft.Phone.Controls
{
    public static class Images
    {
        public static readonly RoutedEvent ImageOpenedEvent = EventManager.RegisterRoutedEvent(
            "ImageOpened", RoutingStrategy.Direct, typeof(EventHandler<RoutedEventArgs>), typeof(Images));

        /// <summary>Follows an Image's Source; a binding holds the Image weakly.</summary>
        static readonly DependencyProperty WatchedSourceProperty = DependencyProperty.RegisterAttached(
            "WatchedSource", typeof(object), typeof(Images), new PropertyMetadata(null, (o, e) => Watch((Image)o)));

        /// <summary>
        /// WPF wires an ImageOpened set in XAML with AddHandler(ImageOpenedEvent, ...), past
        /// AddImageOpenedHandler, and tells of Loaded only elements with a Loaded handler of their
        /// own, so every Image is watched from the first layout that gives it a size (a picture
        /// that has loaded gives it one), by a class handler registered once, when ImageOpenedEvent
        /// is first used.
        /// </summary>
        static Images()
        {
            EventManager.RegisterClassHandler(typeof(Image), FrameworkElement.SizeChangedEvent, new SizeChangedEventHandler((s, e) => Follow((Image)s)));
        }

        public static void AddImageOpenedHandler(DependencyObject element, EventHandler<RoutedEventArgs> handler)
        {
            ((Image)element).AddHandler(ImageOpenedEvent, handler);
            Follow((Image)element);
        }

        /// <summary>An Image is watched once; the binding follows its Source from then on.</summary>
        static void Follow(Image image)
        {
            if (!BindingOperations.IsDataBound(image, WatchedSourceProperty))
                BindingOperations.SetBinding(image, WatchedSourceProperty, new Binding { Source = image, Path = new PropertyPath(Image.SourceProperty) });
        }

        static void Watch(Image image)
        {
            BitmapSource source = image.Source as BitmapSource;
            if (source == null)
                return;
            if (source.IsDownloading)
                source.DownloadCompleted += (s, e) => image.RaiseEvent(new RoutedEventArgs(ImageOpenedEvent, image));
            else
                image.RaiseEvent(new RoutedEventArgs(ImageOpenedEvent, image));
        }
    }
}
#endif
