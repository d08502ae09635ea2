namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// Indicates the way the notification message box is dismissed.
    /// </summary>
    public enum NotificationMessageBoxResult
    {
        /// <summary>
        /// The box is dismissed by back button.
        /// </summary>
        Cancelled,

        /// <summary>
        /// The box is dismissed because timer tick.
        /// </summary>
        OK,

        /// <summary>
        /// The box is previewing.
        /// </summary>
        None
    }
}
