using System;
using System.ComponentModel;

namespace ElviRix.Forms
{
    /// <summary>
    /// Event data whose Cancel flag, false unless set, lets a handler stop an action.
    /// </summary>
    public class CancelEventArgs : EventArgs
    {
        [DefaultValue(false)]
        public bool Cancel { get; set; }

        public CancelEventArgs()
        {
        }
    }
}
