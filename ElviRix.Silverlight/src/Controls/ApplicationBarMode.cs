namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// Gets or sets the mode of a ApplicationBar.
    /// </summary>
    public enum ApplicationBarMode
    {
        /// <summary>
        /// The whole ApplicationBar is shown.
        /// </summary>
        Default,
        /// <summary>
        /// The ApplicationBar is minimized.
        /// </summary>
        Minimized
    }
}
