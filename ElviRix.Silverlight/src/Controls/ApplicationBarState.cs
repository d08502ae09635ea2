namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// Gets or sets the state of a ApplicationBar.
    /// </summary>
    public enum ApplicationBarState
    {
        /// <summary>
        /// Hide all App bar icons, except Input Method Editor.
        /// </summary>
        Collapsed,
        /// <summary>
        /// Show all App bar icons.
        /// </summary>
        Expanded
    }
}
