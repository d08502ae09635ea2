/*
 * Lists the logged-in player's tasks: cached in-progress and finished tasks appear at once, and
 * fresh copies of both are then fetched from the server. Each kind has a Task request object, a
 * temp collection that gathers one page after another, and busy and success flags. Each completion
 * handler requests the next page itself while CanNext holds. On the last page it hands the
 * gathered items to the NorroNexCache list, rebuilds the bound _AllCache and updates the counters.
 * ResetTask swaps in new Task objects so replies to the old ones are ignored; it runs on Back
 * navigation and after a follow-developer popup completes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Collections.ObjectModel;
using ElviRix.Features;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Forms
{
    public partial class TaskPage : PhoneApplicationPage
    {
        /// <summary>
        /// Each request asks for at most PAGE_SIZE tasks, and MAXSIZE limits the gathered count
        /// when a request is sized.
        /// </summary>
        const int PAGE_SIZE = 30;
        const int MAXSIZE = 999;

        public TaskPage()
        {
            this.InitializeComponent();
            // Cached tasks are shown before any network reply, and the counters read the same
            // caches.
            InitializeTask();
            UpdateCount();
            this._TaskListBox.ItemsSource = this._AllCache;
        }

        #region 任务
        /// <summary>
        /// Each Task object serves one fetch cycle, and its temp collection gathers pages until the
        /// last one arrives.
        /// </summary>
        Task _ActivatedTask = new Task();
        ObservableCollection<TaskItem> _ActivatedTemp = new ObservableCollection<TaskItem>();
        Task _FinishedTask = new Task();
        ObservableCollection<TaskItem> _FinishedTemp = new ObservableCollection<TaskItem>();
        /// <summary>
        /// Bound to the list box; its Count feeds the "/total" counter.
        /// </summary>
        TaskCache _AllCache = new TaskCache(false);

        private void InitializeTask()
        {
            _ActivatedTask.GetActivatedTaskCompleted += new AsyncEventHandler(_ActivatedTask_GetActivatedTaskCompleted);
            _FinishedTask.GetFinishedTaskCompleted += new AsyncEventHandler(_FinishedTask_GetFinishedTaskCompleted);

            _AllCache.RefreshByState(NorroNexCache.FinishedTask, false);//最新完成任务缓存
            _AllCache.RefreshByState(NorroNexCache.ActivatedTask, true);//最新进行中任务缓存
        }

        private void UpdateCount()
        {
            _FinishedCount.Text = NorroNexCache.FinishedTask.Count.ToString();
            // Example: 12 cached finished tasks and 40 items in _AllCache show as 12 and /40.
            _AllCount.Text = string.Format("/{0}", _AllCache.Count);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Returning by Back drops any partial fetch and starts both lists over; a fresh
            // navigation uses the objects created with the page.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                ResetTask();
            }

            // The two fetches run side by side, and each is skipped when logged out, already
            // running or out of pages.
            GetAcitvatedTask();
            GetFinishedTask();
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // The follow-developer handler is removed only when this page is left by Back.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
                NorroNexTaskParser.FollowDeveloperCompleted -= new EventHandler<PopUpEventArgs<string, PopUpResult>>(NorroNexTaskParser_FollowDeveloperCompleted);
        }

        #region 重置任务

        /// <summary>
        /// The old Task is detached before it is replaced, so its pending reply no longer reaches
        /// this page. The success flags are set to true so the new cycle starts with the request
        /// capped by MAXSIZE.
        /// </summary>
        private void ResetTask()
        {
            //正在进行中任务
            _ActivatedTask.GetActivatedTaskCompleted -= new AsyncEventHandler(_ActivatedTask_GetActivatedTaskCompleted);
            _ActivatedTask = new Task();
            _IsSearchingActivatedTask = false;
            _SearchActivatedTaskSuccess = true;
            _ActivatedTemp.Clear();
            //完成任务
            _FinishedTask.GetFinishedTaskCompleted -= new AsyncEventHandler(_FinishedTask_GetFinishedTaskCompleted);
            _FinishedTask = new Task();
            _IsSearchingFinishedTask = false;
            _SearchFinishedTaskSuccess = true;
            _FinishedTemp.Clear();

            // The new objects need the handlers attached, because each completion handler removes
            // itself.
            _ActivatedTask.GetActivatedTaskCompleted += new AsyncEventHandler(_ActivatedTask_GetActivatedTaskCompleted);
            _FinishedTask.GetFinishedTaskCompleted += new AsyncEventHandler(_FinishedTask_GetFinishedTaskCompleted);
        }

        #endregion

        #region 点击列表中的条目

        /// <summary>
        /// The parser's handler is attached once, so one follow result runs the refresh once.
        /// </summary>
        private void _TaskListBox_TapItem(object sender, EventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            // The sender is cast to FrameworkElement, and a DataContext that is not a TaskItem is
            // ignored.
            TaskItem item = element.DataContext as TaskItem;

            if (item != null)
            {
                NorroNexTaskParser.Parse(item);
                NorroNexTaskParser.FollowDeveloperCompleted -= new EventHandler<PopUpEventArgs<string, PopUpResult>>(NorroNexTaskParser_FollowDeveloperCompleted);
                NorroNexTaskParser.FollowDeveloperCompleted += new EventHandler<PopUpEventArgs<string, PopUpResult>>(NorroNexTaskParser_FollowDeveloperCompleted);
            }
        }

        void NorroNexTaskParser_FollowDeveloperCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            // Drops the current cycle and fetches both lists again from the start.
            ResetTask();
            GetAcitvatedTask();
            GetFinishedTask();
        }

        #endregion

        #region 进行中任务

        /// <summary>
        /// 是否处于正在请求进行中任务中
        /// </summary>
        bool _IsSearchingActivatedTask = false;
        /// <summary>
        /// 请求进行中任务是否成功
        /// </summary>
        bool _SearchActivatedTaskSuccess = false;

        /// <summary>
        /// Each request starts at the number of tasks already gathered, so the pages follow one
        /// another. Example: with 990 gathered, a cycle that is still succeeding asks for Min(999 -
        /// 990, 30) = 9; after a failure it asks for a full 30 from the same start.
        /// </summary>
        private void GetAcitvatedTask()
        {
            if (!NorroNexGuide.CheckLogin()) return;
            if (_IsSearchingActivatedTask) return;
            // CanNext, read from the Task object, stops requests once it reports no further page.
            if (!_ActivatedTask.CanNext) return;

            _IsSearchingActivatedTask = true;
            if (_SearchActivatedTaskSuccess)
            {
                _ActivatedTask.GetActivatedTask(_ActivatedTemp.Count,
                    Math.Min(MAXSIZE - _ActivatedTemp.Count, PAGE_SIZE));
            }
            else
            {
                _ActivatedTask.GetActivatedTask(_ActivatedTemp.Count, PAGE_SIZE);
            }
        }

        void _ActivatedTask_GetActivatedTaskCompleted(object sender, AsyncEventArgs e)
        {
            // The Task current when the reply arrives is captured; the check on the UI thread
            // drops the reply if ResetTask has replaced that Task in the meantime.
            Task task = _ActivatedTask;
            Dispatcher.BeginInvoke(() =>
            {
                if (task != _ActivatedTask) return;
                // This removes the handler; it is attached again before the next page is
                // requested.
                _ActivatedTask.GetActivatedTaskCompleted -= new AsyncEventHandler(_ActivatedTask_GetActivatedTaskCompleted);

                if (e.Result.ReturnValue)
                {
                    foreach (TaskItem item in _ActivatedTask.ActivatedTask)
                    {
                        _ActivatedTemp.Add(item);
                    }

                    // While CanNext holds, the handler is attached again and the next page is
                    // requested from here, so every page is gathered before anything is shown.
                    if (_ActivatedTask.CanNext)
                    {
                        _IsSearchingActivatedTask = false;
                        _SearchActivatedTaskSuccess = true;
                        _ActivatedTask.GetActivatedTaskCompleted += new AsyncEventHandler(_ActivatedTask_GetActivatedTaskCompleted);
                        GetAcitvatedTask();
                    }
                    else
                    {
                        //使用最新读取的数据
                        NorroNexCache.ActivatedTask.Refresh(_ActivatedTemp);
                        // Only after the last page does the shared cache take the gathered list,
                        // and _AllCache and the counters are rebuilt from it.
                        _AllCache.RefreshByState(NorroNexCache.ActivatedTask, true);
                        UpdateCount();

                        // The temp list is emptied after the hand-over, so the next cycle starts
                        // gathering from offset 0.
                        _ActivatedTemp.Clear();
                    }
                }
                else
                    _ActivatedTemp.Clear();

                // After a failure the gathered pages have been dropped and the success flag is
                // false, so the next request asks for a full PAGE_SIZE from offset 0.
                _IsSearchingActivatedTask = false;
                _SearchActivatedTaskSuccess = e.Result.ReturnValue;
            });
        }

        #endregion

        #region 完成的任务

        /// <summary>
        /// 是否处于正在请求完成任务中
        /// </summary>
        bool _IsSearchingFinishedTask = false;
        /// <summary>
        /// 请求完成任务是否成功
        /// </summary>
        bool _SearchFinishedTaskSuccess = false;

        /// <summary>
        /// Uses the same paging as GetAcitvatedTask, applied to the finished list.
        /// </summary>
        private void GetFinishedTask()
        {
            if (!NorroNexGuide.CheckLogin()) return;
            if (_IsSearchingFinishedTask) return;
            if (!_FinishedTask.CanNext) return;

            _IsSearchingFinishedTask = true;
            if (_SearchFinishedTaskSuccess)
            {
                _FinishedTask.GetFinishedTask(_FinishedTemp.Count,
                    Math.Min(MAXSIZE - _FinishedTemp.Count, PAGE_SIZE));
            }
            else
            {
                _FinishedTask.GetFinishedTask(_FinishedTemp.Count, PAGE_SIZE);
            }
        }

        void _FinishedTask_GetFinishedTaskCompleted(object sender, AsyncEventArgs e)
        {
            Task task = _FinishedTask;
            Dispatcher.BeginInvoke(() =>
            {
                // Applies the same check for stale replies as the in-progress handler.
                if (task != _FinishedTask) return;
                _FinishedTask.GetFinishedTaskCompleted -= new AsyncEventHandler(_FinishedTask_GetFinishedTaskCompleted);

                // Unlike the in-progress handler, a failed reply keeps the pages gathered so far,
                // so a retry continues from _FinishedTemp.Count.
                if (e.Result.ReturnValue)
                {
                    foreach (TaskItem item in _FinishedTask.FinishedTask)
                    {
                        _FinishedTemp.Add(item);
                    }

                    if (_FinishedTask.CanNext)
                    {
                        _IsSearchingFinishedTask = false;
                        _SearchFinishedTaskSuccess = true;
                        _FinishedTask.GetFinishedTaskCompleted += new AsyncEventHandler(_FinishedTask_GetFinishedTaskCompleted);
                        GetFinishedTask();
                    }
                    else
                    {
                        //使用最新读取的数据
                        NorroNexCache.FinishedTask.Refresh(_FinishedTemp);
                        _AllCache.RefreshByState(NorroNexCache.FinishedTask, false);
                        UpdateCount();

                        // Emptied after the hand-over, so the next cycle starts at offset 0.
                        _FinishedTemp.Clear();
                    }
                }
                _IsSearchingFinishedTask = false;
                // False after a failure, so the next request asks for a full PAGE_SIZE instead of
                // the amount capped by MAXSIZE.
                _SearchFinishedTaskSuccess = e.Result.ReturnValue;
            });
        }

        #endregion

        #endregion
        #region 事件处理

        #region 顶部按钮

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch();
        }

        private void NewStatusButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.New);
        }

        #endregion 

        #region 页面动画

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedFromEffect(this);
        }

        #endregion
        #endregion

    }
}
