/*
 * Represents one push notification and lets the logged-in player reset it. Instances can only be
 * created and filled inside the library, because the constructor and every setter are internal.
 * Reset checks the current session, then login, and raises ResetCompleted with an error for either
 * failure. Otherwise it hands this item to the notification service with the private raiser as
 * callback.
 */
using ElviRix.Service;

namespace ElviRix.Features {
    /// <summary>
    /// 系统推送信息
    /// </summary>
    public class NotificationItem : AsyncObject {
        internal NotificationItem() { }


        /// <summary>
        /// 推送消息ID
        /// </summary>
        public string Id { get; internal set; }

        /// <summary>
        /// 玩家MemberId
        /// </summary>
        public string MemberId { get; internal set; }

        /// <summary>
        /// 推送信息的来源
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// 用于推送消息的标题
        /// </summary>
        public string Title { get; internal set; }

        /// <summary>
        /// 用于推送的参数
        /// </summary>
        public string Arguments { get; internal set; }

        /// <summary>
        /// 该推送消息的状态
        /// </summary>
        public NotificationState State { get; internal set; }

        /// <summary>
        /// 传递给程序的原始数据
        /// </summary>
        public string Data { get; internal set; }

        /// <summary>
        /// 用于标识该推送消息
        /// </summary>
        public string Tag { get; internal set; }

        /// <summary>
        /// 弹出的信息
        /// </summary>
        public NotificationPopup Popup { get; internal set; }

        /// <summary>
        /// 重置操作完成事件
        /// </summary>
        public event AsyncEventHandler ResetCompleted;

        /// <summary>
        /// 重置该推送消息
        /// </summary>
        public void Reset() {
            // The session is captured once, so both checks test the same object even if the global
            // current session changes meanwhile.
            var session = NorroNexGameManager.CurrentSession;
            if (session == null || !session.IsValid) {
                OnResetCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_SESSION_INVALID)));
                return;
            }

            if (session.CurrentPlayer == null || session.CurrentPlayer.IsAnonymous) {
                OnResetCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_NEED_LOGIN)));
                return;
            }

            // Reached only for a valid session with a non-anonymous player. The service receives
            // the whole item, so whatever identifies it travels on this object.
            NorroNexServiceManager.NotificationService.Reset(this, OnResetCompleted);
        }

        private void OnResetCompleted(object sender, AsyncEventArgs e) {
            var handler = ResetCompleted;
            if (handler != null) {
                handler(sender, e);
            }
        }
    }
}
