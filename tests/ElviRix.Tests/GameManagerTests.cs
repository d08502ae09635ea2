/*
 * Checks that Deactivated stores the current session's open state and its player, and that
 * Activated restores them into the fresh session that CreateSession gives a restarted process.
 */
using ElviRix.Features;
using Microsoft.Phone.Shell;
using Xunit;

namespace ElviRix.Tests
{
    public class GameManagerTests
    {
        [Fact]
        public void Deactivated_then_Activated_restores_the_session_its_game_and_player()
        {
            GameSession session = NorroNexGameManager.CreateSession("SUSPEND_SECRET");
            session.ID = "session-1";
            session.GameID = "game-1";
            session.TimeOut = 600;
            session.Profile = new GameProfile { ID = "game-1" };
            MyPlayer player = session.CurrentPlayer;
            player.ID = "player-1";
            player.AccountName = "ann";
            player.PlayerTicket = "ticket-1";
            player.Title = "Ann";
            player.Type = PlayerType.Normal;

            // Stores the current session's state before any new session replaces it.
            NorroNexGameManager.Deactivated();
            // The tombstoned process comes back with a session that is not open yet.
            NorroNexGameManager.CreateSession("SUSPEND_SECRET");
            NorroNexGameManager.Activated(new ActivatedEventArgs(false));

            GameSession restored = NorroNexGameManager.CurrentSession;
            // The restored session counts as open, and it carries every value set before
            // Deactivated.
            Assert.True(restored.IsValid);
            Assert.Equal("session-1", restored.ID);
            Assert.Equal("game-1", restored.GameID);
            Assert.Equal(600, restored.TimeOut);
            Assert.Equal("game-1", restored.Profile.ID);
            Assert.Equal("player-1", restored.CurrentPlayer.ID);
            Assert.Equal("ann", restored.CurrentPlayer.AccountName);
            Assert.Equal("ticket-1", restored.CurrentPlayer.PlayerTicket);
            Assert.Equal(PlayerType.Normal, restored.CurrentPlayer.Type);
        }
    }
}
