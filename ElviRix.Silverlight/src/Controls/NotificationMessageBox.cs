/*
 * Builds in code a black pop-up holding the title, the wrapped message and OK and Cancel buttons,
 * and opens it centred. Either button goes through Close, which shuts the pop-up, clears the
 * static IsVisible flag and raises Closed with that button's result. IsVisible is shared by every
 * instance, so it holds whatever the last Show or Close of any box set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ElviRix.Silverlight.LanguageResources;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// A notification's pop-up: its title and text with OK and Cancel. One is shown at a time;
    /// IsVisible tells whether one is open.
    /// </summary>
    public class NotificationMessageBox
    {
        public static bool IsVisible { get; private set; }

        public string Title { get; set; }

        public string Message { get; set; }

        public event EventHandler<NotificationMessageBoxEventArgs> Closed;

        public void Show()
        {
            var panel = new StackPanel { Background = Brushes.Black };
            panel.Children.Add(new TextBlock { Text = Title, FontSize = 32, Foreground = Brushes.White, Margin = new Thickness(12) });
            panel.Children.Add(new TextBlock { Text = Message, TextWrapping = TextWrapping.Wrap, Foreground = Brushes.White, Margin = new Thickness(12) });
            var ok = new Button { Content = AppResources.MessageBox_OKButtonContent };
            var cancel = new Button { Content = AppResources.MessageBox_CancelButtonContent };
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            panel.Children.Add(buttons);
            // StaysOpen keeps the pop-up up when the user clicks outside it. The popup is local to
            // Show, so only the two button handlers close it.
            var popup = new Popup { Child = panel, Placement = PlacementMode.Center, StaysOpen = true };
            ok.Click += (s, e) => Close(popup, NotificationMessageBoxResult.OK);
            cancel.Click += (s, e) => Close(popup, NotificationMessageBoxResult.Cancelled);
            // The flag goes up before the pop-up opens, so it is already true by the time the box
            // can be seen.
            IsVisible = true;
            popup.IsOpen = true;
        }

        void Close(Popup popup, NotificationMessageBoxResult result)
        {
            popup.IsOpen = false;
            IsVisible = false;
            // Closed fires after IsVisible is cleared, so a handler that reads the flag sees no
            // box open.
            if (Closed != null)
                Closed(this, new NotificationMessageBoxEventArgs { NotificationMessageBoxResult = result });
        }
    }
}
