// Stand-in for the phone's hardware Back key, which XNA on the phone reports as game pad one's Back
// button. This machine has neither: Escape stands in for the key, as the arrow keys and Space stand
// in for the tilt (Sensors/Accelerometer.cs). A game component presents it to MonoGame as a game
// pad: it attaches a virtual game controller in the SDL that MonoGame loaded, and presses the
// controller's Back button for one frame each time Escape goes down, once a press as on the phone.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Devices
{
    public class BackKey : GameComponent
    {
        // SDL_JOYSTICK_TYPE_GAMECONTROLLER, SDL_CONTROLLER_AXIS_MAX, SDL_CONTROLLER_BUTTON_MAX and
        // SDL_CONTROLLER_BUTTON_BACK: SDL maps a virtual controller with all of a game
        // controller's axes and buttons in their own order, so button 4 is its Back button.
        const int GameControllerType = 1, AxisCount = 6, ButtonCount = 21, BackButton = 4;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int AttachVirtual(int type, int axes, int buttons, int hats);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate IntPtr Open(int deviceIndex);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate int SetVirtualButton(IntPtr joystick, int button, byte value);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        delegate void JoystickUpdate();

        readonly IntPtr m_joystick;
        readonly SetVirtualButton m_setButton;
        readonly JoystickUpdate m_update;
        bool m_down;

        /// <summary>
        /// Made after the game, whose platform starts SDL, and before it runs: MonoGame takes the
        /// controller as game pad one as the game starts.
        /// </summary>
        public BackKey(Game game) : base(game)
        {
            // MonoGame loads SDL by this name, from its own package or from the system; asked for
            // by the same name, the system's loader hands back the library already loaded.
            IntPtr sdl = NativeLibrary.Load("libSDL2-2.0.so.0");
            int device = Function<AttachVirtual>(sdl, "SDL_JoystickAttachVirtual")(GameControllerType, AxisCount, ButtonCount, 0);
            m_joystick = Function<Open>(sdl, "SDL_JoystickOpen")(device);
            m_setButton = Function<SetVirtualButton>(sdl, "SDL_JoystickSetVirtualButton");
            m_update = Function<JoystickUpdate>(sdl, "SDL_JoystickUpdate");
        }

        static T Function<T>(IntPtr library, string name)
        {
            return Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(library, name));
        }

        /// <summary>
        /// SDL_JoystickUpdate hands the button to the controller's state at once, so the game reads
        /// the press on its next frame whenever SDL's events are pumped.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            bool down = Keyboard.GetState().IsKeyDown(Keys.Escape);
            m_setButton(m_joystick, BackButton, (byte)(down && !m_down ? 1 : 0));
            m_update();
            m_down = down;
        }
    }
}
