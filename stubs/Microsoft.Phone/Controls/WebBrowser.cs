// Stand-in for the phone platform's Microsoft.Phone.Controls.WebBrowser: it shows its pages in
// WPF's own WebBrowser and raises Navigating (which may cancel) and Navigated from it,
// NavigationFailed where that browser shows its own error page instead, and, while IsScriptEnabled,
// ScriptNotify for each window.external.notify(value) of the page (WPF's ObjectForScripting).
#if WINDOWS
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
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

    public class WebBrowser : ContentControl
    {
        readonly System.Windows.Controls.WebBrowser m_Browser = new System.Windows.Controls.WebBrowser();

        public WebBrowser()
        {
            Content = m_Browser;
            m_Browser.ObjectForScripting = new External(this);
            m_Browser.Navigating += (s, e) =>
            {
                NavigatingEventArgs args = new NavigatingEventArgs(e.Uri);
                if (Navigating != null)
                    Navigating(this, args);
                e.Cancel = args.Cancel;
            };
            m_Browser.Navigated += (s, e) =>
            {
                // The browser's error pages are its own resources (res://), shown in place of the
                // page it could not load.
                if (e.Uri != null && e.Uri.Scheme == "res")
                {
                    if (NavigationFailed != null)
                        NavigationFailed(this, Failure(e.Uri));
                }
                else if (Navigated != null)
                    Navigated(this, e);
            };
        }

        public bool IsScriptEnabled { get; set; }

        public Uri Source
        {
            get { return m_Browser.Source; }
            set { m_Browser.Source = value; }
        }

        public event EventHandler<NavigatingEventArgs> Navigating;

        public event EventHandler<NavigationEventArgs> Navigated;

        public event NavigationFailedEventHandler NavigationFailed;

        public event EventHandler<NotifyEventArgs> ScriptNotify;

        public void Navigate(Uri uri)
        {
            m_Browser.Navigate(uri);
        }

        /// <summary>
        /// WPF makes its NavigationFailedEventArgs only itself: its constructor is not public, so
        /// it is called here with the address and the error in the parameters of their types.
        /// </summary>
        static NavigationFailedEventArgs Failure(Uri uri)
        {
            ConstructorInfo constructor = typeof(NavigationFailedEventArgs).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).First();
            Exception error = new InvalidOperationException("The page could not be loaded: " + uri);
            return (NavigationFailedEventArgs)constructor.Invoke(constructor.GetParameters().Select(p =>
                p.ParameterType == typeof(Uri) ? uri : p.ParameterType == typeof(Exception) ? (object)error : null).ToArray());
        }

        /// <summary>What a page's script reaches as window.external.</summary>
        [ComVisible(true)]
        public class External
        {
            readonly WebBrowser m_Owner;

            internal External(WebBrowser owner)
            {
                m_Owner = owner;
            }

            public void notify(string value)
            {
                if (m_Owner.IsScriptEnabled && m_Owner.ScriptNotify != null)
                    m_Owner.ScriptNotify(m_Owner, new NotifyEventArgs(value));
            }
        }
    }
}
#endif
