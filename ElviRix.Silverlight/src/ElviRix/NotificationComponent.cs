/*
 * Polls the server for notifications and activated tasks, and shows them one at a time from timer
 * ticks. GetList starts a request chain: the notification list comes back first, then activated
 * tasks are fetched page by page, and each completion is posted to the captured synchronization
 * context. _IsRequesting stays true from the start of the chain until it ends, so ticks do not
 * start overlapping chains. Notifications not handled by ParseWrapper are queued by id, and
 * ShowNotification shows the head of that queue. PopupFollowDeveloperTask shows the task that
 * CheckFollowDeveloperTask found. Reset clears all this state and swaps in fresh request objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using ElviRix.Features;
using ElviRix.Silverlight;

using System.Windows;
using ElviRix.Silverlight.Utility;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ElviRix.Silverlight.Forms;
using ElviRix.Silverlight.Controls;
using System.Windows.Controls;
using System.Reflection;
using System.Threading;

namespace ElviRix
{
    static class NotificationComponent
    {
        /// <summary>
        /// Captured when the class is first initialized; completion handlers post their work here,
        /// so the cache, queue and GameCenterPage fields are changed on that context rather than on
        /// the thread that raised the event.
        /// </summary>
        static SynchronizationContext _CurrrentContext = SynchronizationContext.Current;
        /// <summary>
        /// Set when a chain starts, and cleared when the chain ends or a response is rejected.
        /// </summary>
        static bool _IsRequesting = false;

        static Task _Task = new Task();
        static Notification _Notification = new Notification();

        static NotificationCache _NotificationCache = new NotificationCache();
        /// <summary>
        /// Holds the ids of notifications waiting to be shown, in arrival order; the items
        /// themselves are looked up in _NotificationCache when their turn comes.
        /// </summary>
        static Queue<string> _NotificationQueue = new Queue<string>();


        static TimeSpan _ElapsedRequestTime = TimeSpan.Zero;
        
        static TimeSpan _ElapsedNotifyTime = TimeSpan.Zero;

        static TimeSpan _ElapsedPoptupTime = TimeSpan.Zero;


        /// <summary>
        /// Gets the list. This is time based request.
        /// </summary>
        /// <param name="_Timer">The _ timer.</param>
        internal static void GetList(DispatcherTimer _Timer)
        {
            if (!_IsRequesting)
            {
                // The time is increased by the interval and then compared with that same interval,
                // so the check passes on every tick that gets this far; the request itself runs
                // only while no chain is in flight.
                _ElapsedRequestTime += _Timer.Interval;
                if (_ElapsedRequestTime >= _Timer.Interval)
                {
                    if (NorroNexGuide.CheckLogin())
                    {
                        _ElapsedRequestTime = TimeSpan.Zero;
                        _IsRequesting = true;
                        // Removing the handler before adding it keeps exactly one subscription,
                        // even if Reset has already attached it.
                        _Notification.GetListCompleted -= _Notification_GetListCompleted;
                        _Notification.GetListCompleted += _Notification_GetListCompleted;
                        _Notification.GetList();
                    }
                    else
                    {
                        // When logged out, all cached notifications, queued ids and activated
                        // tasks are dropped, so nothing from a previous session is shown.
                        _NotificationCache.Clear();
                        _NotificationQueue.Clear();
                        NorroNexCache.ActivatedTask.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Handles the GetListCompleted event of the _Notification control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ElviRix.AsyncEventArgs"/> instance containing the event data.</param>
        static void _Notification_GetListCompleted(object sender, AsyncEventArgs e)
        {
            _CurrrentContext.Post(s =>
            {
                // Detached as soon as the response arrives; the next GetList attaches it again.
                _Notification.GetListCompleted -= _Notification_GetListCompleted;
                // The response's Tag must equal the current player's ticket; a response for
                // another or a logged-out session is discarded and the chain ends.
                if (CheckPlayer(e.Result.Tag))
                {
                    if (e.Result.ReturnValue)
                    {
                        // These three are cleared before parsing, so only messages, friends and
                        // followers that are present in this list set them again.
                        GameCenterPage.MessageNotification = null;
                        GameCenterPage.FriendNotification = null;
                        GameCenterPage.FollowerNotification = null;
                        _NotificationCache.Refresh(_Notification.List);
                        // ParseWrapper marks message, friend, follower and some task items as
                        // handled, so they are not queued. Every other item is queued once and
                        // then marked handled, so later passes over the cache skip it.
                        foreach (var item in _NotificationCache)
                        {
                            NotificationItemWrapper wrapper = item;
                            ParseWrapper(wrapper);
                            if (!wrapper.Handled)
                            {
                                wrapper.Handled = true;
                                _NotificationQueue.Enqueue(wrapper.Id);
                            }
                        }

                        // Task pages are collected in _TaskTemp, which must start empty, because
                        // its count is used as the offset of the next page.
                        _TaskTemp.Clear();
                        _Task.GetActivatedTaskCompleted -= _Task_GetActivatedTaskCompleted;
                        _Task.GetActivatedTaskCompleted += _Task_GetActivatedTaskCompleted;
                        _Task.GetActivatedTask();
                    }
                    else
                    {
                        _IsRequesting = false;
                    }
                }
                else
                {
                    _IsRequesting = false;
                }
            }, null);
        }

        /// <summary>
        /// Handles the GetActivatedTaskCompleted event of the _Task control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ElviRix.AsyncEventArgs"/> instance containing the event data.</param>
        static void _Task_GetActivatedTaskCompleted(object sender, AsyncEventArgs e)
        {
            _CurrrentContext.Post(s =>
            {
                // On failure, any pages collected so far are discarded.
                if (e.Result.ReturnValue)
                {
                    if (CheckPlayer(e.Result.Tag))
                    {
                        foreach (var item in _Task.ActivatedTask) _TaskTemp.Add(item);
                        if (_Task.CanNext)
                        {
                            // Requests the next page, with the number already collected as the
                            // offset and 30 as the page size. For example, after two full pages
                            // the offset is 60.
                            _Task.GetActivatedTask(_TaskTemp.Count, 30);
                            return;
                        }
                        else
                        {
                            // Only after the last page is the shared ActivatedTask cache replaced,
                            // and the FollowDeveloper lookup done on the complete list.
                            NorroNexCache.ActivatedTask.Refresh(_TaskTemp);
                            _TaskTemp.Clear();
                            CheckFollowDeveloperTask();

                            GameCenterPage.UpdateTaskInfo();
                        }
                    }
                }
                else
                {
                    _TaskTemp.Clear();
                }

                // This is skipped after requesting the next page, so no further tick starts a new
                // chain while paging is still under way.
                _IsRequesting = false;
            }, null);
        }

        /// <summary>
        /// Parses the name of the wrapper.
        /// </summary>
        /// <param name="wrapper">The wrapper.</param>
        static void ParseWrapper(NotificationItemWrapper wrapper)
        {
            // Sorts out the items that are shown by other means. The general announcement and
            // comment names fall through unhandled, as do names not listed, so all of these reach
            // the popup queue.
            switch (wrapper.Item.Name)
            {
                #region General
                case "GameAnnouncement": case "GlobalAnnouncement": case "NewComment": case "NewRt":
                    //DO Nothing, In this method it won't handle general notification
                    break;
                case "NewMessage":
                    wrapper.Handled = true;
                    GameCenterPage.MessageNotification = wrapper.Item;
                    break;
                case "NewFriend":
                    wrapper.Handled = true;
                    GameCenterPage.FriendNotification = wrapper.Item;
                    break;
                case "NewFollower":
                    wrapper.Handled = true;
                    GameCenterPage.FollowerNotification = wrapper.Item;
                    break;
                #endregion

                #region Task
                case "TaskStarted":
                    // Only a started task with exactly this argument string is consumed here;
                    // other TaskStarted items are queued like ordinary notifications.
                    if (wrapper.Item.Arguments == "TaskDetail:ElviRix.Service.SNS.Tasks.FollowDeveloper")
                    {
                        wrapper.Handled = true;
                        wrapper.Item.Reset();
                    }
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// Checks the player.
        /// </summary>
        /// <param name="playerTicket">The player ticket.</param>
        /// <returns></returns>
        static bool CheckPlayer(object playerTicket)
        {
            // Rejects a missing tag and a logged-out state before reading the current session,
            // then compares the session's ticket with the tag's string form.
            if (playerTicket == null)
                return false;

            if (!NorroNexGuide.CheckLogin())
                return false;

            string realPlayerTicket = NorroNexGameManager.CurrentSession.CurrentPlayer.PlayerTicket;
            return realPlayerTicket == playerTicket.ToString();
        }

        /// <summary>
        /// Shows the notification.
        /// </summary>
        /// <param name="_Timer">The_ timer.</param>
        internal static void ShowNotification(DispatcherTimer _Timer)
        {
            // Calls PopupNotification on each tick, which shows at most one queued notification
            // per tick.
            _ElapsedNotifyTime += _Timer.Interval;
            if (_ElapsedNotifyTime >= _Timer.Interval)
            {
                _ElapsedNotifyTime = TimeSpan.Zero;
                PopupNotification();
            }
        }

        /// <summary>
        /// Popups the notification.
        /// </summary>
        static void PopupNotification()
        {
            if (_NotificationQueue.Count > 0)
            {
                // The head is only peeked. It stays queued whenever it cannot be shown yet, so it
                // is tried again on the next tick.
                var id = _NotificationQueue.Peek();
                var notification = (from n in _NotificationCache where n.Id == id select n).FirstOrDefault();
                if (notification != null)
                {
                    PhoneApplicationFrame frame = NorroNexUIManager.GetFrame();
                    if (frame == null) return;

                    Page page = frame.Content as Page;
                    if (page == null) return;

                    Type t = page.GetType();
                    // Notifications are shown only while the frame displays a page whose type
                    // comes from this assembly. Any other page leaves the queue untouched.
                    if (t.Assembly != Assembly.GetExecutingAssembly()) return;

                    if (notification.Item.Popup == null)
                    {
                        _NotificationQueue.Dequeue();
                        NorroNexNotificationParser.Parse(notification.Item);
                    }
                    else
                    {
                        // An item with a Popup waits while NotificationMessageBox is visible, so
                        // two message boxes are never stacked. Items without a Popup are parsed
                        // right away.
                        if (!NotificationMessageBox.IsVisible)
                        {
                            _NotificationQueue.Dequeue();
                            NorroNexNotificationParser.Parse(notification.Item);
                        }
                    }
                }
                else
                {
                    // An id whose item is no longer in the cache is dropped, and the next head is
                    // tried at once. The recursion goes at most as deep as the queue is long.
                    _NotificationQueue.Dequeue();
                    PopupNotification();
                }
            }
        }

        /// <summary>
        /// Collects the activated-task pages of one chain until the last page arrives.
        /// </summary>
        static List<TaskItem> _TaskTemp = new List<TaskItem>();
        /// <summary>
        /// Set after each completed task chain, and cleared once the task has been shown or the
        /// player is found logged out.
        /// </summary>
        static TaskItem _FollowDeveloperTask = null;
        /// <summary>
        /// Checks the follow developer task.
        /// </summary>
        static void CheckFollowDeveloperTask()
        {
            // Finds the first activated task named FollowDeveloper, or null if there is none.
            _FollowDeveloperTask = (from t in NorroNexCache.ActivatedTask where t.Name == "FollowDeveloper" select t).FirstOrDefault();
        }

        /// <summary>
        /// Popups the follow developer task.
        /// </summary>
        /// <param name="_Timer">The _ timer.</param>
        internal static void PopupFollowDeveloperTask(DispatcherTimer _Timer)
        {
            if (_FollowDeveloperTask == null) return;

            _ElapsedPoptupTime += _Timer.Interval;
            if (_ElapsedPoptupTime >= _Timer.Interval)
            {
                _ElapsedPoptupTime = TimeSpan.Zero;
                // The task pops up at most once: NorroNexGuide.FollowDeveloper is set after showing
                // it and then suppresses it.
                if (!NorroNexGuide.FollowDeveloper)
                {
                    // When logged out, the pending task is dropped instead of being kept for a
                    // later tick.
                    if (NorroNexGuide.CheckLogin())
                    {
                        PhoneApplicationFrame frame = NorroNexUIManager.GetFrame();
                        // These checks match PopupNotification's: if no page of this assembly is
                        // showing, the method returns, keeping the task for the next tick.
                        if (frame == null) return;

                        Page page = frame.Content as Page;
                        if (page == null) return;

                        Type t = page.GetType();
                        if (t.Assembly != Assembly.GetExecutingAssembly()) return;

                        NorroNexTaskParser.Parse(_FollowDeveloperTask);
                        _FollowDeveloperTask = null;
                        NorroNexGuide.FollowDeveloper = true;
                    }
                    else
                    {
                        _FollowDeveloperTask = null;
                    }
                }
            }
        }


        /// <summary>
        /// Restores the request interval to 30 and clears the timers, caches and queue. It then
        /// replaces both request objects and ends any chain, so a late response from an old object
        /// reaches no handler. _ElapsedPoptupTime, _FollowDeveloperTask and _TaskTemp are left as
        /// they are.
        /// </summary>
        internal static void Reset()
        {
            NorroNexUIManager.RequestInterval = 30;
            _ElapsedRequestTime = TimeSpan.Zero;
            _ElapsedNotifyTime = TimeSpan.Zero;
            NorroNexCache.ActivatedTask.Clear();
            _NotificationCache.Clear();
            _NotificationQueue.Clear();
            _Task.GetActivatedTaskCompleted -= _Task_GetActivatedTaskCompleted;
            _Notification.GetListCompleted -= _Notification_GetListCompleted;
            _Task = new Task();
            _Notification = new Notification();
            // Both handlers are attached here; GetList removes GetListCompleted before attaching
            // it again on each request.
            _Task.GetActivatedTaskCompleted += _Task_GetActivatedTaskCompleted;
            _Notification.GetListCompleted += _Notification_GetListCompleted;
            _IsRequesting = false;
        }
    }
}
