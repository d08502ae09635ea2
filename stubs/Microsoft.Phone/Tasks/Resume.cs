// Part of the stand-in for the phone platform's Microsoft.Phone.Tasks: as the phone resumes an
// application that its own screen (the picture library, the browser) had suspended, a task's answer
// comes when the game runs again, in its next update, on its thread.
using System;
using System.Reflection;
using Microsoft.Xna.Framework;

namespace Microsoft.Phone.Tasks
{
    /// <summary>Runs an action in the game's next update, once.</summary>
    class Resume : GameComponent
    {
        readonly Action m_Action;

        Resume(Game game, Action action)
            : base(game)
        {
            m_Action = action;
        }

        /// <summary>MonoGame keeps the running game to itself; without one, the action runs at once.</summary>
        internal static void InNextUpdate(Action action)
        {
            Game game = (Game)typeof(Game).GetProperty("Instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            if (game == null)
            {
                action();
            }
            else
            {
                game.Components.Add(new Resume(game, action));
            }
        }

        public override void Update(GameTime gameTime)
        {
            Game.Components.Remove(this);
            m_Action();
        }
    }
}
