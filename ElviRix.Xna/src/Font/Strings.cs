/*
 * Holds the fixed English texts the forms show, each a read-only property returning a literal.
 * Texts with {0} and {1} are format strings that the caller fills with string.Format.
 */
namespace ElviRix.Font
{
    /// <summary>
    /// The forms' messages and tips.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// string.Format needs at least two arguments for {0} and {1}, or it throws a
        /// FormatException.
        /// </summary>
        public static string ConnectRetry { get { return "Could not connect: {0} (error {1}). Try again."; } }
        public static string DisconnectPC { get { return "Disconnect the phone from the PC to choose a picture."; } }
        public static string LobbyFriends { get { return "Log on to see your friends."; } }
        public static string LobbyLogon { get { return "Log on to keep your scores and achievements and play with friends."; } }
        public static string LobbyNoFriends { get { return "You are not following anyone yet."; } }
        public static string LoginButton { get { return "Log On"; } }
        /// <summary>
        /// Shown by the logon form when the account or password is blank, or when the name is blank
        /// on the new-account page.
        /// </summary>
        public static string LogonMissingFields { get { return "Fill in every field."; } }
        /// <summary>
        /// The logon form fills {0} with the server's error message and {1} with its error code.
        /// </summary>
        public static string LogonRetry { get { return "Could not log on: {0} (error {1}). Try again."; } }
        public static string MyAhievements { get { return "No achievements yet."; } }
        public static string MyGame { get { return "No games yet."; } }
        /// <summary>
        /// Shown instead of the server's own message whenever ErrorHandler.IsNetworkError accepts
        /// the result's code.
        /// </summary>
        public static string NetworkInvalid { get { return "The network is not available."; } }
        public static string SelectPicture { get { return "Move and pinch the picture, then confirm."; } }
    }
}
