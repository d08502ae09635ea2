using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Threading;
using cocos2d;
using fish;
using Microsoft.Devices;
using Microsoft.Devices.Sensors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace ElviRix.Tests
{
    /// <summary>
    /// The fish game's Game1 on the game thread, in a 480x800 window (needs a display: Xvfb), with
    /// the test in charge of its clock (Step runs Game1.Update for the time given), its touch
    /// screen (Tap goes through MonoGame's touch panel, as the mouse does), the phone's Back key
    /// (Escape, through MonoGame's keyboard and the Back key stand-in, as the start adds it) and the
    /// phone's tilt (the accelerometer stand-in reads the flick from here). The first run's tips
    /// are off unless asked for.
    /// </summary>
    sealed class FishGame : Game1
    {
        static readonly MethodInfo s_AddTouch = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.NonPublic | BindingFlags.Static,
            null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2) }, null);
        static readonly FieldInfo s_Keys = typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static);

        volatile bool m_Flicking, m_Ended;
        float m_Z = -1;

        FishGame()
        {
            Accelerometer.Source = () =>
            {
                if (m_Ended)
                {
                    // The round's handler must not reach MonoGame after the game has gone.
                    Thread.Sleep(Timeout.Infinite);
                }
                m_Z = m_Flicking ? m_Z - 0.1f : -1;
                return new Vector3(0, 0, m_Z);
            };
            Components.Add(new BackKey(this));
            RunOneFrame();
        }

        /// <summary>Starts the game as at its first launch on a phone: no player stored, no session
        /// yet (Game1 creates it), and no forms' content of another game.</summary>
        public static FishGame Start(bool tips = false)
        {
            IsolatedStorageSettings.ApplicationSettings["tip"] = tips ? 1 : 0;
            Global.Settings.SetValue("AccountName", "");
            Global.Settings.SetValue("PlayerType", "Anonymous");
            Forget(typeof(NorroNexGameManager), "m_CurrentSession");
            Forget(typeof(NorroNexFormManager), "m_Content");
            FishGame game = null;
            GameThread.Invoke(() => game = new FishGame());
            return game;
        }

        static void Forget(Type type, string field)
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>The layer of the running scene.</summary>
        public static CCNode Layer
        {
            get { return CCDirector.sharedDirector().runningScene.m_pChildren[0]; }
        }

        public void Step(float seconds, int frames = 1)
        {
            GameThread.Invoke(() =>
            {
                for (int i = 0; i < frames; i++)
                {
                    Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
                }
            });
        }

        /// <summary>Touches the screen at a point of the game's space (y upwards) and lets go.</summary>
        public void Tap(float x, float y)
        {
            s_AddTouch.Invoke(null, new object[] { 1, TouchLocationState.Pressed, new Vector2(x, 800 - y) });
            Step(0.05f);
            s_AddTouch.Invoke(null, new object[] { 1, TouchLocationState.Released, new Vector2(x, 800 - y) });
            Step(0.05f);
        }

        /// <summary>Presses the phone's Back key: Escape is down for a frame and up for the next,
        /// in which the game reads the press.</summary>
        public void Back()
        {
            List<Keys> keys = (List<Keys>)s_Keys.GetValue(null);
            keys.Add(Keys.Escape);
            Step(0.05f);
            keys.Remove(Keys.Escape);
            Step(0.05f);
        }

        /// <summary>Runs frames of the time given, letting the sensor thread go on between them,
        /// until the condition holds.</summary>
        public void StepUntil(Func<bool> condition, float seconds = 0.5f)
        {
            for (int i = 0; i < 2000 && !condition(); i++)
            {
                Step(seconds);
                Thread.Sleep(2);
            }
            Assert.True(condition(), "The game did not get there.");
        }

        /// <summary>Flicks the phone until the sensor thread starts the layer's cast; the clock
        /// stands still meanwhile.</summary>
        public void Flick(object layer)
        {
            m_Flicking = true;
            Assert.True(SpinWait.SpinUntil(() => Field<bool>(layer, "gameSuspended"), 5000), "No cast.");
            m_Flicking = false;
        }

        /// <summary>Holds the phone's readings for good, lets the one in hand finish, then ends the
        /// game.</summary>
        protected override void Dispose(bool disposing)
        {
            m_Ended = true;
            Thread.Sleep(100);
            GameThread.Invoke(() => base.Dispose(disposing));
            Forget(typeof(NorroNexFormManager), "m_Content");
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
        }
    }
}
