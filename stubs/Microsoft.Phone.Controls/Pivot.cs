// Stand-in for the phone's Microsoft.Phone.Controls.Pivot and PivotItem (assembly
// Microsoft.Phone.Controls): a titled set of pages, one shown at a time, each under its header.
// Here a WPF TabControl with a Title.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class Pivot : TabControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(Pivot), new PropertyMetadata(null));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    public class PivotItem : TabItem
    {
    }
}
