// Stand-in for the phone platform's Microsoft.Phone.Controls.WebBrowser: there is no browser engine
// here, so the control only keeps the address it is sent to and raises Navigating for it; pages
// never load, and Navigated, NavigationFailed and ScriptNotify are not raised.
#if WINDOWS
using System;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class NavigatingEventArgs : EventArgs
    {
        public NavigatingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }

        public bool Cancel { get; set; }
    }

    public class NotifyEventArgs : EventArgs
    {
        public NotifyEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    public class WebBrowser : Control
    {
        public bool IsScriptEnabled { get; set; }

        public Uri Source { get; set; }

        public event EventHandler<NavigatingEventArgs> Navigating;

        public event EventHandler<NavigationEventArgs> Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        public event EventHandler<NotifyEventArgs> ScriptNotify;

        public void Navigate(Uri uri)
        {
            NavigatingEventArgs e = new NavigatingEventArgs(uri);
            if (Navigating != null)
                Navigating(this, e);
            if (!e.Cancel)
                Source = uri;
        }
    }
}
#endif
