using Microsoft.Xna.Framework.Input.Touch;

namespace fish
{
    /// <summary>
    /// Starts the game; on the desktop the mouse stands in for the touch screen.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Game1 game = new Game1();
            TouchPanel.EnableMouseTouchPoint = true;
            TouchPanel.EnableMouseGestures = true;
            game.Run();
        }
    }
}
