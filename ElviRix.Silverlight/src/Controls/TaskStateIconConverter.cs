/*
 * Turns a task's state into the pack URI of its status icon inside the ElviRix.Silverlight
 * assembly, so an image binding can display it. Tracking and Finished each get their own image. A
 * state not listed leaves the result null.
 */
using ElviRix.Features;
using System;
using System.Globalization;
using System.Windows.Data;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Controls
{
    public class TaskStateIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed TaskState; unboxing null or any other type throws.
            TaskState state = (TaskState)value;

            string result = null;

            switch (state)
            {
                case TaskState.Tracking:
                    result = "/ElviRix.Silverlight;component/Images/Task/Task_doing.png";
                    break;
                case TaskState.Finished:
                    result = "/ElviRix.Silverlight;component/Images/Task/Task_complete.png";

                    break;
                case TaskState.Activated:
                case TaskState.Abandoned:
                case TaskState.Failed:
                    // Activated, Abandoned and Failed share one icon, the same grouping as
                    // TaskStateTextConverter.
                    result = "/ElviRix.Silverlight;component/Images/Task/Task_unlock.png";

                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Conversion is one-way; ConvertBack ignores its input and returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
