/*
 * Shows Message as a green banner popup at the top of the screen and reports how it ended. Each
 * Show call builds its own border, popup and timer. A tap and the three-second timer both go
 * through one close action, which raises Completed with Ok or NoResponse and the message as
 * Result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// A short message shown at the top of the screen for a few seconds. Tapping it closes it with
    /// Ok; letting it time out closes it with NoResponse.
    /// </summary>
    public class ToastPrompt
    {
        public string Message { get; set; }

        public event EventHandler<PopUpEventArgs<string, PopUpResult>> Completed;

        public void Show()
        {
            var border = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(255, 0, 114, 52)),
                Padding = new Thickness(12),
                Child = new TextBlock { Text = Message, Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap }
            };
            // StaysOpen keeps the popup up when the user clicks elsewhere, leaving the tap or the
            // timer to close it.
            var popup = new Popup { Child = border, Placement = PlacementMode.Top, StaysOpen = true };
            var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            Action<PopUpResult> close = result =>
            {
                // Guards against a second close: after a tap, a tick already queued or a second
                // tap finds the popup closed and does nothing.
                if (!popup.IsOpen)
                    return;
                timer.Stop();
                popup.IsOpen = false;
                if (Completed != null)
                    Completed(this, new PopUpEventArgs<string, PopUpResult> { PopUpResult = result, Result = Message });
            };
            border.MouseLeftButtonUp += (s, e) => close(PopUpResult.Ok);
            timer.Tick += (s, e) => close(PopUpResult.NoResponse);
            popup.IsOpen = true;
            timer.Start();
        }
    }
}
