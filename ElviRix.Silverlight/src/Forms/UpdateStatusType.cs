namespace ElviRix.Silverlight.Forms
{
    ///<summary>
    /// Indicates that Update status type
    ///</summary>
    public enum UpdateStatusType
    {
        /// <summary>
        /// new status
        /// </summary>
        New, 

        /// <summary>
        /// new comment
        /// </summary>
        Comment, 

        /// <summary>
        /// repost a notification
        /// </summary>
        Repost, 

        /// <summary>
        /// reply to a notification
        /// </summary>
        Reply
    }
}
