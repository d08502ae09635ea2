namespace ElviRix.Silverlight
{
    /// <summary>
    /// The category of logon page.
    /// </summary>
    public enum LogonPageCategory
    {
        /// <summary>
        /// Normal mode.
        /// </summary>
        Normal,
        /// <summary>
        /// Social mode.
        /// </summary>
        Social,
        /// <summary>
        /// Create new account mode.
        /// </summary>
        CreateNewAccount
    }
}
