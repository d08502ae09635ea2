/*
 * Tests scoring through the SDK. Each test opens a session from the class fixture, starts SDK
 * calls through Await and checks what the completion event and the SDK objects report afterwards.
 * Submit and HighScores build a new Leaderboard on every call, so each read shows what the server
 * holds at that point. The offline test points the ELVIRIX_SERVER environment variable at an
 * unused local port and later restores it. That is workable only because the assembly turns off
 * parallel test runs, so no other test sees the changed address.
 */
using System;
using System.Linq;
using ElviRix.Features;
using ElviRix.Service;
using Xunit;
using static ElviRix.Tests.GameServerFixture;

namespace ElviRix.Tests
{
    /// <summary>Scores, achievements and time through the SDK, against the game-server stand-in.</summary>
    public class ScoreTests : IClassFixture<GameServerFixture>
    {
        /// <summary>
        /// The two leaderboard keys are the same IDs that SessionTests expects a fresh session to
        /// list as its leaderboard profiles.
        /// </summary>
        const string Classic = "YOUR_LEADERBOARD_ID", Crazy = "00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// Returns the completion arguments without asserting on them, so callers can check either
        /// a success or a failure.
        /// </summary>
        static AsyncEventArgs Submit(GameSession session, string key, int score)
        {
            Leaderboard board = new Leaderboard(session, key);
            // The handler is attached before SubmitScore starts, so a completion raised during the
            // call itself is still caught.
            return Await(h => { board.SubmitScoreCompleted += h; board.SubmitScore(score); });
        }

        /// <summary>
        /// Fails the test with the server's message if the read failed; the returned board then
        /// holds Scores and MyScore.
        /// </summary>
        static Leaderboard HighScores(GameSession session, string key)
        {
            Leaderboard board = new Leaderboard(session, key);
            AsyncEventArgs e = Await(h => { board.GetHighScoresCompleted += h; board.GetHighScores(); });
            Assert.True(e.Result.ReturnValue, e.Result.ErrorMessage);
            return board;
        }

        [Fact]
        public void Two_players_scores_read_back_as_high_scores_with_their_ranks()
        {
            GameSession session = OpenSession();
            SessionTests.Register(session.CurrentPlayer, "dan");
            // Both registrations go through the same session's current player, so the second
            // registration makes a different account the one that submits next.
            Assert.True(Submit(session, Classic, 100).Result.ReturnValue);
            SessionTests.Register(session.CurrentPlayer, "eve");
            // Tag carries the submitted Score. Worked case: 250 against the one earlier score of
            // 100 gives rank 1, and one score beaten.
            Score submitted = (Score)Submit(session, Classic, 250).Result.Tag;
            Assert.Equal(1, submitted.Rank);
            Assert.Equal(1, submitted.Beaten);

            Leaderboard board = HighScores(session, Classic);
            // The entries come back highest value first, so the later 250 is listed before the
            // earlier 100.
            Assert.Equal(new[] { "eve", "dan" }, board.Scores.Select(s => s.Account));
            Assert.Equal(new object[] { 250, 100 }, board.Scores.Select(s => s.Value));
            Assert.Equal(new[] { 1, 2 }, board.Scores.Select(s => s.Rank));
            // Only the top entry belongs to the account that is current now.
            Assert.True(board.Scores[0].IsMyScore);
            Assert.Equal(1, board.MyScore.Rank);

            MyPlayer player = session.CurrentPlayer;
            Assert.True(Await(h => { player.GetMyScoresCompleted += h; player.GetMyScores(); }).Result.ReturnValue);
            // The account's own list holds just its 250 at rank 1; the 100 belongs to the other
            // account.
            Assert.Equal(1, player.MyScores.Single().Rank);
        }

