/*
 * Sends an activated task either to a follow-the-developer flow or to the argument parser. The
 * follow flow shows an OK/Cancel box, builds an OnlinePlayer from the session profile and asks the
 * current player to follow it. The result arrives asynchronously and is posted to the
 * SynchronizationContext captured with the static fields; there it removes the task from the
 * activated cache, refreshes the followed player's profile and friend cache, and shows a toast.
 * The toast's completion is re-raised through FollowDeveloperCompleted. The pending task lives in
 * one static field, so a newer flow replaces the one being tracked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ElviRix.Silverlight;
using System.Windows;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.Forms;
using ElviRix.Features;

namespace ElviRix
{
    internal static class NorroNexTaskParser
    {
        /// <summary>
        /// Null tasks and tasks whose state is neither Activated nor Tracking are ignored. Only the
        /// exact name "FollowDeveloper" opens the dialog; every other task hands its Arguments to
        /// the argument parser.
        /// </summary>
        internal static void Parse(TaskItem task)
        {
            if (task == null) return;
            if (!task.IsActivated()) return;

            if (task.Name == "FollowDeveloper")
            {
                ShowFollowDeveloperTaskBox(task);
            }
            else
            {
                NorroNexArgumentsPaser.Parse(task.Arguments);
            }
        }

        /// <summary>
        /// Backing delegate raised from _FollowedToast_Completed, with the toast as sender. Because
        /// it is static, subscribers stay attached until they remove themselves.
        /// </summary>
        static EventHandler<PopUpEventArgs<string, PopUpResult>> m_FollowDeveloperCompleted;
        internal static event EventHandler<PopUpEventArgs<string, PopUpResult>> FollowDeveloperCompleted
        {
            add { m_FollowDeveloperCompleted += value; }
            remove { m_FollowDeveloperCompleted -= value; }
        }

        /// <summary>
        /// Carries the task from the message box to the async callback. It is cleared only after a
        /// successful follow removes it from the activated cache.
        /// </summary>
        static TaskItem _FollowDeveloperTask = null;

        static void ShowFollowDeveloperTaskBox(TaskItem item)
        {
            _FollowDeveloperTask = item;
            // MessageBox.Show blocks until the user answers. Cancel starts nothing but leaves
            // _FollowDeveloperTask set.
            var result = MessageBox.Show(item.Description, item.Title, MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK)
            {
                FollowDeveloperBoxResult();
            }
        }

        static void FollowDeveloperBoxResult()
        {

            // Without a login or a profile the flow stops here, and FollowDeveloperCompleted is
            // never raised.
            if (!NorroNexGuide.CheckLogin()) return;
            if (NorroNexGameManager.CurrentSession.Profile == null) return;

            Player player = new OnlinePlayer(
                NorroNexGameManager.CurrentSession.Profile.DeveloperId,
                NorroNexGameManager.CurrentSession.Profile.Email,
                NorroNexGameManager.CurrentSession.Profile.Developer);
            player.GetProfile();

            var me = NorroNexGameManager.CurrentSession.CurrentPlayer;
            // The handler is attached before AddFollow so that a quick completion is not missed;
            // the callback detaches it again.
            me.AddFollowCompleted += new AsyncEventHandler(player_AddFollowCompleted);
            me.AddFollow(player);

        }

        static void player_AddFollowCompleted(object sender, AsyncEventArgs e)
        {
            var me = sender as MyPlayer;
            if (me != null)
            {
                // Detaching with a new delegate works because delegate equality compares target
                // and method; without this, every later follow would add another handler.
                me.AddFollowCompleted -= new AsyncEventHandler(player_AddFollowCompleted);

                // Posts back to the captured context so the cache, page and toast work runs there.
                // A failed follow (ReturnValue false) shows nothing and leaves the task cached.
                _CurrrentContext.Post(s =>
                {
                    if (e.Result.ReturnValue)
                    {
                        if (NorroNexCache.ActivatedTask.Contains(_FollowDeveloperTask))
                        {
                            NorroNexCache.ActivatedTask.Remove(_FollowDeveloperTask);
                            _FollowDeveloperTask = null;
                            GameCenterPage.UpdateTaskInfo();
                        }
                        var player = e.Result.Tag as Player;

                        if (player != null)
                        {
                            player.PlayerGetProfileCompleted += new AsyncEventHandler(followPlayer_PlayerGetProfileCompleted);
                            player.GetProfile();
                            NorroNexCache.RefreshFriendCache(player);
                        }

                        ToastPrompt followedToast = new ToastPrompt
                        {
                            Message = Silverlight.LanguageResources.AppResources.TaskPage_FollowSucceedText,
                        };
                        followedToast.Completed += _FollowedToast_Completed;
                        followedToast.Show();
                    }
                }, null);

            }
        }

        static void _FollowedToast_Completed(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            if(m_FollowDeveloperCompleted != null)
                m_FollowDeveloperCompleted(sender, e);
        }

        /// <summary>
        /// Only detaches itself on the captured context; the profile result is not inspected.
        /// </summary>
        static void followPlayer_PlayerGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            _CurrrentContext.Post(s =>
            {
                var player = sender as Player;
                player.PlayerGetProfileCompleted -= new AsyncEventHandler(followPlayer_PlayerGetProfileCompleted);
            }, null);
        }

        /// <summary>
        /// Captured when the class's static fields initialise, so callbacks post to the context of
        /// the thread that first used the class.
        /// </summary>
        static SynchronizationContext _CurrrentContext = SynchronizationContext.Current;

    }
}
