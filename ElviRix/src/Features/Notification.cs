/*
 * Holds the push notifications fetched for the logged-in player and starts the fetch. GetList
 * checks the current session and login, reporting either failure through GetListCompleted.
 * Otherwise it passes this object to the notification service, whose completion comes back through
 * the same event.
 */
using System.Collections.Generic;
using ElviRix.Service;

namespace ElviRix.Features {
    /// <summary>
    /// 系统推送信息列表
    /// </summary>
    public class Notification : AsyncObject {
        /// <summary>
        /// List exposes this same instance, so items added by library code are visible to callers;
        /// the backing list is never replaced here.
        /// </summary>
        internal List<NotificationItem> ListInternal = new List<NotificationItem>();

        public Notification() { }

        /// <summary>
        /// 推送信息
        /// </summary>
        public IList<NotificationItem> List { get { return ListInternal; } }

        private NotificationItem _ResetItem;

        internal NotificationItem ResetItem {
            get { return _ResetItem; }
            set { _ResetItem = value; }
        }

        /// <summary>
        /// 获取推送完成事件
        /// </summary>
        public event AsyncEventHandler GetListCompleted;

        /// <summary>
        /// 获取推送
        /// </summary>
        public void GetList() {
            var session = NorroNexGameManager.CurrentSession;
            // The session check comes before the login check, so the CurrentPlayer access never
            // sees a null session.
            if (session == null || !session.IsValid) {
                OnGetListCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_SESSION_INVALID)));
                return;
            }

            if (session.CurrentPlayer == null || session.CurrentPlayer.IsAnonymous) {
                OnGetListCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_NEED_LOGIN)));
                return;
            }

            NorroNexServiceManager.NotificationService.GetList(this, OnGetListCompleted);
        }

        private void OnGetListCompleted(object sender, AsyncEventArgs e) {
            var handler = GetListCompleted;
            if (handler != null) {
                handler(sender, e);
            }
        }
    }
}
