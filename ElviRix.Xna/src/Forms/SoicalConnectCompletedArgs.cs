/*
 * Carries the SNSContract of a finished social connection to handlers; only the constructor sets
 * it.
 */
using System;
using ElviRix.Features;

namespace ElviRix.Forms
{
    public class SoicalConnectCompletedArgs : EventArgs
    {
        public SNSContract Contract{ get; private set;}

        public SoicalConnectCompletedArgs(SNSContract contract)
        {
            Contract = contract;
        }
    }
}
