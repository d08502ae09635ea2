/*
 * Fetches the logged-in player's in-progress and finished tasks in pages and holds them in two
 * lists. Both fetch methods check their paging arguments by throwing. They then check session and
 * login, reporting failures through their own completion event. Finally they store Offset and Size
 * and call the task service with a private raiser as callback. The two fetches share a single
 * Offset, Size and CanNext, so each call overwrites the paging state of the other.
 */
using System;
using System.Collections.Generic;
using ElviRix.Service;

namespace ElviRix.Features
{
    /// <summary>
    /// 任务
    /// </summary>
    public class Task : AsyncObject,IPaging
    {
        /// <summary>
        /// Backing lists exposed unchanged by ActivatedTask and FinishedTask, so callers see
        /// whatever library code puts in them.
        /// </summary>
        internal List<TaskItem> ActivatedTaskInternal = new List<TaskItem>();
        internal List<TaskItem> FinishedTaskInternal = new List<TaskItem>();

        /// <summary>
        /// 初始化任务
        /// </summary>
        public Task() 
        {
            // Matches the defaults of the parameterless fetch methods: offset 0, page size 30.
            this.Offset = 0;
            this.Size = 30;
        }

        /// <summary>
        /// 正在进行的任务
        /// </summary>
        public IList<TaskItem> ActivatedTask 
        {
            get { return ActivatedTaskInternal; }
        }

        /// <summary>
        /// 完成的任务
        /// </summary>
        public IList<TaskItem> FinishedTask 
        {
            get { return FinishedTaskInternal; }
        }

        /// <summary>
        /// 进行中的任务列表获取完成事件
        /// </summary>
        public event AsyncEventHandler GetActivatedTaskCompleted;

        /// <summary>
        /// 完成的任务列表获取完成事件
        /// </summary>
        public event AsyncEventHandler GetFinishedTaskCompleted;

        /// <summary>
        /// 获取正在进行的任务, 只获取第一页
        /// </summary>
        public void GetActivatedTask() 
        {
            GetActivatedTask(0, 30);
        }

        /// <summary>
        /// 获取正在进行的任务
        /// </summary>
        /// <param name="offset">偏移量, 从0开始</param>
        /// <param name="page_Size">期望每页大小</param>
        public void GetActivatedTask(int offset, int page_Size) 
        {
            // Negative values throw; a zero offset and a zero page size pass.
            if (offset < 0) 
            {
                throw new ArgumentException("offset must be greater than 0");
            }
            if (page_Size < 0) 
            {
                throw new ArgumentException("page_Size must be greater than 0");
            }

            var session = NorroNexGameManager.CurrentSession;
            if (session == null || !session.IsValid) 
            {
                // Session errors are raised synchronously with this as sender and nothing is
                // stored, so Offset and Size keep their previous values.
                OnGetAcitvatedTaskCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_SESSION_INVALID)));
                return;
            }

            if (session.CurrentPlayer == null || session.CurrentPlayer.IsAnonymous) 
            {
                OnGetAcitvatedTaskCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_NEED_LOGIN)));
                return;
            }

            // Paging is set only after all checks pass. The service call takes no paging
            // arguments, so paging reaches the service only through this object. Example:
            // GetActivatedTask(30, 30) followed by GetFinishedTask() leaves Offset at 0 and Size
            // at 30.
            this.Offset = offset;
            this.Size = page_Size;

            NorroNexServiceManager.TaskService.GetActivatedList(this, OnGetAcitvatedTaskCompleted);
        }

        private void OnGetAcitvatedTaskCompleted(object sender, AsyncEventArgs e) 
        {
            var handler = GetActivatedTaskCompleted;
            if (handler != null) 
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// 获取已完成的任务, 只获取第一页
        /// </summary>
        public void GetFinishedTask() 
        {
            GetFinishedTask(0, 30);
        }


        /// <summary>
        /// 获取已完成的任务
        /// </summary>
        /// <param name="offset">偏移量, 从0开始</param>
        /// <param name="page_Size">期望每页大小</param>
        public void GetFinishedTask(int offset, int page_Size) 
        {
            if (offset < 0) 
            {
                throw new ArgumentException("offset must be greater than 0");
            }
            if (page_Size < 0) 
            {
                throw new ArgumentException("page_Size must be greater than 0");
            }

            var session = NorroNexGameManager.CurrentSession;
            if (session == null || !session.IsValid) 
            {
                OnGetFinishedTaskCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_SESSION_INVALID)));
                return;
            }

            if (session.CurrentPlayer == null || session.CurrentPlayer.IsAnonymous) 
            {
                OnGetFinishedTaskCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorResult.ERR_NEED_LOGIN)));
                return;
            }
            
            this.Offset = offset;
            this.Size = page_Size;

            // Same flow as GetActivatedTask, but against GetFinalizedList and
            // GetFinishedTaskCompleted; the paging stored just above replaces any left by an
            // activated-task fetch.
            NorroNexServiceManager.TaskService.GetFinalizedList(this, OnGetFinishedTaskCompleted);
        }

        private void OnGetFinishedTaskCompleted(object sender, AsyncEventArgs e) 
        {
            var handler = GetFinishedTaskCompleted;
            if (handler != null) 
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// 偏移值
        /// </summary>
        public int Offset { private set; get; }

        /// <summary>
        /// 页大小
        /// </summary>
        public int Size { private set; get; }

        /// <summary>
        /// One flag serves both lists and starts true; only library code can change it.
        /// </summary>
        bool _CanNext = true;
        /// <summary>
        /// 是否还有下一页
        /// </summary>
        public bool CanNext 
        {
            get { return _CanNext; }
            internal set { _CanNext = value; }
        }
    }

}
