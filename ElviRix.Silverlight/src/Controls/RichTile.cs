/*
 * A tile control that cycles through four visual states (Expanded, SemiExpanded, Collapsed and
 * Flipped) each time RichTileService picks it on its timer. Which moves are open depends on the
 * tile's content: any back title, message or image allows flipping, and a SemiImage allows
 * collapsing. The property-changed callbacks keep those two flags current and pull the tile back
 * to Expanded when its current state loses its content. Every State change goes through
 * OnUpdateVisual to the VisualStateManager. Loading a tile registers it with the service, and
 * unloading removes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// OnApplyTemplate looks this part up by name; when the template has no Grid under this name,
    /// container sizing is skipped.
    /// </summary>
    [TemplatePart(Name=Container, Type = typeof(Grid))]

    [TemplateVisualState(Name=Expanded, GroupName=StateGroup)]
    [TemplateVisualState(Name=SemiExpanded, GroupName=StateGroup)]
    [TemplateVisualState(Name=Collapsed, GroupName=StateGroup)]
    [TemplateVisualState(Name=Flipped, GroupName=StateGroup)]
    public class RichTile : Control
    {
        #region Private Constants

        private const string StateGroup     = "RichTileState";
        private const string Expanded       = "Expanded";
        private const string SemiExpanded   = "SemiExpanded";
        private const string Collapsed      = "Collapsed";
        private const string Flipped        = "Flipped";
        private const string Container      = "PART_Container";

        #endregion

        #region Private Fileds

        private Grid                    _Container;
        /// <summary>
        /// RichTileService sets this to its waiting step count when the tile changes state and
        /// decrements it on each tick; it only matters while the tile sits in the service's waiting
        /// pool.
        /// </summary>
        internal int                    _WaittingCounter;
        /// <summary>
        /// True when any back title, message or image is set, as kept by OnBackInfoChanged. Both
        /// flags start false, so a tile with no back content and no SemiImage stays Expanded
        /// whenever the service picks it.
        /// </summary>
        private bool                    _CanFlip;
        /// <summary>
        /// True only while SemiImage is non-null; SemiImagePropertyChanged keeps it current.
        /// </summary>
        private bool                    _CanCollapse;
        /// <summary>
        /// ChangeState uses this for an even choice between collapsing and flipping when both are
        /// possible.
        /// </summary>
        private Random                  _ProbabilisticSelector = new Random();

        #endregion

        #region Public Properties
        #region ForeTitle
        /// <summary>
        /// Identifies the ForeTitle dependency property.
        /// </summary>
        public static readonly DependencyProperty ForeTitleProperty =
            DependencyProperty.Register("ForeTitle", typeof(string), typeof(RichTile), new PropertyMetadata(string.Empty));

        public string ForeTitle
        {
            get { return (string)GetValue(ForeTitleProperty); }
            set { SetValue(ForeTitleProperty, value); }
        }
        #endregion
        #region ForeMessage
        /// <summary>
        /// Identifies the ForeMessage dependency property.
        /// </summary>
        public static readonly DependencyProperty ForeMessageProperty =
            DependencyProperty.Register("ForeMessage", typeof(string), typeof(RichTile), new PropertyMetadata(string.Empty));

        public string ForeMessage
        {
            get { return (string)GetValue(ForeMessageProperty); }
            set { SetValue(ForeMessageProperty, value); }
        }
        #endregion
        #region ForeImage
        /// <summary>
        /// Identifies the ForeImage dependency property.
        /// </summary>
        public static readonly DependencyProperty ForeImageProperty =
            DependencyProperty.Register("ForeImage", typeof(ImageSource), typeof(RichTile), new PropertyMetadata(null));

        public ImageSource ForeImage
        {
            get { return (ImageSource)GetValue(ForeImageProperty); }
            set { SetValue(ForeImageProperty, value); }
        }
        #endregion
        #region BackTitle
        /// <summary>
        /// Identifies the BackTitle dependency property.
        /// </summary>
        public static readonly DependencyProperty BackTitleProperty =
            DependencyProperty.Register("BackTitle", typeof(string), typeof(RichTile), new PropertyMetadata(string.Empty, BackTitlePropertyChanged));

        public string BackTitle
        {
            get { return (string)GetValue(BackTitleProperty); }
            set { SetValue(BackTitleProperty, value); }
        }
        /// <summary>
        /// All three back properties share this path, so the flip flag is recomputed from the whole
        /// set whenever any one of them changes.
        /// </summary>
        private static void BackTitlePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RichTile control = o as RichTile;

            if (control != null)
            {
                control.OnBackInfoChanged();
            }
        }
        #endregion
        #region BackMessage
        /// <summary>
        /// Identifies the BackMessage dependency property.
        /// </summary>
        public static readonly DependencyProperty BackMessageProperty =
            DependencyProperty.Register("BackMessage", typeof(string), typeof(RichTile), new PropertyMetadata(string.Empty, BackMessagePropertyChanged));

        public string BackMessage
        {
            get { return (string)GetValue(BackMessageProperty); }
            set { SetValue(BackMessageProperty, value); }
        }
        private static void BackMessagePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RichTile control = o as RichTile;

            if (control != null)
            {
                control.OnBackInfoChanged();
            }
        }
        #endregion
        #region BackImage
        /// <summary>
        /// Identifies the BackImage dependency property.
        /// </summary>
        public static readonly DependencyProperty BackImageProperty =
            DependencyProperty.Register("BackImage", typeof(ImageSource), typeof(RichTile), new PropertyMetadata(null, BackImagePropertyChanged));

        public ImageSource BackImage
        {
            get { return (ImageSource)GetValue(BackImageProperty); }
            set { SetValue(BackImageProperty, value); }
        }
        private static void BackImagePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RichTile control = o as RichTile;

            if (control != null)
            {
                control.OnBackInfoChanged();
            }
        }
        #endregion
        #region SemiImage
        /// <summary>
        /// Identifies the SemiImage dependency property.
        /// </summary>
        public static readonly DependencyProperty SemiImageProperty =
            DependencyProperty.Register("SemiImage", typeof(ImageSource), typeof(RichTile), new PropertyMetadata(null, SemiImagePropertyChanged));

        public ImageSource SemiImage
        {
            get { return (ImageSource)GetValue(SemiImageProperty); }
            set { SetValue(SemiImageProperty, value); }
        }
        /// <summary>
        /// Clearing SemiImage disables collapsing. When the tile is in SemiExpanded or Collapsed,
        /// it is also reset to Expanded, which runs the visual transition through
        /// StatePropertyChanged.
        /// </summary>
        private static void SemiImagePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RichTile control = o as RichTile;

            if (control != null)
            {
                if (control.SemiImage != null)
                {
                    control._CanCollapse = true;
                }
                else
                {
                    control._CanCollapse = false;
                    
                    if ((control.State == RichTileState.Collapsed) || (control.State == RichTileState.SemiExpanded))
                    {
                        control.State = RichTileState.Expanded;
                    }

                }
            }
        }
        #endregion
        #region IsFrozen
        /// <summary>
        /// Identifies the IsFrozen dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFrozenProperty =
            DependencyProperty.Register("IsFrozen", typeof(bool), typeof(RichTile), new PropertyMetadata(false, IsFrozenPropertyChanged));

        public bool IsFrozen
        {
            get { return (bool)GetValue(IsFrozenProperty); }
            set { SetValue(IsFrozenProperty, value); }
        }
        /// <summary>
        /// Setting IsFrozen, whether directly or through RichTileService.FreezeRichTile or
        /// FreezeGroup, moves the tile between the service's pools; the callback fires only on an
        /// actual change, so setting the same value twice does nothing more.
        /// </summary>
        private static void IsFrozenPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RichTile control = o as RichTile;

            if (control != null)
            {
                if (control.IsFrozen)
                {
                    RichTileService.Freeze(control);
                }
                else
                {
                    RichTileService.Unfreeze(control);
                }
            }
        }
        #endregion

        #region GroupTag
        /// <summary>
        /// Identifies the GroupTag dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupTagProperty =
            DependencyProperty.Register("GroupTag", typeof(string), typeof(RichTile), new PropertyMetadata(string.Empty));

        public string GroupTag
        {
            get { return (string)GetValue(GroupTagProperty); }
            set { SetValue(GroupTagProperty, value); }
        }
        #endregion

        #region UnmanagedPublicProperties
        #region State
        /// <summary>
        /// Private, so State changes only through ChangeState and the content callbacks. Its
        /// default value, Expanded, raises no callback, which is why OnApplyTemplate calls
        /// OnUpdateVisual itself.
        /// </summary>
        private static readonly DependencyProperty StateProperty =
            DependencyProperty.Register("State", typeof(RichTileState), typeof(RichTile), new PropertyMetadata(RichTileState.Expanded, StatePropertyChanged));

        private RichTileState State
        {
            get { return (RichTileState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }
        private static void StatePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            RichTile control = o as RichTile;

            if (control != null)
            {
                control.OnUpdateVisual();
            }
        }
        private void OnUpdateVisual()
        {
            // Transitions are animated because useTransitions is true. The state name comes from
            // the enum; for example, RichTileState.SemiExpanded goes to the visual state
            // "SemiExpanded".
            VisualStateManager.GoToState(this, this.State.ToString(), true);
        }
        #endregion
        #endregion
        #endregion

        public RichTile()
        {
            // Points the control at its default style, so the themed template, which supplies
            // PART_Container and the visual states, is applied.
            this.DefaultStyleKey = typeof(RichTile);
            this.SizeChanged+=new SizeChangedEventHandler(RichTile_SizeChanged);
            // Loaded and Unloaded can fire more than once for a control that is re-added to the
            // tree; the service's pool helpers ignore duplicates, so the tile is still listed only
            // once.
            this.Loaded += new RoutedEventHandler(RichTile_Loaded);
            this.Unloaded +=new RoutedEventHandler(RichTile_Unloaded);
        }

        private void RichTile_Unloaded(object sender, RoutedEventArgs e)
        {
            RichTileService.Finalize(this);
        }

        private void RichTile_Loaded(object sender, RoutedEventArgs e)
        {
            RichTileService.Initialize(this);
        }

        private void RichTile_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnSetContainerSize();
        }

        private void OnBackInfoChanged()
        {
            // Any one of the three back values is enough to allow flipping; for example, with only
            // BackImage set, _CanFlip is true. With all three empty, a Flipped tile returns to
            // Expanded.
            if (string.IsNullOrEmpty(this.BackMessage) && string.IsNullOrEmpty(this.BackTitle) && this.BackImage == null)
            {
                this._CanFlip = false;
                if (this.State == RichTileState.Flipped)
                {
                    this.State = RichTileState.Expanded;
                }
            }
            else
            {
                this._CanFlip = true;
            }

        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as cast yields null when the part is missing or is not a Grid;
            // OnSetContainerSize checks for that.
            this._Container = this.GetTemplateChild(Container) as Grid;
            // SizeChanged may already have fired while _Container was still null, so the container
            // is sized here too, and the initial visual state is entered now that the template
            // exists.
            OnSetContainerSize();
            this.OnUpdateVisual();
        }

        private void OnSetContainerSize()
        {
            // Height is NaN unless it was set explicitly, so an auto-sized tile leaves the
            // container alone. With Height 173 the container becomes 346, twice the tile's height.
            if (this._Container != null && !double.IsNaN(this.Height))
            {
                this._Container.Height = this.Height * 2;
            }
        }

        /// <summary>
        /// RichTileService calls this when it picks the tile. From Expanded, the tile moves to
        /// SemiExpanded if only collapsing is possible, to Flipped if only flipping is, to either
        /// at random if both are, and stays put if neither is. The other states step back toward
        /// Expanded by way of Collapsed. A collapse-only tile picked three times goes Expanded,
        /// SemiExpanded, Collapsed, Expanded.
        /// </summary>
        internal void ChangeState()
        {
            switch (State)
            {
                case RichTileState.Expanded:

                    if (_CanCollapse && !_CanFlip)
                    {
                        State = RichTileState.SemiExpanded;
                        break;
                    }
                    else if (!_CanCollapse && _CanFlip)
                    {
                        State = RichTileState.Flipped;
                        break;
                    }
                    else if (_CanCollapse && _CanFlip)
                    {
                        // Next(2) returns 0 or 1 with equal odds.
                        if (_ProbabilisticSelector.Next(2) == 0)
                        {
                            State = RichTileState.SemiExpanded;
                        }
                        else
                        {
                            State = RichTileState.Flipped;
                        }
                    }
                    break;
                // SemiExpanded always continues to Collapsed on the next pick without rechecking
                // _CanCollapse; clearing SemiImage resets the state through its own callback
                // instead.
                case RichTileState.SemiExpanded:
                    State = RichTileState.Collapsed;
                    break;
                case RichTileState.Collapsed:
                    State = RichTileState.Expanded;
                    break;
                case RichTileState.Flipped:
                    State = RichTileState.Expanded;
                    break;
            }
        }
    }
}
