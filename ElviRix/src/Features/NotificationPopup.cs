using System.Collections.Generic;

namespace ElviRix.Features {
    /// <summary>
    /// 系统推送弹出信息
    /// </summary>
    public class NotificationPopup {
        /// <summary>
        /// The public Images view returns this same list, so entries added internally show up to
        /// callers without being copied.
        /// </summary>
        internal List<string> ImagesInternal = new List<string>();

        internal NotificationPopup() { }
        /// <summary>
        /// title
        /// </summary>
        public string Title { get; internal set; }

        /// <summary>
        /// content
        /// </summary>
        public string Notification { get; internal set; }

        /// <summary>
        /// icon URL
        /// </summary>
        public IList<string> Images { get { return ImagesInternal; } }
    }
}
