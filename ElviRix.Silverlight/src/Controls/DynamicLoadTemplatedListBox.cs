/*
 * A ListBox that raises ScrollToBottom once each time the user scrolls near the end of its items,
 * and forwards taps on item containers through TapItem. OnApplyTemplate takes the "ScrollViewer"
 * and "ProgressBar" template parts. When the scroll viewer loads, its vertical scroll bar's
 * ValueChanged is wired to OnScrollValueChanged, which uses _RaiseEvent as a latch so the event
 * fires once per approach to the bottom. Each generated container gets the tap handler and, when
 * IsTiltEnabled is set, the tilt effect, and a null item is shown with LoadingTemplate.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Controls
{
    [TemplatePart(Name = "ScrollViewer", Type = typeof(ScrollViewer))]
    public class DynamicLoadTemplatedListBox : ListBox
    {
        #region 依赖属性

        /// <summary>
        /// Defaults to false; the change callback updates containers that already exist, and
        /// PrepareContainerForItemOverride covers containers generated later.
        /// </summary>
        public static readonly DependencyProperty IsTiltEnabledProperty =
                  DependencyProperty.Register("IsTiltEnabled", typeof(bool),
                      typeof(DynamicLoadTemplatedListBox), new PropertyMetadata(false, IsTiltEnabledPropertyChanged));

        public static readonly DependencyProperty LoadingTemplateProperty =
                  DependencyProperty.Register("LoadingTemplate", typeof(DataTemplate),
                      typeof(DynamicLoadTemplatedListBox), new PropertyMetadata((PropertyChangedCallback)null));

        #endregion

        public DynamicLoadTemplatedListBox()
        {
            // Makes the control pick up the default style keyed to this type rather than the plain
            // ListBox style, which is where the "ScrollViewer" and "ProgressBar" parts come from.
            DefaultStyleKey = typeof(DynamicLoadTemplatedListBox);
        }

        #region 公共属性

        public int RaiseCount
        {
            get { return _RaiseCount; }

            set
            {
                if (value < 0)
                {
                    // Negative values are rejected; zero is allowed and makes the threshold zero,
                    // so the event fires only when the bar reaches its Maximum.
                    throw new InvalidOperationException("RaiseCount can not less than zero");
                }
                _RaiseCount = value;
            }
        }

        public bool IsTiltEnabled
        {
            get { return (bool)GetValue(IsTiltEnabledProperty); }
            set { SetValue(IsTiltEnabledProperty, value); }
        }

        private static void IsTiltEnabledPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var list = o as DynamicLoadTemplatedListBox;
            if (list != null)
            {
                if (list.IsTiltEnabled)
                {
                    foreach (var item in list.Items)
                    {
                        // ContainerFromItem returns null for items with no generated container
                        // yet, so those are skipped here.
                        var container = list.ItemContainerGenerator.ContainerFromItem(item);
                        if (container != null)
                            TiltEffect.SetIsTiltEnabled(container, true);
                    }
                }
                else
                {
                    foreach (var item in list.Items)
                    {
                        var container = list.ItemContainerGenerator.ContainerFromItem(item);
                        if (container != null)
                            TiltEffect.SetIsTiltEnabled(container, false);
                    }
                }
            }
        }

        public DataTemplate LoadingTemplate
        {
            get { return GetValue(LoadingTemplateProperty) as DataTemplate; }
            set { SetValue(LoadingTemplateProperty, value); }
        }

        #endregion

        #region 事件相关

        public event EventHandler ScrollToBottom;

        public event EventHandler TapItem;
        #endregion

        /// <summary>
        /// Stays null if the template has no "ScrollViewer" part, and then no scroll detection is
        /// wired up.
        /// </summary>
        protected ScrollViewer ScrollViewer { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _ProgressBar = GetTemplateChild("ProgressBar") as ProgressBar;

            ScrollViewer = GetTemplateChild("ScrollViewer") as ScrollViewer;
            if (ScrollViewer != null)
                ScrollViewer.Loaded += _ScrollViewer_Loaded;
        }

        private void _ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            var tsv = sender as ScrollViewer;
            // Unsubscribes first so the scroll bar is hooked only once even if Loaded fires again.
            tsv.Loaded -= _ScrollViewer_Loaded;
            // Applying the template first ensures the scroll viewer's own parts exist before the
            // scroll bar is looked up.
            tsv.ApplyTemplate();
            var bar = tsv.FindVerticalScrollBar();
            if (bar != null)
                bar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(bar_ValueChanged);
        }

        void bar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            OnScrollValueChanged(sender, e);
        }

        protected virtual void OnScrollValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // With no more items than RaiseCount the latch never runs; for example, 5 items with
            // the default RaiseCount of 5 never raise ScrollToBottom.
            if (Items.Count <= _RaiseCount)
                return;

            var bar = sender as ScrollBar;
            //逻辑: 在滚动的时候, 当没有达到 " Maximum - RaiseCount * 对应滚动条的值 " 的时候将次值设为 true :) 到底的时候进行 false 知道没有数据会一直加载
            //* 其实目的是接近底部第五个的时候发送加载请求
            double raiseValue = (bar.Maximum + ScrollViewer.ViewportHeight) / Items.Count * _RaiseCount;
            double finalValue = bar.Maximum - e.NewValue;
            // Above the threshold the latch is re-armed; inside it the event fires once and the
            // latch closes until the user scrolls back out.
            if (finalValue > raiseValue)
            {
                _RaiseEvent = true;
            }
            else if (_RaiseEvent)
            {
                OnScrollToBottom();
                _RaiseEvent = false;
            }

            // Reaching the top always re-arms the latch.
            if (e.NewValue == 0)  /*滚动到最顶*/
            {
                _RaiseEvent = true;
            }
        }

        private void OnStopLoadingAnimation()
        {
            if (_ProgressBar != null)
                _ProgressBar.IsIndeterminate = false;
        }

        protected virtual void OnScrollToBottom()
        {
            if (ScrollToBottom != null)
                ScrollToBottom(this, EventArgs.Empty);     
        }

        /// <summary>
        /// The sender is the tapped ListBoxItem, passed on unchanged to TapItem subscribers.
        /// </summary>
        private void listBoxItem_Tap(object sender, GestureEventArgs e)
        {
            if (TapItem != null)
                TapItem(sender, e);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var listBoxItem = element as ListBoxItem;
            if (listBoxItem != null)
            {
                if (item == null) // 在生成 加载 Biar 的时候传入 null
                {
                    // A null item gets LoadingTemplate as its content template.
                    listBoxItem.ContentTemplate = LoadingTemplate;
                }

                Gestures.AddTapHandler(listBoxItem, new EventHandler<GestureEventArgs>(listBoxItem_Tap));

                if (IsTiltEnabled && TiltEffect.GetIsTiltEnabled(listBoxItem) == false)
                {
                    TiltEffect.SetIsTiltEnabled(listBoxItem, true);
                }
            }
        }

        private ProgressBar _ProgressBar;
        /// <summary>
        /// Starts armed so the first approach to the bottom raises the event.
        /// </summary>
        private bool _RaiseEvent = true;
        private int _RaiseCount = 5;
    }
}
