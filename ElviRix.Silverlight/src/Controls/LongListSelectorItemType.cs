namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// Defines the types of items that the app provides to the PhoneApplicationPage.
    /// </summary>
    public enum LongListSelectorItemType
    {
        /// <summary>
        /// The app did not provide any data.
        /// </summary>
        Unknown,
        /// <summary>
        /// The app provided data that is a regular item.
        /// </summary>
        Item,
        /// <summary>
        /// The app provided a GroupHeader object.
        /// </summary>
        GroupHeader,
        /// <summary>
        /// The app provided a GroupFooter object.
        /// </summary>
        GroupFooter,
        /// <summary>
        /// The app provided a ListHeader object.
        /// </summary>
        ListHeader,
        /// <summary>
        /// The app provided a ListFooter object.
        /// </summary>
        ListFooter
    }
}
