using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace ElviRix.Tests
{
    /// <summary>
    /// The one thread that every MonoGame game of the test run lives on: MonoGame takes the first
    /// thread that uses it as the only one its graphics calls may come from. Tests hand the games
    /// work through Invoke.
    /// </summary>
    static class GameThread
    {
        static readonly BlockingCollection<Action> s_Work = new BlockingCollection<Action>();

        static GameThread()
        {
            new Thread(() =>
            {
                foreach (Action action in s_Work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Runs the action on the game thread and waits for it.</summary>
        public static void Invoke(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                s_Work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            if (error != null)
            {
                error.Throw();
            }
        }
    }
}
