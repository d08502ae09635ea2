/*
 * Extends DynamicLoadListBox for sources of NorroNexStatus objects. Each status is wrapped in a
 * TimelineItem inside a separate observable copy, and the inner list is bound to this copy through
 * the overridden SetItemsSource. Whenever the copy holds statuses, a TimelineItem with a null
 * Status is kept at index 0, and incoming change indexes are shifted by one to step past it.
 * _CanDrag records whether that leading item is present and gates the inner list's pull-down
 * gesture before it is raised as PullDownToRefresh. ItemsSource and IsLoadVisible are overridden
 * to work on this copy, so the base class's copy stays unused by the inner list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ElviRix.Silverlight.Controls
{
    public class TimelineListBox : DynamicLoadListBox
    {

        #region Events
        /// <summary>
        /// Raised only while _CanDrag is true, so the gesture is ignored on a list holding no
        /// statuses.
        /// </summary>
        public event EventHandler PullDownToRefresh;
        #endregion

        #region Properties

        //正常时时间线显示样式
        public DataTemplate NormalTemplate
        {
            get { return (DataTemplate)GetValue(NormalTemplateProperty); }
            set { SetValue(NormalTemplateProperty, value); }
        }

        public static readonly DependencyProperty NormalTemplateProperty =
            DependencyProperty.Register("NormalTemplate", typeof(DataTemplate), typeof(TimelineListBox), new PropertyMetadata(null));


        public DataTemplate RefreshItemTemplate
        {
            get { return (DataTemplate)GetValue(RefreshItemTemplateProperty); }
            set { SetValue(RefreshItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty RefreshItemTemplateProperty =
            DependencyProperty.Register("RefreshItemTemplate", typeof(DataTemplate), typeof(TimelineListBox), new PropertyMetadata(null));


        public DataTemplate RepostTemplate
        {
            get { return (DataTemplate)GetValue(RepostTemplateProperty); }
            set { SetValue(RepostTemplateProperty, value); }
        }

        public static readonly DependencyProperty RepostTemplateProperty =
            DependencyProperty.Register("RepostTemplate", typeof(DataTemplate), typeof(TimelineListBox), new PropertyMetadata(null));
        #endregion

        #region Variables

        //数据源副本
        private ObservableCollection<Object> _ItemsSourceCores = new ObservableCollection<Object>();
        /// <summary>
        /// Set to true when the null-Status item is inserted at index 0. Set to false when the
        /// change handler finds the copy empty or starting with the loading marker.
        /// </summary>
        private bool _CanDrag;
        #endregion

        #region Constructors
        public TimelineListBox()
        {
            this.DefaultStyleKey = typeof(TimelineListBox);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Breadth-first search of the visual tree below container. It returns the first element of
        /// type T other than container itself, so nearer descendants win over deeper ones, and it
        /// returns null when there is none.
        /// </summary>
        static T FindVisualElement<T>(DependencyObject container)
        where T : DependencyObject
        {
            var container_queue = new Queue<DependencyObject>();
            container_queue.Enqueue(container);
            while (container_queue.Count > 0)
            {
                DependencyObject queue_item = container_queue.Dequeue();
                T ext_visual = queue_item as T;
                if (null != ext_visual && (ext_visual != container))
                {
                    return ext_visual;
                }
                int visual_count = VisualTreeHelper.GetChildrenCount(queue_item);
                for (int i = 0; i < visual_count; i++)
                {
                    container_queue.Enqueue(VisualTreeHelper.GetChild(queue_item, i));
                }
            }
            return default(T);
        }


        #endregion

        #region Override Methods

        /// <summary>
        /// Same toggling of the trailing null marker as the base property, but on this class's
        /// copy, which is the one bound to the inner list.
        /// </summary>
        public override bool IsLoadVisible
        {
            get
            {
                return _IsLoadVisible;
            }
            set
            {
                if (_IsLoadVisible != value)
                {
                    _IsLoadVisible = value;

                    if (_IsLoadVisible)
                    {
                        if (!this._ItemsSourceCores.Contains(null))
                        {
                            _ItemsSourceCores.Add(null);
                        }
                    }
                    else
                    {
                        if (_ItemsSourceCores.Contains(null))
                        {
                            _ItemsSourceCores.Remove(null);
                        }
                    }
                }
            }
        }

        private bool _IsLoadVisible = false;//默认不显示
        private IList _ItemsSource;
        /// <summary>
        /// Stores the source in this class's own field, so the base class never wraps or watches
        /// it.
        /// </summary>
        public override IList ItemsSource
        {
            get { return _ItemsSource; }
            set
            {
                if (_ItemsSource != value)
                {
                    RemoveMonitor();
                    _ItemsSource = value;

                    LoadItemsSource();

                    AddMonitor();
                }

            }
        }
        /// <summary>
        /// Only rebuilds the copy; unlike the base class, it raises neither ItemsSourceLoaded nor
        /// ItemsChanged.
        /// </summary>
        private void LoadItemsSource()
        {
            OnLoadItemsSource();
        }
        private void AddMonitor()
        {
            if (_ItemsSource is INotifyCollectionChanged)
            {
                INotifyCollectionChanged newValueINotifyCollectionChanged = _ItemsSource as INotifyCollectionChanged;
                if (newValueINotifyCollectionChanged != null)
                {
                    newValueINotifyCollectionChanged.CollectionChanged += new NotifyCollectionChangedEventHandler(_ItemsCollection_CollectionChanged);
                }
            }
        }
        private void RemoveMonitor()
        {
            if (_ItemsSource is INotifyCollectionChanged)
            {
                INotifyCollectionChanged newValueINotifyCollectionChanged = _ItemsSource as INotifyCollectionChanged;
                if (newValueINotifyCollectionChanged != null)
                {
                    newValueINotifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(_ItemsCollection_CollectionChanged);
                }
            }
        }
        void _ItemsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Source indexes are offset by 1 when the copy starts with the null-Status item. For
            // example, with source [s0, s1] the copy is [T(null), T(s0), T(s1)], so adding s2 at
            // source index 2 inserts at copy index 3.
            int beginIndex = 0;
            //Refresh
            if (_ItemsSourceCores.Count > 0)
            {
                if (_ItemsSourceCores[0] != null)
                {
                    TimelineItem item = _ItemsSourceCores[0] as TimelineItem;
                    if (item != null && item.Status == null)
                    {
                        beginIndex = 1;
                    }
                }
            }
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        // Each new status gets a fresh wrapper; an item that is not a
                        // NorroNexStatus becomes a wrapper with a null Status through the as cast.
                        _ItemsSourceCores.Insert(e.NewStartingIndex + i + beginIndex, new TimelineItem((e.NewItems[i] as ElviRix.Features.NorroNexStatus)));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        _ItemsSourceCores.RemoveAt(e.OldStartingIndex + i + beginIndex);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset://一次性加入多个内容
                    OnLoadItemsSource();
                    break;
                default:
                    break;
            }

            // Restores the leading null-Status item when the first entry now wraps a real status,
            // such as after the first add into an empty list. A leading loading marker, or an
            // empty copy, turns dragging off.
            if (_ItemsSourceCores.Count > 0)
            {
                if (_ItemsSourceCores[0] != null)
                {
                    TimelineItem item = _ItemsSourceCores[0] as TimelineItem;
                    if (item != null && item.Status != null)
                    {
                        _ItemsSourceCores.Insert(0, new TimelineItem(null));
                        _CanDrag = true;
                    }
                }
                else
                {
                    _CanDrag = false;
                }

            }
            else
            {
                _CanDrag = false;
            }
        }

        //如果源里面的数据需要转换时，需要用到这个方法
        private void OnLoadItemsSource()
        {
            // Wraps every source item in order. For a non-empty source it puts the null-Status
            // item first and enables dragging, then appends the loading marker if due. For a
            // source of three statuses plus the marker, the copy is [T(null), T(s0), T(s1), T(s2),
            // null].
            _ItemsSourceCores.Clear();
            if (_ItemsSource != null)
            {
                for (int i = 0; i < _ItemsSource.Count; i++)
                {
                    _ItemsSourceCores.Add(new TimelineItem((_ItemsSource[i] as ElviRix.Features.NorroNexStatus)));
                }
                if (_ItemsSource.Count > 0)
                {
                    _ItemsSourceCores.Insert(0, new TimelineItem(null));
                    _CanDrag = true;
                }
            }
            if (this.IsLoadVisible)
            {

                if (!_ItemsSourceCores.Contains(null))
                {
                    _ItemsSourceCores.Add(null);
                }
            }
        }

        /// <summary>
        /// The base OnApplyTemplate calls this, so the inner list shows this class's wrapped copy.
        /// </summary>
        protected override void SetItemsSource()
        {
            TemplateListBox.ItemsSource = _ItemsSourceCores;
        }

        /// <summary>
        /// Expects the template part to be a TimelineTemplatedListBox; the base call has already
        /// found it and wired the inherited events.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (TemplateListBox != null)
            {
                (TemplateListBox as TimelineTemplatedListBox).PullDownToRefresh += new EventHandler(TemplateListBox_PullDownToRefresh);
            }
        }

        void TemplateListBox_PullDownToRefresh(object sender, EventArgs e)
        {
            if (_CanDrag && PullDownToRefresh != null)
            {
                PullDownToRefresh(this, EventArgs.Empty);
            }
        }
        #endregion

        //滚动到指定项
        public void ScrollIntoView(Object item)
        {
            if (TemplateListBox != null)
            {
                // Finds the wrapper whose Status is the given object, compared by reference
                // because item is typed as Object. Nothing happens when no wrapper matches or the
                // template has not been applied.
                var obj = _ItemsSourceCores.FirstOrDefault(a => a is TimelineItem && (a as TimelineItem).Status == item);
                if (obj != null)
                    TemplateListBox.ScrollIntoView(obj);
            }
        }
    }
}
