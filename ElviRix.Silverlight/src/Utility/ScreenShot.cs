using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ElviRix.Silverlight.Utility
{
    /// <summary>
    /// Takes a picture of what the application shows.
    /// </summary>
    internal static class ScreenShot
    {
        /// <summary>
        /// Renders the application's root visual at its size; null while there is none to render.
        /// </summary>
        internal static WriteableBitmap Screenshot()
        {
            FrameworkElement root = Application.Current == null ? null : Application.Current.RootVisual as FrameworkElement;
            if (root == null || root.ActualWidth < 1 || root.ActualHeight < 1)
            {
                return null;
            }
            return Render(root);
        }

        /// <summary>
        /// Renders an element as it is laid out, its render transform included.
        /// </summary>
        internal static WriteableBitmap Render(FrameworkElement element)
        {
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            return new WriteableBitmap(bitmap);
        }
    }
}
