/*
 * Shows one chat thread with another player and lets the logged-in user page through its history
 * and send new messages. The thread lives in the static _CurrentThread, which is set before
 * navigation or rebuilt by Activated from values that Deactivated saved in the page State. On
 * arrival the page subscribes to the thread's GetMessagesCompleted event, and GetMessages asks for
 * a window of messages. The completion handler moves to the UI thread, merges the reply into the
 * bound _Messages collection and clears the busy flag that blocks overlapping requests. Sending
 * goes through the thread owner's SendMessage, and the text is added to the list only after the
 * reply reports success.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using ElviRix.Features;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.LanguageResources;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Forms
{
    public partial class MessagesPage : PhoneApplicationPage
    {
        public MessagesPage()
        {
            InitializeComponent();
            this.LayoutRoot.DataContext = _CurrentThread;
            // The list binds to the page's own collection, so clearing _Messages or inserting into
            // it updates the view directly.
            this._MessagesListBox.ItemsSource = _Messages;
        }

        #region override

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            #region 激活

            // A null thread means nothing set it before this navigation; Activated tries to
            // rebuild it from the values Deactivated put in State.
            if (_CurrentThread == null)
                Activated();

            #endregion

            // Activated leaves the thread null when the user is not logged in, so the whole block
            // below is skipped in that case.
            if (_CurrentThread != null)
            {
                #region 隐藏发送短信页面

                //清除发送短信页面
                if (_IsFromSendMessagesPage && this.NavigationService.BackStack.Count() > 0)
                {
                    // The send-message page is removed from the back stack so Back skips it; the
                    // static flag is cleared so this happens only once.
                    this.NavigationService.RemoveBackEntry();
                    _IsFromSendMessagesPage = false;
                }

                #endregion

                #region 加载数据

                // Photo and badge load only when present; a Uri built with UriKind.Absolute throws
                // on a relative or malformed string.
                if (_CurrentThread.ToPlayer.PhotoUrl != null)
                {
                    this._ToPlayerPhoto.Source = new BitmapImage(
                        new Uri(_CurrentThread.ToPlayer.PhotoUrl, UriKind.Absolute));
                }
                this._ToPlayerTitle.Text = _CurrentThread.ToPlayer.Title;
                if (_CurrentThread.ToPlayer.Badges != null
                    && _CurrentThread.ToPlayer.Badges.Count > 0)
                {
                    // Only the first badge is shown.
                    this._Badge.Source = new BitmapImage(new Uri(_CurrentThread.ToPlayer.Badges[0].ImageUrl, UriKind.Absolute));
                }
                // On a logged-in session the page subscribes and reloads from offset 0; the chat
                // box stays disabled until the completion handler turns it back on.
                if (NorroNexGuide.CheckLogin())//可以继续聊天
                {
                    RegisterGetMessagesEvent();
                    // _ResetOffset makes GetMessages request the first PAGE_SIZE messages and
                    // makes the completion handler empty the list before adding.
                    _ResetOffset = true;
                    this._ChatBox.IsEnabled = false;
                    GetMessages();
                }

                #endregion

            }
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // After the handler is removed, a request still in flight can never clear
            // _IsSearchingMessage, so the flag is reset here to let the next visit load again.
            UnregisterGetMessagesEvent();
            _IsSearchingMessage = false;

            #region 保存当前对话

            Deactivated();

            #endregion
        }
        #endregion

        #region 对话
        /// <summary>
        /// PAGE_SIZE is the number of messages per request; MAXSIZE limits how far paging may go
        /// and shrinks the last request.
        /// </summary>
        private const int PAGE_SIZE = 30;
        private const int MAXSIZE = 999;

        /// <summary>
        /// 是否从发送短信页面进入
        /// </summary>
        internal static bool _IsFromSendMessagesPage = false;

        /// <summary>
        /// 正在进行的对话
        /// </summary>
        internal static MessageThread _CurrentThread;

        /// <summary>
        /// Later pages are inserted at the front, so their items appear above those already shown.
        /// </summary>
        ObservableCollection<Message> _Messages = new ObservableCollection<Message>();

        /// <summary>
        /// _IsSearchingMessage blocks overlapping requests, _SearchMessageSuccess decides whether
        /// the next request moves forward or repeats, and _ResetOffset selects a fresh load from
        /// offset 0.
        /// </summary>
        bool _IsSearchingMessage = false;
        bool _SearchMessageSuccess = false;
        bool _ResetOffset = false;

        /// <summary>
        /// 注册加载消息完成的事件
        /// </summary>
        private void RegisterGetMessagesEvent()
        {
            // Each call adds one more subscription, so callers pair it with
            // UnregisterGetMessagesEvent when leaving the page.
            _CurrentThread.GetMessagesCompleted += new AsyncEventHandler(_CurrentThread_GetMessagesCompleted);
        }

        private void UnregisterGetMessagesEvent()
        {
            // Removal with a new delegate works because delegates to the same method on the same
            // instance compare equal; the null check covers leaving before any thread exists.
            if (_CurrentThread != null)
                _CurrentThread.GetMessagesCompleted -= new AsyncEventHandler(_CurrentThread_GetMessagesCompleted);
        }

        /// <summary>
        /// 加载消息
        /// </summary>
        private void GetMessages()
        {
            // Without a valid, non-anonymous session the method returns before the busy flag or
            // the progress indicator is set.
            if (NorroNexGameManager.CurrentSession == null || !NorroNexGameManager.CurrentSession.IsValid ||
                NorroNexGameManager.CurrentSession.CurrentPlayer == null ||
                NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                return;
            }

            if (_IsSearchingMessage) return;
            // When paging rather than resetting, PagingHelper.CanNext checks against MAXSIZE
            // whether another page may be fetched.
            if (!_ResetOffset && !PagingHelper.CanNext(_CurrentThread, MAXSIZE)) return;

            _IsSearchingMessage = true;
            if (!_ResetOffset)
            {
                // After a successful reply the window moves one page forward, and its size is cut
                // so the request ends at MAXSIZE. Example: an Offset of 960 asks for offset 990
                // and Min(999 - 960 - 30, 30) = 9 messages.
                if (_SearchMessageSuccess)
                {
                    _CurrentThread.GetMessages(_CurrentThread.Offset + PAGE_SIZE,
                        Math.Min(MAXSIZE - _CurrentThread.Offset - PAGE_SIZE, PAGE_SIZE));
                }
                else
                {
                    // After a failed reply the thread's current Offset and Size are requested
                    // again.
                    _CurrentThread.GetMessages(_CurrentThread.Offset, _CurrentThread.Size);
                }
            }
            else
            {
                // A reset always starts at offset 0 with a full page.
                _CurrentThread.GetMessages(0, PAGE_SIZE);
            }
            this.ProgressIndicator.IsIndeterminate = true;
        }
        /// <summary>
        /// 获取消息完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _CurrentThread_GetMessagesCompleted(object sender, AsyncEventArgs e)
        {
            // Only senders that are a MessageThread are handled; the work is posted to the UI
            // thread because the bound collection and the controls must be changed there.
            MessageThread thread = sender as MessageThread;
            if (thread != null)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    if (e.Result.ReturnValue)
                    {
                        // On reset the list is emptied first, so the reload replaces the shown
                        // messages instead of merging with them.
                        if (_ResetOffset)
                            _Messages.Clear();

                        #region 将新数据加入前端
                        int i;
                        // An empty list takes the page as it is. Otherwise the loop walks
                        // backwards and inserts each new message at index 0, which keeps the
                        // page's order. Example: for a page [a, b, c] it inserts c, then b, then
                        // a, giving [a, b, c, old...].
                        if (_Messages.Count == 0)
                        {
                            for (i = 0; i < thread.Messages.Count; i++)
                            {
                                // Times are converted to local time as the messages enter
                                // _Messages.
                                thread.Messages[i].DateTime = thread.Messages[i].DateTime.ToLocalTime();
                                _Messages.Add(thread.Messages[i]);
                            }
                        }
                        else
                        {
                            for (i = thread.Messages.Count - 1; i >= 0; i--)
                            {
                                Message message = thread.Messages[i];
                                message.DateTime = message.DateTime.ToLocalTime();
                                // Shown messages already hold local times, so a message fetched
                                // again matches only after its own conversion on the line above.
                                if (!Contains(message))//新加入的开始缓存
                                    _Messages.Insert(0, message);
                            }
                        }

                        // The load-more indicator shows only while PagingHelper reports that more
                        // pages remain below MAXSIZE.
                        if (!PagingHelper.CanNext(_CurrentThread, MAXSIZE))
                            _MessagesListBox.IsLoadVisible = false;
                        else
                            _MessagesListBox.IsLoadVisible = true;
                        #endregion
                    }
                    else if (_Messages.Count == 0)
                    {
                        // A failure with nothing shown puts the network error text in the
                        // empty-state label; a failure with messages on screen leaves them as they
                        // are.
                        NoMessage.Text = AppResources.Network_ConnectFailedText;
                        NoMessage.Visibility = Visibility.Visible;
                    }

                    // These steps run on success and failure alike. They enable the chat box,
                    // scroll to index thread.Messages.Count - 1, clear the busy flag and stop the
                    // progress indicator.
                    this._ChatBox.IsEnabled = true;
                    this._MessagesListBox.ScrollTo(thread.Messages.Count - 1);

                    _IsSearchingMessage = false;
                    this.ProgressIndicator.IsIndeterminate = false;
                    // This value is kept for the next GetMessages call: true moves forward one
                    // page, and false repeats the same window.
                    _SearchMessageSuccess = e.Result.ReturnValue;
                });
            }
        }

        /// <summary>
        /// The scan is linear and matches on time, read flag, process states, text and type; two
        /// distinct messages that agree in all five count as the same.
        /// </summary>
        private bool Contains(Message message)
        {
            bool ret = false;
            for (int i = 0; i < _Messages.Count; i++)
            {
                Message temp = _Messages[i];
                if (temp.DateTime == message.DateTime &&
                    temp.IsRead == message.IsRead &&
                    temp.ProcessStates == message.ProcessStates &&
                    temp.Text == message.Text &&
                    temp.Type == message.Type)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        #endregion
        #region 事件处理

        #region 下方控制按钮

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            SendMessage();
        }

        /// <summary>
        /// 发送短信
        /// </summary>
        private void SendMessage()
        {
            // Empty text shows a warning; text with a missing owner or recipient does nothing.
            if (!string.IsNullOrEmpty(_ChatBox.Text))
            {
                if (_CurrentThread.Owner != null && _CurrentThread.ToPlayer != null)
                {
                    this.ProgressIndicator.IsIndeterminate = true;

                    MyPlayer player = _CurrentThread.Owner;
                    // The handler is attached for this send and removed again when the completion
                    // arrives.
                    player.SendMessageCompleted += new AsyncEventHandler(player_SendMessageCompleted);
                    player.SendMessage(_CurrentThread.ToPlayer, _ChatBox.Text);
                }
            }
            else
            {
                MessageBox.Show(AppResources.NullContentWarningText);
            }
        }

        void player_SendMessageCompleted(object sender, AsyncEventArgs e)
        {
            MyPlayer player = sender as MyPlayer;
            if (player != null)
            {
                // It is removed first so this handler does not run again for later sends.
                player.SendMessageCompleted -= new AsyncEventHandler(player_SendMessageCompleted);
                Dispatcher.BeginInvoke(() =>
                {
                    if (e.Result.ReturnValue)
                    {
                        // The local copy takes _ChatBox.Text as it is when the reply arrives,
                        // stamps it with the device's current time as a sent message, and then
                        // clears the box.
                        Message message = new Message(_CurrentThread);
                        message.Text = _ChatBox.Text;
                        message.DateTime = DateTime.Now;
                        message.Type = MessageType.Send;
                        _Messages.Add(message);

                        _MessagesListBox.ScrollTo(_Messages.Count - 1);
                        _ChatBox.Text = string.Empty;
                    }
                    else
                    {
                        MessageBox.Show(AppResources.Network_ConnectFailedText);
                    }

                    this.ProgressIndicator.IsIndeterminate = false;
                });
            }
        }

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            // Load more keeps the current offset and asks for the next page.
            _ResetOffset = false;
            this._ChatBox.IsEnabled = false;
            GetMessages();
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Refresh restarts from offset 0, and the list is cleared when the reply arrives.
            _ResetOffset = true;
            this._ChatBox.IsEnabled = false;
            GetMessages();
        }
        #endregion 

        #region 点击单个对话框
        /// <summary>
        /// 进入玩家详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _ToPlayerPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The profile page reads its player from a static field, so that field must be set
            // before showing the profile.
            PlayerProfilePage._Player = _CurrentThread.ToPlayer;
            NorroNexUIManager.ShowPlayerProfile();
        }

        private void _ChatBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the latest message in view while the user types.
            _MessagesListBox.ScrollTo(_Messages.Count - 1);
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

        #region 激活与反激活

        private void Deactivated()
        {
            var session = NorroNexGameManager.CurrentSession;
            // The recipient's id, account, photo, title and first badge go into State so that
            // Activated can rebuild the thread when the page is created again without a static
            // thread.
            if (NorroNexGuide.CheckLogin())
            {
                State["ToPlayerID"] = _CurrentThread.ToPlayer.ID;
                State["ToPlayerAccount"] = _CurrentThread.ToPlayer.AccountName;
                State["ToPlayerPhotoUrl"] = _CurrentThread.ToPlayer.PhotoUrl;
                State["ToPlayerTitle"] = _CurrentThread.ToPlayer.Title;
                if (_CurrentThread.ToPlayer.Badges != null
                    && _CurrentThread.ToPlayer.Badges.Count > 0)
                {
                    State["ToPlayerBadge"] = _CurrentThread.ToPlayer.Badges[0].ImageUrl;
                }
            }
        }

        private void Activated()
        {
            if (NorroNexGuide.CheckLogin())
            {
                string toPlayerID = string.Empty;
                string toPlayerAccount = string.Empty;
                string toPlayerTitle = string.Empty;
                string toPlayerPhotoUrl = string.Empty;
                string toPlayerBadge = string.Empty;

                // Each value defaults to an empty string. The other keys are read only if the ID
                // key exists, so without saved state the player is built with an empty id, account
                // and title.
                if (State.ContainsKey("ToPlayerID"))
                {
                    toPlayerID = (string)State["ToPlayerID"];
                    if (State.ContainsKey("ToPlayerAccount"))
                    {
                        toPlayerAccount = (string)State["ToPlayerAccount"];
                    }
                    if (State.ContainsKey("ToPlayerTitle"))
                    {
                        toPlayerTitle = (string)State["ToPlayerTitle"];
                    }
                    if (State.ContainsKey("ToPlayerPhotoUrl"))
                    {
                        toPlayerPhotoUrl = (string)State["ToPlayerPhotoUrl"];
                    }
                    if (State.ContainsKey("ToPlayerBadge"))
                    {
                        toPlayerBadge = (string)State["ToPlayerBadge"];
                    }
                }
                Player toPlayer = new OnlinePlayer(toPlayerID, toPlayerAccount, toPlayerTitle);

                _ToPlayerTitle.Text = toPlayerTitle;
                // Empty strings skip the images, so no Uri is built from them.
                if (!string.IsNullOrEmpty(toPlayerPhotoUrl))
                    _ToPlayerPhoto.Source = new BitmapImage(new Uri(toPlayerPhotoUrl, UriKind.Absolute));
                if (!string.IsNullOrEmpty(toPlayerBadge))
                    _Badge.Source = new BitmapImage(new Uri(toPlayerBadge, UriKind.Absolute));

                // The rebuilt thread pairs the session's current player with a new OnlinePlayer;
                // OnNavigatedTo then loads its messages.
                _CurrentThread = new MessageThread(NorroNexGameManager.CurrentSession.CurrentPlayer, toPlayer);
            }
        }
        #endregion
    }
}
