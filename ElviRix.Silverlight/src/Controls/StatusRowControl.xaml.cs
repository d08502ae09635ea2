/*
 * Wraps a status object as a timeline row item, created empty or around a given status.
 */
using System.Windows.Controls;
using ElviRix.Features;


namespace ElviRix.Silverlight.Controls
{
    public class TimelineItem
    {
        public TimelineItem()
        {
        }
        public TimelineItem(NorroNexStatus status)
        {
            this.Status = status;
        }
        public NorroNexStatus Status { get; set; }
    }
}
