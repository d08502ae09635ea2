/*
 * Shows an icon on a button through an ImageBrush from the control template named
 * "OpacityImageBrush", with the image taken from the IconUri dependency property. The IconUri
 * change callback pushes each new image into that brush. OnApplyTemplate finds the brush and then
 * either applies the existing IconUri or assigns a packaged default image, which reaches the brush
 * through the same callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace ElviRix.Silverlight.Controls
{
    public class ApplicationBarIconButton : Button
    {
        public ApplicationBarIconButton()
        {
            // The default style keyed on this type supplies the template that OnApplyTemplate
            // searches for the brush part.
            DefaultStyleKey = typeof(ApplicationBarIconButton);
        }

        private const string OpacityImageBrushName = "OpacityImageBrush";

        /// <summary>
        /// Stays null until the template is applied, or if the template has no ImageBrush with that
        /// name, so SetImageBrush checks for null.
        /// </summary>
        protected ImageBrush OpacityImageBrush;
        public static readonly DependencyProperty IconUriProperty =
            DependencyProperty.Register(
                "IconUri",
                 typeof(ImageSource),
                 typeof(ApplicationBarIconButton),
                  new PropertyMetadata(OnImageSourceChanged));

        public ImageSource IconUri
        {
            get { return (ImageSource)GetValue(IconUriProperty); }
            set { SetValue(IconUriProperty, value); }
        }

        private static void OnImageSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ApplicationBarIconButton source = o as ApplicationBarIconButton;

            // The check compares object references, so only the same ImageSource instance counts
            // as unchanged.
            if (source == null || e.NewValue == e.OldValue)
            {
                return;
            }

            source.SetImageBrush(e.NewValue as ImageSource);
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text",
                 typeof(string),
                 typeof(ApplicationBarIconButton),
                 new PropertyMetadata(""));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                // Values set through this property are stored in lower case, so "Save" is stored
                // as "save".
                SetValue(TextProperty, value.ToLower());
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            OpacityImageBrush = GetTemplateChild(OpacityImageBrushName) as ImageBrush;

            // Assigning IconUri here triggers OnImageSourceChanged, which writes the default image
            // into the brush found on the previous line.
            if (IconUri == null)
            {
                IconUri = new System.Windows.Media.Imaging.BitmapImage(new System.Uri("/ElviRix.Silverlight;component/Images/default_button.png", System.UriKind.Relative));
            }
            else
            {
                // This is needed because an IconUri set before the template existed reached
                // SetImageBrush while the brush was still null.
                SetImageBrush(IconUri);
            }
        }

        private void _RootPanel_Tap(object sender, GestureEventArgs e)
        {
        }

        private void SetImageBrush(ImageSource imageSource)
        {
            // Before the template is applied there is no brush to update, and OnApplyTemplate
            // applies the image later.
            if (OpacityImageBrush == null)
            {
                return;
            }

            OpacityImageBrush.ImageSource = imageSource;
        }
    }
}
