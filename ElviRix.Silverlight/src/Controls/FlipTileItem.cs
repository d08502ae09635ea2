/*
 * Shows a tile with two image faces that can be flipped between, each image sitting inside its own
 * Border wrapper from the control template. A State dependency property holds which face is
 * showing, and each change to it moves the control to the visual state with the same name, so the
 * template's state names must match the enum member names. The Set/Get Front and Reverse methods
 * map a logical side onto the physical parts: the front is the Fore image while Expanded and the
 * Back image while Flipped. Wrapper backgrounds are kept in fields as well as on the Borders, so a
 * background set before the template is applied is copied over in OnApplyTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// Declares the parts and states the template is expected to supply; every GetTemplateChild
    /// lookup below copes with any of the four parts being absent.
    /// </summary>
    [TemplateVisualState(Name = Expanded, GroupName = StateGroup)]
    [TemplatePart(Name = PART_ForeImage, Type = typeof(Image))]
    [TemplatePart(Name = PART_ForeImageWrapper, Type = typeof(Border))]
    [TemplateVisualState(Name = Flipped, GroupName = StateGroup)]
    [TemplatePart(Name = PART_BackImageWrapper, Type = typeof(Border))]
    [TemplatePart(Name = PART_BackImage, Type = typeof(Image))]
    public class FlipTileItem : Control
    {
        /// <summary>
        /// The state names equal the FlipTileItemState member names because OnUpdateVisual passes
        /// State.ToString() to GoToState; renaming either side breaks the visual switch.
        /// </summary>
        private const string StateGroup = "FlipTileItemState";

        private const string Expanded = "Expanded";
        private const string Flipped = "Flipped";

        private const string PART_BackImage = "PART_BackImage";
        private const string PART_ForeImage = "PART_ForeImage";
        private const string PART_ForeImageWrapper = "PART_ForeImageWrapper";
        private const string PART_BackImageWrapper = "PART_BackImageWrapper";

        internal int _FlippingCounter = 0;
        public FlipTileItem()
        {
            // Points the framework at the default style registered for FlipTileItem, whose
            // template is expected to hold the PART_ elements named above.
            DefaultStyleKey = typeof(FlipTileItem);

            SizeChanged += new SizeChangedEventHandler(FlipTileItem_SizeChanged);
        }

        /// <summary>
        /// Clip when size has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FlipTileItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Rebuilds the clip on every resize so it tracks the new ActualWidth and ActualHeight;
            // anything drawn outside the control's own rectangle is cut off.
            Clip = new RectangleGeometry
            {
                Rect = new Rect(0, 0, ActualWidth, ActualHeight)
            };
        }


        #region Properties

        #region ImageStretch

        // Using a DependencyProperty
        public static readonly DependencyProperty ImageStretchProperty =
            DependencyProperty.Register(
                "ImageStretch", 
                typeof(Stretch), 
                typeof(FlipTileItem), 
                new PropertyMetadata(Stretch.UniformToFill));

        /// <summary>
        /// Exposed for the template to bind to; defaults to UniformToFill, and nothing in this
        /// class reads it.
        /// </summary>
        public Stretch ImageStretch 
        {
            get
            {
                return (Stretch)GetValue(ImageStretchProperty);
            }
            set 
            { 
                SetValue(ImageStretchProperty, value);
            }
        }

        #endregion

        #region ForeImage

        public static readonly DependencyProperty ForeImageProperty =
            DependencyProperty.Register(
                "ForeImage", typeof(ImageSource), 
                typeof(FlipTileItem), new PropertyMetadata(null));

        /// <summary>
        /// Image for the Expanded face; IsActive reads it, and the Front/Reverse accessors treat it
        /// as front or reverse depending on State.
        /// </summary>
        public ImageSource ForeImage
        {
            get
            {
                return (ImageSource)GetValue(ForeImageProperty);
            }
            set
            {
                SetValue(ForeImageProperty, value);
            }
        }

        #endregion

        #region BackImage

        public static readonly DependencyProperty BackImageProperty =
            DependencyProperty.Register(
                "BackImage", 
                typeof(ImageSource), 
                typeof(FlipTileItem), 
                new PropertyMetadata(null));

        /// <summary>
        /// Image for the Flipped face, the counterpart of ForeImage in every State-based mapping
        /// below.
        /// </summary>
        public ImageSource BackImage
        {
            get
            {
                return (ImageSource)GetValue(BackImageProperty);
            }
            set
            {
                SetValue(BackImageProperty, value);
            }
        }

        #endregion

        #region State

        /// <summary>
        /// Registered privately, so only this class can set it; the default is Expanded. The change
        /// callback fires only when the value actually changes, so the default by itself never
        /// triggers a GoToState call.
        /// </summary>
        private static readonly DependencyProperty StateProperty =
            DependencyProperty.Register(
                "State", 
                typeof(FlipTileItemState),
                typeof(FlipTileItem),
                new PropertyMetadata(FlipTileItemState.Expanded, StatePropertyChanged));

        internal FlipTileItemState State
        {
            get
            {
                return (FlipTileItemState)GetValue(StateProperty);
            }
            set
            {
                SetValue(StateProperty, value);
            }
        }

        /// <summary>
        /// Forwards each change to the instance so the visual state follows the new value.
        /// </summary>
        private static void StatePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FlipTileItem flipTileItem = o as FlipTileItem;
            if (flipTileItem != null)
            {
                flipTileItem.OnUpdateVisual();
            }
        }

        #endregion

        #region IsActive

        /// <summary>
        /// True when the face currently showing has an image: ForeImage while Expanded, BackImage
        /// while Flipped. Any other State value counts as inactive.
        /// </summary>
        public bool IsActive
        {
            get
            {
                bool active = false;
                switch (State)
                {
                    case FlipTileItemState.Expanded:
                        if (ForeImage != null) {
                            active = true;
                        }
                        break;
                    case FlipTileItemState.Flipped:
                        if (BackImage != null) {
                            active = true;
                        }
                        break;
                    default:
                        active = false;
                        break;
                }

                return active;
            }
        }

        #endregion

        #region IsSpliced

        /// <summary>
        /// True only when both template images exist, State is Expanded and the fore image has an
        /// explicit Width. Example: while Flipped, SetReverseImageMarginAndSize with size 100x50
        /// sets that Width; after Flip returns to Expanded this reads true until
        /// RestoreReverseImage puts Width back to NaN.
        /// </summary>
        internal bool IsSpliced
        {
            get
            {
                if (_BackImage == null || _ForeImage == null)
                {
                    return false;
                }

                if (State == FlipTileItemState.Expanded)
                {
                    if (!double.IsNaN(_ForeImage.Width))
                    {
                        return true;
                    }
                    return false;
                }

                return false;
            }
        }

        #endregion

        internal int X { get; set; }

        internal int Y { get; set; }

        #endregion

        #region Template

        /// <summary>
        /// Re-fetches the parts each time a template is applied; a missing or wrongly typed part
        /// becomes null, and every later use checks for that. SetInitialBackground then applies
        /// backgrounds that were set before the template existed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _BackImage = GetTemplateChild(PART_BackImage) as Image;
            _BackImageWrapper = GetTemplateChild(PART_BackImageWrapper) as Border;

            _ForeImage = GetTemplateChild(PART_ForeImage) as Image;
            _ForeImageWrapper = GetTemplateChild(PART_ForeImageWrapper) as Border;

            SetInitialBackground();
        }

        Brush _ForeWrapperBackground;
        Brush _BackWrapperBackground;
        /// <summary>
        /// Cached brushes that are still null are assigned as well, so a wrapper starts with no
        /// background unless one was set earlier through the Set*Background methods.
        /// </summary>
        private void SetInitialBackground()
        {
            if (_ForeImageWrapper != null)
            {
                _ForeImageWrapper.Background = _ForeWrapperBackground;
            }

            if (_BackImageWrapper != null)
            {
                _BackImageWrapper.Background = _BackWrapperBackground;
            }
        }

        #endregion

        #region Implementation

        Border _BackImageWrapper;
        Image _BackImage;

        Border _ForeImageWrapper;
        Image _ForeImage;

        /// <summary>
        /// useTransitions is true, so any transitions the template defines between the two states
        /// play when State changes.
        /// </summary>
        private void OnUpdateVisual()
        {
            // Go to correct state based on if Widget can be flipped
            VisualStateManager.GoToState(this, State.ToString(), true);
        }

        /// <summary>
        /// Toggles State between Expanded and Flipped, and StatePropertyChanged then drives the
        /// visual state. Any other State value is left unchanged.
        /// </summary>
        public void Flip()
        {
            switch (State)
            {
                case FlipTileItemState.Expanded:
                    SetValue(StateProperty, FlipTileItemState.Flipped);
                    break;
                case FlipTileItemState.Flipped:
                    SetValue(StateProperty, FlipTileItemState.Expanded);
                    break;
            }
        }

        /// <summary>
        /// Sets the image of whichever face is currently showing: Expanded writes ForeImage and
        /// Flipped writes BackImage, so callers can work with "front" without tracking State.
        /// </summary>
        public void SetFrontImage(ImageSource source)
        {
            switch (State)
            {
                case FlipTileItemState.Expanded:
                    SetValue(ForeImageProperty, source);
                    break;
                case FlipTileItemState.Flipped:
                    SetValue(BackImageProperty, source);
                    break;
            }
        }

        /// <summary>
        /// Uses the same mapping as SetFrontImage for the wrapper background. The brush is cached
        /// even when the Border does not exist yet, so SetInitialBackground can apply it once the
        /// template loads.
        /// </summary>
        internal void SetFrontBackground(Brush background)
        {
            switch (State)
            {
                case FlipTileItemState.Expanded:
                    _ForeWrapperBackground = background;
                    if (_ForeImageWrapper != null)
                    {
                        _ForeImageWrapper.Background = background;
                    }
                    break;
                case FlipTileItemState.Flipped:
                    _BackWrapperBackground = background;
                    if (_BackImageWrapper != null)
                    {
                        _BackImageWrapper.Background = background;
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirror of SetFrontImage for the hidden face; for example, while Expanded it writes
        /// BackImage.
        /// </summary>
        public void SetReverseImage(ImageSource source)
        {
            switch (State)
            {
                case FlipTileItemState.Expanded:
                    SetValue(BackImageProperty, source);
                    break;
                case FlipTileItemState.Flipped:
                    SetValue(ForeImageProperty, source);
                    break;
            }
        }

        /// <summary>
        /// Mirror of SetFrontBackground for the hidden face's wrapper, caching the brush in the
        /// same way.
        /// </summary>
        internal void SetReverseBackground(Brush background)
        {
            switch (State)
            {
                case FlipTileItemState.Expanded:
                    _BackWrapperBackground = background;
                    if (_BackImageWrapper != null)
                    {
                        _BackImageWrapper.Background = background;
                    }
                    break;
                case FlipTileItemState.Flipped:
                    _ForeWrapperBackground = background;
                    if (_ForeImageWrapper != null)
                    {
                        _ForeImageWrapper.Background = background;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns null for a State value other than Expanded or Flipped.
        /// </summary>
        public ImageSource GetFrontImage()
        {
            switch (State)
            {
                case FlipTileItemState.Expanded:
                    return (ImageSource)GetValue(ForeImageProperty);
                case FlipTileItemState.Flipped:
                    return (ImageSource)GetValue(BackImageProperty);
            }
            return null;
        }

        /// <summary>
        /// Reads the Border itself rather than the cached field, so it returns null before the
        /// template is applied even if SetFrontBackground has already stored a brush.
        /// </summary>
        internal Brush GetFrontWrapperBackground()
        {
            switch (State)
            {
                case FlipTileItemState.Expanded:
                    if (_ForeImageWrapper != null)
                    {
                        return _ForeImageWrapper.Background;
                    }
                    return null;
                case FlipTileItemState.Flipped:
                    if (_BackImageWrapper != null)
                    {
                        return _BackImageWrapper.Background;
                    }
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Reads BackImage while Expanded and ForeImage while Flipped, the same mapping
        /// SetReverseImage writes through.
        /// </summary>
        public ImageSource GetReverseImage()
        {
            switch (State)
            {
                case FlipTileItemState.Expanded:
                    return (ImageSource)GetValue(BackImageProperty);
                case FlipTileItemState.Flipped:
                    return (ImageSource)GetValue(ForeImageProperty);
            }

            return null;
        }

        /// <summary>
        /// Like GetFrontWrapperBackground, it reads the live Border and returns null before the
        /// template is applied.
        /// </summary>
        internal Brush GetReverseWrapperBackground()
        {
            switch (State)
            {
                case FlipTileItemState.Expanded:
                    if (_BackImageWrapper != null)
                    {
                        return _BackImageWrapper.Background;
                    }
                    return null;
                case FlipTileItemState.Flipped:
                    if (_ForeImageWrapper != null)
                    {
                        return _ForeImageWrapper.Background;
                    }
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Acts only while Flipped, when the fore image is the reverse face, and only if both
        /// images exist; while Expanded the call does nothing.
        /// </summary>
        internal void SetReverseImageMarginAndSize(Thickness margin, Size size)
        {
            //when spliced, it will settle the margin and size
            if (_BackImage == null || _ForeImage == null)
            {
                return;
            }

            if (State == FlipTileItemState.Flipped)
            {
                _ForeImage.Width = size.Width;
                _ForeImage.Height = size.Height;
                _ForeImage.Margin = margin;
            }
        }

        /// <summary>
        /// Zero margin with NaN width and height returns the fore image to automatic sizing, so
        /// IsSpliced reads false again. Like the setter, it only acts while Flipped.
        /// </summary>
        internal void RestoreReverseImage()
        {
            if (State == FlipTileItemState.Flipped)
            {
                SetReverseImageMarginAndSize(new Thickness(0), new Size(double.NaN, double.NaN));
            }
        }

        #endregion

    }
}
