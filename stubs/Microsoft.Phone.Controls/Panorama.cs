// Stand-in for the phone's Microsoft.Phone.Controls.Panorama and PanoramaItem (assembly
// Microsoft.Phone.Controls): a wide titled hub whose sections are shown one at a time, each under
// its header. Here a WPF TabControl with a Title.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class Panorama : TabControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(Panorama), new PropertyMetadata(null));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    public class PanoramaItem : TabItem
    {
    }
}
