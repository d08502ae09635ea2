/*
 * Shows a leaderboard list with the current player's score pinned in a separate template part, and
 * clips the inner list according to where the player's own row lies relative to the viewport.
 * OnApplyTemplate looks up PART_PinnedItem and the inner list box, hooks the pinned item's Loaded
 * event and the list's scroll event, and fills the pinned item; setting MyScore fills it too.
 * OnItemsSourceChanged finds the index of the row flagged as the player's score. The scroll
 * handler compares the scroll value with that row's vertical offset to pick a State. Each State
 * change moves the visual state and recomputes the inner list's clip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElviRix.Silverlight.Controls
{
    public class LeaderboardListBox : DynamicLoadListBox
    {
        public static readonly DependencyProperty TopThreeTemplateProperty = DependencyProperty
            .Register(
                "TopThreeTemplate", 
                typeof(DataTemplate),
                typeof(LeaderboardListBox), new PropertyMetadata(null));

        public static readonly DependencyProperty NullTemplateProperty = DependencyProperty
            .Register(
                "NullTemplate",
                typeof(DataTemplate),
                typeof(LeaderboardListBox), new PropertyMetadata(null));

        public static readonly DependencyProperty SelfTemplateProperty = DependencyProperty
            .Register(
                "SelfTemplate",
                typeof(DataTemplate),
                typeof(LeaderboardListBox),new PropertyMetadata(null));

        /// <summary>
        /// Kept as a dependency property so every change of value runs StatePropertyChanged;
        /// assigning the value it already holds fires no callback, which is why
        /// SetPinnedItemContent also calls OnUpdataState directly.
        /// </summary>
        private static readonly DependencyProperty StateProperty = DependencyProperty
            .Register(
            "State",
            typeof(LeaderboardListBoxState),
            typeof(LeaderboardListBox),
            new PropertyMetadata(LeaderboardListBoxState.Default, StatePropertyChanged));
        
        /// <summary>
        /// Inner list box taken from the template; it stays null until OnApplyTemplate runs or when
        /// TemplateListBox is of another type, and then clipping and scroll tracking are skipped.
        /// </summary>
        private LeaderboardTemplatedListBox _LeaderboardTemplatedListBox;

        public LeaderboardListBox()
        {
            this.DefaultStyleKey = typeof(LeaderboardListBox);

            // Rows with an index up to 5 count as visible without scrolling, so a self row among
            // them neither forces the Down state nor reacts to scrolling.
            this.MaxIndexInViewport = 5;
        }

        internal int MaxIndexInViewport { get; set; }

        public DataTemplate TopThreeTemplate
        {
            get
            {
                return (DataTemplate)GetValue(TopThreeTemplateProperty);
            }
            set
            {
                SetValue(TopThreeTemplateProperty, value);
            }
        }

        public DataTemplate NullTemplate
        {
            get
            {
                return (DataTemplate)GetValue(NullTemplateProperty);
            }
            set
            {
                SetValue(NullTemplateProperty, value);
            }
        }

        public DataTemplate SelfTemplate
        {
            get
            {
                return (DataTemplate)GetValue(SelfTemplateProperty);
            }
            set
            {
                SetValue(SelfTemplateProperty, value);
            }
        }

        internal LeaderboardListBoxState State
        {
            get
            {
                return (LeaderboardListBoxState)GetValue(StateProperty);
            }
            set
            {
                SetValue(StateProperty, value);
            }
        }

        /// <summary>
        /// Static callback shared by all instances; it casts the sender back to this control and
        /// refreshes its visual state and clip.
        /// </summary>
        private static void StatePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            LeaderboardListBox current = o as LeaderboardListBox;
            if (current != null)
            {
                current.OnUpdataState();
            }
        }

        private void OnUpdataState()
        {
            // The enum name is passed as the visual state name; GoToState has no effect when the
            // template defines no state of that name.
            VisualStateManager.GoToState(this, State.ToString(), true);

            if (_LeaderboardTemplatedListBox == null)
            {
                return;
            }

            // Clip rectangles by state, e.g. with ActualHeight 500 and _SelfHeigh 74: Default and
            // Down keep 0..426, removing a 74-pixel strip at the bottom; RaiseOrDrop keeps the
            // full 500; Up starts at 74, removing the top strip instead.
            switch (State)
            {
                case LeaderboardListBoxState.Default:
                    // The height is clamped at 0 because a Rect can't have a negative height,
                    // which would arise whenever ActualHeight is below _SelfHeigh, e.g. a height
                    // of 0 before layout.
                    _LeaderboardTemplatedListBox.Clip = new RectangleGeometry
                    {
                        Rect = new Rect(
                            0,
                            0,
                            _LeaderboardTemplatedListBox.ActualWidth,
                            (_LeaderboardTemplatedListBox.ActualHeight - _SelfHeigh) >= 0 ? (_LeaderboardTemplatedListBox.ActualHeight - _SelfHeigh) : 0)
                    };
                    break;
                case LeaderboardListBoxState.Down:
                    _LeaderboardTemplatedListBox.Clip = new RectangleGeometry
                    {
                        Rect = new Rect(
                            0,
                            0,
                            _LeaderboardTemplatedListBox.ActualWidth,
                            (_LeaderboardTemplatedListBox.ActualHeight - _SelfHeigh) >= 0 ? (_LeaderboardTemplatedListBox.ActualHeight - _SelfHeigh) : 0)
                    };
                    break;
                case LeaderboardListBoxState.RaiseOrDrop:
                    _LeaderboardTemplatedListBox.Clip = new RectangleGeometry
                    {
                        Rect = new Rect(
                            0,
                            0,
                            _LeaderboardTemplatedListBox.ActualWidth,
                            _LeaderboardTemplatedListBox.ActualHeight)
                    };
                    break;
                case LeaderboardListBoxState.Up:
                    _LeaderboardTemplatedListBox.Clip = new RectangleGeometry
                    {
                        Rect = new Rect(
                            0,
                            _SelfHeigh,
                            _LeaderboardTemplatedListBox.ActualWidth,
                            _LeaderboardTemplatedListBox.ActualHeight)
                    };
                    break;
                // Any other enum value gets the same clip as Default.
                default:
                    _LeaderboardTemplatedListBox.Clip = new RectangleGeometry
                    {
                        Rect = new Rect(
                            0,
                            0,
                            _LeaderboardTemplatedListBox.ActualWidth,
                            (_LeaderboardTemplatedListBox.ActualHeight - _SelfHeigh) >= 0 ? (_LeaderboardTemplatedListBox.ActualHeight - _SelfHeigh) : 0)
                    };
                    break;
            }
        }

        private object _MyScore;

        /// <summary>
        /// Compared by reference, so assigning the same object again does not rebuild the pinned
        /// item.
        /// </summary>
        public object MyScore
        {
            get
            {
                return _MyScore;
            }
            set
            {
                if (_MyScore != value)
                {
                    _MyScore = value;
                    SetPinnedItemContent();
                }
            }
        }

        protected override void OnItemsSourceChanged()
        {
            base.OnItemsSourceChanged();

            // The scan runs only while no self row has been found; any of a row's four rank slots
            // can mark it, and since the loop never breaks, the last flagged row wins when several
            // are flagged.
            if (_SelfIndex == -1)
            {
                LeaderboardItem item = null;
                for (int index = 0; index < ItemsSource.Count; index++)
                {
                    item = ItemsSource[index] as LeaderboardItem;
                    if (item != null)
                    {
                        if (item.FirstRank != null && item.FirstRank.IsMyScore)
                        {
                            _SelfIndex = index;
                        }

                        if (item.SecondRank != null && item.SecondRank.IsMyScore)
                        {
                            _SelfIndex = index;
                        }

                        if (item.ThirdRank != null && item.ThirdRank.IsMyScore)
                        {
                            _SelfIndex = index;
                        }

                        if (item.NormalRank != null && item.NormalRank.IsMyScore)
                        {
                            _SelfIndex = index;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs both the template part and a score, so it is called from both the MyScore setter
        /// and OnApplyTemplate; whichever of the two happens last fills the pinned item.
        /// </summary>
        private void SetPinnedItemContent()
        {
            if (_PinnedItem != null && _MyScore!=null)
            {
                var item=new LeaderboardItem();
                // The score goes into the NormalRank slot; a MyScore that isn't a Score leaves
                // that slot null.
                item.NormalRank = _MyScore as ElviRix.Features.Score;
                _PinnedItem.Content = item;

                // An unknown row (-1) or one past MaxIndexInViewport, e.g. index 8, is not visible
                // without scrolling, so the state becomes Down; the direct OnUpdataState call
                // reapplies the clip even when State was already Down and no callback fired.
                if (_SelfIndex == -1 || _SelfIndex>MaxIndexInViewport)
                {                    
                    State = LeaderboardListBoxState.Down;
                    OnUpdataState();
                }
            }
        }

        private int _SelfIndex=-1;
        private ContentControl _PinnedItem;
        /// <summary>
        /// Height in pixels of the strip the clip removes in the Default, Down and Up states.
        /// </summary>
        internal double _SelfHeigh=74;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _PinnedItem = GetTemplateChild("PART_PinnedItem") as ContentControl;
            if (_PinnedItem != null)
            {
                _PinnedItem.Loaded += _PinnedItem_Loaded;
            }
            
            _LeaderboardTemplatedListBox = TemplateListBox as LeaderboardTemplatedListBox;
            if (_LeaderboardTemplatedListBox!=null)
            {
                _LeaderboardTemplatedListBox.ScrollValueChanged += 
                    new EventHandler<RoutedPropertyChangedEventArgs<double>>(_LeaderboardTemplatedListBox_ScrollValueChanged);
            }

            SetPinnedItemContent();
        }

        /// <summary>
        /// Re-runs the state logic once the pinned item has loaded, so the clip is recomputed from
        /// the inner list's current ActualWidth and ActualHeight.
        /// </summary>
        private void _PinnedItem_Loaded(object sender, RoutedEventArgs e)
        {
            OnUpdataState();
        }

        void _LeaderboardTemplatedListBox_ScrollValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Scroll tracking applies only when a score exists, the self row lies past the first
            // rows (an unknown index of -1 also returns here), its vertical offset is positive,
            // and the row has been loaded.
            if (_MyScore == null)
            {
                return;
            }

            if (_SelfIndex <= MaxIndexInViewport)
            {
                return;
            }

            if (_LeaderboardTemplatedListBox._SelfVerticalOffset <= 0)
            {
                return;
            }

            if (!_LeaderboardTemplatedListBox._SelfLoaded)
            {
                return;
            }

            double scValue = e.NewValue;
            // From Default the only move is to Down, once the scroll value reaches the self row's
            // offset minus the viewport height: offset 1000 with viewport 400 switches at 600.
            if (this.State == LeaderboardListBoxState.Default)
            {
                if (scValue >= (_LeaderboardTemplatedListBox._SelfVerticalOffset - _LeaderboardTemplatedListBox.ViewportHeight))
                {
                    State = LeaderboardListBoxState.Down;
                }
            }
            else
            {
                // With the same numbers, a scroll value of 1000 or more gives Up, 600 or less
                // gives Down, and anything between gives RaiseOrDrop.
                var selfUp = _LeaderboardTemplatedListBox._SelfVerticalOffset;
                var selfDown = _LeaderboardTemplatedListBox._SelfVerticalOffset -
                    _LeaderboardTemplatedListBox.ViewportHeight;

                if (scValue >= selfUp)
                {
                    State = LeaderboardListBoxState.Up;
                }
                else if (scValue <= selfDown)
                {
                    State = LeaderboardListBoxState.Down;
                }
                else
                {
                    State = LeaderboardListBoxState.RaiseOrDrop;
                }
            }
        }
    }
}
