namespace ElviRix.Silverlight.Forms
{
    ///<summary>
    /// Indicates the social connect type
    ///</summary>
    public enum SocialConnectType
    {
        /// <summary>
        /// Login to social connect
        /// </summary>
        AccountLogin,

        /// <summary>
        /// Update user state.
        /// </summary>
        UpdateState
    }
}
