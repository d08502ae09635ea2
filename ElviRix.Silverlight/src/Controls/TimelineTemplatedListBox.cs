/*
 * A list box that picks each item's template from the shape of its TimelineItem and raises
 * PullDownToRefresh when the list is dragged down past a threshold while at the top.
 * OnManipulationStarted records where the drag began and the scroll position, and OnMouseMove
 * keeps the drag distance current. The completion handler compares the two to decide on a refresh.
 * The fields they share are valid only while a manipulation that began with OnManipulationStarted
 * is in progress.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ElviRix.Silverlight.Controls
{
    public class TimelineTemplatedListBox : DynamicLoadTemplatedListBox
    {

        public TimelineTemplatedListBox()
        {
            // Passing true as handledEventsToo makes the handler run even after the inner
            // ScrollViewer marks the manipulation as handled.
            this.AddHandler(ManipulationCompletedEvent, new EventHandler<ManipulationCompletedEventArgs>(ManipulationCompletedHandler), true);
        }
        public event EventHandler PullDownToRefresh;
        #region RepostTemplate RefreshItemTemplate NormalTemplate
        public static readonly DependencyProperty RepostTemplateProperty =
              DependencyProperty.Register("RepostTemplate", typeof(DataTemplate), typeof(TimelineTemplatedListBox), new PropertyMetadata(null));
        public static readonly DependencyProperty RefreshItemTemplateProperty =
              DependencyProperty.Register("RefreshItemTemplate", typeof(DataTemplate), typeof(TimelineTemplatedListBox), new PropertyMetadata(null));
        public static readonly DependencyProperty NormalTemplateProperty =
              DependencyProperty.Register("NormalTemplate", typeof(DataTemplate), typeof(TimelineTemplatedListBox), new PropertyMetadata(null));

        public DataTemplate RepostTemplate
        {
            get
            {
                return (DataTemplate)GetValue(RepostTemplateProperty);
            }
            set
            {
                SetValue(RepostTemplateProperty, value);
            }
        }
        public DataTemplate RefreshItemTemplate
        {
            get
            {
                return (DataTemplate)GetValue(RefreshItemTemplateProperty);
            }
            set
            {
                SetValue(RefreshItemTemplateProperty, value);
            }
        }

        public DataTemplate NormalTemplate
        {
            get
            {
                return (DataTemplate)GetValue(NormalTemplateProperty);
            }
            set
            {
                SetValue(NormalTemplateProperty, value);
            }
        }
        #endregion
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var ctl = element as ListBoxItem;
            // The cast throws for any item that is not a TimelineItem, and a null item skips
            // template selection.
            TimelineItem tuple = (TimelineItem)item;
            if (tuple != null)
            {
                // A null Status marks the refresh placeholder item, and a non-null Origin marks a
                // repost.
                if (tuple.Status != null)
                {
                    if (tuple.Status.Origin == null)
                        ctl.ContentTemplate = this.NormalTemplate;
                    else
                        ctl.ContentTemplate = this.RepostTemplate;
                }
                else
                    ctl.ContentTemplate = this.RefreshItemTemplate;
            }
        }


        double startY;
        double endY;
        double scrolledOffset;
        /// <summary>
        /// Vertical drag distance since the start point, positive when dragging down.
        /// </summary>
        double offset;
        protected override void OnManipulationStarted(System.Windows.Input.ManipulationStartedEventArgs e)
        {
            base.OnManipulationStarted(e);
            startY = e.ManipulationOrigin.Y;
            // Snapshot of the scroll position at drag start, compared against the drag distance on
            // completion.
            scrolledOffset = ScrollViewer.VerticalOffset;
        }


        void ManipulationCompletedHandler(object sender, ManipulationCompletedEventArgs e)
        {
            endY = e.ManipulationOrigin.Y;
            // The test means the drag exceeds the starting scroll offset by more than 150 and the
            // list now rests at the top. For example, with scrolledOffset 0 and a 200-pixel pull,
            // 0 - 200 = -200 is below -150, so a refresh starts if VerticalOffset is under 2.
            if (scrolledOffset - offset < -150 && ScrollViewer.VerticalOffset < 2)
            {
                BeginToRefresh();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var tempY = e.GetPosition(ScrollViewer).Y;
            offset = tempY - startY;
        }

        void BeginToRefresh()
        {
            // With no subscribers the pull does nothing.
            if (PullDownToRefresh != null)
            {
                PullDownToRefresh(this, EventArgs.Empty);
            }
        }
    }
}
