using System;
using System.Threading;
using ElviRix.Features;
using ElviRix.Service;
using Xunit;

namespace ElviRix.Tests
{
    public class LeaderboardTests
    {
        [Fact]
        public void A_score_submitted_offline_is_read_back_from_the_local_scores()
        {
            string server = Environment.GetEnvironmentVariable("ELVIRIX_SERVER");
            // Nothing listens on the discard port: the submit meets a network error.
            Environment.SetEnvironmentVariable("ELVIRIX_SERVER", "http://127.0.0.1:9");
            try
            {
                GameSession session = NorroNexGameManager.CreateSession("OFFLINE_SECRET");
                session.ID = "session-offline";
                session.GameID = "game-1";
                Leaderboard leaderboard = new Leaderboard(session, "board-1");
                AsyncEventArgs submitted = null;
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    leaderboard.SubmitScoreCompleted += (s, e) => { submitted = e; done.Set(); };
                    leaderboard.SubmitScore(1234);
                    Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                }
                Assert.True(ErrorHandler.IsNetworkError(submitted.Result.ErrorCode));

                Leaderboard local = new Leaderboard(session, "any");
                AsyncEventArgs read = null;
                local.GetLocalScoresCompleted += (s, e) => read = e;
                local.GetLocalScores();

                Assert.True(read.Result.ReturnValue);
                Assert.Contains(local.Scores, s => s.LeaderboardId == "board-1" && 1234.Equals(s.Value));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ELVIRIX_SERVER", server);
            }
        }
    }
}
