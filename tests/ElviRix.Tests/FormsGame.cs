using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ElviRix.Features;
using ElviRix.Forms;
using Microsoft.Xna.Framework;
using Xunit;

namespace ElviRix.Tests
{
    /// <summary>
    /// One MonoGame game for the whole run (the forms' content manager is static), with the SDK's
    /// NorroNexFormManager on a session opened on the game-server stand-in, as a game joins the
    /// forms, drawn at 800x480 (needs a display: Xvfb). It lives on the game thread and tests
    /// hand it work through Invoke.
    /// </summary>
    [CollectionDefinition("Forms")]
    public class FormsCollection : ICollectionFixture<FormsGame>
    {
    }

    public sealed class FormsGame : IDisposable
    {
        Game m_Game;

        public FormsGame()
        {
            // Nobody answers the Guide's dialogs unless a test types: they are backed out of.
            Console.SetIn(new StringReader(""));
            Server = new GameServerFixture();
            Invoke(() =>
            {
                m_Game = new Game();
                new GraphicsDeviceManager(m_Game) { PreferredBackBufferWidth = 800, PreferredBackBufferHeight = 480 };
                m_Game.IsFixedTimeStep = false;
                Manager = new NorroNexFormManager(m_Game, GameServerFixture.OpenSession());
                m_Game.Components.Add(Manager);
                m_Game.RunOneFrame();
            });
        }

        public NorroNexFormManager Manager { get; private set; }

        public GameServerFixture Server { get; private set; }

        /// <summary>Runs the action on the game's thread and waits for it.</summary>
        public void Invoke(Action action)
        {
            GameThread.Invoke(action);
        }

        /// <summary>Closes every open form, so that a test starts with the game playing.</summary>
        public void CloseForms()
        {
            List<NorroNexForm> forms = (List<NorroNexForm>)typeof(NorroNexFormManager).GetField("m_Forms", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Manager);
            Invoke(() => forms.ForEach(f => f.Close()));
            RunUntil(() => Manager.ActiveForm == null);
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
            Server.Dispose();
        }
    }
}
