// Stand-in for the phone platform's Microsoft.Phone.Controls.PhoneApplicationFrame: a WPF Frame.
// Navigate takes the phone's page addresses ("/Assembly;component/Page.xaml?key=value"): the query
// is handed to the page as its NavigationContext, the page address alone to WPF. The frame tells
// each PhoneApplicationPage when it is navigated to and from, and raises BackKeyPress on itself
// and on the page before a back navigation, which either may cancel. It adds the phone theme's
// resources to the application, as the phone gives them to every app. A link meant for a new window
// ("_blank") opens in the browser, through WebBrowserTask, as on the phone.
#if WINDOWS
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using Microsoft.Phone.Tasks;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : Frame
    {
        IDictionary<string, string> m_PendingQuery = new Dictionary<string, string>();
        PhoneApplicationPage m_CurrentPage;

        internal static readonly List<PhoneApplicationFrame> Frames = new List<PhoneApplicationFrame>();

        /// <summary>Before WPF's own handler, which finds no navigator named "_blank" and throws.</summary>
        static PhoneApplicationFrame()
        {
            EventManager.RegisterClassHandler(typeof(PhoneApplicationFrame), Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(OpenInBrowser));
        }

        static void OpenInBrowser(object sender, RequestNavigateEventArgs e)
        {
            if (e.Target == "_blank")
            {
                new WebBrowserTask { Uri = e.Uri }.Show();
                e.Handled = true;
            }
        }

        public PhoneApplicationFrame()
        {
            Frames.Add(this);
            NavigationUIVisibility = NavigationUIVisibility.Hidden;
            if (Application.Current != null)
            {
                Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri("/Microsoft.Phone;component/Themes/PhoneTheme.xaml", UriKind.Relative)
                });
            }
            Navigating += PhoneApplicationFrame_Navigating;
            Navigated += PhoneApplicationFrame_Navigated;
        }

        /// <summary>How the navigation in progress, or the last one, was started.</summary>
        public NavigationMode LastNavigationMode { get; private set; }

        public event EventHandler<CancelEventArgs> BackKeyPress;

        public new bool Navigate(Uri source)
        {
            string text = source.OriginalString;
            int q = text.IndexOf('?');
            m_PendingQuery = ParseQuery(text);
            if (q < 0)
            {
                return base.Navigate(source);
            }
            return base.Navigate(new Uri(text.Substring(0, q), source.IsAbsoluteUri ? UriKind.Absolute : UriKind.Relative));
        }

        static IDictionary<string, string> ParseQuery(string text)
        {
            IDictionary<string, string> query = new Dictionary<string, string>();
            int q = text.IndexOf('?');
            if (q < 0)
                return query;
            foreach (string pair in text.Substring(q + 1).Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                    query[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return query;
        }

        void PhoneApplicationFrame_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            LastNavigationMode = e.NavigationMode;
            // A page that navigates through its own NavigationService hands its query on here.
            if (e.NavigationMode == NavigationMode.New && e.Uri != null && e.Uri.OriginalString.IndexOf('?') >= 0)
            {
                m_PendingQuery = ParseQuery(e.Uri.OriginalString);
            }
            if (e.NavigationMode == NavigationMode.Back)
            {
                CancelEventArgs args = new CancelEventArgs();
                if (BackKeyPress != null)
                    BackKeyPress(this, args);
                if (m_CurrentPage != null)
                    m_CurrentPage.RaiseBackKeyPress(args);
                e.Cancel = args.Cancel;
            }
        }

        void PhoneApplicationFrame_Navigated(object sender, NavigationEventArgs e)
        {
            if (m_CurrentPage != null)
            {
                m_CurrentPage.RaiseNavigatedFrom(e);
            }
            m_CurrentPage = e.Content as PhoneApplicationPage;
            if (m_CurrentPage != null)
            {
                // A page met again through the back stack keeps the query it was opened with.
                if (LastNavigationMode == NavigationMode.New)
                {
                    m_CurrentPage.NavigationContext = new NavigationContext(m_PendingQuery);
                }
                m_PendingQuery = new Dictionary<string, string>();
                m_CurrentPage.RaiseNavigatedTo(e);
            }
        }
    }
}
#endif