        [Fact]
        public void A_score_submitted_while_the_server_is_unreachable_is_sent_with_its_rating_and_comment_when_the_next_session_opens()
        {
            GameSession session = OpenSession();
            string server = Environment.GetEnvironmentVariable("ELVIRIX_SERVER");
            // Nothing listens on a free port, so the submit fails with a network error instead of
            // reaching the server.
            Environment.SetEnvironmentVariable("ELVIRIX_SERVER", "http://127.0.0.1:" + FreePort());
            Leaderboard offline = new Leaderboard(session, Crazy);
            AsyncEventArgs e = Await(h => { offline.SubmitScoreCompleted += h; offline.SubmitScore(777, 4, "Nice"); });
            // Restored before any assert runs, so a failing assert cannot leave later tests
            // pointed at the dead port.
            Environment.SetEnvironmentVariable("ELVIRIX_SERVER", server);
            Assert.True(ErrorHandler.IsNetworkError(e.Result.ErrorCode));
            session.Close();

            // The next start reads the queue back from storage, then sends it once its session opens.
            GameSession next = NorroNexGameManager.CreateSession(FishSecretKey);
            // GetLocalScores loads the queued score from storage; the rating goes in as the int 4
            // and is read back as a float.
            Leaderboard queue = new Leaderboard(next, Crazy);
            Await(h => { queue.GetLocalScoresCompleted += h; queue.GetLocalScores(); });
            Assert.Equal(new object[] { 4f, "Nice" }, new object[] { queue.Scores.Single().UserRating, queue.Scores.Single().Comments });
            // Discarding local scores from now on still lets the loaded score go once it is sent.
            NorroNexGameManager.IsDiscardLocalScore = true;
            try
            {
                Assert.True(Await(h => { next.CreateSessionCompleted += h; next.Open(); }).Result.ReturnValue);
                // The queued score is sent after the session opens, not during Open, so the test
                // polls until the board shows it.
                WaitFor(() => HighScores(next, Crazy).Scores.Count > 0);
                // Polls again until the local queue is empty, meaning the loaded score left
                // storage once it was sent.
                WaitFor(() => { Await(h => { queue.GetLocalScoresCompleted += h; queue.GetLocalScores(); }); return queue.Scores.Count == 0; });
            }
            finally
            {
                NorroNexGameManager.IsDiscardLocalScore = false;
            }
            Leaderboard board = HighScores(next, Crazy);
            Assert.Equal(777, board.Scores.Single().Value);
            // No account was registered in either session, so the sent score is stored as
            // anonymous.
            Assert.True(board.Scores.Single().IsAnonymous);
        }

        [Fact]
        public void An_awarded_achievement_shows_as_earned_among_the_games_achievements()
        {
            GameSession session = OpenSession();
            Achievement achievement = new Achievement(session, "FIRST_GAME");
            Assert.True(Await(h => { achievement.AwardCompleted += h; achievement.Award(); }).Result.ReturnValue);
            Assert.True(achievement.IsEarned);
            Assert.Equal("First game", achievement.Name);

            GameAchievement list = session.Achievements;
            Assert.True(Await(h => { list.GetAchievementsCompleted += h; list.GetAchievements(); }).Result.ReturnValue);
            // The game has two achievements in this order, and only the one just awarded is
            // earned.
            Assert.Equal(new[] { "FIRST_GAME", "CRAZY_GAME" }, list.Achievements.Select(a => a.ID));
            Assert.Equal(new[] { true, false }, list.Achievements.Select(a => a.IsEarned));

            // A separate Achievement object is used, so IsEarned and HowTo come from GetProfile
            // and not from the earlier Award.
            Achievement profile = new Achievement(session, "FIRST_GAME");
            Assert.True(Await(h => { profile.GetProfileCompleted += h; profile.GetProfile(); }).Result.ReturnValue);
            Assert.True(profile.IsEarned);
            Assert.Equal("Finish a game.", profile.HowTo);
            Assert.Equal(1, profile.ObtainedPlayerNumber);
        }

        [Fact]
        public void The_servers_time_is_read()
        {
            TimeSynchronization sync = new TimeSynchronization();
            Assert.True(Await(h => { sync.GetUTCTimeCompleted += h; sync.GetUTCTime(); }).Result.ReturnValue);
            // Allows one minute either way between the server's clock and the local clock.
            Assert.InRange(sync.UTCTime, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
        }
    }
}
