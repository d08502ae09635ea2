/*
 * Defines a templated menu item whose text part raises Click when tapped, but only while the
 * control is enabled. The template's text block is found in OnApplyTemplate. Its foreground then
 * follows IsEnabled: white when enabled, grey (100,100,100) when disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;


namespace ElviRix.Silverlight.Controls
{
    public class ApplicationBarMenuItem : Control
    {
        public ApplicationBarMenuItem()
        {
            DefaultStyleKey = typeof(ApplicationBarMenuItem);
            // Subscribed in the constructor so enablement changes are tracked even before the
            // template exists. The handler skips recoloring until _MenuText has been found.
            IsEnabledChanged += new DependencyPropertyChangedEventHandler(ApplicationBarMenuItem_IsEnabledChanged);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ApplicationBarMenuItem), new PropertyMetadata(""));

        public string Text
        {
            set { SetValue(TextProperty, value); }
            get { return (string)GetValue(TextProperty); }
        }

        private TextBlock _MenuText;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must name its text element "_MenuText"; the tap handler is attached to
            // that element, not to the whole control.
            _MenuText = GetTemplateChild("_MenuText") as TextBlock;
            Gestures.AddTapHandler(_MenuText, new EventHandler<GestureEventArgs>(_MenuText_Tap));
            // The starting color is set here because IsEnabledChanged may have fired before the
            // template was applied.
            if (IsEnabled)
            {
                _MenuText.Foreground = new SolidColorBrush(Colors.White);
            }
            else
            {
                _MenuText.Foreground = new SolidColorBrush(Color.FromArgb(255, 100, 100, 100));
            }
        }

        void ApplicationBarMenuItem_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_MenuText != null)
            {
                if ((bool)e.NewValue)
                {
                    _MenuText.Foreground = new SolidColorBrush(Colors.White);
                }
                else
                {
                    _MenuText.Foreground = new SolidColorBrush(Color.FromArgb(255, 100, 100, 100));
                }
            }
        }

        void _MenuText_Tap(object sender, GestureEventArgs e)
        {
            // Taps on a disabled item are ignored. The tap's own sender and args are passed on to
            // Click.
            if (IsEnabled && Click != null)
            {
                Click(sender, e);
            }
        }

        public event EventHandler Click;
    }
}
