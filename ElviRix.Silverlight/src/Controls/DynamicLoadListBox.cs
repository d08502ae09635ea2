/*
 * Shows a list through an inner templated list box while keeping its own ObservableCollection copy
 * of the assigned ItemsSource, so a null entry can be appended at the end as a loading marker
 * without touching the caller's list. When the source raises CollectionChanged, adds and removes
 * are replayed on the copy by index, and replaces and resets rebuild it. OnApplyTemplate finds the
 * inner list by part name, binds it to the copy through the virtual SetItemsSource, and forwards
 * its tap, selection and scroll-to-bottom events. ItemsSourceLoaded follows each new source, and
 * ItemsChanged follows each collection change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ElviRix.Silverlight.Controls
{
    public class DynamicLoadListBox : Control
    {
        /// <summary>
        /// Stays null until OnApplyTemplate finds a DynamicLoadTemplatedListBox part; the events it
        /// forwards are wired only then.
        /// </summary>
        protected DynamicLoadTemplatedListBox TemplateListBox;
        public event EventHandler ScrollToBottom;
        public event EventHandler TapItem;
        public event EventHandler ItemsSourceLoaded;
        public event EventHandler ItemsChanged;
        public event SelectionChangedEventHandler SelectionChanged;
        /// <summary>
        /// Holds the source's items in order, plus at most one trailing null that the control adds
        /// while IsLoadVisible is true.
        /// </summary>
        private ObservableCollection<Object> _ItemsSourceCores = new ObservableCollection<Object>();
        public DynamicLoadListBox()
        {
            this.DefaultStyleKey = typeof(DynamicLoadListBox);

        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(DynamicLoadListBox), new PropertyMetadata(null));

        public DataTemplate LoadingTemplate
        {
            get { return (DataTemplate)GetValue(LoadingTemplateProperty); }
            set { SetValue(LoadingTemplateProperty, value); }
        }

        public static readonly DependencyProperty LoadingTemplateProperty =
            DependencyProperty.Register("LoadingTemplate", typeof(DataTemplate), typeof(DynamicLoadListBox), new PropertyMetadata(null));

        /// <summary>
        /// Toggles the loading marker in the copy, and only on a real change of value.
        /// Contains(null) also sees a null item that came from the source, so such an item stops
        /// the marker being added, and Remove(null) takes out the first null found.
        /// </summary>
        public virtual bool IsLoadVisible
        {
            get
            {
                return _LoadingBarVisible;
            }
            set
            {
                if (_LoadingBarVisible != value)
                {
                    _LoadingBarVisible = value;

                    if (_LoadingBarVisible)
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

        private bool _LoadingBarVisible = false;//默认不显示
        private IList _ItemsSource;
        /// <summary>
        /// Unsubscribes from the old list before replacing it and subscribes to the new one after
        /// the copy is rebuilt. Assigning the same instance again is ignored, because != compares
        /// the two lists by reference.
        /// </summary>
        public virtual IList ItemsSource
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
        /// Rebuilds the copy first, so ItemsSourceLoaded handlers already see the new items in the
        /// inner list.
        /// </summary>
        private void LoadItemsSource()
        {
            OnLoadItemsSource();
            OnItemsSourceLoaded();
        }
        private void AddMonitor()
        {
            // Only observable lists are watched; any other IList is copied once on assignment, and
            // later edits to it are not shown.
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
                    // A newly created delegate still removes the earlier handler, because
                    // delegates compare equal when they have the same target and method.
                    newValueINotifyCollectionChanged.CollectionChanged -= new NotifyCollectionChangedEventHandler(_ItemsCollection_CollectionChanged);
                }
            }
        }
        /// <summary>
        /// Replays the change on the copy at the same indexes. The loading marker sits last, so
        /// inserts land before it: source [a, b] with the marker gives [a, b, null], and adding c
        /// at index 2 gives [a, b, c, null].
        /// </summary>
        void _ItemsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        _ItemsSourceCores.Insert(e.NewStartingIndex + i, e.NewItems[i]);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        _ItemsSourceCores.RemoveAt(e.OldStartingIndex + i);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                // Replace and Reset carry no usable index range here, so the whole copy is rebuilt
                // from the current source.
                case NotifyCollectionChangedAction.Reset://一次性加入多个内容
                    OnLoadItemsSource();
                    break;
                default:
                    break;
            }
            // Raised after every action, including Move, which changes nothing in the copy.
            OnItemsSourceChanged();
        }
        //容器改变时发生事件
        protected virtual void OnItemsSourceChanged()
        {
            if (this.ItemsChanged != null)
            {
                this.ItemsChanged(this, EventArgs.Empty);
            }
        }
        //源赋值成功时发生事件
        protected virtual void OnItemsSourceLoaded()
        {
            if (this.ItemsSourceLoaded != null)
            {
                this.ItemsSourceLoaded(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears, copies the source in order, then appends the marker if it is due. A null source
        /// leaves either an empty copy or just the marker.
        /// </summary>
        private void OnLoadItemsSource()
        {
            _ItemsSourceCores.Clear();
            if (_ItemsSource != null)
            {
                for (int i = 0; i < _ItemsSource.Count; i++)
                {
                    _ItemsSourceCores.Add(_ItemsSource[i]);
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

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The part must have exactly this name and type; otherwise nothing is bound and no
            // inner events are forwarded.
            TemplateListBox = GetTemplateChild("DynamicLoadTemplatedListBox") as DynamicLoadTemplatedListBox;
            if (TemplateListBox != null)
            {
                // Virtual so that a subclass can bind the inner list to a collection of its own
                // instead.
                SetItemsSource();

                (TemplateListBox as DynamicLoadTemplatedListBox).TapItem += new EventHandler(TemplateListBox_TapItem);
                TemplateListBox.SelectionChanged += new SelectionChangedEventHandler(TemplateListBox_SelectionChanged);

                TemplateListBox.ScrollToBottom += new EventHandler(TemplateListBox_ScrollToBottom);
            }
        }

        protected virtual void SetItemsSource()
        {
            TemplateListBox.ItemsSource = _ItemsSourceCores;
        }

        void TemplateListBox_ScrollToBottom(object sender, EventArgs e)
        {
            if (ScrollToBottom != null)
            {
                ScrollToBottom(this, EventArgs.Empty);
            }
        }

        void TemplateListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }

        /// <summary>
        /// Passes on the inner list's sender unchanged, whereas the other forwarders pass this
        /// control as the sender.
        /// </summary>
        void TemplateListBox_TapItem(object sender, EventArgs e)
        {
            if (TapItem != null)
            {
                TapItem(sender, e);
            }
        }
    }
}
