/*
 * Menu labels and sign-in messages as lower-case const fields. Their values are copied into each
 * assembly that uses them when it is compiled, so a changed value reaches those assemblies only
 * after they are rebuilt.
 */
namespace ElviRix.Silverlight.MyResources
{
    /// <summary>
    /// Menu texts of the old page set; LobbyPage compares a tapped item's text with them.
    /// </summary>
    public static class AppResources
    {
        /// <summary>
        /// LobbyLeaderboards and StartupLeaderboards hold the same text, as do the two Achievements
        /// constants, so comparing a tapped item's text cannot tell which of the pair it came from.
        /// </summary>
        public const string LobbyLeaderboards = "leaderboards";
        public const string LobbyAchievements = "achievements";
        public const string LobbyOnlinePlayers = "online players";
        public const string LobbyAnnouncements = "announcements";
        public const string LobbyElviRixGames = "more games";
        public const string StartupNewGame = "new game";
        public const string StartupContinue = "continue";
        public const string StartupGameCenter = "game center";
        public const string StartupLeaderboards = "leaderboards";
        public const string StartupAchievements = "achievements";
        public const string StartupHelp = "help";
        public const string StartupRate = "rate";
        public const string StartupAbout = "about";
        public const string StartupOptions = "options";
        public const string OAuthSNSLogging = "Signing in...";
        public const string OAuthLoginSucess = "Signed in with {0}";
        public const string OAuthLoginFailed = "Sign-in failed";
    }
}
