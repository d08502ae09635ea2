using System;
using System.Diagnostics;
using ElviRix.Features;
using Microsoft.Xna.Framework;

namespace ElviRix.Tests
{
    /// <summary>
    /// A MonoGame game with the SDK's NorroNexFormManager, as a game joins the forms, drawn at
    /// 800x480 (needs a display: Xvfb). It lives on the game thread and tests hand it work
    /// through Invoke.
    /// </summary>
    public sealed class FormsGame : IDisposable
    {
        Game m_Game;

        public FormsGame()
        {
            Invoke(() =>
            {
                m_Game = new Game();
                new GraphicsDeviceManager(m_Game) { PreferredBackBufferWidth = 800, PreferredBackBufferHeight = 480 };
                m_Game.IsFixedTimeStep = false;
                Manager = new NorroNexFormManager(m_Game, NorroNexGameManager.CreateSession("FORMS_SECRET"));
                m_Game.Components.Add(Manager);
                m_Game.RunOneFrame();
            });
        }

        public NorroNexFormManager Manager { get; private set; }

        /// <summary>Runs the action on the game's thread and waits for it.</summary>
        public void Invoke(Action action)
        {
            GameThread.Invoke(action);
        }

        /// <summary>Runs frames until the condition, read on the game's thread, holds.</summary>
        public void RunUntil(Func<bool> condition, int seconds = 20)
        {
            Stopwatch watch = Stopwatch.StartNew();
            bool met = false;
            while (!met && watch.Elapsed.TotalSeconds < seconds)
            {
                Invoke(() => { m_Game.RunOneFrame(); met = condition(); });
            }
            if (!met)
            {
                throw new TimeoutException("the forms did not get there within " + seconds + " s");
            }
        }

        public void Dispose()
        {
            Invoke(() => m_Game.Dispose());
        }
    }
}
