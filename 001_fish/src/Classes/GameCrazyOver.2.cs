using cocos2d;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
 using CocosDenshion;
using ElviRix;
using ElviRix.Features;

namespace fish.Classes
{
    /// <summary>
    /// Game-over layer for the second mode, with the same layout as GameOver but without the
    /// ElviRix form buttons. Call initWithScore once after construction.
    /// </summary>
    class GameCrazyOver : Main
    {
        int currentScore;
        CCSprite submiting;
        SimpleAudioEngine sharedEngine = SimpleAudioEngine.sharedEngine();

        /// <summary>
        /// Written by Game1.Update on every frame: true only while Back is held.
        /// </summary>
        public static bool isback;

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
            // The hover image is reused as the pending-submission indicator and stays hidden until
            // submit is tapped.
            submiting = CCSprite.spriteWithFile("Images\\submitScoreButton_hover");
            
            CCLabelBMFont scoreLabel = CCLabelBMFont.labelWithString(currentScore.ToString(), "Fonts/bitmapFont");
            scoreLabel.scaleX = 2.25f;
            scoreLabel.scaleY = 2.5f;
            // Z-order 5 keeps the score above the background.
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

            CCMenu menu = CCMenu.menuWithItems(playAgain, submitScore);
            menu.alignItemsVerticallyWithPadding(15);
            menu.position = new CCPoint(240, 237);


            submiting.position = new CCPoint(240, 198);
            submiting.visible = false;
            addChild(menu);
            addChild(submiting);

            schedule(step);
            return true;
        }

        void playAgainCallback(CCObject sender)
        {
            if (!MainMenu.isMute)
                sharedEngine.playEffect("sounds/button_effect");
            CCScene CrazygameScene = CCScene.node();
            CrazygameScene.addChild(GameCrazy.node());
            // pushScene keeps this screen beneath the new round.
            CCDirector.sharedDirector().pushScene(CrazygameScene);
            
        }

        void submitScoreCallback(CCObject sender)
        {
            if (!MainMenu.isMute)
                sharedEngine.playEffect("sounds/button_effect");

            submiting.visible = true;
        }

        void lb_SubmitScoreCompleted(object sender, AsyncEventArgs e)
        {
            if (e.Result.ReturnValue)
            {
                MessageBox.Show("提交成功");
                submiting.visible = false;
            }
            else
                MessageBox.Show(e.Result.ErrorMessage);
        }
        void step(float dt)
        {
            // There are no forms on this screen, so any Back press pushes a fresh main menu.
            if (isback)
            {
                
                    CCScene mainmenu = CCScene.node();
                    mainmenu.addChild(MainMenu.node());
                    CCDirector.sharedDirector().pushScene(mainmenu);
                
            }
        }
    }
}
