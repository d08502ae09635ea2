/*
 * Setting the attached property hands the element to a GestureListener, whose Attach subscribes to
 * the element's mouse and touch events and raises gesture events of its own. The mouse gives
 * double taps and drags, each drag step measured from the previous position. Touches are kept per
 * device id: a second finger starts a pinch, and later moves report the ratio of the current
 * distance to the starting one. Points are read with a null reference element and are converted
 * only when GestureEventArgs.GetPosition is asked for an element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ElviRix.Silverlight.Controls.Toolkit
{
    /// <summary>
    /// Attaches a GestureListener to an element, so that the listener is told of the element's
    /// touches and mouse input.
    /// </summary>
    public static class GestureService
    {
        /// <summary>
        /// XAML sets the property without SetGestureListener, so the listener is attached when the
        /// property is set.
        /// </summary>
        public static readonly DependencyProperty GestureListenerProperty = DependencyProperty.RegisterAttached(
            "GestureListener", typeof(GestureListener), typeof(GestureService), new PropertyMetadata(null,
                (o, e) => ((GestureListener)e.NewValue).Attach((UIElement)o)));

        public static GestureListener GetGestureListener(DependencyObject element)
        {
            return (GestureListener)element.GetValue(GestureListenerProperty);
        }

        public static void SetGestureListener(DependencyObject element, GestureListener listener)
        {
            element.SetValue(GestureListenerProperty, listener);
        }
    }

    /// <summary>
    /// Turns an element's input into gestures: a double tap, a drag of one finger (or the mouse)
    /// and a pinch of two fingers, whose DistanceRatio is the fingers' distance over the one they
    /// started at.
    /// </summary>
    public class GestureListener
    {
        UIElement _Element;
        /// <summary>
        /// Current position of each finger that is down, keyed by touch device id; TouchUp removes
        /// the entry.
        /// </summary>
        readonly Dictionary<int, Point> _Touches = new Dictionary<int, Point>();
        /// <summary>
        /// Distance between the two fingers when the second one landed. The value 0 it starts with
        /// stops PinchDelta from dividing by zero before any pinch has begun.
        /// </summary>
        double _PinchStartDistance;
        /// <summary>
        /// Last point of a press or move while the left button is down; null once the button is
        /// released.
        /// </summary>
        Point? _DragOrigin;

        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;

        internal void Attach(UIElement element)
        {
            _Element = element;
            element.MouseLeftButtonDown += (s, e) =>
            {
                if (e.ClickCount == 2 && DoubleTap != null)
                    DoubleTap(element, new GestureEventArgs(new[] { e.GetPosition(null) }));
                _DragOrigin = e.GetPosition(null);
            };
            element.MouseLeftButtonUp += (s, e) => _DragOrigin = null;
            element.MouseMove += (s, e) =>
            {
                // Moves are ignored when no press is recorded, when the button is up, or when two
                // or more fingers are down, so a pinch is not also taken for a drag.
                if (_DragOrigin == null || e.LeftButton != MouseButtonState.Pressed || _Touches.Count > 1)
                    return;
                Point p = e.GetPosition(null);
                Point o = _DragOrigin.Value;
                // The origin moves with every step, so each DragDelta is the change since the
                // previous move: moving from (10,10) to (14,13) and then to (20,13) gives (4,3)
                // and then (6,0).
                _DragOrigin = p;
                if (DragDelta != null)
                    DragDelta(element, new DragDeltaGestureEventArgs(new[] { p }, p.X - o.X, p.Y - o.Y));
            };
            element.TouchDown += (s, e) =>
            {
                _Touches[e.TouchDevice.Id] = e.GetTouchPoint(null).Position;
                // Only the landing of a second finger starts a pinch. A third finger makes the
                // count 3, which blocks PinchDelta until one finger lifts.
                if (_Touches.Count == 2)
                {
                    _PinchStartDistance = Distance();
                    if (PinchStarted != null)
                        PinchStarted(element, new PinchStartedGestureEventArgs(_Touches.Values.ToArray()));
                }
            };
            element.TouchMove += (s, e) =>
            {
                _Touches[e.TouchDevice.Id] = e.GetTouchPoint(null).Position;
                // Fingers 100 apart at the start and 150 apart now give DistanceRatio 1.5; 50
                // apart gives 0.5.
                if (_Touches.Count == 2 && _PinchStartDistance > 0 && PinchDelta != null)
                    PinchDelta(element, new PinchGestureEventArgs(_Touches.Values.ToArray(), Distance() / _PinchStartDistance));
            };
            element.TouchUp += (s, e) => _Touches.Remove(e.TouchDevice.Id);
        }

        double Distance()
        {
            Point[] p = _Touches.Values.ToArray();
            // Takes the first two stored points; both callers call it only when exactly two
            // fingers are stored.
            return (p[0] - p[1]).Length;
        }
    }

    public class GestureEventArgs : EventArgs
    {
        readonly Point[] _Points;

        internal GestureEventArgs(Point[] points)
        {
            _Points = points;
        }

        public Point GetPosition(UIElement relativeTo)
        {
            return GetPosition(relativeTo, 0);
        }

        /// <summary>
        /// Where the finger of that index is, in the element's coordinates.
        /// </summary>
        public Point GetPosition(UIElement relativeTo, int index)
        {
            // Inside a window, the stored point is translated from the window's coordinates into
            // relativeTo's; outside one, it is returned unchanged.
            Window window = Window.GetWindow(relativeTo);
            return window == null ? _Points[index] : window.TranslatePoint(_Points[index], relativeTo);
        }
    }

    public class PinchStartedGestureEventArgs : GestureEventArgs
    {
        internal PinchStartedGestureEventArgs(Point[] points) : base(points) { }
    }

    public class PinchGestureEventArgs : GestureEventArgs
    {
        internal PinchGestureEventArgs(Point[] points, double distanceRatio) : base(points)
        {
            DistanceRatio = distanceRatio;
        }

        public double DistanceRatio { get; private set; }
    }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        internal DragDeltaGestureEventArgs(Point[] points, double horizontalChange, double verticalChange) : base(points)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
        }

        public double HorizontalChange { get; private set; }

        public double VerticalChange { get; private set; }
    }
}
