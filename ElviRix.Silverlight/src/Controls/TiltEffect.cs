/*
 * Attached property that, once set to true on a UIElement, hooks the element's left-button press
 * and release and its mouse-leave so that a press scales it to 95% about its centre and a release
 * restores it. Setting it back to false unhooks the same static handlers and resets the transform.
 * Objects that are not UIElements are ignored.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// Gives an element the phone's press feedback: while it is pressed it is drawn a little
    /// smaller, and it springs back when released or left.
    /// </summary>
    public static class TiltEffect
    {
        public static readonly DependencyProperty IsTiltEnabledProperty = DependencyProperty.RegisterAttached(
            "IsTiltEnabled", typeof(bool), typeof(TiltEffect), new PropertyMetadata(false, OnIsTiltEnabledChanged));

        public static bool GetIsTiltEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsTiltEnabledProperty);
        }

        public static void SetIsTiltEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsTiltEnabledProperty, value);
        }

        static void OnIsTiltEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            if (element == null)
                return;
            if ((bool)e.NewValue)
            {
                // Preview events tunnel down before the element's children handle the press, so
                // the tilt still happens on elements whose children, such as buttons, mark the
                // normal mouse events handled.
                element.PreviewMouseLeftButtonDown += Press;
                element.PreviewMouseLeftButtonUp += Release;
                element.MouseLeave += Release;
            }
            else
            {
                element.PreviewMouseLeftButtonDown -= Press;
                element.PreviewMouseLeftButtonUp -= Release;
                element.MouseLeave -= Release;
                // Resetting here keeps an element that is switched off in mid-press from staying
                // shrunk.
                element.RenderTransform = Transform.Identity;
            }
        }

        static void Press(object sender, MouseButtonEventArgs e)
        {
            UIElement element = (UIElement)sender;
            // The centred origin shrinks the element evenly: a 100-pixel-wide element becomes 95
            // pixels wide, with 2.5 pixels taken off each side.
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            element.RenderTransform = new ScaleTransform(0.95, 0.95);
        }

        static void Release(object sender, MouseEventArgs e)
        {
            ((UIElement)sender).RenderTransform = Transform.Identity;
        }
    }
}
