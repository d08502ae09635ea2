/*
 * Mirrors a caller-supplied list into a private observable copy, which the template's
 * MessagesTemplatedListBox displays, and re-raises that inner list's tap, selection and
 * scroll-to-bottom events as this control's own. Setting ItemsSource unhooks the old list,
 * rebuilds the copy, and then subscribes to the new list's change notifications if it raises them.
 * While IsLoadVisible is true, the copy also holds a single null placeholder entry. Every
 * incremental update removes that placeholder and restores it afterwards, so item positions stay
 * aligned with the source. The copy is bound only once OnApplyTemplate finds the template part
 * named MessageTemplatedListBox.
 */
using Microsoft.Phone.Controls;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ElviRix.Silverlight.Utility;


namespace ElviRix.Silverlight.Controls
{
    public class MessagesListBox : Control
    {

        /// <summary>
        /// The three templates are dependency properties so a style or XAML can set them; the code
        /// in this class only stores them and never reads them.
        /// </summary>
        public static readonly DependencyProperty LoadingTemplateProperty =
          DependencyProperty.Register("LoadingTemplate", typeof(DataTemplate), typeof(MessagesListBox), null);
        public DataTemplate LoadingTemplate
        {
            get { return (DataTemplate)GetValue(LoadingTemplateProperty); }
            set { SetValue(LoadingTemplateProperty, value); }
        }

