/*
 * Defines tile controls whose templates show a title, an image and a message, with message margin,
 * font size, weight and colour as styleable dependency properties. After the template is applied,
 * each tile looks up named storyboards in the resources of its RootGrid template part and keeps
 * them, and public methods start them on request. DoubleSourceStaticTile adds a second image and a
 * second storyboard. Its constructor runs after the base one, so its own default style key
 * replaces the base tile's key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ElviRix.Silverlight.Controls
{
    public class StaticTile : ContentControl
    {
        public StaticTile()
        {
            this.DefaultStyleKey = typeof(StaticTile);
        }
        public String Title
        {
            get { return (String)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(String), typeof(StaticTile), new PropertyMetadata(String.Empty));

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(StaticTile), new PropertyMetadata(null));

        public String Message
        {
            get { return (String)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(String), typeof(StaticTile), new PropertyMetadata(String.Empty));

        public Thickness MessageMargin
        {
            get { return (Thickness)GetValue(MessageMarginProperty); }
            set { SetValue(MessageMarginProperty, value); }
        }

        /// <summary>
        /// Default message margin is 12 on the left and right, 6 on top and 0 at the bottom.
        /// </summary>
        public static readonly DependencyProperty MessageMarginProperty =
            DependencyProperty.Register("MessageMargin", typeof(Thickness), typeof(StaticTile), new PropertyMetadata(new Thickness(12, 6, 12, 0)));


        public double MessageFontSize
        {
            get { return (double)GetValue(MessageFontSizeProperty); }
            set { SetValue(MessageFontSizeProperty, value); }
        }

        /// <summary>
        /// The default is cast to double because a dependency property's metadata default must
        /// match the registered type exactly, and a plain int 11 would not.
        /// </summary>
        public static readonly DependencyProperty MessageFontSizeProperty =
            DependencyProperty.Register("MessageFontSize", typeof(double), typeof(StaticTile), new PropertyMetadata((double)11));

        public FontWeight MessageFontWeight
        {
            get { return (FontWeight)GetValue(MessageFontWeightProperty); }
            set { SetValue(MessageFontWeightProperty, value); }
        }

        public static readonly DependencyProperty MessageFontWeightProperty =
            DependencyProperty.Register("MessageFontWeight", typeof(FontWeight), typeof(StaticTile), new PropertyMetadata(FontWeights.Bold));

        public Brush MessageForeground
        {
            get { return (Brush)GetValue(MessageForegroundProperty); }
            set { SetValue(MessageForegroundProperty, value); }
        }
        /// <summary>
        /// This one default brush instance lives in the metadata and is therefore shared by every
        /// tile that does not set its own foreground.
        /// </summary>
        public static readonly DependencyProperty MessageForegroundProperty =
            DependencyProperty.Register("MessageForeground", typeof(Brush), typeof(StaticTile), new PropertyMetadata(new SolidColorBrush(Colors.White)));

        private Storyboard _Animation;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain a Grid named RootGrid, because its Resources is read
            // without a null check. A missing Storyboard1 just leaves _Animation null.
            var _rootGrid = GetTemplateChild("RootGrid") as Grid;
            _Animation = _rootGrid.Resources["Storyboard1"] as Storyboard;
        }

        /// <summary>
        /// Starts the storyboard with this control and its template, so the storyboard's target
        /// names are resolved inside the applied template. It does nothing before OnApplyTemplate
        /// or when no storyboard was found.
        /// </summary>
        public void BeginAnimation()
        {
            if (_Animation != null)
            {
                _Animation.Begin(this, this.Template);
            }
        }
    }

    public class DoubleSourceStaticTile : StaticTile
    {
        public DoubleSourceStaticTile()
        {
            this.DefaultStyleKey = typeof(DoubleSourceStaticTile);
        }
        public ImageSource SecondSource
        {
            get { return (ImageSource)GetValue(SecondSourceProperty); }
            set { SetValue(SecondSourceProperty, value); }
        }

        public static readonly DependencyProperty SecondSourceProperty =
            DependencyProperty.Register("SecondSource", typeof(ImageSource), typeof(DoubleSourceStaticTile), new PropertyMetadata(null));

        private Storyboard _Animation1;
        private Storyboard _Animation2;
        /// <summary>
        /// The base call also stores Storyboard1 in the base tile's private field. This override
        /// keeps its own references to both storyboards, so BeginAnimation1 and the inherited
        /// BeginAnimation play the same storyboard.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var _rootGrid = GetTemplateChild("RootGrid") as Grid;
            _Animation1 = _rootGrid.Resources["Storyboard1"] as Storyboard;
            _Animation2 = _rootGrid.Resources["Storyboard2"] as Storyboard;
        }

        public void BeginAnimation1()
        {
            if (_Animation1 != null)
            {
                _Animation1.Begin(this, this.Template);
            }
        }
        /// <summary>
        /// Like BeginAnimation1, it is a no-op until the template supplies Storyboard2.
        /// </summary>
        public void BeginAnimation2()
        {
            if (_Animation2 != null)
            {
                _Animation2.Begin(this, this.Template);
            }
        }
    }
}
