using System;

namespace ElviRix
{
    /// <summary>
    /// Data of NorroNexFormManager.GameStateChanged: the state entered and the state left.
    /// </summary>
    public class NorroNexGameStateEventArgs : EventArgs
    {
        public NorroNexGameStateEventArgs(NorroNexGameState current, NorroNexGameState last)
        {
            CurrentState = current;
            LastState = last;
        }

        public NorroNexGameState CurrentState { get; private set; }

        public NorroNexGameState LastState { get; private set; }
    }
}
