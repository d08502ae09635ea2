/*
 * Describes one status message from the social service: counters, game details, the publisher and
 * the original message it may repost. It also drives the actions on that status: repost, comment,
 * fetching comments and reposts, deleting the status and deleting a comment. Each action hands
 * this object and a callback to NorroNexServiceManager.FriendsService and finishes through an
 * AsyncEventHandler event. Fetch and delete operations go through private raisers, and the deletes
 * first check session and login, reporting failures through the same event. Repost and Comment
 * give the service their public event delegate directly.
 */
using System;
using ElviRix.Service;

namespace ElviRix.Features
{
    /// <summary>
    /// 来自社交服务的状态信息
    /// </summary>
    public class NorroNexStatus : AsyncObject
    {
        /// <summary>
        /// 构造状态信息
        /// </summary>
        public NorroNexStatus() { }

        /// <summary>
        /// 根据消息数据来源构造状态信息
        /// </summary>
        /// <param name="timeline">消息数据来源</param>
        public NorroNexStatus(Timeline timeline)
        {
            // A null timeline throws before anything is stored, so an instance built this way
            // always has a Timeline; the parameterless constructor leaves it null.
            if (timeline == null)
            {
                throw new NullReferenceException();
            }

            this.Timeline = timeline;
        }

        /// <summary>
        /// 类型
        /// </summary>
        public StatusType Type {set;get;}

        /// <summary>
        /// 评论数
        /// </summary>
        public int CommentCount { set; get; }

