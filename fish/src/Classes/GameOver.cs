/*
 * Builds the end-of-round screen for one score: a title image, the score in a bitmap font, a menu
 * to play again or submit the score to an ElviRix leaderboard, and a row of buttons that open
 * ElviRix forms. Callers must use initWithScore, which runs init first and stores the score that
 * submission later sends. A per-frame step reads the static isback flag, which Game1 refreshes
 * every frame from the Back button. It then either pushes a fresh main menu or takes the Back
 * press as closing a form.
 */
using ElviRix.Features;
using ElviRix;
using ElviRix.Forms;

using cocos2d;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
 using CocosDenshion;

namespace fish.Classes
{
    class GameOver : Main
    {
        /// <summary>
        /// Score passed to initWithScore; shown in the label and sent by submitScoreCallback.
        /// </summary>
        int currentScore;
        /// <summary>
        /// Image shown while a submission is pending; it is hidden again only when the leaderboard
        /// reports success.
        /// </summary>
        CCSprite submiting;
        SimpleAudioEngine sharedEngine = SimpleAudioEngine.sharedEngine();
        /// <summary>
        /// Set when an ElviRix form opens from this screen, so the next Back press is taken as
        /// closing that form rather than leaving the screen.
        /// </summary>
        bool isloged;
        /// <summary>
        /// Written every frame by Game1.Update: true for each frame the Back button is held, false
        /// otherwise.
        /// </summary>
        public static bool isback;

        /// <summary>
        /// Returns false without building anything if the base init fails.
        /// </summary>
        public bool initWithScore(int lastScore)
        {
            if (!init())
            {
                return false;
            }
            currentScore = lastScore;
          
            CCSprite gameover = CCSprite.spriteWithFile("Images\\gameOver");
            gameover.position = new CCPoint(240, 650);
            this.addChild(gameover);
            submiting = CCSprite.spriteWithFile("Images\\submitScoreButton_hover");
            
            CCLabelBMFont scoreLabel = CCLabelBMFont.labelWithString(currentScore.ToString(), "Fonts/bitmapFont");
            scoreLabel.scaleX = 2.25f;
            scoreLabel.scaleY = 2.5f;
            this.addChild(scoreLabel, 5);
            scoreLabel.position = new CCPoint(240, 450);

            CCMenuItem playAgain = CCMenuItemImage.itemFromNormalImage(
                "Images\\playAgainButton",
                "Images\\playAgainButton",
                this,
                new SEL_MenuHandler(playAgainCallback));
         
            CCMenuItem submitScore = CCMenuItemImage.itemFromNormalImage(
                "Images\\submitScoreButton",
                "Images\\submitScoreButton_hover",
                this,
                new SEL_MenuHandler(submitScoreCallback));

            CCMenuItem btleaderboards;
            CCMenuItem btachievements;
            CCMenuItem btlobby;
            // Play again sits above Submit score, 15 apart, with the menu centred at (240, 237).
            CCMenu menu = CCMenu.menuWithItems(playAgain, submitScore);
            menu.alignItemsVerticallyWithPadding(15);
            menu.position = new CCPoint(240, 237);


            submiting.position = new CCPoint(240, 198);
            submiting.visible = false;
            addChild(menu);
            // Added after the menu at the same z, so when shown it draws on top of it.
            addChild(submiting);

            btlobby = CCMenuItemImage.itemFromNormalImage(
                          "images\\Lobby",
                          "images\\Lobby1",
                          this,
                          new SEL_MenuHandler(LobbyCallback));
        
            btlobby.position = new CCPoint(0f, 40);
            btachievements = CCMenuItemImage.itemFromNormalImage(
                "images\\Achievements",
                "images\\Achievements1",
                this,
                new SEL_MenuHandler(AchievementsCallback));
            btachievements.position = new CCPoint(0f, 40);
            btleaderboards = CCMenuItemImage.itemFromNormalImage(
                "images\\Leaderboards",
                "images\\Leaderboards1",
                this,
                new SEL_MenuHandler(LeaderboardsCallback));
            btleaderboards.position = new CCPoint(0f, 40);
            // Form buttons in a row near the bottom, drawn above the z 0 children because of z 1.
            CCMenu mlogon = CCMenu.menuWithItems(btlobby, btleaderboards, btachievements);
            mlogon.alignItemsHorizontallyWithPadding(40);
            mlogon.position = new CCPoint(240, 60);
            this.addChild(mlogon, 1);
            // From here step runs every frame; it is the only code here that reacts to Back.
            schedule(step);
            return true;
        }

        void playAgainCallback(CCObject sender)
        {
            if (!MainMenu.isMute)
                sharedEngine.playEffect("sounds/button_effect");

            CCScene gameScene = CCScene.node();
            gameScene.addChild(Games.node());
            // pushScene keeps this screen beneath the new game on the director's scene stack.
            CCDirector.sharedDirector().pushScene(gameScene);
        }

        void submitScoreCallback(CCObject sender)
        {
            if (!MainMenu.isMute)
                sharedEngine.playEffect("sounds/button_effect");

            submiting.visible = true;
            // The leaderboard is bound to the ElviRix session Game1 opened at start-up.
            Leaderboard lb = new Leaderboard(Game1.manager.CurrentSession, "YOUR_LEADERBOARD_ID");
            // The handler is attached before SubmitScore is called, so the completion event is not
            // missed.
            lb.SubmitScoreCompleted += new AsyncEventHandler(lb_SubmitScoreCompleted);
            lb.SubmitScore(currentScore);
        }

        void lb_SubmitScoreCompleted(object sender, AsyncEventArgs e)
        {
            // On success a confirmation shows and the pending image hides; on failure the
            // service's error text shows and the image stays visible.
            if (e.Result.ReturnValue)
            {
                MessageBox.Show("提交成功");
                submiting.visible = false;
            }
            else
                MessageBox.Show(e.Result.ErrorMessage);
        }

        #region ElviRix forms
        public virtual void AchievementsCallback(CCObject pSender)
        {
            isloged = true;
            NorroNexFormFactory.Factory.ShowForm("Achievements");
            // The running scene is hidden so the ElviRix form drawn by the XNA component shows.
            // Game1.manager_UIExiting makes it visible again when the form closes.
            CCDirector.sharedDirector().runningScene.visible = false;
        }
        public virtual void LeaderboardsCallback(CCObject pSender)
        {
            isloged = true;
            NorroNexFormFactory.Factory.ShowForm("Leaderboard");
            CCDirector.sharedDirector().runningScene.visible = false;
        }
        public virtual void LobbyCallback(CCObject pSender)
        {
            isloged = true;
            NorroNexFormFactory.Factory.ShowForm("Lobby");
            CCDirector.sharedDirector().runningScene.visible = false;
        }
        #endregion
        void step(float dt)
        {
            // With Back held and no form opened, a new main menu scene is pushed on top of this
            // one; if a form was opened, the press is taken as closing it and the flag is cleared.
            if (isback)
            {
                if (isloged == false)
                {
                    CCScene mainmenu = CCScene.node();
                    mainmenu.addChild(MainMenu.node());
                    CCDirector.sharedDirector().pushScene(mainmenu);
                }
                else
                {
                    isloged = false;
                }
            }
        }
    }
}
