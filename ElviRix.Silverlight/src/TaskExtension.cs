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

            // Only Activated and Tracking count as activated; Finished, Abandoned, Failed and
            // any unknown state return false.
            switch (item.State)
            {
                case TaskState.Activated:
                case TaskState.Tracking:
                    result = true;
                    break;
                case TaskState.Finished:
                    break;
                case TaskState.Abandoned:
                    break;
                case TaskState.Failed:
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