        /// <summary>
        /// 转发数
        /// </summary>
        public int RepostCount { set; get; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool IsDeleted { set; get; }

        /// <summary>
        /// 内容
        /// </summary>
        public virtual string Content {set;get;}

        /// <summary>
        /// 消息ID
        /// </summary>
        public string ID { set; get; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime DateTime { set; get; }

        #region Game Information

        /// <summary>
        /// 游戏ID
        /// </summary>
        public string GameId { set; get; }

        /// <summary>
        /// 游戏名
        /// </summary>
        public string GameName { set; get; }

        /// <summary>
        /// 游戏图标
        /// </summary>
        public string GameImage { set; get; }

        /// <summary>
        /// 游戏开发商
        /// </summary>
        public string GameDeveloper { set; get; }
        #endregion

        #region source user information
        /// <summary>
        /// 发布者
        /// </summary>
        public virtual Player Publisher {set;get;}
        #endregion 

        /// <summary>
        /// 图片地址
        /// </summary>
        public virtual string PictureUrl { set; get; }

        /// <summary>
        /// 留言位置
        /// </summary>
        public virtual XLocation Location { get; internal set; }

        /// <summary>
        /// 消息数据来源
        /// </summary>
        public Timeline Timeline { internal set; get; }

        /// <summary>
        /// 消息来源
        /// </summary>
        public string Sources { set; get; }

        /// <summary>
        /// 原始消息
        /// </summary>
        public NorroNexStatus Origin { set; get; }


        #region Event

        /// <summary>
        /// 获取转发信息完成事件
        /// </summary>
        public event AsyncEventHandler GetRepostsCompleted;

        /// <summary>
        /// Field initializers run on every construction, so each status builds its own repost
        /// timeline. It is tied to NorroNexGameManager.CurrentSession as it stands when the object
        /// is created, and later session changes do not rebind it.
        /// </summary>
        private Timeline m_Reposts = new Timeline(NorroNexGameManager.CurrentSession);
        /// <summary>
        /// 转发列表
        /// </summary>
        public Timeline Reposts { get { return m_Reposts; } }

        /// <summary>
        /// 获取评论信息完成事件
        /// </summary>
        public event AsyncEventHandler GetCommentsCompleted;

        /// <summary>
        /// Built the same way as the repost timeline, so the comments and reposts of one status
        /// share the session that was current at creation.
        /// </summary>
        private Timeline m_Comments = new Timeline(NorroNexGameManager.CurrentSession);
        /// <summary>
        /// 评论列表
        /// </summary>
        public Timeline Comments { get { return m_Comments; } }

        /// <summary>
        /// 发送留言操作完成
        /// </summary>
        public event AsyncEventHandler CommentCompleted;

        /// <summary>
        /// 发送转发操作完成
        /// </summary>
        public event AsyncEventHandler RepostCompleted;

        /// <summary>
        /// 删除操作完成
        /// </summary>
        public event AsyncEventHandler DeleteCompleted;

        /// <summary>
        /// 删除评论操作完成
        /// </summary>
        public event AsyncEventHandler DeleteCommentCompleted;

        #endregion

        #region Public Methods

        /// <summary>
        /// 写一条转发, 附带的Location & GameID使用service中的
        /// </summary>
        /// <param name="Text">正文</param>
        public void Repost(string Text) 
        {
            // Passes null as the game ID; the three-argument overload then passes null for both
            // game ID and location on to the service.
            Repost(Text, null);
        }

        /// <summary>
        /// 写一条转发, 附带的Location使用service中的
        /// </summary>
        /// <param name="Text">正文</param>
        /// <param name="GameId">游戏标识</param>
        public void Repost(string Text, string GameId) 
        {
            Repost(Text, GameId, null);
        }

        /// <summary>
        /// 写一条转发
        /// </summary>
        /// <param name="Text">正文</param>
        /// <param name="GameID">游戏标识</param>
        /// <param name="location">位置对象</param>
        public void Repost(string Text, string GameID, XLocation location) 
        {
            // The current player is read from the session at call time, and the event's delegate
            // is passed as it stands now. Handlers subscribed after this call are not invoked for
            // this request, and with no subscriber the service receives null.
            NorroNexServiceManager.FriendsService.Repost(this, NorroNexGameManager.CurrentSession.CurrentPlayer, Text, GameID, location, RepostCompleted);
        }

        /// <summary>
        /// 写一条评论, 附带的Location & GameID使用service中的
        /// </summary>
        /// <param name="Text">正文</param>
        public void Comment(string Text) 
        {
            // Mirrors the Repost overload chain: null game ID here, then null location in the next
            // overload.
            Comment(Text, null);
        }

        /// <summary>
        /// 写一条评论, 附带的Location使用service中的
        /// </summary>
        /// <param name="Text">正文</param>
        /// <param name="GameId">游戏标识</param>
        public void Comment(string Text, string GameId) 
        {
            Comment(Text, GameId, null);
        }

        /// <summary>
        /// 写一条评论
        /// </summary>
        /// <param name="Text">正文</param>
        /// <param name="GameID">游戏标识</param>
        /// <param name="location">位置对象</param>
        public void Comment(string Text, string GameID, XLocation location) 
        {
            // Same pattern as Repost but with CommentCompleted, so the same delegate-snapshot rule
            // applies.
            NorroNexServiceManager.FriendsService.Comment(this, NorroNexGameManager.CurrentSession.CurrentPlayer, Text, GameID, location, CommentCompleted);
        }

        /// <summary>
        /// 获取消息的评论信息
        /// </summary>
        public void GetComments() 
        {
            // Fixed first page: offset 0 and up to 30 items, the same defaults GetReposts uses.
            GetComments(0, 30);
        }

        /// <summary>
        /// 获取消息的评论信息
        /// </summary>
        /// <param name="offset">评论的偏移量, 从0开始计算</param>
        /// <param name="pageSize">期望获取的最大评论数量</param>
        public void GetComments(int offset, int pageSize) 
        {
            // Completion goes through OnGetCommentsCompleted, which reads GetCommentsCompleted
            // only when the service calls back. Handlers added after this call but before
            // completion are still invoked.
            NorroNexServiceManager.FriendsService.GetComments(this, offset, pageSize, OnGetCommentsCompleted);
        }

        private void OnGetCommentsCompleted(object sender, AsyncEventArgs e) 
        {
            var handler = GetCommentsCompleted;
            if (handler != null) 
            {
                handler(sender, e);
            }
        }


        /// <summary>
        /// 获取消息的转发信息
        /// </summary>
        public void GetReposts() 
        {
            GetReposts(0, 30);
        }

        /// <summary>
        /// 获取消息的转发信息
        /// </summary>
        /// <param name="offset">转发的偏移量, 从0开始计算</param>
        /// <param name="pageSize">期望获取的最大转发数量</param>
        public void GetReposts(int offset, int pageSize) 
        {
            // Like GetComments, completion goes through a private raiser that reads
            // GetRepostsCompleted only at callback time.
            NorroNexServiceManager.FriendsService.GetReposts(this, offset, pageSize, OnGetRepostsCompleted);
        }

        private void OnGetRepostsCompleted(object sender, AsyncEventArgs e) 
        {
            var handler = GetRepostsCompleted;
            if (handler != null) 
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// 删除一个消息
        /// </summary>
        public void Delete() 
        {
            // The session is read once into a local, so both checks test the same object even if
            // the global current session changes meanwhile.
            var session = NorroNexGameManager.CurrentSession;
            if (session == null || !session.IsValid) 
            {
                // An invalid or missing session is reported before the login check, so a null
                // session never reaches the CurrentPlayer access below.
                OnDeleteCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_SESSION_INVALID)));
                return;
            }

            if (session.CurrentPlayer == null || session.CurrentPlayer.IsAnonymous) 
            {
                OnDeleteCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_NEED_LOGIN)));
                return;
            }

            // Reached only with a valid session and a non-anonymous player; the service reports
            // back through OnDeleteCompleted.
            NorroNexServiceManager.FriendsService.DeleteStatus(this, OnDeleteCompleted);
        }

        private void OnDeleteCompleted(object sender, AsyncEventArgs e) 
        {
            var handler = DeleteCompleted;
            if (handler != null) 
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// 删除一条评论
        /// </summary>
        /// <param name="comment">待删除的评论对象</param>
        public void DeleteComment(NorroNexStatus comment)
        {
            // A null comment throws at once, before the session checks. Argument errors therefore
            // surface as exceptions, while session and login errors arrive through
            // DeleteCommentCompleted.
            if (comment == null)
            {
                throw new ArgumentNullException("comment");
            }
            
            var session = NorroNexGameManager.CurrentSession;
            if (session == null || !session.IsValid)
            {
                OnDeleteCommentCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_SESSION_INVALID)));
                return;
            }

            if (session.CurrentPlayer == null || session.CurrentPlayer.IsAnonymous)
            {
                OnDeleteCommentCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_NEED_LOGIN)));
                return;
            }
            
            // The service receives both this status and the comment. Completion is routed through
            // the private raiser, so DeleteCommentCompleted is read at callback time.
            NorroNexServiceManager.FriendsService.DeleteComemnt(this, comment, OnDeleteCommentCompleted);
        }
        
        private void OnDeleteCommentCompleted(object sender, AsyncEventArgs e)
        {
            var handler = DeleteCommentCompleted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #endregion
    }
}
