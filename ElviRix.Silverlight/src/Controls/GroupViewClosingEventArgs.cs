/*
 * Event data for a group view about to close. ItemsControl and SelectedGroup are set once by the
 * internal constructor, while Cancel stays writable by handlers and starts false.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElviRix.Silverlight.Controls
{
    public class GroupViewClosingEventArgs : System.EventArgs
    {
        internal GroupViewClosingEventArgs(ItemsControl itemsControl, object selectedGroup)
        {
            ItemsControl = itemsControl;
            SelectedGroup = selectedGroup;
        }
        public ItemsControl ItemsControl { get; private set; }
        public object SelectedGroup { get; private set; }
        public bool Cancel { get; set; }
    }
}
