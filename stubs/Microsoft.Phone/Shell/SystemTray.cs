// Stand-in for the phone platform's Microsoft.Phone.Shell.SystemTray: the phone's status bar at the
// top of the screen. There is none here; a page's IsVisible setting is only kept.
#if WINDOWS
using System.Windows;

namespace Microsoft.Phone.Shell
{
    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached(
            "IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));

        public static bool GetIsVisible(DependencyObject element)
        {
            return (bool)element.GetValue(IsVisibleProperty);
        }

        public static void SetIsVisible(DependencyObject element, bool isVisible)
        {
            element.SetValue(IsVisibleProperty, isVisible);
        }
    }
}
#endif
