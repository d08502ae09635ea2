/*
 * Searches players by keyword on a session fixed at construction, and keeps paging state for the
 * request. Search checks its paging arguments by throwing. It then either stores them and asks the
 * player service to search, or raises SearchCompleted with a session error. In both cases
 * completion is reported through SearchCompleted.
 */
using System;
using System.Collections.Generic;
using ElviRix.Service;

namespace ElviRix.Features
{
    /// <summary>
    /// 通过关键字搜索玩家
    /// </summary>
    public class PlayerSearch : AsyncObject, IPaging
    {
        /// <summary>
        /// 通过会话对象构造搜索对象
        /// </summary>
        /// <param name="session">会话对象</param>
        public PlayerSearch(GameSession session) 
        {
            // A null session is rejected here, which is why Search can read CurrentSession.IsValid
            // without a null check.
            if (session == null) 
            {
                throw new ArgumentNullException("session must not be null.");
            }

            CurrentSession = session;
        }

        /// <summary>
        /// 关联的会话对象
        /// </summary>
        public GameSession CurrentSession { get; private set; }

        /// <summary>
        /// 搜索操作完成
        /// </summary>
        public event AsyncEventHandler SearchCompleted;

        private List<Player> m_PlayerList = new List<Player>();
        /// <summary>
        /// 玩家列表
        /// </summary>
        public List<Player> PlayerList { get { return m_PlayerList; } }

        /// <summary>
        /// 通过关键字发起搜索请求，搜索第一页.
        /// </summary>
        /// <param name="keyword">关键字</param>
        public void Search(string keyword) 
        {
            Search(keyword, 0, 30);   
        }

        /// <summary>
        /// 通过关键字发起搜索请求
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <param name="offset">偏移量, 从0开始</param>
        /// <param name="page_Size">期望每页长度</param>
        public void Search(string keyword, int offset, int page_Size) 
        {
            // A negative offset or page size throws; zero passes both checks.
            if (offset < 0) 
            {
                throw new ArgumentException("offset must be greater than 0");
            }
            if (page_Size < 0) 
            {
                throw new ArgumentException("page_Size must be greater than 0");
            }
            // Only the session given to the constructor is checked, and only for validity; unlike
            // the other features here, there is no login check.
            if (CurrentSession.IsValid)
            {
                // Paging is stored only on the valid path and before the service call, which takes
                // no paging arguments, so the request's paging travels on this object. An invalid
                // session leaves the previous Offset and Size in place.
                this.Offset = offset;
                this.Size = page_Size;

                NorroNexServiceManager.PlayerService.Search(this,keyword, OnSearchCompleted);
            }
            else
            {
                OnSearchCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_SESSION_INVALID)));               
            }
        }

        private void OnSearchCompleted(object sender, AsyncEventArgs e) 
        {
            var handler = SearchCompleted;
            if (handler != null) 
            {
                handler(sender, e);
            }
        }

        #region IPage 成员

        /// <summary>
        /// 偏移量, 从0开始
        /// </summary>
        public int Offset { private set; get; }


        /// <summary>
        /// 期望返回的每页大小
        /// </summary>
        public int Size { private set; get; }

        /// <summary>
        /// Starts true, so a fresh search object reports a next page before any search has run;
        /// only library code can change it.
        /// </summary>
        private bool _CanNext = true;
        /// <summary>
        /// 是否可以返回下一页
        /// </summary>
        public bool CanNext 
        {
            get { return _CanNext; }
            internal set { _CanNext = value; }
        }

        #endregion
    }
}
