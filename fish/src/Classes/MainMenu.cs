/*
 * Runs the title screen: a splash image hides after 1.5 seconds, a smiling fish animates until 3.5
 * seconds, then an animated red fish swims and bounces inside a fixed box. init loads the mute
 * setting from isolated storage, builds the animations and menus, enables tap gestures and
 * schedules step for every frame. step handles the Back flag set by Game1, toggles mute on taps
 * near the speaker icon, and drives the timers and the swim through fish_swim, which keeps its
 * motion state in fish1_vel. Menu items push game scenes or open ElviRix forms while hiding the
 * running scene.
 */
using System;
using System.Linq;
using ElviRix.Features;
using ElviRix;
using ElviRix.Forms;
using cocos2d;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

 using CocosDenshion;
using System.IO.IsolatedStorage;



namespace fish.Classes
{
    //第1屏 首页
    class MainMenu : Main
    {
        /// <summary>
        /// Batch node that draws fish1; its texture also supplies the ten swim frames.
        /// </summary>
        CCSpriteBatchNode redspriteManager;
        CCSprite fish1, logo, newback, Eleven;
        CCSprite normal_fish, about_screen;
        CCMenu back_menu;
        CCSprite music_on, music_off;
        /// <summary>
        /// Static, so it outlives each MainMenu: once the splash has run, later menus hide it at
        /// once and play the giggle in init instead.
        /// </summary>
        public static bool isStarted;
        /// <summary>
        /// Loaded from storage in init and toggled by taps in step; every sound effect here and in
        /// GameOver is skipped while it is true.
        /// </summary>
        public static bool isMute;
        /// <summary>
        /// Set and cleared every frame by Game1.Update from the Back button.
        /// </summary>
        public static bool isback = false;
        /// <summary>
        /// Set when an ElviRix form opens, so the Back press that closes it does not exit the
        /// game.
        /// </summary>
        bool isLog = false;
        /// <summary>
        /// Seconds this menu has been stepping; the splash ends past 1.5 and the swim starts past
        /// 3.5.
        /// </summary>
        float timer_a = 0;

        SimpleAudioEngine sharedEngine = SimpleAudioEngine.sharedEngine();
        //变量定义
        public struct fish_vel
        {
            /// <summary>
            /// Per-axis speed factor; its sign is the direction and flips on each wall bounce.
            /// </summary>
            public float fish_velx;
            public float fish_vely;
            /// <summary>
            /// Step counters fed to the sines in fish_swim; each grows by one per call and wraps
            /// back to 1.
            /// </summary>
            public int vel_scalex;
            public int vel_scaley;
            /// <summary>
            /// Stretches the sine period: each step adds 3.14 / (120 * pe) to the angle.
            /// </summary>
            public int pe;
            /// <summary>
            /// Smallest magnitude the sine term may take; smaller results are replaced by this
            /// positive value.
            /// </summary>
            public int min_velx;
            public int min_vely;
        };

        /// <summary>
        /// Motion state for fish1, passed by ref so fish_swim's changes carry over between frames.
        /// </summary>
        public fish_vel fish1_vel = new fish_vel();
        //加载首页游戏图片资源
        public static CCLayer node()
        {
            // Returns null when init fails, so a caller adding the result gets null in that case.
            MainMenu scene = new MainMenu();

            if (scene.init())
                return scene;

            return null;
        }

