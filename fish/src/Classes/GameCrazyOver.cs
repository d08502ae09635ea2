/*
 * Builds a game-over layer on top of the Main background that shows the final score, a play-again
 * and submit-score menu, and a row of buttons that open external forms. initWithScore must run
 * before the layer is used, because it stores the score that submitScoreCallback later sends. The
 * three form callbacks set isloged and hide the running scene. step runs every frame and reads
 * that flag together with isback to decide whether to push a new main-menu scene or just clear the
 * flag.
 */
using cocos2d;
using CocosDenshion;
namespace fish.Classes
{
    partial class GameCrazyOver : Main
    {
        /// <summary>
        /// Set by the form callbacks so that a frame where isback is true clears it instead of
        /// pushing the main menu.
        /// </summary>
        private bool isloged;
        /// <summary>
        /// Returns false without building anything when the base init fails, so callers must check
        /// the result.
        /// </summary>
        public bool initWithScore(int lastScore)
        {
            if (!base.init())
            {
                return false;
            }
            isloged = false;
            currentScore = lastScore;
            CCSprite bg = CCSprite.spriteWithFile("Images\\gameOver");

            bg.position=new CCPoint(240f,650f);
            this.addChild(bg);

            // Hover image of the submit button, kept hidden and shown at the submit item's place
            // once a submission starts.
            submiting = CCSprite.spriteWithFile("Images\\submitScoreButton_hover");
            CCLabelBMFont scoreText = CCLabelBMFont.labelWithString(currentScore.ToString(), "Fonts/bitmapFont");
            scoreText.scaleX = 2.25f;
            scoreText.scaleY = 2.5f;
            this.addChild(scoreText,5);
            scoreText.position=new CCPoint(240f, 450f);

            CCMenuItemImage newGame = CCMenuItemImage.itemFromNormalImage("Images\\playAgainButton", "Images\\playAgainButton", this, playAgainCallback);
            CCMenuItemImage submitScore = CCMenuItemImage.itemFromNormalImage("Images\\submitScoreButton", "Images\\submitScoreButton_hover", this, submitScoreCallback);

            CCMenu menu = CCMenu.menuWithItems(newGame, submitScore);
            // Items are stacked top to bottom, play again then submit, 15 apart around the menu
            // centre at (240, 237), so the submit item sits below that centre near the submiting
            // sprite's y of 198.
            menu.alignItemsVerticallyWithPadding(15f);
            menu.position=new CCPoint(240f, 237f);
            submiting.position=new CCPoint(240f,198f);
            submiting.visible=false;
            this.addChild(menu);
            this.addChild(submiting);

            CCMenuItemImage Lobby = CCMenuItemImage.itemFromNormalImage("images\\Lobby", "images\\Lobby1", this, LobbyCallback);

            // These per-item positions are replaced when alignItemsHorizontallyWithPadding lays
            // the row out below.
            Lobby.position=new CCPoint(0f, 40f);
            CCMenuItemImage Achievements = CCMenuItemImage.itemFromNormalImage("images\\Achievements", "images\\Achievements1", this, AchievementsCallback);
            Achievements.position=new CCPoint(0f, 40f);
            CCMenuItemImage Leaderboards = CCMenuItemImage.itemFromNormalImage("images\\Leaderboards", "images\\Leaderboards1", this, LeaderboardsCallback);
            Leaderboards.position=new CCPoint(0f, 40f);
            CCMenu menu11 = CCMenu.menuWithItems(Lobby, Leaderboards, Achievements);
            menu11.alignItemsHorizontallyWithPadding(40f);
            menu11.position=new CCPoint(240f, 60f);
            this.addChild(menu11, 1);
            // Schedules this class's step every frame, in addition to the one Main.init scheduled.
            this.schedule(step);
            return true;

        }
        private void submitScoreCallback(CCObject sender)
        {
            // The click sound plays only while the main menu is not muted.
            if (!MainMenu.isMute)
            {
                sharedEngine.playEffect("sounds/button_effect");
            }
            submiting.visible=true;
            ElviRix.Features.Leaderboard lb = new ElviRix.Features.Leaderboard(Game1.manager.CurrentSession, "00000000-0000-0000-0000-000000000000");
            // The completion handler is attached before SubmitScore starts, so the completion
            // event is not raised before anyone listens.
            lb.SubmitScoreCompleted += new ElviRix.Features.AsyncEventHandler(lb_SubmitScoreCompleted);
            lb.SubmitScore(currentScore);
        }
        public virtual void AchievementsCallback(cocos2d.CCObject pSender)
        {
            isloged = true;
            ElviRix.Forms.NorroNexFormFactory.Factory.ShowForm("Achievements");
            // The running scene is hidden while the ElviRix form is open.
            CCDirector.sharedDirector().runningScene.visible=false;
        }
        public virtual void LeaderboardsCallback(cocos2d.CCObject pSender)
        {
            isloged = true;
            ElviRix.Forms.NorroNexFormFactory.Factory.ShowForm("Leaderboard");

            CCDirector.sharedDirector().runningScene.visible=false;

        }
        public virtual void LobbyCallback(cocos2d.CCObject pSender)
        {
            isloged = true;
            ElviRix.Forms.NorroNexFormFactory.Factory.ShowForm("Lobby");
            CCDirector.sharedDirector().runningScene.visible=false;
        }
        private void step(float dt)
        {
              
            // Pushes the main menu only when no form callback has set isloged; otherwise it resets
            // isloged, so the flag lasts a single frame.
            if (isback == true)
            {
                if (isloged == false)
                {

                    CCScene pScene = CCScene.node();
                    pScene.addChild(MainMenu.node());
                    // pushScene leaves this scene on the director's stack beneath the new menu
                    // scene.
                    CCDirector.sharedDirector().pushScene(pScene);
                }
                else
                {
                    isloged = false;
                }

            }
        }
    }
}
