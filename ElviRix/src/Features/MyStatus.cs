/*
 * Holds a status that the logged-in player is about to publish, and sends it through the friends
 * service. Both UpdateStatus overloads check their arguments first and throw on bad input. They
 * then run Validate, which reports a missing or invalid session, or an anonymous player, through
 * UpdateStatusCompleted instead of throwing. Only after that are Content and, for the picture
 * overload, Picture set. The request then goes to the service, which reports back through the same
 * private raiser.
 */
using System;
using System.Linq;
using ElviRix.Service;

namespace ElviRix.Features
{
    /// <summary>
    /// 当前玩家的状态
    /// </summary>
    public class MyStatus : NorroNexStatus
    {
        #region Constructors

        /// <summary>
        /// 构造状态
        /// </summary>
        public MyStatus() {}

        /// <summary>
        /// 根据合约构造状态
        /// </summary>
        /// <param name="contract">SNS合约</param>
        public MyStatus(SNSContract contract) 
        {
            // A null contract is accepted and simply stored; only a non-null contract whose player
            // is anonymous is rejected. SNSContract's constructor refuses a null player, so
            // contract.Player is not null here.
            if (contract != null && contract.Player.Type == PlayerType.Anonymous) 
            {
                throw new InvalidOperationException("player must login before call this method");
            }

            this.Contract = contract;
        }
        #endregion

        internal byte[] Picture { get; private set; }
        internal virtual MyPlayer Owner { get; private set; }

        /// <summary>
        /// SNS合约
        /// </summary>
        public virtual SNSContract Contract { get; internal set; }
        
        /// <summary>
        /// 发送状态更新操作完成
        /// </summary>
        public event AsyncEventHandler UpdateStatusCompleted;

        /// <summary>
        /// 更新状态. 只能更新文本状态.
        /// </summary>
        /// <param name="content">文本内容, 不能为null或空字符串</param>
        public void UpdateStatus(string content) 
        {
            if (string.IsNullOrEmpty(content)) 
            {
                throw new ArgumentException("content must not be null or empty");
            }

            // When Validate fails, it has already raised UpdateStatusCompleted with an error, so
            // returning here leaves Content unchanged and sends nothing.
            if (!Validate()) return;

            Content = content;

            NorroNexServiceManager.FriendsService.UpdateStatus(this, OnUpdateStatusCompleted);
        }

        /// <summary>
        /// 更新状态. 可以附带图片
        /// </summary>
        /// <param name="content">文本内容, 不能为null或空字符串</param>
        /// <param name="picture">附带的图片, 不能为null或者0长度的数组</param>
        public void UpdateStatus(string content, byte[] picture) 
        {
            if (string.IsNullOrEmpty(content)) 
            {
                throw new ArgumentException("content must not be null or empty");
            }

            if (picture == null) 
            {
                throw new ArgumentNullException("picture must not be null");
            }

            if (picture.Length == 0) 
            {
                throw new ArgumentException("picture must not be an empty array");
            }

            // A picture is refused when every byte is zero; a single non-zero byte is enough to
            // pass.
            if (picture.All(new Func<byte, bool>((v) => { return v == 0; })))
            {
                throw new ArgumentException("invalid picture");
            }

            if (!Validate()) return;

            Content = content;
            Picture = picture;

            NorroNexServiceManager.FriendsService.UpdateStatus(this, OnUpdateStatusCompleted);
        }


        /// <summary>
        /// 确认状态是否可以发送, 调用者应该先简单判断, 以免过多调用此方法
        /// </summary>
        private bool Validate() 
        {
            if (NorroNexGameManager.CurrentSession == null || !NorroNexGameManager.CurrentSession.IsValid) 
            {
                // Session and login failures are delivered synchronously through the completion
                // event, with this as sender. Callers must handle these errors in the event
                // handler, not in a catch block.
                OnUpdateStatusCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_SESSION_INVALID)));
                return false;
            }

            if (NorroNexGameManager.CurrentSession.CurrentPlayer == null || NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous) 
            {
                OnUpdateStatusCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_NEED_LOGIN)));
                return false;
            }

            // Owner is recorded only when both checks pass, just before the caller hands this
            // object to the service.
            this.Owner = NorroNexGameManager.CurrentSession.CurrentPlayer;
            return true;
        }

        private void OnUpdateStatusCompleted(object sender, AsyncEventArgs e) 
        {
            // Copying the event to a local first means that a handler removed on another thread
            // between the null check and the call cannot cause a null dereference.
            var handler = UpdateStatusCompleted;
            if (handler != null) 
            {
                handler(sender, e);
            }
        }
    }
}
