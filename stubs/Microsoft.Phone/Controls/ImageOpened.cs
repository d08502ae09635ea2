// Stand-in for the phone's Image.ImageOpened event, which WPF's Image lacks: here an attached event
// (Images.ImageOpened), raised on an Image once the picture its Source names has been loaded.
#if WINDOWS
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Microsoft.Phone.Controls
{
    public static class Images
    {
        public static readonly RoutedEvent ImageOpenedEvent = EventManager.RegisterRoutedEvent(
            "ImageOpened", RoutingStrategy.Direct, typeof(EventHandler<RoutedEventArgs>), typeof(Images));

        public static void AddImageOpenedHandler(DependencyObject element, EventHandler<RoutedEventArgs> handler)
        {
            Image image = (Image)element;
            image.AddHandler(ImageOpenedEvent, handler);
            DependencyPropertyDescriptor.FromProperty(Image.SourceProperty, typeof(Image)).AddValueChanged(image, (s, e) => Watch(image));
            Watch(image);
        }

        public static void RemoveImageOpenedHandler(DependencyObject element, EventHandler<RoutedEventArgs> handler)
        {
            ((Image)element).RemoveHandler(ImageOpenedEvent, handler);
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
