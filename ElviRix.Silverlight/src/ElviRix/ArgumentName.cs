/*
 * Holds one string constant per page name, and each value is spelled the same as its field, so
 * callers can share these names instead of repeating literals.
 */
namespace ElviRix
{
    /// <summary>
    /// With no access modifier, the class is internal, so these names are visible only within this
    /// assembly.
    /// </summary>
    static class ArgumentName
    {
        public const string AchievementPage = "AchievementPage";
        public const string AnnouncementPage = "AnnouncementPage";
        public const string FeaturedGamePage = "FeaturedGamePage";
        public const string FriendsListPage = "FriendsListPage";
        public const string GameCenterPage = "GameCenterPage";
        public const string LeaderboardPage = "LeaderboardPage";
        public const string LoginPage = "LoginPage";
        public const string MessageThreadPage = "MessageThreadPage";
        public const string OnlinePlayerPage = "OnlinePlayerPage";
        public const string SearchPage = "SearchPage";
        public const string SendMessagePage = "SendMessagePage";
        public const string TaskPage = "TaskPage";
        public const string UpdateStatusPage = "UpdateStatusPage";
    }
}
