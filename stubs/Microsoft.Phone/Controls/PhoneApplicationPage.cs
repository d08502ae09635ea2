// Stand-in for the phone platform's Microsoft.Phone.Controls.PhoneApplicationPage: a WPF Page that
// PhoneApplicationFrame tells of each navigation (OnNavigatedTo/From, NavigationContext), that
// keeps its State while the app runs, raises BackKeyPress before a back navigation and takes its
// orientation from its shape.
#if WINDOWS
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation { None, Portrait, Landscape, PortraitUp, PortraitDown, LandscapeLeft, LandscapeRight }

    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; private set; }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public class PhoneApplicationPage : Page
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(PageOrientation), typeof(PhoneApplicationPage), new PropertyMetadata(PageOrientation.Portrait));

        public PhoneApplicationPage()
        {
            // The phone keeps the pages of the back stack alive, so going back finds the same page.
            KeepAlive = true;
            NavigationContext = new NavigationContext(new Dictionary<string, string>());
            State = new Dictionary<string, object>();
            SizeChanged += (s, e) =>
            {
                PageOrientation orientation = e.NewSize.Width > e.NewSize.Height ? PageOrientation.Landscape : PageOrientation.Portrait;
                if (orientation != Orientation && SupportedOrientations == SupportedPageOrientation.PortraitOrLandscape)
                {
                    Orientation = orientation;
                    OnOrientationChanged(new OrientationChangedEventArgs(orientation));
                }
            };
        }

        public SupportedPageOrientation SupportedOrientations { get; set; }

        public PageOrientation Orientation
        {
            get { return (PageOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public NavigationContext NavigationContext { get; internal set; }

        public IDictionary<string, object> State { get; private set; }

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            if (OrientationChanged != null)
                OrientationChanged(this, e);
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
            if (BackKeyPress != null)
                BackKeyPress(this, e);
        }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void RaiseNavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }

        internal void RaiseNavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }

        internal void RaiseBackKeyPress(CancelEventArgs e) { OnBackKeyPress(e); }
    }
}
#endif
