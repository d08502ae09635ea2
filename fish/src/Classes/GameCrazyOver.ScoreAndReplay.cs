/*
 * Holds the game-over layer's shared fields and two of its handlers. playAgainCallback starts a
 * fresh crazy-mode round above this screen, and lb_SubmitScoreCompleted reports the leaderboard
 * result, hiding the submitting indicator only on success.
 */
using cocos2d;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
 using CocosDenshion;
using ElviRix;
using ElviRix.Features;

namespace fish.Classes
{
    partial class GameCrazyOver : Main
    {
        /// <summary>
        /// Set once by initWithScore. It is both the number shown on screen and the value that
        /// submitScoreCallback sends.
        /// </summary>
        int currentScore;
        CCSprite submiting;
        SimpleAudioEngine sharedEngine = SimpleAudioEngine.sharedEngine();

        /// <summary>
        /// Written by Game1.Update on every frame: true only while Back is held.
        /// </summary>
        public static bool isback;

        void playAgainCallback(CCObject sender)
        {
            if (!MainMenu.isMute)
                sharedEngine.playEffect("sounds/button_effect");
            CCScene CrazygameScene = CCScene.node();
            CrazygameScene.addChild(GameCrazy.node());
            // pushScene keeps this screen beneath the new round.
            CCDirector.sharedDirector().pushScene(CrazygameScene);
            
        }

        void lb_SubmitScoreCompleted(object sender, AsyncEventArgs e)
        {
            // On failure the returned error text is shown instead, and the indicator stays up.
            if (e.Result.ReturnValue)
            {
                MessageBox.Show("提交成功");
                submiting.visible = false;
            }
            else
                MessageBox.Show(e.Result.ErrorMessage);
        }
    }
}
