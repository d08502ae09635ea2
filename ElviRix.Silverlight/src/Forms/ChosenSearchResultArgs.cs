using System;

namespace ElviRix.Silverlight.Forms
{
    /// <summary>
    /// Event data carrying the game or player chosen on the search page.
    /// </summary>
    public class ChosenSearchResultArgs : EventArgs
    {
        public ChosenSearchResultArgs(object result)
        {
            Result = result;
        }

        public object Result { get; private set; }
    }
}
