// Stand-in for the phone platform's touch gestures: System.Windows.Input.GestureEventArgs and the
// Tap event that the phone gives every UIElement. WPF elements have no such event, so here it is an
// attached event (Gestures.Tap), raised on every element under the left mouse button, or a finger,
// when it is released, however quickly it follows the last one.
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

        /// <summary>
        /// WPF wires a Tap set in XAML with AddHandler(TapEvent, ...), past AddTapHandler, so every
        /// element raises it from a class handler, registered once, when TapEvent is first used.
        /// </summary>
        static Gestures()
        {
            EventManager.RegisterClassHandler(typeof(UIElement), UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler((s, e) =>
            {
                ((UIElement)s).RaiseEvent(new GestureEventArgs(TapEvent, e));
            }), true);
        }

        public static void AddTapHandler(DependencyObject element, EventHandler<GestureEventArgs> handler)
        {
            ((UIElement)element).AddHandler(TapEvent, handler);
        }
    }
}
#endif
