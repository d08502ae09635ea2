using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using cocos2d;
using System.IO.IsolatedStorage;
using fish.Classes;
using ElviRix;
using ElviRix.Forms;

namespace fish
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        CCApplication application;

        private string APISecretKey;
        public static ElviRix.NorroNexFormManager manager;

         

        public Game1()
        {
            APISecretKey = "YOUR_API_SECRET_KEY";
            graphics = new GraphicsDeviceManager(this);
            this.Content.RootDirectory = "Content";
            this.graphics.IsFullScreen = true;
            // 333333 ticks is 33.3 ms, so the XNA loop runs at 30 frames per second.
            this.TargetElapsedTime = TimeSpan.FromTicks(333333);
            // While inactive, the game sleeps one second between updates.
            this.InactiveSleepTime = TimeSpan.FromSeconds(1);
            #region XBOX360 manager code
            // The manager is created and its session opened before the cocos2d application is
            // added, so Game1.manager.CurrentSession exists when screens submit scores. Components
            // update in the order they were added.
            manager = new NorroNexFormManager(this, APISecretKey);
            manager.OpenSession();
            this.Components.Add(manager);
            #endregion
    

            //Setup application
            application = new AppDelegate(this, graphics);
            this.Components.Add(application);
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        /// 
        protected override void LoadContent()
        {
            #region XBOX360 LoadContent code
            Texture2D texture = Content.Load<Texture2D>(@"images\ElviRix");
            // This texture is the background behind the ElviRix forms.
            manager.Background = texture;
            // Screens hide the running scene when they open a form, and this handler shows it
            // again.
            manager.UIExitingEvent += manager_UIExiting;
            #endregion
          
            base.LoadContent();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // The flags mirror the Back button on each frame, so they stay true for every frame it
            // is held. Each screen reads its own flag in its scheduled step.
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                Classes.MainMenu.isback = true; 
                Classes.GameOver.isback = true; 
                Classes.GameCrazyOver.isback = true;
            }
            else
            {
                Classes.MainMenu.isback = false;
                Classes.GameOver.isback = false;
                Classes.GameCrazyOver.isback = false;
            }

            // MainMenu sets this when Back is pressed with no form open: the director pauses and
            // the player is asked, once, whether to quit; Exit(DialogResult) takes the answer.
            if (isExitPre == true)
            {
                isExitPre = false;
                CCDirector.sharedDirector().pause();
                ElviRix.MessageBox.Show("Do you want to exit the game?", "Exit", MessageBoxButtons.OKCancel, Exit);
            }
           
       

            base.Update(gameTime);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        void manager_UIExiting(object sender, EventArgs e)
        {
            CCDirector.sharedDirector().runningScene.visible = true;
        }

        /// <summary>
        /// On OK, the mute choice is stored as 0 or 1 under "mute", which MainMenu.init reads back;
        /// without Save the value is not written to storage. Any other result resumes the director.
        /// </summary>
        void Exit(DialogResult result)
        {

            if (result == DialogResult.OK)
            {
               
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                if (!MainMenu.isMute)
                {
                    settings["mute"] = 0;
                    settings.Save();
                }
                else
                {
                    settings["mute"] = 1;
                    settings.Save();
                }

                
              Exit();
            }

            else
            {
                CCDirector.sharedDirector().resume();
            }

        }

        void CreateAd()
        {
           
        }

        /// <summary>
        /// Static so MainMenu can request an exit.
        /// </summary>
        public static bool isExitPre = false;
        
    }
}
