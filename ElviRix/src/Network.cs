/*
 * Keeps a static connectivity flag and raises NetworkConnected whenever code inside the assembly
 * changes it. The event fires on any change, from false to true or from true to false, and not on
 * a set to the same value. Handlers live in the single field bt and are added or removed with a
 * lock-free compare-and-swap loop. Handlers receive a null sender and EventArgs.Empty, because the
 * class has no instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Xna.Framework;
using System.Threading;
using System.Net.NetworkInformation;

using NorroNex = ElviRix.Features;
using System.IO.IsolatedStorage;

namespace ElviRix
{
    public class Network
    {
        #region Fields (2) 

        /// <summary>
        /// Starts false, so setting false first raises nothing, and the first set to true raises
        /// the event.
        /// </summary>
        private static bool m_IsConnect = false;

        private static EventHandler bt;

        #endregion Fields 

        #region Events (1) 

        /// <summary>
        /// Each accessor reads bt, builds the combined or reduced list, and CompareExchange stores
        /// it only if bt still holds the list that was read. If another thread changed bt in the
        /// meantime, the returned value differs and the loop retries with it, so concurrent
        /// subscriptions are not lost.
        /// </summary>
        public static event EventHandler NetworkConnected
        {
            add
            {
                EventHandler eventHandler = Network.bt;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref Network.bt, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
            remove
            {
                EventHandler eventHandler = Network.bt;
                EventHandler eventHandler2;
                do
                {
                    eventHandler2 = eventHandler;
                    EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
                    eventHandler = Interlocked.CompareExchange<EventHandler>(ref Network.bt, value2, eventHandler2);
                }
                while (eventHandler != eventHandler2);
            }
        }

        #endregion Events 

        #region Properties (1) 

        /// <summary>
        /// Gets or sets a value indicating whether this instance is connect.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connect; otherwise, <c>false</c>.
        /// </value>
        public static bool IsConnect
        {
            get { return Network.m_IsConnect; }
            internal set
            {
                // The flag is computed before the assignment, because it has to compare the old
                // value with the new one.
                bool flag = !Network.m_IsConnect.Equals(value);
                Network.m_IsConnect = value;
                if (flag)
                {
                    Network.OnNetworkConnected();
                }
            }
        }

        #endregion Properties 

        #region Methods (1) 

        // Protected Methods (1) 

        /// <summary>
        /// Called when [network connected].
        /// </summary>
        protected static void OnNetworkConnected()
        {
            if (bt != null)
            {
                // The sender is null, so handlers have to read Network.IsConnect to learn the new
                // state.
                bt(null, EventArgs.Empty);
            }
        }

        #endregion Methods 
    }
}
