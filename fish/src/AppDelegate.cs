using cocos2d;
using fish.Classes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace fish
{
    public class AppDelegate : cocos2d.CCApplication
    {
        public AppDelegate(Game game, GraphicsDeviceManager graphics)
            : base(game, graphics)
        {
            // Registers this instance as the shared cocos2d application.
            CCApplication.sm_pSharedApplication = this;
        }

        public override bool initInstance()
        {
            return base.initInstance();
        }

        /**
        @brief    Implement CCDirector and CCScene init code here.
        @return true    Initialize success, app continue.
        @return false   Initialize failed, app terminate.
        */

        public override bool applicationDidFinishLaunching()
        {
            // Builds the first scene: MainMenu under a portrait director. runWithScene is used
            // only here; every later screen is pushed.
            CCDirector pDirector = CCDirector.sharedDirector();

            //Setup directory
            pDirector.setOpenGLView();

            //turn on display FPS
            pDirector.DisplayFPS = true;

            //set FPS. the default value is 1.0/60 if you don't call this
            pDirector.deviceOrientation = ccDeviceOrientation.kCCDeviceOrientationPortrait;
            // 1/60 s per cocos2d frame. Game1 separately sets the XNA step to 1/30 s.
            pDirector.animationInterval = 1 / 60.0;

            CCScene pScene = CCScene.node();
         
            pScene.addChild(MainMenu.node());

            pDirector.runWithScene(pScene);

            return true;
        }


        // This function will be called when the app is inactive. When comes a phone call,it's be invoked too
        public override void applicationDidEnterBackground()
        {
            // Stops the director while a call or another app takes over.
            // applicationWillEnterForeground resumes it.
            CCDirector.sharedDirector().pause();


        }

        // this function will be called when the app is active again
        public override void applicationWillEnterForeground()
        {
            CCDirector.sharedDirector().resume();


        }
    }
}
