/*
 * English texts for the forms, each a static read-only property that returns a fixed literal.
 * Unlike const fields, these are read at run time, so a changed text reaches callers without
 * rebuilding them. Form titles are lower case while buttons and labels are capitalised, and the
 * same word can appear under several names in both styles, as LobbyAchievements and
 * AchievementsAchievements do.
 */
namespace ElviRix.Font
{
    /// <summary>
    /// The forms' texts: titles, page names, buttons and labels.
    /// </summary>
    public static class AppResources
    {
        /// <summary>
        /// Each name starts with the form that uses the text, such as AchievementProfile or Lobby,
        /// and the properties are sorted by name.
        /// </summary>
        public static string AchievementProfileDescription { get { return "Description"; } }
        public static string AchievementProfileFormTitle { get { return "Achievement"; } }
        public static string AchievementProfileHowToObtain { get { return "How to obtain"; } }
        /// <summary>
        /// The trailing space lets a score be appended directly: "Score: " + 25 gives "Score: 25".
        /// </summary>
        public static string AchievementProfileScore { get { return "Score: "; } }
        public static string AchievementsAchievements { get { return "achievements"; } }
        public static string AchievementsNotObtained { get { return "not obtained"; } }
        public static string AchievementsObtained { get { return "obtained"; } }
        public static string AnnouncementFormTitle { get { return "announcements"; } }
        public static string AnnouncementProfileDescription { get { return "Details"; } }
        public static string AnnouncementProfileFormTitle { get { return "announcement"; } }
        public static string GameProfileElviRixFeature { get { return "ElviRix features"; } }
        public static string GameProfileFormTitle { get { return "game"; } }
        /// <summary>
        /// The whole text is the placeholder, so formatting it with a game name gives just that
        /// name as the title.
        /// </summary>
        public static string GameProfileFormTitle2 { get { return "{0}"; } }
        public static string GameProfileMarketplace { get { return "Marketplace"; } }
        public static string LeaderboardDaily { get { return "daily"; } }
        public static string LeaderboardFriends { get { return "friends"; } }
        public static string LeaderboardGlobal { get { return "global"; } }
        public static string LeaderboardMyScores { get { return "my scores"; } }
        public static string LeaderboardOfflineScores { get { return "offline scores"; } }
        public static string LeaderboardSelectionFormTitle { get { return "leaderboards"; } }
        public static string LeaderboardWeekly { get { return "weekly"; } }
        public static string Loading { get { return "Loading..."; } }
        /// <summary>
        /// The lobby mixes capitalised item labels with lower-case section titles such as
        /// LobbyFriends, LobbyLobby and LobbyMyCenter.
        /// </summary>
        public static string LobbyAchievements { get { return "Achievements"; } }
        public static string LobbyAnnouncements { get { return "Announcements"; } }
        public static string LobbyElviRixGames { get { return "ElviRix Games"; } }
        /// <summary>
        /// LobbyFollowing returns the same "Following" as PlayerProfileFriends, so the lobby and
        /// the profile show that entry under one label.
        /// </summary>
        public static string LobbyFollowers { get { return "Followers"; } }
        public static string LobbyFollowing { get { return "Following"; } }
        public static string LobbyFriends { get { return "friends"; } }
        public static string LobbyLeaderboards { get { return "Leaderboards"; } }
        public static string LobbyListed { get { return "Listed"; } }
        public static string LobbyLobby { get { return "lobby"; } }
        public static string LobbyMyAchievements { get { return "My Achievements"; } }
        public static string LobbyMyCenter { get { return "my center"; } }
        public static string LobbyMyGames { get { return "My Games"; } }
        public static string LobbyMyScores { get { return "My Scores"; } }
        public static string LobbyOnlinePlayers { get { return "Online Players"; } }
        public static string LogonAccount { get { return "Account"; } }
        /// <summary>
        /// Log On and Log Off are spelled as two words here, while the Silverlight Strings texts
        /// say "Sign in".
        /// </summary>
        public static string LogonButton { get { return "Log On"; } }
        public static string LogonCenterChangePhoto { get { return "Change Photo"; } }
        public static string LogonCenterFormTitle { get { return "my account"; } }
        public static string LogonCenterLogoff { get { return "Log Off"; } }
        public static string LogonCenterSwitchUser { get { return "Switch Account"; } }
        public static string LogonCreateButton { get { return "Create Account"; } }
        public static string LogonFormTitle { get { return "log on"; } }
        public static string LogonName { get { return "Name"; } }
        public static string LogonNewAccount { get { return "new account"; } }
        public static string LogonPassword { get { return "Password"; } }
        public static string LogonSocial { get { return "social"; } }
        public static string MyAchievementsAllGames { get { return "All games"; } }
        public static string MyAchievementsFormTitle { get { return "achievements"; } }
        /// <summary>
        /// Takes one argument: the name Player1 gives "Player1's achievements".
        /// </summary>
        public static string MyAchievementsFormTitle2 { get { return "{0}'s achievements"; } }
        public static string MyAchievementsRecent { get { return "Recent"; } }
        public static string MyGamesFormTitle { get { return "games"; } }
        /// <summary>
        /// The same pattern for games: Player1 gives "Player1's games".
        /// </summary>
        public static string MyGamesFormTitle2 { get { return "{0}'s games"; } }
        /// <summary>
        /// NoItems is one shared text for any empty list, not one per form.
        /// </summary>
        public static string NoItems { get { return "No items"; } }
        public static string OnlinePlayerFormTitle { get { return "online players"; } }
        public static string PauseFormTitle { get { return "paused"; } }
        public static string PauseMainMenu { get { return "Main Menu"; } }
        public static string PauseReturn { get { return "Return to Game"; } }
        /// <summary>
        /// These four label the picture chooser's steps. Its Cancel repeats
        /// SocialConnectCancelButton's text under its own name, so the two can change separately.
        /// </summary>
        public static string PictureSelectionBackLabel { get { return "Back"; } }
        public static string PictureSelectionCancelLabel { get { return "Cancel"; } }
        public static string PictureSelectionConfirmLabel { get { return "Confirm"; } }
        public static string PictureSelectionSelectLabel { get { return "Select"; } }
        public static string PlayerProfileAchievements { get { return "Achievements"; } }
        /// <summary>
        /// "Follow" is the action that matches the "Following" label of PlayerProfileFriends.
        /// </summary>
        public static string PlayerProfileAddFriends { get { return "Follow"; } }
        public static string PlayerProfileFormTitle { get { return "profile"; } }
        /// <summary>
        /// Like GameProfileFormTitle2, the text is only the placeholder, so the formatted title
        /// equals the argument.
        /// </summary>
        public static string PlayerProfileFormTitle2 { get { return "{0}"; } }
        public static string PlayerProfileFriends { get { return "Following"; } }
        public static string PlayerProfileGames { get { return "Games"; } }
        public static string PromoteGamesApps { get { return "apps"; } }
        public static string PromoteGamesFeatured { get { return "featured"; } }
        public static string PromoteGamesGames { get { return "games"; } }
        public static string SicialConnectSocialConncet { get { return "social connect"; } }
        public static string SocialConnectCancelButton { get { return "Cancel"; } }
        public static string SocialConnectConnectFailed { get { return "connect failed"; } }
        /// <summary>
        /// Takes one argument: formatting it with "Net" gives "not connected to Net".
        /// </summary>
        public static string SocialConnectNotConnected { get { return "not connected to {0}"; } }
        public static string SocialConnectRetryButton { get { return "Retry"; } }
        public static string SocialConnectValidating { get { return "Validating..."; } }
        public static string SocialLoginResultLoginFailed { get { return "log on failed"; } }
        /// <summary>
        /// Also takes one argument: "Net" gives "logged on with Net".
        /// </summary>
        public static string SocialLoginResultLoginSucess { get { return "logged on with {0}"; } }
        public static string SocialLoginResultOkButton { get { return "OK"; } }
        /// <summary>
        /// These capitalised startup labels match the old page set's lower-case Startup constants
        /// one for one, except StartupExit, which has no counterpart there.
        /// </summary>
        public static string StartupAbout { get { return "About"; } }
        public static string StartupAchievements { get { return "Achievements"; } }
        public static string StartupContinue { get { return "Continue"; } }
        public static string StartupExit { get { return "Exit"; } }
        public static string StartupGameCenter { get { return "Game Center"; } }
        public static string StartupHelp { get { return "Help"; } }
        public static string StartupLeaderboards { get { return "Leaderboards"; } }
        public static string StartupNewGame { get { return "New Game"; } }
        public static string StartupOptions { get { return "Options"; } }
        public static string StartupRate { get { return "Rate"; } }
    }
}
