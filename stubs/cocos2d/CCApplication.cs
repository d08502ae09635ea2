// Stand-in for cocos2d-xna's CCApplication: the XNA component that runs the engine. It gives the
// game the phone's 480x800 portrait screen as a window, calls initInstance and
// applicationDidFinishLaunching once when the game initialises, runs a director frame on each
// Update with XNA's elapsed time, and tells the application when the game window goes to the
// background and comes back.
using Microsoft.Xna.Framework;

namespace cocos2d
{
    public class CCApplication : DrawableGameComponent
    {
        public static CCApplication sm_pSharedApplication;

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
            CCDirector.sharedDirector().mainLoop((float)gameTime.ElapsedGameTime.TotalSeconds);
        }

        public override void Draw(GameTime gameTime)
        {
            CCDirector.sharedDirector().drawScene(GraphicsDevice);
        }
    }
}
