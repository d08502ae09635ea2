/*
 * Event data that carries one settable NotificationMessageBoxResult value to handlers of
 * notification message box events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Controls.Primitives;

namespace ElviRix.Silverlight.Controls
{
    public class NotificationMessageBoxEventArgs : EventArgs
    {
        public NotificationMessageBoxResult NotificationMessageBoxResult { get; set; }
    }
}
