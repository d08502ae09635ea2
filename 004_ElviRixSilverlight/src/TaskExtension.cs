using ElviRix.Features;

namespace ElviRix.Silverlight
{
    /// <summary>
    /// Activation rules for tasks.
    /// </summary>
    internal static class TaskExtension
    {
        /// <summary>
        /// 检测任务是可用的
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        internal static bool IsActivated(this TaskItem item)
        {
            bool result = false;

            // Only NotStarted and InProgress count as activated; Completed, Expired, Rewarded and
            // any unknown state return false.
            switch (item.State)
            {
                case TaskState.NotStarted:
                case TaskState.InProgress:
                    result = true;
                    break;
                case TaskState.Completed:
                    break;
                case TaskState.Expired:
                    break;
                case TaskState.Rewarded:
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
