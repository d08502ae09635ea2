// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide on the phone: the system's message
// box and on-screen keyboard, and the store's trial state. Where the phone shows its dialog over the
// game, this writes it to the console and reads the user's answer from standard input on another
// thread, so the game keeps running as it does under the phone's dialog. The store answers "not
// bought": IsTrialMode is true unless a test sets it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public static class Guide
    {
        static Guide()
        {
            IsTrialMode = true;
        }

        public static bool IsTrialMode { get; internal set; }

        /// <summary>True while a message box or the keyboard waits for the user's answer.</summary>
        public static bool IsVisible { get; private set; }

        /// <summary>Shows the buttons by number; the answer is the chosen button's index, or null
        /// when the user backs out (an empty line, anything else, or the end of the input).</summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            IsVisible = true;
            List<string> list = new List<string>(buttons);
            Console.WriteLine("[Message box] " + title + ": " + text);
            for (int i = 0; i < list.Count; i++)
            {
                Console.WriteLine("  " + i + ": " + list[i]);
            }
            Console.WriteLine("Type the number of a button (" + focusButton + " has the focus):");
            return Show<int?>(() =>
            {
                int index;
                if (int.TryParse(Console.ReadLine(), out index) && index >= 0 && index < list.Count)
                {
                    return index;
                }
                return null;
            }, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        /// <summary>The answer is the line typed, or null when the input has ended (the user
        /// cancelled).</summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state, bool usePasswordMode)
        {
            IsVisible = true;
            Console.WriteLine("[Keyboard] " + title + ": " + description + (usePasswordMode ? " (password)" : ""));
            Console.WriteLine("Type the text (now \"" + (usePasswordMode ? "" : defaultText) + "\"):");
            return Show<string>(Console.ReadLine, callback, state);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return ((Task<string>)result).Result;
        }

        static Task<T> Show<T>(Func<T> answer, AsyncCallback callback, object state)
        {
            Task<T> task = Task.Factory.StartNew(s => answer(), state);
            task.ContinueWith(t =>
            {
                IsVisible = false;
                if (callback != null)
                {
                    callback(t);
                }
            });
            return task;
        }
    }
}
