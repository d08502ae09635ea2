/*
 * Event data for an application bar state change; it carries the new ApplicationBarState, which is
 * fixed at construction and read-only.
 */
using System;

namespace ElviRix.Silverlight.Controls
{
    public class ApplicationBarStateChangedEventArgs : EventArgs
    {
        public ApplicationBarState State
        {
            get { return _State; }
        }

        private ApplicationBarState _State;

        public ApplicationBarStateChangedEventArgs(ApplicationBarState state)
        {
            this._State = state;
        }

    }
}
