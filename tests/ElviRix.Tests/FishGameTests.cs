/*
 * Drives the fish game through its own screens as a player would. Each test starts a fresh
 * FishGame, moves it with Step, Tap and Back at points in the game's space, and checks the outcome
 * through private fields read with the imported Field and Layer helpers. Play, Show and Catch are
 * the shared moves: opening a round from the menu, swapping a game-over layer into the running
 * scene, and arranging one cast over chosen fish. All tests of the class share one
 * GameServerFixture server, which the score submission and the leaderboard read reach.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Threading;
using cocos2d;
using ElviRix.Features;
using fish;
using fish.Classes;
using Xunit;
using static ElviRix.Tests.FishGame;

namespace ElviRix.Tests
{
    /// <summary>
    /// The fish game's jobs through its own screens, as Game1 joins them, on the cocos2d stand-in
    /// and against the game-server stand-in.
    /// </summary>
    public class FishGameTests : IClassFixture<GameServerFixture>
    {
        /// <summary>Starts a round from the menu's play button and waits for it to load.</summary>
        static Games Play(FishGame game)
        {
            // A frame before the tap on the play button and one after it give the menu a frame to
            // take the touch and the new round a frame to load, which isLoaded then confirms.
            game.Step(0.1f);
            game.Tap(240, 277);
            game.Step(0.1f);
            Games games = Assert.IsType<Games>(Layer);
            Assert.True(games.isLoaded);
            return games;
        }

        /// <summary>Shows a game-over layer in the running scene's place, as a round does at its end.</summary>
        static CCScene Show(FishGame game, CCLayer over)
        {
            game.Step(0.1f);
            // A new scene holding only the given layer replaces the running one, and the frame
            // after the replacement lets the director switch to it before Layer is read.
            CCScene scene = CCScene.node();
            scene.addChild(over, 0);
            CCDirector.sharedDirector().replaceScene(scene);
            game.Step(0.1f);
            return scene;
        }

        /// <summary>Moves every fish but the given ones away and those into the net, casts, and runs
        /// the round until the cast is over.</summary>
        static void Catch(FishGame game, Games games, params string[] fish)
        {
            // Every fish sprite and wugui go to (-500, -500), off the screen, so only the named
            // fish can be under the net.
            foreach (string name in Enumerable.Range(1, 12).Select(i => "fish" + i).Append("wugui"))
            {
                Field<CCSprite>(games, name).position = new CCPoint(-500, -500);
            }
            CCPoint net = Field<CCSprite>(games, "net").position;
            foreach (string name in fish)
            {
                // Each fish gets a new point with the net's coordinates, not the net's own
                // CCPoint: points are objects, so sharing one would make moving the fish move the
                // net as well.
                Field<CCSprite>(games, name).position = new CCPoint(net.x, net.y);
            }
            // Flick returns once the sensor thread has started the cast and set gameSuspended, and
            // stepping until it is false again runs the cast to its end.
            game.Flick(games);
            game.StepUntil(() => !games.gameSuspended);
        }

        static string Label(object layer, string name)
        {
            return Field<CCLabelBMFont>(layer, name).m_sString;
        }

        [Fact]
        public void The_menus_play_button_starts_a_round_with_five_lives()
        {
            using (FishGame game = FishGame.Start())
            {
                // A fresh start shows MainMenu as its running layer.
                Assert.IsType<MainMenu>(Layer);
                Games games = Play(game);
                Assert.Equal("5", Label(games, "lifeLabel"));
                Assert.False(games.gameSuspended);
            }
        }

        [Fact]
        public void Catching_a_gray_then_a_blue_fish_scores_with_the_combo_and_gives_back_the_casts_life_and_past_2000_points_the_rating_prompt_is_declined_with_No()
        {
            // With rateapp at 1 and isRated false, the rating prompt is free to appear; the stored
            // setting is set back to 0 once the game is disposed.
            IsolatedStorageSettings.ApplicationSettings["rateapp"] = 1;
            Games.isRated = false;
            using (FishGame game = FishGame.Start())
            {
                Games games = Play(game);
                // fish5 alone scores 100, and the cast's life comes back, so lives stay at 5.
                Catch(game, games, "fish5");
                Assert.Equal("100", Label(games, "scoreLabel"));
                Assert.Equal("5", Label(games, "lifeLabel"));

                Catch(game, games, "fish2");
                // 300 for the blue fish and 50 for the second catch in a row; it also enhances the net.
                Assert.Equal("450", Label(games, "scoreLabel"));
                Assert.Equal("5", Label(games, "lifeLabel"));
                Assert.True(games.isNetEn);

                // One cast catches both fish under the net.
                Catch(game, games, "fish5", "fish2");
                // One cast over both fish takes the score from 450 to 1100, 650 more.
                Assert.Equal("1100", Label(games, "scoreLabel"));

                // Writing the private score straight to 2001 passes the 2000-point mark without
                // more casts; the frame after it lets the round notice and show the rating menu.
                typeof(Games).GetField("score_int", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(games, 2001);
                game.Step(0.1f);
                Assert.True(Field<CCMenu>(games, "ratemenu").visible);
                // This point is the rating menu's No button; declining hides the menu and lets the
                // round go on.
                game.Tap(350, 435);
                Assert.False(Field<CCMenu>(games, "ratemenu").visible);
                Assert.False(games.gameSuspended);
            }
            IsolatedStorageSettings.ApplicationSettings["rateapp"] = 0;
        }

        [Fact]
        public void The_net_wears_out_and_breaks_until_no_life_is_left_and_GameOver_shows_the_score()
        {
            using (FishGame game = FishGame.Start())
            {
                Games games = Play(game);
                // With no fish under the net and no taps, frames of 0.5 s let the net wear through
                // its stages: first net_broken1, then broken, then a lost life, and in the end
                // GameOver.
                game.StepUntil(() => Field<CCSprite>(games, "net_broken1").visible);
                game.StepUntil(() => Field<CCSprite>(games, "broken").visible);
                game.StepUntil(() => Label(games, "lifeLabel") == "4");
                game.StepUntil(() => Layer is GameOver);
                // No catch was made, so GameOver holds a score of 0.
                Assert.Equal(0, Field<int>(Layer, "currentScore"));
                // The round has let its handler go, and the reading that ended the round did not
                // go on to show the broken net and wait on the round's stopped clock.
                Assert.Null(Field<Delegate>(games.accelerometer, "CurrentValueChanged"));
                Assert.False(Field<CCSprite>(games, "broken").visible);
            }
        }

        [Fact]
        public void Pause_stops_the_round_and_the_nets_wear_resume_goes_on_and_restart_begins_it_again()
        {
            using (FishGame game = FishGame.Start())
            {
                Games games = Play(game);
                // The first catch gives the round a score that the restart must later reset to
                // "0".
                Catch(game, games, "fish5");
                // The turtle's bang takes the fish it hits off the screen until the round restarts.
                typeof(Games).GetField("isBang", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(games, true);
                CCSprite banged = Field<CCSprite>(games, "fish6");
                CCPoint net = Field<CCSprite>(games, "net").position;
                // fish6 goes 20 units left of the net's position, close enough for the bang of the
                // next cast to hit it.
                banged.position = new CCPoint(net.x - 20, net.y);
                game.Flick(games);
                game.StepUntil(() => !games.gameSuspended);
                Assert.False(banged.visible);

                // (80, 100) toggles pause: this tap pauses, and the next one at the same point
                // resumes.
                game.Tap(80, 100);
                Assert.True(games.gameSuspended);
                Assert.True(Field<CCSprite>(games, "restart_icon").visible);
                CCPoint fish = Field<CCSprite>(games, "fish6").position;
                // The coordinates are copied out because fish is the sprite's live point, and
                // comparing it with itself would always pass.
                float x = fish.x, y = fish.y;
                // Ten frames of one second each while paused must leave the point where it was.
                game.Step(1, 10);
                Assert.Equal(new[] { x, y }, new[] { fish.x, fish.y });

                game.Tap(80, 100);
                Assert.False(games.gameSuspended);
                Assert.False(Field<CCSprite>(games, "restart_icon").visible);
                // Ten seconds paused wore the net no more: the sensor thread's readings tear and
                // break nothing.
                Thread.Sleep(100);
                Assert.False(Field<CCSprite>(games, "net_broken1").visible);
                Assert.Equal(5, Field<int>(games, "life_int"));

                // Pause again, then (240, 100) is the restart button; the restart resets score and
                // lives and brings the banged fish6 back into view.
                game.Tap(80, 100);
                game.Tap(240, 100);
                Assert.False(games.gameSuspended);
                Assert.Equal("0", Label(games, "scoreLabel"));
                Assert.Equal("5", Label(games, "lifeLabel"));
                Assert.True(banged.visible);
            }
        }

        [Fact]
        public void The_crazy_round_counts_down_three_two_one_then_sixty_seconds_from_the_tips_into_GameCrazyOver()
        {
            using (FishGame game = FishGame.Start(tips: true))
            {
                game.Step(0.1f);
                // With the tips on, (240, 197) on the menu opens the crazy round, which starts
                // suspended at its countdown.
                game.Tap(240, 197);
                game.Step(0.5f);
                GameCrazy crazy = Assert.IsType<GameCrazy>(Layer);
                Assert.True(Field<CCSprite>(crazy, "num_3").visible);
                Assert.True(crazy.gameSuspended);
                // Two frames of 0.5 s make one second, moving the countdown from 3 to 2, and the
                // next pair from 2 to 1.
                game.Step(0.5f, 2);
                Assert.True(Field<CCSprite>(crazy, "num_2").visible);
                game.Step(0.5f, 2);
                Assert.True(Field<CCSprite>(crazy, "num_1").visible);
                game.Step(0.5f, 2);
                // The first run's tips hold the round and its clock until I know.
                Assert.True(crazy.gameSuspended);
                // Forty frames of 0.5 s, 20 s in all, with the tips up leave the counter at its
                // starting 60.
                game.Step(0.5f, 40);
                Assert.Equal("60", Label(crazy, "counter_str"));
                // (380, 40) is the tips' button that releases the round; the counter is still 60
                // right after.
                game.Tap(380, 40);
                Assert.False(crazy.gameSuspended);
                Assert.Equal("60", Label(crazy, "counter_str"));
                // Another 40 frames of 0.5 s, now running, take 20 s off: 60 down to 40.
                game.Step(0.5f, 40);
                Assert.Equal("40", Label(crazy, "counter_str"));
                // With no catch, the round runs out of time into GameCrazyOver with a score of 0.
                game.StepUntil(() => Layer is GameCrazyOver);
                Assert.Equal(0, Field<int>(Layer, "currentScore"));
            }
        }

        [Fact]
        public void Tapping_the_music_icon_mutes_and_unmutes_and_Back_asks_to_quit_keeping_the_choice_on_OK()
        {
            // Console output and input are saved here and restored in the finally, because the
            // test answers the Guide on the console and reads what it prints.
            TextWriter output = Console.Out;
            TextReader input = Console.In;
            StringWriter shown = new StringWriter();
            using (FishGame game = FishGame.Start())
            {
                game.Step(0.1f);
                MainMenu menu = Assert.IsType<MainMenu>(Layer);
                Assert.False(MainMenu.isMute);
                // (430, 130) is the music icon; each tap flips MainMenu.isMute and shows the
                // matching sprite.
                game.Tap(430, 130);
                Assert.True(MainMenu.isMute);
                Assert.True(Field<CCSprite>(menu, "music_off").visible);
                game.Tap(430, 130);
                Assert.False(MainMenu.isMute);
                Assert.True(Field<CCSprite>(menu, "music_on").visible);

                // A third tap leaves the game muted, so the stored mute value shows whether the
                // quit kept that choice.
                game.Tap(430, 130);
                try
                {
                    // The player answers the Guide's question on the console: 1 is Cancel, 0 OK.
                    Console.SetOut(shown);
                    Console.SetIn(new StringReader("1\n"));
                    game.Back();
                    game.Step(0.1f);
                    Assert.Contains("[Message box]", shown.ToString());
                    // The Guide's answer arrives on its own schedule, so the test spins until the
                    // director is no longer paused rather than stepping frames; after Cancel the
                    // stored mute is still 0.
                    Assert.True(SpinWait.SpinUntil(() => !Field<bool>(CCDirector.sharedDirector(), "m_bPaused"), 5000));
                    Assert.Equal(0, IsolatedStorageSettings.ApplicationSettings["mute"]);

                    Console.SetIn(new StringReader("0\n"));
                    game.Back();
                    game.Step(0.1f);
                    // After OK the stored mute value becomes 1.
                    Assert.True(SpinWait.SpinUntil(() => Equals(IsolatedStorageSettings.ApplicationSettings["mute"], 1), 5000));
                }
                finally
                {
                    Console.SetOut(output);
                    Console.SetIn(input);
                }
            }
        }

        [Fact]
        public void The_first_round_holds_on_the_tips_until_I_know_and_remembers_them_seen()
        {
            using (FishGame game = FishGame.Start(tips: true))
            {
                Games games = Play(game);
                game.Step(0.5f, 4);
                Assert.True(games.gameSuspended);
                Assert.True(Field<CCSprite>(games, "tip1").visible);

                game.Tap(380, 90);
                game.Step(0.5f);
                Assert.False(games.gameSuspended);
                Assert.False(Field<CCSprite>(games, "tip1").visible);
                Assert.Equal(0, IsolatedStorageSettings.ApplicationSettings["tip"]);
            }
        }

        [Fact]
        public void GameOvers_submit_button_sends_the_score_to_the_server_and_shows_its_answer()
        {
            TextWriter output = Console.Out;
            StringWriter shown = new StringWriter();
            using (FishGame game = FishGame.Start())
            {
                // Game1 opens its session as it starts.
                game.StepUntil(() => Game1.manager.CurrentSession.IsValid, 0.1f);
                GameOver over = new GameOver();
                // A score of 1234 is what the leaderboard read below looks for.
                over.initWithScore(1234);
                Show(game, over);
                try
                {
                    Console.SetOut(shown);
                    // (240, 195) is the submit button; the submiting sprite shows at once while
                    // the request is out.
                    game.Tap(240, 195);
                    Assert.True(Field<CCSprite>(over, "submiting").visible);
                    // The test is done when the expected message has reached the console and the
                    // submiting sprite is hidden again.
                    game.StepUntil(() => shown.ToString().Contains("提交成功") && !Field<CCSprite>(over, "submiting").visible, 0.1f);
                }
                finally
                {
                    Console.SetOut(output);
                }
                // A separate Leaderboard on the same session reads the server's high scores, which
                // must now hold the submitted 1234.
                Leaderboard board = new Leaderboard(Game1.manager.CurrentSession, "YOUR_LEADERBOARD_ID");
                Assert.True(GameServerFixture.Await(h => { board.GetHighScoresCompleted += h; board.GetHighScores(); }).Result.ReturnValue);
                Assert.Contains(board.Scores, s => Equals(s.Value, 1234));
            }
        }

        [Fact]
        public void A_game_over_screens_achievements_button_opens_the_form_over_the_hidden_scene_until_Back_closes_it_and_Back_leads_to_the_main_menu()
        {
            using (FishGame game = FishGame.Start())
            {
                GameCrazyOver over = new GameCrazyOver();
                // GameCrazyOver is shown directly, with a score of 10, without playing a round.
                over.initWithScore(10);
                CCScene scene = Show(game, over);

                // (380, 60) is the achievements button; the form opens over the scene, which stays
                // hidden while the form shows.
                game.Tap(380, 60);
                Assert.False(scene.visible);
                Assert.NotNull(Game1.manager.ActiveForm);
                // The press that closes the form does not leave the screen; the next one does.
                game.Back();
                game.StepUntil(() => scene.visible, 0.1f);
                Assert.IsType<GameCrazyOver>(Layer);
                game.Back();
                game.Step(0.1f);
                Assert.IsType<MainMenu>(Layer);
            }
        }
    }
}
