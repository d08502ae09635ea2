using System;
using System.Globalization;
using System.Windows.Data;
using ElviRix.Features;
using ElviRix.Silverlight.LanguageResources;

namespace ElviRix.Silverlight.Controls
{
    public class TaskStateTextConverter : IValueConverter
    {
        /// <summary>
        /// Throws if value is null or not a TaskState. States not listed fall through to an empty
        /// string.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TaskState state = (TaskState)value;

            string result = string.Empty;

            switch (state)
            {
                case TaskState.Doing:
                    result = AppResources.TaskPage_InProgressText;
                    break;
                case TaskState.Unlocked:
                    result = AppResources.TaskPage_FinishedText;
                    break;
                case TaskState.Locked:
                // Locked, Unknown and Unfinished all show the same unfinished text.
                case TaskState.Unknown:
                case TaskState.Unfinished:
                    result = AppResources.TaskPage_UnfinishedText;
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// One-way only. Binding back is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
