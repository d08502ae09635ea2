/*
 * Event data for an opened group view, carrying only its ItemsControl, which the internal
 * constructor sets once.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElviRix.Silverlight.Controls
{
    public class GroupViewOpenedEventArgs : System.EventArgs
    {
        internal GroupViewOpenedEventArgs(ItemsControl itemsControl)
        {
            ItemsControl = itemsControl;
        }
        public ItemsControl ItemsControl { get; private set; }
    }
}
