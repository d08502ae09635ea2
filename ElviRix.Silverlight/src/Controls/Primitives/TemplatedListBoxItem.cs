/*
 * A list box item that carries a LongListSelectorItem with its container.
 */
using System.Windows.Controls;

namespace ElviRix.Silverlight.Controls.Primitives
{
    internal class TemplatedListBoxItem : ListBoxItem
    {
        public LongListSelectorItem Tuple { get; set; }
    }
}
