// Stand-in for the phone's Microsoft.Phone.Controls.Pivot, PivotItem, Panorama and PanoramaItem
// (assembly Microsoft.Phone.Controls): a titled set of pages (Pivot) or a wide titled hub
// (Panorama) whose sections are shown one at a time, each under its header. Here WPF tab controls
// with a Title.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class TitledTabControl : TabControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(TitledTabControl), new PropertyMetadata(null));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    public class Pivot : TitledTabControl
    {
    }

    public class PivotItem : TabItem
    {
    }

    public class Panorama : TitledTabControl
    {
    }

    public class PanoramaItem : TabItem
    {
    }
}
