/*
 * Tests sessions and accounts. It covers opening and closing an anonymous session, registering,
 * logging off and on, and which player the next session opens with. Register and NextSession are
 * shared helpers. Register turns a session's current player into a normal account, and ScoreTests
 * and SocialTests call it too. NextSession opens a second session from the game key, as a later
 * game start would. The player that session opens with shows what the SDK kept from the earlier
 * session.
 */
using ElviRix.Features;
using Xunit;
using static ElviRix.Tests.GameServerFixture;

namespace ElviRix.Tests
{
    /// <summary>Sessions and accounts through the SDK, against the game-server stand-in.</summary>
    public class SessionTests : IClassFixture<GameServerFixture>
    {
        internal static void Register(MyPlayer player, string account)
        {
            // Every account gets the password "secret" and a title equal to the upper-cased
            // account name. The ann test relies on this when it expects the title "ANN".
            AsyncEventArgs e = Await(h => { player.CreateAccountCompleted += h; player.CreateAccount(account, "secret", account.ToUpper()); });
            Assert.True(e.Result.ReturnValue, e.Result.ErrorMessage);
        }

        static AsyncEventArgs Logoff(MyPlayer player)
        {
            return Await(h => { player.LogoffCompleted += h; player.Logoff(); });
        }

        static AsyncEventArgs Logon(MyPlayer player, string account, string password)
        {
            return Await(h => { player.LogonCompleted += h; player.Logon(account, password); });
        }

        static GameSession NextSession()
        {
            // Unlike the fixture's OpenSession, this creates and opens the session in two visible
            // steps, so the open result is asserted here.
            GameSession session = NorroNexGameManager.CreateSession(FishSecretKey);
            Assert.True(Await(h => { session.CreateSessionCompleted += h; session.Open(); }).Result.ReturnValue);
            return session;
        }

        [Fact]
        public void An_anonymous_session_opens_with_the_games_leaderboards_and_closes()
        {
            GameSession session = OpenSession();
            Assert.Equal("fish", session.GameID);
            Assert.Equal("Fish", session.Profile.Name);
            Assert.Equal(PlayerType.Anonymous, session.CurrentPlayer.Type);
            Assert.StartsWith("Guest ", session.CurrentPlayer.Title);
            // A fresh session already holds the game's two leaderboard IDs, in this order.
            Assert.Equal(new[] { "YOUR_LEADERBOARD_ID", "00000000-0000-0000-0000-000000000000" }, session.LeaderboardProfiles.ConvertAll(p => p.ID));

            Assert.True(Await(h => { session.QuerySessionCompleted += h; session.Query(); }).Result.ReturnValue);
            Assert.True(Await(h => { session.CloseSessionCompleted += h; session.Close(); }).Result.ReturnValue);
            // After Close the session reports itself invalid.
            Assert.False(session.IsValid);
        }

        [Fact]
        public void The_leaderboard_list_is_read_again_when_the_session_holds_none()
        {
            GameSession session = OpenSession();
            // The list is emptied first, so the count of 2 can only come from
            // GetLeaderboardIdentity reading it again.
            session.LeaderboardProfiles.Clear();
            Assert.True(Await(h => { session.GetLeaderboardIdentityCompleted += h; session.GetLeaderboardIdentity(); }).Result.ReturnValue);
            Assert.Equal(2, session.LeaderboardProfiles.Count);
        }

        [Fact]
        public void A_registered_player_logs_on_and_the_next_session_opens_for_them()
        {
            MyPlayer player = OpenSession().CurrentPlayer;
            Register(player, "ann");
            // The ID is kept to check that logon and the next session both resolve to the same
            // account.
            string id = player.ID;
            Assert.Equal(PlayerType.Normal, player.Type);
            Assert.True(Logoff(player).Result.ReturnValue);

            Assert.True(Logon(player, "ann", "secret").Result.ReturnValue);
            Assert.Equal(id, player.ID);
            Assert.Equal("ANN", player.Title);
            // Logging on again with the stored credentials sends the same password.
            Assert.True(Await(h => { player.LogonCompleted += h; player.Logon(); }).Result.ReturnValue);

            MyPlayer next = NextSession().CurrentPlayer;
            Assert.Equal(PlayerType.Normal, next.Type);
            // The next session opens as the account that was last logged on, not as a new guest.
            Assert.Equal(id, next.ID);
        }

        [Fact]
        public void A_player_who_logs_off_plays_on_anonymously()
        {
            GameSession session = OpenSession();
            Register(session.CurrentPlayer, "bob");
            Assert.True(Logoff(session.CurrentPlayer).Result.ReturnValue);
            Assert.True(session.CurrentPlayer.IsAnonymous);
            Assert.StartsWith("Guest ", session.CurrentPlayer.Title);
            // Logging off replaces the account with a guest but keeps the session valid.
            Assert.True(session.IsValid);

            Assert.Equal(PlayerType.Anonymous, NextSession().CurrentPlayer.Type);
        }

        [Fact]
        public void A_wrong_password_and_a_taken_name_are_refused()
        {
            MyPlayer player = OpenSession().CurrentPlayer;
            Register(player, "cay");
            Logoff(player);

            // A wrong password gives code 1002 and leaves the player not normal; an account name
            // already in use gives 1003.
            Assert.Equal(1002, Logon(player, "cay", "wrong").Result.ErrorCode);
            Assert.NotEqual(PlayerType.Normal, player.Type);
            AsyncEventArgs e = Await(h => { player.CreateAccountCompleted += h; player.CreateAccount("cay", "other", "Cay"); });
            Assert.Equal(1003, e.Result.ErrorCode);
        }
    }
}