        public static readonly DependencyProperty SendItemTemplateProperty =
          DependencyProperty.Register("SendItemTemplate", typeof(DataTemplate), typeof(MessagesListBox), null);
        public DataTemplate SendItemTemplate
        {
            get { return (DataTemplate)GetValue(SendItemTemplateProperty); }
            set { SetValue(SendItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty RecieveItemTemplateProperty =
          DependencyProperty.Register("RecieveItemTemplate", typeof(DataTemplate), typeof(MessagesListBox), null);
        public DataTemplate RecieveItemTemplate
        {
            get { return (DataTemplate)GetValue(RecieveItemTemplateProperty); }
            set { SetValue(RecieveItemTemplateProperty, value); }
        }



        /// <summary>
        /// _ItemsSourceCores is the collection actually bound to the inner list. It holds the
        /// source's items in the same order plus, when the loading flag is on, one null
        /// placeholder.
        /// </summary>
        private ObservableCollection<object> _ItemsSourceCores = new ObservableCollection<object>();
        private IList _ItemsSource = null;
        public IList ItemsSource
        {
            get
            {
                return _ItemsSource;
            }
            set
            {
                // Assigning the same reference does nothing. The old list is unhooked before the
                // field changes because RemoveMonitor reads _ItemsSource; reversing the order
                // would leave the previous list still editing the copy.
                if (_ItemsSource != value)
                {
                    //Remove Old CollectionChange Event Monitor
                    RemoveMonitor();
                    //Change ItemSource
                    _ItemsSource = value;
                    //Load ItemSource
                    LoadItemsSource();
                    //Add New CollectionChange Event Monitor
                    AddMonitor();
                }
            }
        }

        private void LoadItemsSource()
        {
            OnLoadItemsSource();
        }
        private void AddMonitor()
        {
            INotifyCollectionChanged notifyCollection = _ItemsSource as INotifyCollectionChanged;
            // A list that raises no change notifications is copied once, and later edits to it
            // show up only when a different list is assigned.
            if (notifyCollection != null)
            {
                notifyCollection.CollectionChanged += _ItemsCollection_CollectionChanged;
            }
        }
        private void RemoveMonitor()
        {
            INotifyCollectionChanged notifyCollection = _ItemsSource as INotifyCollectionChanged;
            if (notifyCollection != null)
            {
                notifyCollection.CollectionChanged -= _ItemsCollection_CollectionChanged;
            }
        }
        private void _ItemsCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The placeholder is pulled out first so source indexes map directly onto the copy.
            // Example: with a source of 3 items the copy is [null,a,b,c]; an Add at index 3
            // removes null, leaving [a,b,c], then inserts at 3 to give [a,b,c,d]. Without the
            // removal, d would land before c.
            if (_ItemsSourceCores.Contains(null))
            {
                _ItemsSourceCores.Remove(null);
            }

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
                // Replace and Reset rebuild the whole copy from the source instead of patching it.
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Reset:
                    OnLoadItemsSource();
                    break;
            }

            // Puts the placeholder back at the front once the copy matches the source again.
            if (_LoadingBarVisible && !_ItemsSourceCores.Contains(null))
            {
                _ItemsSourceCores.Insert(0, null);
            }
        }

        private bool _LoadingBarVisible = false;
        public bool IsLoadVisible
        {
            get
            {
                return _LoadingBarVisible;
            }
            set
            {
                // The Contains checks keep at most one placeholder in the copy, so repeated
                // toggling cannot add duplicates.
                if (_LoadingBarVisible != value)
                {
                    _LoadingBarVisible = value;
                    if (_LoadingBarVisible)
                    {
                        if (!_ItemsSourceCores.Contains(null))
                        {
                            _ItemsSourceCores.Insert(0, null);
                        }
                    }
                    else if (_ItemsSourceCores.Contains(null))
                    {
                        _ItemsSourceCores.Remove(null);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the copy and recopies every source item by index; a null source leaves the copy
        /// empty apart from the placeholder, if the flag is on.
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

            if (_LoadingBarVisible && !_ItemsSourceCores.Contains(null))
            {
                _ItemsSourceCores.Add(null);
            }
        }
        #region Public Events
        /// <summary>
        /// Each public event keeps its handlers in a private delegate field, which the forwarding
        /// methods below invoke.
        /// </summary>
        private EventHandler ScrollToBottomEvent;
        public event EventHandler ScrollToBottom
        {
            add { ScrollToBottomEvent += value; }
            remove { ScrollToBottomEvent -= value; }
        }

        private EventHandler TapItemEvent;
        public event EventHandler TapItem
        {
            add { TapItemEvent += value; }
            remove { TapItemEvent -= value; }
        }


        private SelectionChangedEventHandler SelectionChangedEvent;
        public event SelectionChangedEventHandler SelectionChanged
        {
            add { SelectionChangedEvent += value; }
            remove { SelectionChangedEvent -= value; }
        }
        #endregion
        public MessagesListBox()
        {
            // Makes the control look up its default style by this type; that style supplies the
            // template that OnApplyTemplate searches.
            this.DefaultStyleKey = typeof(MessagesListBox);
        }

        /// <summary>
        /// Null until a template containing a MessagesTemplatedListBox named
        /// MessageTemplatedListBox has been applied.
        /// </summary>
        protected MessagesTemplatedListBox TemplateListBox;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the part is missing or of another type, nothing is bound and no inner events are
            // forwarded.
            TemplateListBox = GetTemplateChild("MessageTemplatedListBox") as MessagesTemplatedListBox;

            if (TemplateListBox != null)
            {

                TemplateListBox.ItemsSource = _ItemsSourceCores;
                TemplateListBox.TapItem += TemplateListBox_TapItem;
                TemplateListBox.SelectionChanged += TemplateListBox_SelectionChanged;
                TemplateListBox.ScrollToBottom += TemplateListBox_ScrollToBottom;
            }

        }

        /// <summary>
        /// ScrollToBottom and SelectionChanged are re-raised with this control as the sender, while
        /// TapItem below passes the inner sender through unchanged.
        /// </summary>
        void TemplateListBox_ScrollToBottom(object sender, EventArgs e)
        {
            if (ScrollToBottomEvent != null)
            {
                ScrollToBottomEvent(this, EventArgs.Empty);
            }
           
        }

        void TemplateListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChangedEvent != null)
            {
                SelectionChangedEvent(this, e);
            }
        }

        void TemplateListBox_TapItem(object sender, EventArgs e)
        {
            if (TapItemEvent != null)
            {
                TapItemEvent(sender, e);
            }
        }

        public void ScrollTo(int selectedIndex)
        {
            // Looks the template part up again instead of using the cached field, and does nothing
            // if the part or its ScrollViewer cannot be found.
            TemplateListBox = GetTemplateChild("MessageTemplatedListBox") as MessagesTemplatedListBox;
            if (TemplateListBox != null)
            {
                var sv = TemplateListBox.FindElementRecursive(typeof(ScrollViewer)) as ScrollViewer;
                if (sv != null)
                {
                    // The argument is passed unchanged as the vertical scroll offset.
                    sv.ScrollToVerticalOffset(selectedIndex);
                }
            }
        }


    }
}