        //初始化回调函数
        public override bool init()
        {
          
            // Splash image drawn above the other children at z 3.
            Eleven = CCSprite.spriteWithFile("images/Eleven");

            Eleven.position = new CCPoint(240, 400);

            this.addChild(Eleven, 3);


            // On first run the missing keys get defaults; only mute is read in this code.
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (!settings.Contains("rateapp"))
            {
                settings.Add("rateapp", 0);
            }
            if (!settings.Contains("tip"))
            {
                settings.Add("tip", 1);
            }

            if (!settings.Contains("mute"))
            {
                settings.Add("mute", 0);
            }

            object mute;
            int mute_value = 0;
            // The stored value is unboxed as an int; 0 means sound on, any other value means
            // muted.
            if (settings.TryGetValue<object>("mute", out mute))
            {
                mute_value = (int)mute;

            }
            if (mute_value == 0)
            {
                isMute = false;
            }
            else
            {
                isMute = true;
            }

            // The splash already played in an earlier menu, so it is hidden at once.
            if (isStarted == true)
                Eleven.visible = false;

            redspriteManager = CCSpriteBatchNode.batchNodeWithFile("Images/sredfish", 10);
            fish1 = CCSprite.spriteWithFile("Images/sredfish", new CCRect(0, 0, 54, 72));

            logo = CCSprite.spriteWithFile("Images\\logo"); ;
            newback = CCSprite.spriteWithFile("Images/pool2");

            normal_fish = CCSprite.spriteWithFile("Images/smile");
            about_screen = CCSprite.spriteWithFile("Images/about_screen");

            music_on = CCSprite.spriteWithFile("Images/music_on");
            music_off = CCSprite.spriteWithFile("Images/music_off");
            music_on.scale = .3f;
            music_off.scale = .3f;

            logo.position = new CCPoint(230, 600);
            normal_fish.position = new CCPoint(340f, 450);

            this.addChild(newback);
            this.addChild(logo);
            this.addChild(redspriteManager);
            redspriteManager.addChild(fish1);

            this.addChild(normal_fish, 1);
            this.addChild(about_screen, 2);

            fish1.position = new CCPoint(340, 420);
            newback.position = new CCPoint(240, 400);
            about_screen.position = new CCPoint(240, 400);
            about_screen.visible = false;
            about_screen.scaleY = 0.8333333f;
            about_screen.scaleX = 0.8888889f;
            // Swim frames are 81x108 cells taken every 162 pixels across the sheet: frame k starts
            // at x = 162k, so frame 9 starts at 1458.
            int j = 0;
            CCSpriteFrame spriteFrame0;
            spriteFrame0 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(j, 0, 81, 108));
            j += 162;
            CCSpriteFrame spriteFrame1;
            spriteFrame1 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(j, 0, 81, 108));
            j += 162;
            CCSpriteFrame spriteFrame2;
            spriteFrame2 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(j, 0, 81, 108));
            j += 162;
            CCSpriteFrame spriteFrame3;
            spriteFrame3 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(j, 0, 81, 108));
            j += 162;
            CCSpriteFrame spriteFrame4;
            spriteFrame4 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(j, 0, 81, 108));
            j += 162;
            CCSpriteFrame spriteFrame5;
            spriteFrame5 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(j, 0, 81, 108));
            j += 162;
            CCSpriteFrame spriteFrame6;
            spriteFrame6 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(j, 0, 81, 108));
            j += 162;
            CCSpriteFrame spriteFrame7;
            spriteFrame7 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(j, 0, 81, 108));
            j += 162;
            CCSpriteFrame spriteFrame8;
            spriteFrame8 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(j, 0, 81, 108));
            j += 162;
            CCSpriteFrame spriteFrame9;
            spriteFrame9 = CCSpriteFrame.frameWithTexture(redspriteManager.Texture, new CCRect(j, 0, 81, 108));

            // The smile image holds two 350x319 cells side by side, at x 0 and x 350.
            CCSpriteFrame spriteFrame10 = CCSpriteFrame.frameWithTexture(normal_fish.Texture, new CCRect(0, 0, 350, 319));
            CCSpriteFrame spriteFrame11 = CCSpriteFrame.frameWithTexture(normal_fish.Texture, new CCRect(350, 0, 350, 319));

            CCAnimation shiro = CCAnimation.animation();
            CCAnimation smile = CCAnimation.animation();

            shiro.addFrame(spriteFrame0);
            shiro.addFrame(spriteFrame1);
            shiro.addFrame(spriteFrame2);
            shiro.addFrame(spriteFrame3);
            shiro.addFrame(spriteFrame4);
            shiro.addFrame(spriteFrame5);
            shiro.addFrame(spriteFrame6);
            shiro.addFrame(spriteFrame7);
            shiro.addFrame(spriteFrame8);
            shiro.addFrame(spriteFrame9);
            // Ten frames at 0.1 s give a one-second swim loop; the smile's two frames at 0.2 s
            // loop every 0.4 s.
            shiro.setDelay(0.1f);
            smile.addFrame(spriteFrame10);
            smile.addFrame(spriteFrame11);
            smile.setDelay(0.2f);
            CCAnimate shiroAnim = CCAnimate.actionWithAnimation(shiro);
            CCRepeatForever shiroSwing = CCRepeatForever.actionWithAction(shiroAnim);
            CCAnimate smileAnim = CCAnimate.actionWithAnimation(smile);
            CCRepeatForever smileSwing = CCRepeatForever.actionWithAction(smileAnim);

            // Only on return visits; on the first visit step plays the giggle when the splash
            // ends.
            if (isStarted && (!isMute))
                sharedEngine.playEffect("sounds/giggle");


            fish1.runAction(shiroSwing);

            normal_fish.scale = .7f;

            normal_fish.runAction(smileSwing);


            // Starting motion: speed factors 5 and 4, counters offset (5 and 11) so the two axes
            // are out of phase, period divisor 5, minimum magnitudes 30 and 40.
            fish1_vel.fish_velx = 5.0f;
            fish1_vel.fish_vely = 4.0f;
            fish1_vel.vel_scalex = 5;
            fish1_vel.vel_scaley = 11;
            fish1_vel.pe = 5;
            fish1_vel.min_velx = 30;
            fish1_vel.min_vely = 40;

            CCMenuItem loginButton, playButton, aboutButton;
            playButton = CCMenuItemImage.itemFromNormalImage(
              "Images\\playButton",
              "Images\\playButton",
              this,
              new SEL_MenuHandler(playCallback));

            aboutButton = CCMenuItemImage.itemFromNormalImage(
                "Images\\aboutButton",
                "Images\\aboutButton",
                this,
                new SEL_MenuHandler(aboutCallback));
            loginButton = CCMenuItemImage.itemFromNormalImage(
                "Images\\loginButton",
                "Images\\loginButton",
                this,
                new SEL_MenuHandler(loginCallback));

            // Login, Play and About stacked top to bottom, 20 apart, with the menu centred at
            // (240, 277).
            CCMenu menu = CCMenu.menuWithItems(loginButton, playButton, aboutButton);

            // Back button that hides about_screen; it starts hidden along with it.
            back_menu = CCMenu.menuWithItems(CCMenuItemImage.itemFromNormalImage(
                "Images\\back_button",
                "Images\\back_button",
                this,
                new SEL_MenuHandler(backCallback)));

            back_menu.position = new CCPoint(380, 100);

            //Arrange the menu items vertically
            menu.alignItemsVerticallyWithPadding(20);

            //Set the menu position
            menu.position = new CCPoint(240, 277);

            addChild(menu);


            this.addChild(back_menu, 3);

            this.addChild(music_off);
            this.addChild(music_on);

            // Both icons share one spot and only one is visible at a time, so the tap test in step
            // can use music_on's position for either.
            music_on.position = new CCPoint(430, 130);
            music_off.position = music_on.position;
            back_menu.visible = false;


            if (!isMute)
            {
                music_on.visible = true;
                music_off.visible = false;
            }
            else
            {
                music_on.visible = false;
                music_off.visible = true;
            }

            CCMenuItem btleaderboards;
            CCMenuItem btachievements;
            CCMenuItem btlobby;
            btlobby = CCMenuItemImage.itemFromNormalImage(
                          "images\\Lobby",
                          "images\\Lobby1",
                          this,
                          new SEL_MenuHandler(LobbyCallback));
            btlobby.position = new CCPoint(0f, 20);
            btachievements = CCMenuItemImage.itemFromNormalImage(
                "images\\Achievements",
                "images\\Achievements1",
                this,
                new SEL_MenuHandler(AchievementsCallback));
            btachievements.position = new CCPoint(0f, 20);
            btleaderboards = CCMenuItemImage.itemFromNormalImage(
                "images\\Leaderboards",
                "images\\Leaderboards1",
                this,
                new SEL_MenuHandler(LeaderboardsCallback));
            btleaderboards.position = new CCPoint(0f, 20);
            // Form buttons in a row near the bottom, drawn above the main menu at z 1.
            CCMenu mlogon = CCMenu.menuWithItems(btlobby, btleaderboards, btachievements);
            mlogon.alignItemsHorizontallyWithPadding(40);
            mlogon.position = new CCPoint(240, 50);
            this.addChild(mlogon, 1);


            // Only taps are enabled; step reads them every frame.
            TouchPanel.EnabledGestures = GestureType.Tap;
            schedule(step);
            return base.init();
        }

        void loginCallback(CCObject sender)
        {
            if (!isMute)
                sharedEngine.playEffect("sounds/button_effect");

            isLog = true;
            NorroNexFormFactory.Factory.ShowForm("Logon");
            CCDirector.sharedDirector().runningScene.visible = false;
        }

        void playCallback(CCObject sender)
        {
            if (!isMute)
                sharedEngine.playEffect("sounds/button_effect");

            CCScene gameScene = CCScene.node();
            gameScene.addChild(Games.node());
            // pushScene leaves this menu beneath the game scene.
            CCDirector.sharedDirector().pushScene(gameScene);
        }

        void aboutCallback(CCObject sender)
        {
            if (!isMute)
                sharedEngine.playEffect("sounds/button_effect");

            // The About button starts a GameCrazy scene rather than showing about_screen.
            CCScene gameScene = CCScene.node();
            gameScene.addChild(GameCrazy.node());
            CCDirector.sharedDirector().pushScene(gameScene);
        }

        void backCallback(CCObject sender)
        {
            if (!isMute)
                sharedEngine.playEffect("sounds/button_effect");

            // Hides the about panel and its back button together.
            about_screen.visible = false;
            back_menu.visible = false;
        }
        #region XBOX360 function
        public virtual void AchievementsCallback(CCObject pSender)
        {
            isLog = true;
            NorroNexFormFactory.Factory.ShowForm("Achievements");
            CCDirector.sharedDirector().runningScene.visible = false;
        }
        public virtual void LeaderboardsCallback(CCObject pSender)
        {
            isLog = true;
            NorroNexFormFactory.Factory.ShowForm("Leaderboard");
            CCDirector.sharedDirector().runningScene.visible = false;
        }
        public virtual void LobbyCallback(CCObject pSender)
        {
            isLog = true;
            NorroNexFormFactory.Factory.ShowForm("Lobby");
            CCDirector.sharedDirector().runningScene.visible = false;
        }
        #endregion
        void step(float dt)
        {
            // Each frame with Back held either raises Game1's exit prompt or, if a form was
            // opened, only clears isLog, taking that press as closing the form.
            if (isback)
            {
                if (isLog == false)
                {
                   
                    // Game1.Update asks on its next frame whether to quit once this is set.
                    Game1.isExitPre = true;
                    

                }
                else 
                {
                    isLog = false;
                    
                }


            }

            // Every queued gesture is read each frame, so none carry over to later frames.
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample gesture = TouchPanel.ReadGesture();
                GestureType tempType = gesture.GestureType;

                if (tempType == GestureType.Tap)
                {
                    // Touch Y counts down from the top while cocos2d counts up, so it is flipped
                    // against the 800-pixel height. A tap at (440, 660) becomes (440, 140), within
                    // 50 of the icon at (430, 130) on both axes, and toggles mute.
                    if (Math.Abs(gesture.Position.X - music_on.position.x) < 50 &&
                        Math.Abs(800 - gesture.Position.Y - music_on.position.y) < 50)
                    {
                        if (!isMute)
                        {
                            // Only the static flag changes here. Game1.Exit(DialogResult) writes
                            // it to storage when the player quits with OK.
                            isMute = true;
                            music_on.visible = false;
                            music_off.visible = true;
                        }
                        else
                        {
                            isMute = false;
                            music_on.visible = true;
                            music_off.visible = false;
                        }
                    }
                }
            }

            // The swim starts once more than 3.5 s have passed and the smiling fish is hidden; the
            // test uses the time before this frame's dt is added.
            if (timer_a > 3.5f)
            {
                normal_fish.visible = false;
                fish_swim(fish1, dt, ref fish1_vel);
            }

            timer_a += dt;

            // First visit only: after 1.5 s the splash hides, isStarted records this, and the
            // giggle plays.
            if (!isStarted)
            {
                if (timer_a > 1.5f)
                {
                    Eleven.visible = false;
                    isStarted = true;
                    if (!isMute)
                        sharedEngine.playEffect("sounds/giggle");
                }
            }
        }

        /// <summary>
        /// Moves the fish one frame along a wavy path. Each axis moves by its speed factor times dt
        /// times a sine term held at or above a minimum magnitude, the heading follows that motion,
        /// and on leaving the box the factor for that axis flips sign and the position is clamped
        /// onto the edge.
        /// </summary>
        void fish_swim(CCSprite fish, float dt, ref fish_vel fish_vel)
        {
            fish_vel.vel_scalex = fish_vel.vel_scalex + 1;
            fish_vel.vel_scaley = fish_vel.vel_scaley + 1;

            // With pe 5 the angle grows by 3.14/600 per call. At vel_scalex 6 the angle is 0.0314
            // and tempx is about 1.26, below 30, so tempx becomes 30; its magnitude stays between
            // 30 and 40.
            double tempx = 40 * Math.Sin((double)(fish_vel.vel_scalex * 3.14 / (120 * fish_vel.pe)));

            if (Math.Abs(tempx) < fish_vel.min_velx)
            {
                tempx = fish_vel.min_velx;
            }
            // The same for y, with amplitude 60 and minimum 40, so the magnitude of tempy stays
            // between 40 and 60.
            double tempy = 60.0 * Math.Sin((double)(fish_vel.vel_scaley * 3.14 / (120 * fish_vel.pe)));
            if (Math.Abs(tempy) < fish_vel.min_vely)
            {
                tempy = fish_vel.min_vely;
            }

            // The counters wrap to 1 past 1000 and 1500, which keeps the sine angles bounded.
            if (fish_vel.vel_scalex > 1000)
                fish_vel.vel_scalex = 1;
            if (fish_vel.vel_scaley > 1500)
                fish_vel.vel_scaley = 1;
            // Atan2 with the x term first gives the angle from the +y axis toward +x; it is turned
            // into degrees with 3.14, and cocos2d applies rotation clockwise.
            double angle_fish = Math.Atan2(fish_vel.fish_velx * tempx, fish_vel.fish_vely * tempy) * 180 / 3.14;
            fish.rotation = (float)angle_fish;
            // Example at dt 0.033 with tempx 30 and tempy 40: x moves 5 × 0.033 × 30 ≈ 5 pixels
            // and y moves 4 × 0.033 × 40 ≈ 5.3 pixels.
            fish.position.y += fish_vel.fish_vely * dt * (float)tempy;
            fish.position.x += fish_vel.fish_velx * dt * (float)tempx;

            // left holds the largest allowed x (453) and right the smallest (27); top and low
            // bound y between 35 and 720.
            int left = 453;
            int right = 27;
            int top = 720;
            int low = 35;

            // Crossing an edge flips the factor for that axis and clamps the position onto the
            // edge, so the next frame moves back inside.
            if (fish.position.x > left)
            {
                fish_vel.fish_velx = fish_vel.fish_velx * -1;
                fish.position.x = left;
            }
            else if (fish.position.x < right)
            {
                fish_vel.fish_velx = fish_vel.fish_velx * -1;
                fish.position.x = right;
            }

            if (fish.position.y > top)
            {
                fish_vel.fish_vely = fish_vel.fish_vely * -1;
                fish.position.y = top;
                return;
            }

            if (fish.position.y < low)
            {
                fish_vel.fish_vely = fish_vel.fish_vely * -1;
                fish.position.y = low;
                return;
            }
        }
    }
}
