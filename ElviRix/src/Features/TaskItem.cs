using System;

namespace ElviRix.Features
{
    /// <summary>
    /// 任务
    /// </summary>
    public class TaskItem
    {
        /// <summary>
        /// Task items are built only inside this library, so callers read them and never create
        /// them.
        /// </summary>
        internal TaskItem() { }

        /// <summary>
        /// 任务名
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// 任务标题
        /// </summary>
        public string Title { get; internal set; }

        /// <summary>
        /// 图标
        /// </summary>
        public string Icon { get; internal set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; internal set; }

        /// <summary>
        /// 玩家
        /// </summary>
        public string MemberId { get; internal set; }

        /// <summary>
        /// 状态
        /// </summary>
        public TaskState State { get; internal set; }

        /// <summary>
        /// 时间
        /// </summary>
        public DateTime DateTime { get; internal set; }

        /// <summary>
        /// 进度
        /// </summary>
        public string Progress { get; internal set; }

        /// <summary>
        /// 参数
        /// </summary>
        public string Arguments { get; internal set; }
    }
}
