/*
 * Shows an image with a fallback: while a new Source is loading, or after it fails to load, a
 * placeholder image (when DefaultSource is set) or a background border is shown instead.
 * OnApplyTemplate fetches three named template parts: an Image, a Border and a second Image. The
 * property-changed callbacks and the two image events then only switch the Visibility of those
 * parts. A change of Source or DefaultSource shows the placeholder or the border, ImageOpened
 * later shows the loaded image and hides the placeholder, and ImageFailed collapses the image
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;


namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// this is a custom control based on Image Control.
    /// 
    /// You can use it like Image, but you can also assign a DefaultSource,
    /// which is shown as placeholder while the Source is not available.
    /// </summary>
    public class WrappedImage : Control
    {
        /// <summary>
        /// Read only when an image opens: true keeps the background border visible behind the
        /// loaded image, and false (the default) collapses it.
        /// </summary>
        public static readonly DependencyProperty BackgroundVisibleProperty =
            DependencyProperty.Register(
            "BackgroundVisible", typeof(bool),
            typeof(WrappedImage),
            new PropertyMetadata(false));

        /// <summary>
        /// Only a change to a non-null value reaches the placeholder switch; setting Source to null
        /// leaves the parts as they are.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(
            "Source", typeof(ImageSource),
            typeof(WrappedImage),
            new PropertyMetadata(null, OnSourceChanged));

        /// <summary>
        /// Any change, including one to null, re-runs the placeholder choice, so clearing
        /// DefaultSource falls back to the background border.
        /// </summary>
        public static readonly DependencyProperty DefaultSourceProperty =
            DependencyProperty.Register(
            "DefaultSource", typeof(ImageSource),
            typeof(WrappedImage),
            new PropertyMetadata(null, OnDefaultSourceChanged));

        /// <summary>
        /// Has no default in its metadata and no callback; this class only stores and returns the
        /// value.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register(
            "Stretch", typeof(Stretch),
            typeof(WrappedImage),
            new PropertyMetadata((PropertyChangedCallback)null));

        public WrappedImage()
        {
            // Makes the control pick up the implicit style keyed by this type, which supplies the
            // template holding the named parts.
            this.DefaultStyleKey = typeof(WrappedImage);
        }

        /// <summary>
        /// Template parts stay null until OnApplyTemplate runs, which is why the instance
        /// OnSourceChanged checks all three before touching them.
        /// </summary>
        private Image _Image;
        private Border _Background;
        private Image _DefaultImage;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Part names must match the template exactly, including "_DefualtImage". The
            // ImageFailed subscription two lines down needs _Image to have been found.
            _Image = GetTemplateChild("_Image") as Image;
            Images.AddImageOpenedHandler(_Image, new EventHandler<RoutedEventArgs>(_Image_ImageOpened));
            _Image.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(_Image_ImageFailed);
            _Background = GetTemplateChild("_Background") as Border;
            _DefaultImage = GetTemplateChild("_DefualtImage") as Image;
        }

        /// <summary>
        /// Hides the failed image and shows the placeholder if one is set, otherwise the border,
        /// the same choice OnSourceChanged makes.
        /// </summary>
        void _Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            _Image.Visibility = Visibility.Collapsed;

            if (this.DefaultSource != null)
            {
                _Background.Visibility = Visibility.Collapsed;
                _DefaultImage.Visibility = Visibility.Visible;
            }
            else
            {
                _Background.Visibility = Visibility.Visible;
                _DefaultImage.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The sender is the image that finished loading. It is made visible over the placeholder,
        /// and the border follows BackgroundVisible.
        /// </summary>
        void _Image_ImageOpened(object sender, RoutedEventArgs e)
        {
            (sender as Image).Visibility = Visibility.Visible;
            _DefaultImage.Visibility = Visibility.Collapsed;
             
            if (BackgroundVisible)
            {
                _Background.Visibility = Visibility.Visible;
            }
            else
            {
                _Background.Visibility = Visibility.Collapsed;
            }
        }

        public bool BackgroundVisible
        {
            set
            {
                SetValue(BackgroundVisibleProperty, value);
            }
            get
            {
                return (bool)GetValue(BackgroundVisibleProperty);
            }
        }

        public ImageSource Source
        {
            get
            {
                return (ImageSource)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        /// <summary>
        /// The static callback forwards to the instance method only for a WrappedImage whose new
        /// Source is non-null.
        /// </summary>
        private static void OnSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var sender = o as WrappedImage;
            if (sender != null && sender.Source != null)
            {
                sender.OnSourceChanged();
            }
        }

        public ImageSource DefaultSource
        {
            get
            {
                return (ImageSource)GetValue(DefaultSourceProperty);
            }
            set
            {
                SetValue(DefaultSourceProperty, value);
            }
        }

        private static void OnDefaultSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var sender = o as WrappedImage;
            if (sender != null)
            {
                sender.OnSourceChanged();
            }
        }

        /// <summary>
        /// Runs from both property callbacks. It can run before the template is applied, and in
        /// that case it returns without effect. It does not change _Image's Visibility; the image
        /// events handle that.
        /// </summary>
        private void OnSourceChanged()
        {
            if (_Background == null || _DefaultImage == null || _Image == null)
            {
                return;
            }

            if (DefaultSource != null)
            {
                _Background.Visibility = Visibility.Collapsed;
                _DefaultImage.Visibility = Visibility.Visible;
            }
            else
            {
                _Background.Visibility = Visibility.Visible;
                _DefaultImage.Visibility = Visibility.Collapsed;
            }
        }

        public Stretch Stretch 
        {
            set
            {
                SetValue(StretchProperty, value);
            }
            get
            {
                return (Stretch)GetValue(StretchProperty);
            }
        }
    }
}
