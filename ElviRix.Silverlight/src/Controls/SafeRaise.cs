/*
 * Helpers that invoke an event delegate only when it has subscribers and otherwise return
 * silently.
 */
using System;

namespace ElviRix.Silverlight.Controls
{
    internal static class SafeRaise
    {
        public static void Raise(EventHandler eventToRaise, object sender)
        {
            // The delegate arrives as a parameter, so the null check and the call use the same
            // reference.
            if (eventToRaise == null)
                return;

            eventToRaise(sender, EventArgs.Empty);
        }

        public static void Raise(EventHandler<EventArgs> eventToRaise, object sender)
        {
            // Routes through the generic overload with T as EventArgs.
            Raise(eventToRaise, sender, EventArgs.Empty);
        }

        public static void Raise<T>(EventHandler<T> eventToRaise, object sender, T args)
            where T : EventArgs
        {
            if (eventToRaise == null)
                return;

            eventToRaise(sender, args);                
        }

        public delegate T GetEventArgs<T>()
            where T : EventArgs;

        /// <summary>
        /// The factory runs only when a handler exists, so an event with no subscribers never
        /// builds its arguments.
        /// </summary>
        public static void Raise<T>(EventHandler<T> eventToRaise, object sender, GetEventArgs<T> getEventArgs)
            where T : EventArgs
        {
            if (eventToRaise == null)
                return;
            
            eventToRaise(sender, getEventArgs());
        }
    }
}
