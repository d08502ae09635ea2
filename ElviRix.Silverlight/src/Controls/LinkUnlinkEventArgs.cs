/*
 * Event data carrying one ContentPresenter, given to the public constructor and read-only after
 * that.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElviRix.Silverlight.Controls
{
    public class LinkUnlinkEventArgs : System.EventArgs
    {
        public LinkUnlinkEventArgs(ContentPresenter cp)
        {
            ContentPresenter = cp;
        }
        public ContentPresenter ContentPresenter { get; private set; }
    }
}
