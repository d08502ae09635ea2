using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Input.Touch;

namespace fish
{
    /// <summary>
    /// Starts the game; on the desktop the mouse stands in for the touch screen. As on the phone,
    /// the process ends with the game, which is not disposed first: the sensor thread may still be
    /// in the game's handlers.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Game1 game = new Game1();
            game.Components.Add(new Microsoft.Devices.BackKey(game));
            // The phone's lifetime events go to the SDK's forms, which save and restore their state.
            PhoneApplicationService.Current.Deactivated += (sender, e) => Game1.manager.Deactivated();
            PhoneApplicationService.Current.Activated += (sender, e) => Game1.manager.Activated(e);
            TouchPanel.EnableMouseTouchPoint = true;
            TouchPanel.EnableMouseGestures = true;
            game.Run();
        }
    }
}
