/*
 * Draws a phone-style application bar as a templated control: a strip of up to four icon buttons,
 * plus an overflow area of up to 50 menu items that slides up and down. OnApplyTemplate looks up
 * the template parts and the two storyboards. InitializeApplicationBar then copies the Buttons and
 * MenuItems collections into their panels and sets the panel's starting offset. After that,
 * collection-changed handlers keep the panels in step with the collections. Tapping the overflow
 * dots recomputes the storyboards' key frame values and toggles the bar open or closed, tracked by
 * _IsShown. Taps on the overlay, the left corner, any button or menu item, and the back key all
 * close it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Collections.Specialized;


namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// Description for ApplicationBar.
    /// </summary>
    public sealed class ApplicationBar : Control
    {
        /// <summary>
        /// Initializes a new instance of the ApplicationBar class.
        /// </summary>
        public ApplicationBar()
        {
            // The default style keyed on this type supplies the template. The z-index and row span
            // of 10000 keep the bar above its siblings in a Canvas and across every row of a
            // parent Grid.
            this.DefaultStyleKey = typeof(ApplicationBar);
            Canvas.SetZIndex(this, 10000);
            Grid.SetRowSpan(this, 10000);
        }


        #region Public Overrides

        /// <summary>
        /// The template must contain each named part, and the RootGrid resources must hold
        /// Storyboard1 and Storyboard2. Each storyboard's first child must be a key-frame animation
        /// whose first two frames are easing frames; otherwise the dereferences below fail.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this._Blank = this.GetTemplateChild("_Blank") as Rectangle;
            this._RootGrid = this.GetTemplateChild("RootGrid") as Grid;
            this._RootPanel = this.GetTemplateChild("_RootPanel") as Grid;
            this._LeftCorner = this.GetTemplateChild("_LeftCorner") as Rectangle;
            this._OverflowDots = this.GetTemplateChild("_OverflowDots") as Image;
            this._Storyboard1 = this._RootGrid.Resources["Storyboard1"] as Storyboard;
            this._Storyboard2 = this._RootGrid.Resources["Storyboard2"] as Storyboard;
            this._ButtonsPanel = this.GetTemplateChild("_ButtonsPanel") as StackPanel;
            this._ScrollViewer = this.GetTemplateChild("_ScrollViewer") as ScrollViewer;
            this._MenuItemsPanel = this.GetTemplateChild("_MenuItemsPanel") as StackPanel;

            // The first two key frames of the open and close animations are kept so
            // SetActualHeight can rewrite their values before each run.
            this._OpenAnimations = this._Storyboard1.Children[0] as DoubleAnimationUsingKeyFrames;
            this._Open_easing_0 = this._OpenAnimations.KeyFrames[0] as EasingDoubleKeyFrame;
            this._Open_easing_1 = this._OpenAnimations.KeyFrames[1] as EasingDoubleKeyFrame;
            this._CloseAnimations = this._Storyboard2.Children[0] as DoubleAnimationUsingKeyFrames;
            this._Close_easing_0 = this._CloseAnimations.KeyFrames[0] as EasingDoubleKeyFrame;
            this._Close_easing_1 = this._CloseAnimations.KeyFrames[1] as EasingDoubleKeyFrame;

            // This runs only after every template part above has been found, because it writes
            // into those parts.
            this.InitializeApplicationBar();

            // Press back to do something
            var frame = NorroNexUIManager.GetFrame();
            // This handler is added every time the template is applied. The frame lets it go while
            // the bar's page is left and takes it again when the page is back.
            if (frame != null)
            {
                frame.BackKeyPress += this.frame_BackKeyPress;
                this.Unloaded += (s, e) => frame.BackKeyPress -= this.frame_BackKeyPress;
                // Removing before adding means a page that is loaded again never ends up with the
                // handler subscribed twice.
                this.Loaded += (s, e) => { frame.BackKeyPress -= this.frame_BackKeyPress; frame.BackKeyPress += this.frame_BackKeyPress; };
                var page = frame.Content as PhoneApplicationPage;
                if (page != null)
                {
                    // Reserves the bar's height at the bottom of the page's first layout child: 72
                    // in default mode, 30 in minimized mode. The cast throws unless the page
                    // content is a Grid.
                    if (this.Mode == ApplicationBarMode.Default)
                    {
                        ((FrameworkElement)((Grid)page.Content).Children[0]).Margin =
                            new Thickness(0, 0, 0, 72);
                    }
                    else
                    {
                        ((FrameworkElement)((Grid)page.Content).Children[0]).Margin =
                            new Thickness(0, 0, 0, 30);
                    }
                }
            }
        }

        /// <summary>
        /// While the overflow area is open, a back press only closes it, and setting Cancel stops
        /// the frame's own back handling. When the bar is closed, back behaves normally.
        /// </summary>
        private void frame_BackKeyPress(object sender, CancelEventArgs e)
        {
            if (this._IsShown)
            {
                this.CloseAppBar();
                e.Cancel = true;
            }
        }


        private void InitializeApplicationBar()
        {
            BitmapImage bit = new BitmapImage();

            bit.SetSource(
                Application.GetResourceStream(
                    new Uri("/ElviRix.Silverlight;component/icons/overflowdots.png", UriKind.Relative)).Stream);
            this._OverflowDots.Source = bit;
            Gestures.AddTapHandler(this._OverflowDots, this._OverflowDots_Tap);
            Gestures.AddTapHandler(this._Blank, this._Blank_Tap);

            // Items added after this point reach the panels through these handlers, while items
            // already in the collections are copied by the loops below.
            this._Buttons.CollectionChanged += this._Buttons_CollectionChanged;
            this._MenuItems.CollectionChanged += this._MenuItems_CollectionChanged;
            Gestures.AddTapHandler(this._LeftCorner, this._LeftCorner_Tap);

            int count = 0;

            // The loops stop at MaxIconButtons (4) and MaxMenuItems (50). A collection filled
            // with, say, six buttons before the template was applied shows only its first four.
            for (count = 0; count < MaxIconButtons && count < this._Buttons.Count; count++)
            {
                this._ButtonsPanel.Children.Add(this._Buttons[count]);
                //We need to register the apper event click for every item in the Buttons.
                this._Buttons[count].Click += ApplicationBarButton_Click;
            }

            for (count = 0; count < MaxMenuItems && count < this._MenuItems.Count; count++)
            {
                this._MenuItemsPanel.Children.Add(this._MenuItems[count]);
                this._MenuItems[count].Click += this.ApplicationBarMenu_Click;
            }

            this.SetScrollBarVisibility();

            // The panel starts pushed down so only the strip shows: Y = 480 - 72 = 408 in default
            // mode, or 480 - 30 = 450 in minimized mode. If the RenderTransform is not a
            // TranslateTransform, this positioning is skipped.
            TranslateTransform compositeTransform = this._RootPanel.RenderTransform as TranslateTransform;
            if (compositeTransform != null)
            {
                if (Mode == ApplicationBarMode.Default)
                {
                    compositeTransform.Y = 480 - AppBarDefaultSize;
                    this._ButtonsPanel.Margin = new Thickness(0);
                }
                else
                {
                    compositeTransform.Y = 480 - AppBarMiniSize;
                    // In minimized mode the buttons sit 30 lower, below the visible strip;
                    // OpenAppBar clears this margin and CloseAppBar restores it.
                    this._ButtonsPanel.Margin = new Thickness(0, 30, 0, 0);
                }
            }

            this._IsShown = false;
        }

        /// <summary>
        /// Every menu-item and icon-button click closes the bar; this is harmless when it is
        /// already closed.
        /// </summary>
        private void ApplicationBarMenu_Click(object sender, EventArgs e)
        {
            CloseAppBar();
        }

        private void ApplicationBarButton_Click(object sender, RoutedEventArgs e)
        {
            CloseAppBar();
        }

        private void _LeftCorner_Tap(object sender, GestureEventArgs e)
        {
            this.CloseAppBar();
        }

        #endregion
        #region private functions

        /// <summary>
        /// With more than five menu items the vertical scroll bar is shown; with five or fewer,
        /// scrolling is disabled.
        /// </summary>
        private void SetScrollBarVisibility()
        {
            if (this._MenuItems.Count > 5)
            {
                this._ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            }
            else
            {
                this._ScrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
        }

        /// <summary>
        /// Key frame 0 of the open animation and key frame 1 of the close animation hold the closed
        /// offset, which matches the initial Y set in InitializeApplicationBar. The other frame of
        /// each holds the open offset: 480 minus the bar height, minus the menu panel's measured
        /// height, minus 100, clamped at 0. Example: default mode with a 200-high menu panel gives
        /// 480 - 72 - 200 - 100 = 108, so the bar slides between 408 and 108. A 400-high panel goes
        /// negative and clamps to 0. ActualHeight comes from the last layout pass.
        /// </summary>
        private void SetActualHeight()
        {
            if (this._RootPanel != null)
            {
                if (this.MenuItems.Count > 0)
                {
                    if (this.Mode == ApplicationBarMode.Default)
                    {
                        this._Open_easing_0.Value = 480 - AppBarDefaultSize;
                        this._Close_easing_1.Value = 480 - AppBarDefaultSize;
                        this._Open_easing_1.Value = (480 - AppBarDefaultSize - this._MenuItemsPanel.ActualHeight - 100) > 0 ? (480 - AppBarDefaultSize - this._MenuItemsPanel.ActualHeight - 100) : 0;
                        this._Close_easing_0.Value = (480 - AppBarDefaultSize - this._MenuItemsPanel.ActualHeight - 100) > 0 ? (480 - AppBarDefaultSize - this._MenuItemsPanel.ActualHeight - 100) : 0;
                    }
                    else
                    {
                        this._Open_easing_0.Value = 480 - AppBarMiniSize;
                        this._Close_easing_1.Value = 480 - AppBarMiniSize;
                        this._Open_easing_1.Value = (480 - AppBarMiniSize - this._MenuItemsPanel.ActualHeight - 100) > 0 ? (480 - AppBarMiniSize - this._MenuItemsPanel.ActualHeight - 100) : 0;
                        this._Close_easing_0.Value = (480 - AppBarMiniSize - this._MenuItemsPanel.ActualHeight - 100) > 0 ? (480 - AppBarMiniSize - this._MenuItemsPanel.ActualHeight - 100) : 0;
                    }
                }
                else if (this.MenuItems.Count == 0)
                {
                    if (this.Mode == ApplicationBarMode.Default)
                    {
                        this._Open_easing_0.Value = 480 - AppBarDefaultSize;
                        this._Close_easing_1.Value = 480 - AppBarDefaultSize;
                        this._Open_easing_1.Value = 380;
                        this._Close_easing_0.Value = 380;
                    }
                    else
                    {
                        this._Open_easing_0.Value = 480 - AppBarMiniSize;
                        this._Close_easing_1.Value = 480 - AppBarMiniSize;
                        this._Open_easing_1.Value = 380;
                        this._Close_easing_0.Value = 380;
                    }
                }
            }
        }

        #endregion

        #region private handlers

        /// <summary>
        /// The count is checked when the event arrives, so more than four buttons throws
        /// ArgumentOutOfRangeException from inside the collection change.
        /// </summary>
        private void _Buttons_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this._Buttons.Count > MaxIconButtons)
            {
                throw new ArgumentOutOfRangeException();
            }
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // New buttons are inserted at the same indices in the panel, so the panel
                    // order mirrors the collection order. Each one also gets the close-on-click
                    // handler.
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        this._ButtonsPanel.Children.Insert(e.NewStartingIndex + i, e.NewItems[i] as ApplicationBarIconButton);
                        (e.NewItems[i] as ApplicationBarIconButton).Click += this.ApplicationBarButton_Click;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The child at the matching index is removed and its close-on-click handler is
                    // detached.
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        this._ButtonsPanel.Children.RemoveAt(e.OldStartingIndex + i);
                        (e.OldItems[i] as ApplicationBarIconButton).Click -= this.ApplicationBarButton_Click;
                    }
                    break;
                // Replace and Reset rebuild the panel from the current collection and hook the
                // click handler on every item.
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    this._ButtonsPanel.Children.Clear();
                    for (int count = 0; count < this._Buttons.Count; count++)
                    {
                        this._ButtonsPanel.Children.Add(this._Buttons[count]);
                        this._Buttons[count].Click += this.ApplicationBarButton_Click;
                    }
                    break;
            }
        }

        private void _MenuItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this._MenuItems.Count > MaxMenuItems)
            {
                throw new ArgumentOutOfRangeException();
            }
            switch (e.Action)
            {
                // Menu items follow the same index mapping as the buttons, with a limit of 50.
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        this._MenuItemsPanel.Children.Insert(e.NewStartingIndex + i, e.NewItems[i] as ApplicationBarMenuItem);
                        (e.NewItems[i] as ApplicationBarMenuItem).Click += this.ApplicationBarMenu_Click;
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        this._MenuItemsPanel.Children.RemoveAt(e.OldStartingIndex + i);
                        (e.OldItems[i] as ApplicationBarMenuItem).Click -= this.ApplicationBarMenu_Click;
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    this._MenuItemsPanel.Children.Clear();
                    for (int count = 0; count < this._MenuItems.Count; count++)
                    {
                        this._MenuItemsPanel.Children.Add(this._MenuItems[count]);
                        this._MenuItems[count].Click += this.ApplicationBarMenu_Click;
                    }
                    break;
            }
            // The scroll bar setting depends on the item count, so it is refreshed after every
            // menu change.
            this.SetScrollBarVisibility();
        }

        /// <summary>
        /// Raised only by overflow-dot taps, not by closes from the back key, the overlay, the
        /// corner or item clicks. A tap that opens the bar passes ApplicationBarState.Collapsed,
        /// and a tap that closes it passes Expanded.
        /// </summary>
        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;

        private void _OverflowDots_Tap(object sender, GestureEventArgs e)
        {
            // The key frames are recomputed before every toggle so they reflect the current mode
            // and the menu's current height.
            this.SetActualHeight();

            if (!this._IsShown)
            {
                OpenAppBar();

                if (this.StateChanged != null)
                {
                    this.StateChanged(this, new ApplicationBarStateChangedEventArgs(ApplicationBarState.Collapsed));
                }
            }
            else
            {
                this.CloseAppBar();

                if (this.StateChanged != null)
                {
                    this.StateChanged(this, new ApplicationBarStateChangedEventArgs(ApplicationBarState.Expanded));
                }
            }

        }

        /// <summary>
        /// _Blank is the overlay made visible while the bar is open, so a tap anywhere outside the
        /// bar lands here and closes it.
        /// </summary>
        private void _Blank_Tap(object sender, GestureEventArgs e)
        {
            this.CloseAppBar();
        }

        #endregion

        #region control apis

        /// <summary>
        /// The _IsShown guard keeps the open storyboard from restarting while the bar is already
        /// open. Clearing the margin lifts the minimized-mode buttons into view.
        /// </summary>
        internal void OpenAppBar()
        {
            if (!this._IsShown)
            {
                this._Storyboard1.Begin(this, this.Template);
                this._IsShown = true;
                this._ButtonsPanel.Margin = new Thickness(0, 0, 0, 0);
                this._Blank.Visibility = Visibility.Visible;
            }
        }

        internal void CloseAppBar()
        {
            //Set _Blank Visibility Collapsed first,in case the child of ApplicationRoot in respone to the Tap event.
            this._Blank.Visibility = Visibility.Collapsed;

            // The state change and margin reset happen only if the bar was open; the overlay is
            // collapsed either way.
            if (this._IsShown)
            {
                this._Storyboard2.Begin(this, this.Template);
                this._IsShown = false;

                // This restores the per-mode button margin that InitializeApplicationBar set.
                if (this.Mode == ApplicationBarMode.Minimized)
                {
                    this._ButtonsPanel.Margin = new Thickness(0, 30, 0, 0);
                }
                else
                {
                    this._ButtonsPanel.Margin = new Thickness(0, 0, 0, 0);
                }
                this._Blank.Visibility = Visibility.Collapsed;
            }
        }



        #endregion

        #region const
        private const float AppBarMaxSize = 480f;
        /// <summary>
        /// Strip heights for default and minimized mode, subtracted from 480 to get the closed
        /// offset and used in the open-offset sum.
        /// </summary>
        private const float AppBarDefaultSize = 72f;
        private const float AppBarMiniSize = 30f;
        /// <summary>
        /// Limits enforced by the initial copy loops and by the collection-changed handlers.
        /// </summary>
        private const int MaxIconButtons = 4;
        private const int MaxMenuItems = 50;

        #endregion
        #region private fields

        private Rectangle _Blank;
        private Grid _RootGrid;
        private Grid _RootPanel;
        private Rectangle _LeftCorner;
        private Image _OverflowDots;
        private Storyboard _Storyboard1;
        private Storyboard _Storyboard2;

        private ObservableCollection<ApplicationBarIconButton> _Buttons = new ObservableCollection<ApplicationBarIconButton>();
        private ObservableCollection<ApplicationBarMenuItem> _MenuItems = new ObservableCollection<ApplicationBarMenuItem>();
        private StackPanel _ButtonsPanel;
        private StackPanel _MenuItemsPanel;

        /// <summary>
        /// True while the overflow area is open. It is read by the back-key handler, the
        /// overflow-dot toggle, and OpenAppBar and CloseAppBar.
        /// </summary>
        private bool _IsShown = false;
        private ScrollViewer _ScrollViewer;


        private DoubleAnimationUsingKeyFrames _OpenAnimations;
        private EasingDoubleKeyFrame _Open_easing_0;
        private EasingDoubleKeyFrame _Open_easing_1;

        private DoubleAnimationUsingKeyFrames _CloseAnimations;
        private EasingDoubleKeyFrame _Close_easing_0;
        private EasingDoubleKeyFrame _Close_easing_1;

        #endregion

        #region dependency properties

        /// <summary>
        /// The default background is an opaque dark gray brush.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
          DependencyProperty.Register(
              "BackgroundColor",
              typeof(Brush),
              typeof(ApplicationBar),
              new PropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 33, 33, 33))));

        public static readonly DependencyProperty ForegroundColorProperty =
        DependencyProperty.Register(
            "ForegroundColor",
            typeof(Brush),
            typeof(ApplicationBar),
            new PropertyMetadata(new SolidColorBrush(Colors.White)));

        public static readonly DependencyProperty ModeProperty =
           DependencyProperty.Register(
               "Mode",
               typeof(ApplicationBarMode),
               typeof(ApplicationBar),
               new PropertyMetadata(ApplicationBarMode.Default));


        /// <summary>
        /// IsVisible is mirrored onto the control's Visibility by IsVisibleChanged.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty =
        DependencyProperty.Register(
            "IsVisible",
            typeof(bool),
            typeof(ApplicationBar),
            new PropertyMetadata(true, IsVisibleChanged));


        #endregion

        #region properties

        public Brush BackgroundColor
        {
            get { return (Brush)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public Brush ForegroundColor
        {
            get { return (Brush)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        public ApplicationBarMode Mode
        {
            get { return (ApplicationBarMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>
        /// True maps to Visible and false to Collapsed, so a hidden bar takes no layout space.
        /// </summary>
        private static void IsVisibleChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ApplicationBar appBar = o as ApplicationBar;
            if (appBar.IsVisible)
            {
                appBar.Visibility = Visibility.Visible;
            }
            else
            {
                appBar.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Exposed as Collection, but the underlying ObservableCollection still raises change
        /// events, which update the panels once the template has been applied.
        /// </summary>
        public Collection<ApplicationBarIconButton> Buttons
        {
            get { return this._Buttons; }
        }

        public Collection<ApplicationBarMenuItem> MenuItems
        {
            get { return this._MenuItems; }
        }



        #endregion
    }
}
