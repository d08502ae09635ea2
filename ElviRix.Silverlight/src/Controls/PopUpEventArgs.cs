/*
 * Carries a pop-up's outcome to event handlers: how it closed (PopUpResult), any Error, and a
 * typed Result.
 */
using System;

namespace ElviRix.Silverlight.Controls
{
    public class PopUpEventArgs<T, TPopUpResult> : EventArgs
    {
        public TPopUpResult PopUpResult
        {
            get;
            set;
        }

        public Exception Error
        {
            get;
            set;
        }

        public T Result
        {
            get;
            set;
        }
    }
}
