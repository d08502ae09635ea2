using ElviRix.Service;
using System;

namespace ElviRix.Features
{
    /// <summary>
    /// 用于获取标准时间
    /// </summary>
    public class TimeSynchronization : AsyncObject
    {
        /// <summary>
        /// 构造TimeSynchronization对象
        /// </summary>
        public TimeSynchronization()
        {

        }

        /// <summary>
        /// 获取TimeSynchronization操作完成
        /// </summary>
        public event AsyncEventHandler GetUTCTimeCompleted;

        /// <summary>
        /// 返回时间
        /// </summary>
        public DateTime UTCTime { get; internal set; }

        /// <summary>
        /// 发起获取标准时间操作
        /// </summary>
        public void GetUTCTime()
        {
            // The event's current delegate is passed, so a handler added after this call will not
            // be invoked, and with no handler attached a null is passed; no session check runs
            // first.
            NorroNexServiceManager.TimeService.GetUtcTime(this, this.GetUTCTimeCompleted);
        }
    }
}
