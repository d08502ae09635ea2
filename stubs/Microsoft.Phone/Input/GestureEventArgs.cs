// Stand-in for the phone platform's touch gestures: System.Windows.Input.GestureEventArgs and the
// Tap and DoubleTap events that the phone gives every UIElement. WPF elements have no such events,
// so here they are attached events (Gestures.Tap, Gestures.DoubleTap), raised on an element when
// the left mouse button, or a finger, is released over it once or for the second time in a row.
#if WINDOWS
using System;
using System.Windows;
using System.Windows.Input;

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
        readonly MouseButtonEventArgs m_Mouse;

        public GestureEventArgs(RoutedEvent routedEvent, MouseButtonEventArgs mouse) : base(routedEvent, mouse.OriginalSource)
        {
            m_Mouse = mouse;
        }

        public Point GetPosition(UIElement relativeTo)
        {
            return m_Mouse.GetPosition(relativeTo);
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public static class Gestures
    {
        public static readonly RoutedEvent TapEvent = EventManager.RegisterRoutedEvent(
            "Tap", RoutingStrategy.Direct, typeof(EventHandler<GestureEventArgs>), typeof(Gestures));

        public static readonly RoutedEvent DoubleTapEvent = EventManager.RegisterRoutedEvent(
            "DoubleTap", RoutingStrategy.Direct, typeof(EventHandler<GestureEventArgs>), typeof(Gestures));

        static readonly DependencyProperty IsHookedProperty = DependencyProperty.RegisterAttached(
            "IsHooked", typeof(bool), typeof(Gestures), new PropertyMetadata(false));

        public static void AddTapHandler(DependencyObject element, EventHandler<GestureEventArgs> handler)
        {
            Hook((UIElement)element);
            ((UIElement)element).AddHandler(TapEvent, handler);
        }

        public static void RemoveTapHandler(DependencyObject element, EventHandler<GestureEventArgs> handler)
        {
            ((UIElement)element).RemoveHandler(TapEvent, handler);
        }

        public static void AddDoubleTapHandler(DependencyObject element, EventHandler<GestureEventArgs> handler)
        {
            Hook((UIElement)element);
            ((UIElement)element).AddHandler(DoubleTapEvent, handler);
        }

        public static void RemoveDoubleTapHandler(DependencyObject element, EventHandler<GestureEventArgs> handler)
        {
            ((UIElement)element).RemoveHandler(DoubleTapEvent, handler);
        }

        static void Hook(UIElement element)
        {
            if ((bool)element.GetValue(IsHookedProperty))
                return;
            element.SetValue(IsHookedProperty, true);
            element.MouseLeftButtonUp += (s, e) =>
            {
                element.RaiseEvent(new GestureEventArgs(e.ClickCount > 1 ? DoubleTapEvent : TapEvent, e));
            };
        }
    }
}
#endif
