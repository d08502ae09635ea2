// Stand-in for cocos2d-xna's CCApplication: the XNA component that runs the engine. It gives the
// game the phone's 480x800 portrait screen as a window, calls initInstance and
// applicationDidFinishLaunching once when the game initialises, runs a director frame on each
// Update with XNA's elapsed time, and tells the application when the game window goes to the
// background and comes back. Where the game sets TouchPanel.EnableMouseTouchPoint, the left mouse
// button is the finger on the touch screen: MonoGame's DesktopGL does not do that itself, so each
// Update hands the button's presses, moves and releases to MonoGame's touch panel.
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace cocos2d
{
    public class CCApplication : DrawableGameComponent
    {
        public static CCApplication sm_pSharedApplication;

        /// <summary>
        /// MonoGame's own way in for a platform's touches, the same for the mouse; it is internal.
        /// </summary>
        static readonly MethodInfo s_pAddTouch = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic,
            null, new[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);

        bool m_bMouseDown;

        public CCApplication(Game game, GraphicsDeviceManager graphics)
            : base(game)
        {
            graphics.PreferredBackBufferWidth = 480;
            graphics.PreferredBackBufferHeight = 800;
            // The phone's full screen is this window.
            graphics.IsFullScreen = false;
            CCTexture2D.s_pContentRoot = game.Content.RootDirectory;
            game.Activated += (sender, e) => applicationWillEnterForeground();
            game.Deactivated += (sender, e) => applicationDidEnterBackground();
        }

        public virtual bool initInstance()
        {
            return true;
        }

        public virtual bool applicationDidFinishLaunching()
        {
            return true;
        }

        public virtual void applicationDidEnterBackground()
        {
        }

        public virtual void applicationWillEnterForeground()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            if (initInstance())
            {
                applicationDidFinishLaunching();
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (TouchPanel.EnableMouseTouchPoint)
            {
                MouseState mouse = Mouse.GetState();
                bool down = mouse.LeftButton == ButtonState.Pressed;
                if (down || m_bMouseDown)
                {
                    TouchLocationState state = !m_bMouseDown ? TouchLocationState.Pressed : down ? TouchLocationState.Moved : TouchLocationState.Released;
                    s_pAddTouch.Invoke(null, new object[] { 0, state, new Vector2(mouse.X, mouse.Y), true });
                }
                m_bMouseDown = down;
            }
            CCDirector.sharedDirector().mainLoop((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        public override void Draw(GameTime gameTime)
        {
            CCDirector.sharedDirector().drawScene(GraphicsDevice);
        }
    }
}
