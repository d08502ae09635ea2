/*
 * Maps a task's state to the localized label from AppResources that is shown for it, for use in
 * text bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ElviRix.Features;
using ElviRix.Silverlight.LanguageResources;

namespace ElviRix.Silverlight.Controls
{
    public class TaskStateTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TaskState state = (TaskState)value;

            // Starts as an empty string rather than null, so a state outside the listed cases
            // yields blank text instead of null.
            string result = string.Empty;

            switch (state)
            {
                case TaskState.Tracking:
                    result = AppResources.TaskPage_InProgressText;
                    break;
                case TaskState.Finished:
                    result = AppResources.TaskPage_FinishedText;
                    break;
                case TaskState.Activated:
                // Activated, Abandoned and Failed all show the same unfinished text.
                case TaskState.Abandoned:
                case TaskState.Failed:
                    result = AppResources.TaskPage_UnfinishedText;
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Only Convert is meant to be used; ConvertBack ignores its input and returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
