/*
 * User-facing messages as compile-time constants, one of which is a format string.
 */
namespace ElviRix.Silverlight.MyResources
{
    /// <summary>
    /// Texts of the old page set (StartupPage, LobbyPage, PlayerCenterPage, OAuthPage).
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// StartupLogin and LogonCaption hold the same text under separate names, so either can
        /// change alone.
        /// </summary>
        public const string StartupLogin = "Sign in";
        public const string NetworkInvalid = "The network is not available.";
        public const string UploadPhoto = "Tap the picture to upload your photo";
        public const string UpdatePhoto = "Tap the picture to change your photo";
        public const string LogonTipsAnonymous = "You are playing as a guest. Sign in to keep your scores and achievements?";
        /// <summary>
        /// Takes two values: formatting it with "Server busy" and 3 gives "Server busy (3). Please
        /// try again."
        /// </summary>
        public const string LogonRetry = "{0} ({1}). Please try again.";
        public const string LogonCaption = "Sign in";
        public const string LobbyLogon = "Sign in to see your scores, friends and achievements";
    }
}
