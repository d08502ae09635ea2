namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// Provides a set of values for popup results. 
    /// </summary>
    public enum PopUpResult
    {
        /// <summary>
        /// All user input was dismissed. For example, the user pressed the phone's back button.
        /// </summary>
        Cancelled,
        /// <summary>
        /// The user did not respond or there was no user input.
        /// </summary>
        NoResponse,
        /// <summary>
        /// The user dismissed the PopUp, but the results are ready to be used.
        /// </summary>
        UserDismissed,
        /// <summary>
        /// The user selected OK on the PopUp.
        /// </summary>
        Ok
    }
}
