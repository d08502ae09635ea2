/*
 * Checks how failures reach callers through the completion arguments. Three cases are covered: an
 * Error reply from the server, an HTTP error status, and a refusal the SDK raises itself for a
 * closed session. Both helpers return the arguments without asserting, so each test checks the
 * error fields it expects.
 */
using System;
using ElviRix.Features;
using ElviRix.Service;
using Xunit;
using static ElviRix.Tests.GameServerFixture;

namespace ElviRix.Tests
{
    /// <summary>How the SDK reports a server's refusals and failures.</summary>
    public class ServerErrorTests : IClassFixture<GameServerFixture>
    {
        static AsyncEventArgs GetHighScores(Leaderboard board)
        {
            return Await(h => { board.GetHighScoresCompleted += h; board.GetHighScores(); });
        }

        static AsyncEventArgs GetTime()
        {
            TimeSynchronization sync = new TimeSynchronization();
            return Await(h => { sync.GetUTCTimeCompleted += h; sync.GetUTCTime(); });
        }

        [Fact]
        public void An_Error_reply_gives_the_servers_code_and_message()
        {
            AsyncEventArgs e = GetHighScores(new Leaderboard(OpenSession(), "NO_SUCH_BOARD"));
            // An unknown board key yields error code 1005, with a message that names the key.
            Assert.Equal(1005, e.Result.ErrorCode);
            Assert.Contains("NO_SUCH_BOARD", e.Result.ErrorMessage);
        }

        [Fact]
        public void An_HTTP_error_status_gives_its_code_and_a_404_marks_the_network_lost()
        {
            string server = Environment.GetEnvironmentVariable("ELVIRIX_SERVER");
            // Appending a path segment that has no handler makes the time request end in HTTP 404.
            // The address is restored before the asserts.
            Environment.SetEnvironmentVariable("ELVIRIX_SERVER", server + "/missing");
            AsyncEventArgs e = GetTime();
            Environment.SetEnvironmentVariable("ELVIRIX_SERVER", server);
            Assert.Equal(404, e.Result.ErrorCode);
            // Network.IsConnect is static: the 404 clears it, and the next successful call sets it
            // again.
            Assert.False(Network.IsConnect);

            Assert.True(GetTime().Result.ReturnValue);
            Assert.True(Network.IsConnect);
        }

        [Fact]
        public void A_closed_session_is_refused_by_the_SDK()
        {
            GameSession session = OpenSession();
            // The session is closed first, so the submit below is refused with the SDK's own
            // SessionInvalid code.
            Await(h => { session.CloseSessionCompleted += h; session.Close(); });
            Leaderboard board = new Leaderboard(session, "YOUR_LEADERBOARD_ID");

            AsyncEventArgs e = Await(h => { board.SubmitScoreCompleted += h; board.SubmitScore(1); });
            Assert.Equal(ErrorHandler.ErrorCodes.SessionInvalid, e.Result.ErrorCode);
        }
    }
}
