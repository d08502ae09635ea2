/*
 * Drives a panorama hub page: it shows the current game's profile, the signed-in player's profile,
 * friends and medals, a paged featured-games list and a paged home timeline. First navigation
 * loads everything through LoadInfo. Returning by back navigation reloads only when a different
 * signed-in player is now current. Service calls complete asynchronously, so each completion
 * handler marshals its work onto the UI thread with Dispatcher.BeginInvoke and detaches itself.
 * Static notification properties and UpdateTaskInfo let other code refresh the badges whenever
 * this page is the frame's content. Dispatcher timers started in the constructor animate the live
 * tiles for the life of the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using ElviRix.Features;
using ElviRix.Service;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.Utility;
using GameInfo = ElviRix.Features.GameProfile;
using ElviRix.Utility;
using ElviRix.Silverlight.LanguageResources;
using System.Windows.Threading;


namespace ElviRix.Silverlight.Forms
{
    /// <summary>
    /// 游戏大厅主界面
    /// </summary>
    public partial class GameCenterPage : PhoneApplicationPage
    {
        /// <summary>
        /// Featured-game paging: each request asks for 30 games, and PagingHelper.CanNext against
        /// 999 decides whether another page may be requested.
        /// </summary>
        private const int PAGE_SIZE = 30;
        private const int MAXSIZE = 999;
        /// <summary>
        /// Timeline paging: each request asks for 20 statuses, and SearchHomeTimeline stops asking
        /// once the shared cache holds 999 or more.
        /// </summary>
        private const int TIMELINE_PAGE_SIZE = 20;
        private const int TIMELINE_MAXSIZE = 999;

        /// <summary>
        /// Recent games hold at most three of the player's games and are rebuilt by
        /// UpdatePlayerInfo. Featured games only grow, as each completed page is appended.
        /// </summary>
        private ObservableCollection<MyGame> _RecentGames = new ObservableCollection<MyGame>();
        private ObservableCollection<MyGame> _FeaturedGames = new ObservableCollection<MyGame>();

        /// <summary>
        /// Comes from the Tag of the last successful timeline page and tells whether more statuses
        /// exist. RefreshHomeTimeline sets it back to true so a fresh query can start.
        /// </summary>
        private bool _CanNextStatus = true;
        /// <summary>
        /// Set when leaving the page and compared on back navigation to detect an account switch.
        /// It stays empty if no session existed on leaving, and then any signed-in player's ID
        /// differs from it.
        /// </summary>
        private string _LastPlayerId = string.Empty;

        public GameCenterPage()
        {
            // Must run first because the timers, the app bar handler and the ItemsSource
            // assignments below all reach named XAML elements.
            this.InitializeComponent();
            InitializeTileAnimationTimer();
            InitializeAppBar();
            this._RecentGamesListBox.ItemsSource = _RecentGames;
            this._FeaturedGamesListBox.ItemsSource = _FeaturedGames;
            // The timeline list is bound straight to the shared cache, so clearing or appending to
            // NorroNexCache.HomeTimeline anywhere changes what this list shows.
            this._TimelineListBox.ItemsSource = NorroNexCache.HomeTimeline;
            this.DataContext = this;

            // Static handle to the most recently constructed instance of the page.
            _Current = this;
            this.BackKeyPress += new EventHandler<CancelEventArgs>(GameCenterPage_BackKeyPress);
        }

        void GameCenterPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // While the group panel is open, the back key only slides it out, and cancelling the
            // event keeps the page from navigating away.
            if (this._GroupPanel.Visibility == Visibility.Visible)
            {
                this.GroupsOutStoryboard.Begin(this);
                e.Cancel = true;
            }
        }

        #region 底部菜单

        /// <summary>
        /// 初始化底部菜单
        /// </summary>
        private void InitializeAppBar()
        {
            // The state handler is the only hook here; the app bar buttons and menu items
            // themselves come from XAML.
            this.AppBar.StateChanged += new EventHandler<ApplicationBarStateChangedEventArgs>(this.AppBar_StateChanged);
        }

        /// <summary>
        /// 添加“刷新”按钮至底部菜单
        /// </summary>
        private void AddRefreshAndGroupApplicationBarButton()
        {
            // Shows the first two app bar buttons. Their order is set by the XAML, and the click
            // handlers below bind them to refresh and to the group panel.
            this.AppBar.Buttons[0].Visibility = Visibility.Visible;
            this.AppBar.Buttons[1].Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 删除“刷新”按钮至底部菜单
        /// </summary>
        private void DeleteRefreshAndGroupApplicationBarButton()
        {
            // Hides the same two buttons; Panorama_SelectionChanged calls this for every panorama
            // item except index 3.
            this.AppBar.Buttons[0].Visibility = Visibility.Collapsed;
            this.AppBar.Buttons[1].Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 处理底部菜单的状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppBar_StateChanged(object sender, ApplicationBarStateChangedEventArgs e)
        {
            // When the app bar menu closes, the menu items are re-enabled only for a non-anonymous
            // player, and an open group panel is slid out as well.
            if (e.State == ApplicationBarState.Collapsed)
            {
                if (NorroNexGuide.CheckSession())
                {
                    foreach (var item in this.AppBar.MenuItems)
                    {
                        item.IsEnabled = !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous;
                    }
                }
                if (this._GroupPanel.Visibility == Visibility.Visible)
                {
                    this.GroupsOutStoryboard.Begin(this);
                }
            }
        }

        /// <summary>
        /// 注销
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogoffMenuItem_Click(object sender, EventArgs e)
        {
            var session = NorroNexGameManager.CurrentSession;
            if (NorroNexGuide.CheckLogin())
            {
                // Nothing happens unless the user confirms with OK.
                var result = MessageBox.Show(AppResources.GameCenterPage_SignOutWarningContent,
                       AppResources.GameCenterPage_SignOutWarningTitle, MessageBoxButton.OKCancel);
                if(result == MessageBoxResult.OK)
                {
                    this.progressIndicator.IsIndeterminate = true;
                    // The completion handler is attached before Logoff is called so that a fast
                    // completion is not missed.
                    session.CurrentPlayer.LogoffCompleted += new AsyncEventHandler(this.CurrentPlayer_LogoffCompleted);
                    session.CurrentPlayer.Logoff();
                }
            }
        }

        private void CurrentPlayer_LogoffCompleted(object sender, AsyncEventArgs e)
        {
            // The completion can arrive off the UI thread, so all control updates are queued onto
            // the dispatcher.
            this.Dispatcher.BeginInvoke(() =>
            {
                // A new delegate instance still removes the earlier subscription, because delegate
                // equality compares target and method.
                NorroNexGameManager.CurrentSession.CurrentPlayer.LogoffCompleted -= new AsyncEventHandler(this.CurrentPlayer_LogoffCompleted);
                this.progressIndicator.IsIndeterminate = false;
                // On success the UI is reset to signed-out defaults: no friends wall, no rank,
                // level 0, the category set back to All, and caches and notifications cleared by
                // ResetPlayer. Then the timeline is refetched and whatever player the session now
                // holds is shown, and the game profile is requested again.
                if (e.Result.ReturnValue)
                {
                    foreach (var item in this.AppBar.MenuItems)
                    {
                        item.IsEnabled = false;
                    }
                    this._FriendsPictureWall.ItemsSource = null;
                    this._RankPanel.Visibility = Visibility.Collapsed;
                    this._Level.Text = "0";
                    this._UserLevelBar.Value = 0;
                    this._BeatRate.Text = AppResources.GameCenterPage_NotPlayYetText;
                    // Set before RefreshHomeTimeline so the new first-page query uses the All
                    // category.
                    NorroNexGuide.StatusCategory = StatusCategory.All;
                    ResetPlayer();
                    RefreshHomeTimeline();
                    if (NorroNexGameManager.CurrentSession != null)
                    {
                        if(NorroNexGameManager.CurrentSession.CurrentPlayer != null)
                        {
                            UpdatePlayerInfo(NorroNexGameManager.CurrentSession.CurrentPlayer);
                        }
                        // CurrentSession_GameGetProfileCompleted detaches itself, so adding it
                        // again per request does not stack handlers.
                        NorroNexGameManager.CurrentSession.GameGetProfileCompleted += new AsyncEventHandler(this.CurrentSession_GameGetProfileCompleted);
                        NorroNexGameManager.CurrentSession.GetProfile();
                    }
                }
                else
                {
                    MessageBox.Show(AppResources.GameCenterPage_SignOutFailed);
                }
            });
        }

        /// <summary>
        /// 切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SwitchMenuItem_Click(object sender, EventArgs e)
        {
            var session = NorroNexGameManager.CurrentSession;
            if (NorroNexGuide.CheckLogin())
            {
                // Logon runs only when NorroNexGuide.CheckLogin passes.
                NorroNexUIManager.ShowLogon();
            }
        }

        /// <summary>
        /// 设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingsMenuItem_Click(object sender, EventArgs e)
        {
            NorroNexUIManager.ShowSettings();
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch();
        }

        private void NewStatusButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.New);
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Shares its work with pull-down refresh: it fetches the newest first page and puts it
            // on top of the list.
            SearchLatestHomeTimeline();
        }

        private void GroupButton_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the group panel. The current category is highlighted before the slide-in
            // animation starts.
            if (this._GroupPanel.Visibility == Visibility.Collapsed)
            {
                SetActivatedGroupButton();
                this.GroupsInStoryboard.Begin(this);
            }
            else
            {
                this.GroupsOutStoryboard.Begin(this);
            }
        }

        private void SetActivatedGroupButton()
        {
            // Every button is first painted gray, and then the button for the current category is
            // painted white. The Normal button is repainted only while enabled, so for an
            // anonymous player it keeps its disabled look. Both announcement categories light the
            // same button.
            this._AllGroupButton.Background = new SolidColorBrush(Colors.Gray);
            if (this._NormalGroupButton.IsEnabled)
            {
                this._NormalGroupButton.Background = new SolidColorBrush(Colors.Gray);
            }
            this._GameGroupButton.Background = new SolidColorBrush(Colors.Gray);
            this._AnnouncementGroupButton.Background = new SolidColorBrush(Colors.Gray);

            switch (NorroNexGuide.StatusCategory)
            {
                case StatusCategory.Normal:
                    this._NormalGroupButton.Background = new SolidColorBrush(Colors.White);
                    break;
                case StatusCategory.GameNormal:
                    this._GameGroupButton.Background = new SolidColorBrush(Colors.White);
                    break;
                case StatusCategory.GameAnnouncement:
                    this._AnnouncementGroupButton.Background = new SolidColorBrush(Colors.White);
                    break;
                case StatusCategory.GlobalAnnouncement:
                    this._AnnouncementGroupButton.Background = new SolidColorBrush(Colors.White);
                    break;
                case StatusCategory.All:
                    this._AllGroupButton.Background = new SolidColorBrush(Colors.White);
                    break;
            }
        }

        /// <summary>
        /// Choosing the category already active skips the refetch; the panel closes in either case.
        /// The other three group handlers follow the same pattern.
        /// </summary>
        private void _AllGroupButton_Click(object sender, RoutedEventArgs e)
        {
            if (NorroNexGuide.StatusCategory != StatusCategory.All)
            {
                NorroNexGuide.StatusCategory = StatusCategory.All;
                RefreshHomeTimeline();
            }
            this.GroupsOutStoryboard.Begin(this);
        }

        private void _NormalGroupButton_Click(object sender, RoutedEventArgs e)
        {
            if (NorroNexGuide.StatusCategory != StatusCategory.Normal)
            {
                NorroNexGuide.StatusCategory = StatusCategory.Normal;
                RefreshHomeTimeline();
            }
            this.GroupsOutStoryboard.Begin(this);
        }

        private void _GameGroupButton_Click(object sender, RoutedEventArgs e)
        {
            if (NorroNexGuide.StatusCategory != StatusCategory.GameNormal)
            {
                NorroNexGuide.StatusCategory = StatusCategory.GameNormal;
                RefreshHomeTimeline();
            }
            this.GroupsOutStoryboard.Begin(this);
        }

        private void _AnnouncementGroupButton_Click(object sender, RoutedEventArgs e)
        {
            // This button selects GameAnnouncement. GlobalAnnouncement can also light this button,
            // but only when that category was set elsewhere.
            if (NorroNexGuide.StatusCategory != StatusCategory.GameAnnouncement)
            {
                NorroNexGuide.StatusCategory = StatusCategory.GameAnnouncement;
                RefreshHomeTimeline();
            }
            this.GroupsOutStoryboard.Begin(this);
        }
        #endregion

        /// <summary>
        /// 离开页面
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Stops any spinner so it does not stay running when the page is shown again.
            this.progressIndicator.IsIndeterminate = false;
            if (NorroNexGuide.CheckSession() && NorroNexGameManager.CurrentSession.CurrentPlayer != null)
            {
                // Remembers who was signed in so OnNavigatedTo can detect a different player on
                // return.
                this._LastPlayerId = NorroNexGameManager.CurrentSession.CurrentPlayer.ID;
            }
        }

        /// <summary>
        /// 进入页面
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // A New navigation builds the page fully and requests the game profile. A Back
            // navigation reloads only for an account switch. Other modes fall through to the badge
            // refresh below.
            if (e.NavigationMode == NavigationMode.New)
            {
                LoadInfo();
                if (NorroNexGuide.CheckSession())
                {
                    NorroNexGameManager.CurrentSession.GameGetProfileCompleted += new AsyncEventHandler(this.CurrentSession_GameGetProfileCompleted);
                    NorroNexGameManager.CurrentSession.GetProfile();
                }
            }
            else if(e.NavigationMode == NavigationMode.Back)
            {
                var session = NorroNexGameManager.CurrentSession;
                if (session != null)
                {
                    var player = session.CurrentPlayer;
                    // Example: player A leaves for the logon page and signs in as B. On return "A"
                    // differs from "B" and B is not anonymous, so everything is reset and
                    // refetched for B. Returning as an anonymous player reloads nothing here.
                    if (player != null && this._LastPlayerId != player.ID && !player.IsAnonymous)
                    {
                        this._FriendsPictureWall.ItemsSource = null;

                        // Old caches and handlers are cleared before the new player's data is
                        // requested, so results for the previous player cannot land in the fresh
                        // view.
                        ResetPlayer();
                        RefreshHomeTimeline();

                        UpdatePlayerInfo(player);
                        UpdateFriendsPictureWall(player);

                        if (!player.IsAnonymous)
                        {
                            player.PlayerGetProfileCompleted += new AsyncEventHandler(this.player_PlayerGetProfileCompleted);
                            player.GetProfile();

                            player.GetMyFriendsCompleted += new AsyncEventHandler(this.player_GetMyFriendsCompleted);
                            // Flags FriendsListPage before the request starts;
                            // player_GetMyFriendsCompleted calls MarkSearchFriendsSuccess when it
                            // succeeds.
                            FriendsListPage.MarkSearchingFriends();
                            player.GetMyFriends();
                        }

                        session.GameGetProfileCompleted += new AsyncEventHandler(this.CurrentSession_GameGetProfileCompleted);
                        session.GetProfile();
                    }
                }
            }
            // Runs for every navigation mode, so the badges reflect the static notifications set
            // while another page was showing.
            UpdateFriendCount();
            UpdateMessageCount();
            
            // A signed-in player sees the real task count; otherwise the task tile shows the
            // sign-in prompt set by UpdateFirstStartTask.
            if (NorroNexGuide.CheckLogin())
            {
                UpdateTaskCount();
            }
            else 
            {
                UpdateFirstStartTask();
            }
        }

        private void Panorama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 loads featured games on first visit, or after a failed fetch. Index 2 starts
            // the guide for an anonymous player. Only index 3 shows the refresh and group buttons.
            switch (this.panorama.SelectedIndex)
            {
                case 1:
                    if (!_SearchFeaturedSuccess)
                    {
                        SearchFeatured();
                    }
                    DeleteRefreshAndGroupApplicationBarButton();
                    break;
                case 2:
                    if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid
                        && NorroNexGameManager.CurrentSession.CurrentPlayer != null
                        && NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                    {
                        NorroNexGuide.Start();
                    }
                    DeleteRefreshAndGroupApplicationBarButton();
                    break;
                case 3:
                    AddRefreshAndGroupApplicationBarButton();
                    break;
                default:
                    DeleteRefreshAndGroupApplicationBarButton();
                    break;
            }
        }

        /// <summary>
        /// 跳转至消息界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _NewMessages_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ShowMessageThreadListPage();
        }

        private void ShowMessageThreadListPage()
        {
            // Opening the message list consumes the notification: it is reset and dropped, so
            // UpdateMessageCount then shows the zero state.
            if (_MessageNotification != null)
            {
                _MessageNotification.Reset();
                _MessageNotification = null;
            }
            UpdateMessageCount();
            NorroNexUIManager.ShowMessageThreadList();
        }

        /// <summary>
        /// 跳转至好友界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _NewFriends_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ShowFriendsListPage();
        }

        private void ShowFriendsListPage()
        {
            if (NorroNexGuide.CheckLogin())
            {
                // Passes true to ShowFriend when a friend or follower notification was pending.
                // Both notifications are cleared first so the badge drops to zero.
                if (_FollowerNotification == null && _FriendNotification == null)
                {
                    NorroNexUIManager.ShowFriend(false);
                }
                else
                {
                    if (_FriendNotification != null)
                    {
                        _FriendNotification.Reset();
                        _FriendNotification = null;
                    }
                    if (_FollowerNotification != null)
                    {
                        _FollowerNotification.Reset();
                        _FollowerNotification = null;
                    }
                    UpdateFriendCount();
                    NorroNexUIManager.ShowFriend(true);
                }
            }
            else
            {
                // A signed-out player is offered the logon page instead.
                var result = MessageBox.Show(AppResources.SignInMission, string.Empty, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    NorroNexUIManager.ShowLogon();
                }
            }
        }

        private void _Leaderboard_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NorroNexUIManager.ShowLeaderboard();
        }

        private void _OnlinePlayer_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NorroNexUIManager.ShowOnlinePlayer();
        }

        private void _Achievement_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NorroNexUIManager.ShowAchievement();
        }

        private void _Announcement_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NorroNexUIManager.ShowAnnouncement();
        }

        private void _Login_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowLogon();
        }

        private void _RecentBorder_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NorroNexUIManager.ShowMoreGames(FeaturedType.Recent);
        }

        private void _FeaturedBorder_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NorroNexUIManager.ShowMoreGames(FeaturedType.Featured);
        }

        private void _StackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // OriginalSource is the element actually touched. Its DataContext is inherited from
            // the item template, so any child of the item yields the MyGame.
            FrameworkElement obj = e.OriginalSource as FrameworkElement;
            MyGame game = obj.DataContext as MyGame;

            if (game != null)
            {
                NorroNexUIManager.ShowGameProfile(game.Profile);
            }
        }

        private void _Mission_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Anonymous players are sent to logon instead of the task page.
            if (NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                NorroNexUIManager.ShowLogon();
            }
            else
            {
                NorroNexUIManager.ShowTask();
            }
        }

        private void _MyMessages_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid 
                && NorroNexGameManager.CurrentSession.CurrentPlayer != null 
                && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                ShowMessageThreadListPage();
            }
            else
            {
                var result = MessageBox.Show(AppResources.SignInMission, string.Empty, MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    NorroNexUIManager.ShowLogon();
                }
            }
        }

        private void _MyFriends_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ShowFriendsListPage();
        }
        private void _MedalBorad_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid
                && NorroNexGameManager.CurrentSession.CurrentPlayer != null
                && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                // The player is passed to the medals page through a static field set before
                // navigating.
                PlayerMedalsPage._Player = NorroNexGameManager.CurrentSession.CurrentPlayer;
                NorroNexUIManager.ShowPlayerMedals();
            }
        }

        private void _Status_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Uses sender, the element carrying the handler, whose DataContext is the
            // TimelineItem.
            FrameworkElement obj = sender as FrameworkElement;
            TimelineItem item = obj.DataContext as TimelineItem;
            if (item != null && item.Status != null)
            {
                StatusContentPage._Status = item.Status;
                NorroNexUIManager.ShowStatusContent();
            }
        }

        private void NormalHometimeLinePicture_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            TimelineItem item = element.DataContext as TimelineItem;
            if (item != null && item.Status != null)
            {
                // The picture page reads its source from a static field that is set before
                // navigation.
                PictureViewPage._UriSource = new Uri(item.Status.PictureUrl, UriKind.RelativeOrAbsolute);
                NorroNexUIManager.ShowPictureView();
            }
        }

        private void RepostHometimeLinePicture_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            TimelineItem item = element.DataContext as TimelineItem;
            if (item != null && item.Status != null && item.Status.Origin != null)
            {
                // A reposted status shows the original status's picture, so both Status and its
                // Origin must be present.
                PictureViewPage._UriSource = new Uri(item.Status.Origin.PictureUrl, UriKind.RelativeOrAbsolute);
                NorroNexUIManager.ShowPictureView();
            }
        }

        private void CurrentGameInfo_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid
                && NorroNexGameManager.CurrentSession.Profile != null)
            {
                NorroNexUIManager.ShowGameProfile(NorroNexGameManager.CurrentSession.Profile);
            }
        }

        /// <summary>
        /// 加载该页面上的基本信息
        /// </summary>
        private void LoadInfo()
        {
            // The version is always shown. Everything else needs a valid session whose game
            // profile is already loaded.
            UpdateVersion();
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid)
            {
               
                if (NorroNexGameManager.CurrentSession.Profile != null)
                {
                    UpdateGameInfo(NorroNexGameManager.CurrentSession.Profile);
                    //初始化游戏搜索
                    InitializeGameSearch();

                    // The featured list is fetched here only if no earlier fetch succeeded.
                    if (!_SearchFeaturedSuccess)
                    {
                        SearchFeatured();
                    }

                    //初始化时间线搜索
                    InitializeTimelineSearch();
                    //搜索游戏时间线
                    if (NorroNexCache.HomeTimeline.Count == 0)
                    {
                        // Only an empty cache is fetched, so a timeline already held in the shared
                        // cache is reused rather than reloaded.
                        SearchHomeTimeline();
                    }
                    //得到我的游戏信息
                    var me = NorroNexGameManager.CurrentSession.CurrentPlayer;
                    UpdatePlayerInfo(me);
                    // A null Profile means the player's details have not been fetched. A signed-in
                    // player stops the guide and requests profile and friends. An anonymous player
                    // only stops the spinner and starts the guide if the panorama already sits on
                    // index 2.
                    if (me != null && me.Profile == null)
                    {
                        if (!me.IsAnonymous)
                        {
                            NorroNexGuide.Stop();
                            me.PlayerGetProfileCompleted += new AsyncEventHandler(this.player_PlayerGetProfileCompleted);
                            me.GetProfile();

                            me.GetMyFriendsCompleted += new AsyncEventHandler(this.player_GetMyFriendsCompleted);
                            FriendsListPage.MarkSearchingFriends();
                            me.GetMyFriends();
                        }
                        else
                        {
                            this.progressIndicator.IsIndeterminate = false;
                            if (this.panorama.SelectedIndex == 2)
                            {
                                NorroNexGuide.Start();
                            }
                        }
                    }
                    else
                    {
                        // The profile is already present, so no request is pending and the spinner
                        // is stopped.
                        this.progressIndicator.IsIndeterminate = false;
                    }
                }
            }
        }

        /// <summary>
        /// Stops the spinner and detaches from the session that raised the event. On success,
        /// UpdateGameInfo redraws the game tiles from that session's Profile.
        /// </summary>
        private void CurrentSession_GameGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                this.progressIndicator.IsIndeterminate = false;
                var session = sender as GameSession;
                if (session != null)
                {
                    session.GameGetProfileCompleted -= new AsyncEventHandler(this.CurrentSession_GameGetProfileCompleted);
                }
                if (e.Result.ReturnValue)
                {
                    // This second BeginInvoke queues the update as a further dispatcher item, so
                    // it runs after the current block finishes.
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        if (session != null)
                        {
                            UpdateGameInfo(session.Profile);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// 更新游戏玩家的好友图墙
        /// </summary>
        /// <param name="player"></param>
        private void UpdateFriendsPictureWall(MyPlayer player)
        {
            // A null player leaves the wall unchanged.
            if (player == null)
            {
                return;
            }
            // Count() is the LINQ extension over the untyped ItemsSource; a non-empty wall is
            // detached before the new list is built.
            if (this._FriendsPictureWall.ItemsSource != null && this._FriendsPictureWall.ItemsSource.Count() > 0)
            {
                this._FriendsPictureWall.ItemsSource = null;
            }
            List<ImageSource> images = new List<ImageSource>();
            for (int i = 0; i < player.MyFirends.Count; i++)
            {
                Player friend = player.MyFirends[i];
                if (friend.PhotoUrl != null)
                {
                    Uri uri = null;
                    // TryCreate leaves uri null for a string it cannot parse, so such photos are
                    // skipped instead of throwing.
                    Uri.TryCreate(friend.PhotoUrl, UriKind.RelativeOrAbsolute, out uri);
                    if (uri != null)
                    {
                        BitmapSource image = new BitmapImage(new Uri(friend.PhotoUrl, UriKind.RelativeOrAbsolute));
                        images.Add(image);
                    }
                }
            }
            // A new list is assigned each time because a plain List raises no change notifications
            // for the control.
            this._FriendsPictureWall.ItemsSource = images;
        }

        private void UpdateGameInfo(GameInfo profile)
        {
            if (profile == null)
            {
                return;
            }

            this._GameName.Text = profile.Name;
            // A missing or malformed image URL leaves the previous game image in place.
            if (profile.ImageUrl != null && Uri.IsWellFormedUriString(profile.ImageUrl, UriKind.RelativeOrAbsolute))
            {
                this._GameImage.Source = new BitmapImage(new Uri(profile.ImageUrl, UriKind.RelativeOrAbsolute));
            }

            //动态图块
            this._OnlinePlayer.Message = profile.OnlineDeviceNumber.ToString();
            this._AwardCount.Text = profile.ObtainedAchievementsCount.ToString();
            // Example: 12 of 40 achievements gives "12" in one text and "/40" in the other.
            this._TotalCount.Text = String.Format("/{0}", profile.AchievementsCount.ToString());
            UpdateUserRating(profile.UserRating);

            if (profile.HighestScore != null)
            {
                this._RankPanel.Visibility = Visibility.Visible;
                this._Rank.Text = profile.HighestScore.Rank.ToString();
                // BeatenRate is scaled and truncated, so 0.876 shows as 87.
                this._BeatRate.Text = String.Format(AppResources.GameCenterPage_BeatenRateText, (int)(profile.HighestScore.BeatenRate * 100));
            }
            else
            {
                this._RankPanel.Visibility = Visibility.Collapsed;
                this._BeatRate.Text = AppResources.GameCenterPage_NotPlayYetText;
            }
        }

        /// <summary>
        /// Builds five star images: Star02 for each whole point, one Star01 for any fraction, and
        /// Star00 for the rest. Example: 3.4 gives three Star02, one Star01 and one Star00. 4.0
        /// gives four Star02 and one Star00. Ratings above 5 are clamped to five Star02.
        /// </summary>
        private void UpdateUserRating(float UserRating)
        {
            this._UserRating.Children.Clear();
            if (UserRating > 5)
                UserRating = 5;
            int count = (int)Math.Floor(UserRating);
            for (int i = 0; i < count; i++)
            {
                var star = new Image()
                {
                    Source = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/GameCenter/Star02.png", UriKind.Relative)),
                    Margin = new Thickness(0, 0, 5, 0)
                };
                this._UserRating.Children.Add(star);
            }
            if (UserRating - count > 0)
            {
                this._UserRating.Children.Add(new Image()
                {
                    Source = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/GameCenter/Star01.png", UriKind.Relative)),
                    Margin = new Thickness(0, 0, 5, 0)
                });
                // One slot already went to the partial star, so 4 - count empty stars complete the
                // five.
                for (int i = 0; i < 4 - count; i++)
                {
                    this._UserRating.Children.Add(new Image()
                    {
                        Source = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/GameCenter/Star00.png", UriKind.Relative)),
                        Margin = new Thickness(0, 0, 5, 0)
                    });
                }
            }
            else
            {
                for (int i = 0; i < 5 - count; i++)
                {
                    this._UserRating.Children.Add(new Image()
                    {
                        Source = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/GameCenter/Star00.png", UriKind.Relative)),
                        Margin = new Thickness(0, 0, 5, 0)
                    });
                }
            }
        }

        #region 游戏搜索

        /// <summary>
        /// The search object is created once and holds the paging Offset. The busy flag blocks
        /// overlapping requests. The success flag records the last outcome and decides the offset
        /// of the next request.
        /// </summary>
        private GameSearch _FeaturedSearch = null;
        private bool _IsSearchingFeatured = false;
        private bool _SearchFeaturedSuccess = false;

        private void InitializeGameSearch()
        {
            if (this._FeaturedSearch == null)
            {
                this._FeaturedSearch = new GameSearch(NorroNexGameManager.CurrentSession);
                this._FeaturedSearch.GetGameListCompleted += new AsyncEventHandler(this._FeaturedSearch_GetGameListCompleted);
            }
        }

        /// <summary>
        /// 游戏搜索
        /// </summary>
        private void SearchFeatured()
        {
            if (this._FeaturedSearch == null)
            {
                return;
            }
            if (this._IsSearchingFeatured)
            {
                return;
            }
            // Gives up once PagingHelper reports no further page within MAXSIZE.
            if (!PagingHelper.CanNext(this._FeaturedSearch, MAXSIZE))
            {
                return;
            }

            this._FeaturedGamesListBox.IsLoadVisible = true;
            this._IsSearchingFeatured = true;
            if (this._SearchFeaturedSuccess)
            {
                // After a success, the request starts one page past Offset, and its size is
                // trimmed so the total stays within 999. Example: Offset 0 asks for 30 games from
                // 30. Offset 960 asks from 990 for min(9, 30) = 9 games.
                this._FeaturedSearch.GetGameList(GameType.All, String.Empty, "Rank", "#Promote#", ElviRix.Features.PublishStatus.Published, this._FeaturedSearch.Offset + PAGE_SIZE, Math.Min(MAXSIZE - this._FeaturedSearch.Offset - PAGE_SIZE, PAGE_SIZE));
            }
            else
            {
                // The first request, or a retry after a failure, asks for a full page at the
                // current Offset.
                this._FeaturedSearch.GetGameList(GameType.All, String.Empty, "Rank", "#Promote#", ElviRix.Features.PublishStatus.Published, this._FeaturedSearch.Offset, PAGE_SIZE);
            }
        }

        /// <summary>
        /// 搜索游戏完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _FeaturedSearch_GetGameListCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                GameSearch search = sender as GameSearch;
                if (e.Result.ReturnValue)
                {
                    if (search != null)
                    {
                        foreach (MyGame item in search.GameList)
                        {
                            // Turns the literal backslash-r-backslash-n text in descriptions into
                            // real line breaks before display.
                            item.Description = item.Description.Replace("\\r\\n", "\n");
                            this._FeaturedGames.Add(item);
                        }
                    }
                    // Hides the loading bar when no further page can be fetched; on failure the
                    // bar is hidden at once.
                    SetLoadingBarVisible(this._FeaturedGamesListBox, this._FeaturedSearch);
                }
                else
                {
                    this._FeaturedGamesListBox.IsLoadVisible = false;
                }
            });
            // These two lines run on the raising thread as soon as the handler returns from
            // queuing, before the UI block above executes.
            this._IsSearchingFeatured = false;
            this._SearchFeaturedSuccess = e.Result.ReturnValue;
        }

        /// <summary>
        /// Shared by any IPaging search; the bar stays visible while more pages remain within
        /// MAXSIZE.
        /// </summary>
        private void SetLoadingBarVisible(DynamicLoadListBox loadListBox, ElviRix.Features.IPaging search)
        {
            if (!PagingHelper.CanNext(search, MAXSIZE))
            {
                loadListBox.IsLoadVisible = false;
            }
        }

        private void scrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            var scrollBar = this.scrollViewer.FindVerticalScrollBar();
            // Hooks the vertical scroll bar inside the template so that scrolling to the end can
            // load more featured games.
            scrollBar.ValueChanged += scrollBar_ValueChanged;
        }

        private void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scroll = sender as System.Windows.Controls.Primitives.ScrollBar;
            // Only an exact hit on Maximum counts as reaching the bottom.
            if (scroll.Value == scroll.Maximum)
            {
                if (PagingHelper.CanNext(this._FeaturedSearch, MAXSIZE))
                {
                    SearchFeatured();
                }
            }
        }
        #endregion 游戏搜索

        #region 时间线相关

        /// <summary>
        /// The search is replaced on each refresh. Its Category is compared with the current one so
        /// results for a previously chosen group are dropped.
        /// </summary>
        private Timeline _HomeTimelinSearch = null;
        private bool _IsSearchingTimeline = false;
        private bool _SearchTimelineSuccess = false;

        /// <summary>
        /// 初始化时间线搜索对像
        /// </summary>
        private void InitializeTimelineSearch()
        {
            if (this._HomeTimelinSearch == null)
            {
                _HomeTimelinSearch = new Timeline(NorroNexGameManager.CurrentSession);
                _HomeTimelinSearch.HomeTimelineCompleted += new AsyncEventHandler(_HomeTimelinSearch_HomeTimelineCompleted);
            }
        }

        /// <summary>
        /// 刷新首屏时间线
        /// </summary>
        private void SearchHomeTimeline()
        {
            if (this._HomeTimelinSearch == null)
            {
                return;
            }
            if (this._IsSearchingTimeline)
            {
                return;
            }
            if (!this._CanNextStatus)
            {
                return;
            }
            // At 999 cached statuses no further page is requested and the loading bar is hidden.
            if (NorroNexCache.HomeTimeline.Count >= TIMELINE_MAXSIZE)
            {
                this._TimelineListBox.IsLoadVisible = false;
                return;
            }
            this._IsSearchingTimeline = true;
            this._TimelineListBox.IsLoadVisible = true;
            this._TimelineResult.Visibility = Visibility.Collapsed;
            if (this._SearchTimelineSuccess)
            {
                // The cache count serves as the offset, so pages follow on. Example: 40 cached
                // asks for min(959, 20) = 20 from offset 40; 990 cached asks for 9.
                this._HomeTimelinSearch.HomeTimeline(NorroNexGuide.StatusCategory, NorroNexCache.HomeTimeline.Count, Math.Min(999 - NorroNexCache.HomeTimeline.Count, TIMELINE_PAGE_SIZE));
            }
            else
            {
                // The first request, or a retry after a failure, asks for a full 20 at the current
                // offset.
                this._HomeTimelinSearch.HomeTimeline(NorroNexGuide.StatusCategory, NorroNexCache.HomeTimeline.Count, TIMELINE_PAGE_SIZE);
            }
        }

        private void _HomeTimelinSearch_HomeTimelineCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                // A result whose category no longer matches the selection is ignored and leaves
                // the flags as they are. RefreshHomeTimeline resets the flags when the category
                // changes.
                if (_HomeTimelinSearch.Category == NorroNexGuide.StatusCategory)
                {
                    if (e.Result.ReturnValue)
                    {

                        foreach (var item in this._HomeTimelinSearch.Statuses)
                        {
                            // Status times are converted to local time before they reach the bound
                            // list.
                            item.DateTime = item.DateTime.ToLocalTime();
                        }
                        NorroNexCache.HomeTimeline.AppendToBottom(this._HomeTimelinSearch.Statuses);
                        // Tag carries a boolean telling whether more statuses remain; false hides
                        // the loading bar.
                        _CanNextStatus = (bool)e.Result.Tag;
                        SetTimelineListBoxLoadingBarVisible();
                    }
                    else
                    {
                        this._TimelineListBox.IsLoadVisible = false;
                        // The error text appears only when there is nothing to show. Tapping it
                        // runs RefreshHomeTimeline.
                        if (NorroNexCache.HomeTimeline.Count == 0)
                        {
                            this._TimelineResult.Text = AppResources.Network_ConnectFailedText;
                            this._TimelineResult.Visibility = Visibility.Visible;
                        }
                    }
                    this._IsSearchingTimeline = false;
                    this._SearchTimelineSuccess = e.Result.ReturnValue;
                }
            });
        }

        private void SetTimelineListBoxLoadingBarVisible()
        {
            if (!_CanNextStatus)
            {
                this._TimelineListBox.IsLoadVisible = false;
            }
        }

        private void _TimelineListBox_ScrollToBottom(object sender, EventArgs e)
        {
            SearchHomeTimeline();
        }

        private void _TimelineResult_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            RefreshHomeTimeline();
        }
        #endregion

        /// <summary>
        /// 刷新居于控件顶部的时间线
        /// </summary>
        private void RefreshHomeTimeline()
        {
            if (_HomeTimelinSearch != null)
            {
                // Detaching from the old search means a late completion from it never reaches this
                // page.
                _HomeTimelinSearch.HomeTimelineCompleted -= new AsyncEventHandler(_HomeTimelinSearch_HomeTimelineCompleted);
                _HomeTimelinSearch = null;
            }

            InitializeTimelineSearch();

            // Clearing the cache empties the bound list. Resetting the three flags lets
            // SearchHomeTimeline pass its guards and fetch from offset 0 with the current
            // category.
            NorroNexCache.HomeTimeline.Clear();
            this._IsSearchingTimeline = false;
            this._SearchTimelineSuccess = false;
            this._CanNextStatus = true;
            SearchHomeTimeline();
        }

        /// <summary>
        /// 更新玩家信息
        /// </summary>
        /// <param name="player"></param>
        private void UpdatePlayerInfo(MyPlayer player)
        {
            if (player == null)
            {
                return;
            }
            // Both panels bind to the player object for their templated fields.
            this.PlayerProfile.DataContext = player;
            this.PlayerFriends.DataContext = player;
            //通用模块
            foreach (var item in this.AppBar.MenuItems)
            {
                item.IsEnabled = !player.IsAnonymous;
            }
            // Anonymous players cannot pick the Normal group.
            this._NormalGroupButton.IsEnabled = !player.IsAnonymous;

            if (!player.IsAnonymous)
            {
                //以下代码仅在玩家已经登陆时执行
                this._LoginButton.Visibility = Visibility.Collapsed;
                this._MedalPanel.Visibility = Visibility.Visible;
                this._ChangeAvatar.Visibility = Visibility.Visible;

                if (player.PhotoUrl != null && Uri.IsWellFormedUriString(player.PhotoUrl,UriKind.RelativeOrAbsolute))
                {
                    this._UserAvatar.Source = new BitmapImage(new Uri(player.PhotoUrl, UriKind.RelativeOrAbsolute));
                }
                if (player.Profile != null)
                {
                    // Counts below ten are zero-padded, so 7 shows as "07".
                    if (player.Profile.Friends < 10)
                    {
                        this._FriendsCount.Text = player.Profile.Friends.ToString("D2");
                    }
                    else
                    {
                        this._FriendsCount.Text = player.Profile.Friends.ToString();
                    }
                }

                this._MedalPanel.Children.Clear();

                // At most three medals are shown: after adding index 2 the loop breaks. new
                // Uri(string) accepts only an absolute URL here.
                var medals = MedalFilter.FilterByHighLevelInGroup(player.Medals);
                if (medals.Count > 0)
                {
                    for (int i = 0; i < medals.Count; i++)
                    {
                        Medal m = medals[i];
                        this._MedalPanel.Children.Add(new Image 
                        {
                            Source = new BitmapImage(new Uri(m.ImageUrl)), 
                            Width = 55, 
                            Height = 55,
                            Margin = new Thickness(4, 0, 0, 1),
                            Stretch = Stretch.Fill,
                            VerticalAlignment = VerticalAlignment.Bottom
                        });

                        if (i >= 2)
                        {
                            break;
                        }
                    }
                }

                if (player.Level != null)
                {
                    // Example: Exp 150 and Upgrade 50 display "150/200".
                    this._ExpUpgradeValue.Text = String.Format("{0}/{1}", player.Level.Exp, player.Level.Exp + player.Level.Upgrade);
                }
                this._Level.Text = player.Level != null ? player.Level.Value.ToString() : "0";
                // UpgradeRate is scaled by 100, so 0.75 sets the bar to 75; a missing Level shows
                // 0.
                this._UserLevelBar.Value = player.Level != null ? player.Level.UpgradeRate * 100 : 0;
                this._LevelPanel.Visibility = Visibility.Visible;
            }
            else 
            {                
                // Anonymous players get the placeholder avatar, zero counts and the login button
                // instead of medals and level.
                this._UserAvatar.Source = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/GameCenter/PlayerXXXXX.png", UriKind.Relative));
                this._FriendsCount.Text = "00";
                this._UnreadCount.Text = "00";

                this._LoginButton.Visibility = Visibility.Visible;
                this._MedalPanel.Visibility = Visibility.Collapsed;
                this._ChangeAvatar.Visibility = Visibility.Collapsed;

                this._LevelPanel.Visibility = Visibility.Collapsed;
            }
            this._UserName.Text = player.Title;
           
            //最近游戏数量
            this._RecentGames.Clear();
            // Shows at most three recent games; inserting at index i on a cleared collection
            // appends in order.
            this.recentGameCounts = player.MyGames.Count > 3 ? 3 : player.MyGames.Count;
            for (int i = 0; i < this.recentGameCounts; i++)
            {
                MyGame game = player.MyGames.ElementAt(i);
                this._RecentGames.Insert(i, game);
            }

            //更新好友图墙
            UpdateFriendsPictureWall(player);
        }

        /// <summary>
        /// Detaches itself, then refreshes the player view only if the session's current player is
        /// still signed in. Featured games are fetched here if none have loaded yet.
        /// </summary>
        private void player_PlayerGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                this.progressIndicator.IsIndeterminate = false;
                var player = sender as MyPlayer;
                if (player != null)
                {
                    player.PlayerGetProfileCompleted -= new AsyncEventHandler(this.player_PlayerGetProfileCompleted);
                    if (e.Result.ReturnValue && NorroNexGameManager.CurrentSession != null
                        && NorroNexGameManager.CurrentSession.CurrentPlayer != null
                        && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                    {
                        UpdatePlayerInfo(player);
                        if (this._FeaturedGames.Count == 0)
                        {
                            SearchFeatured();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// On success the friends wall is rebuilt and the friends are added to the shared cache,
        /// but only while a signed-in player is current. FriendsListPage is marked successful in
        /// every success case.
        /// </summary>
        private void player_GetMyFriendsCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                var player = sender as MyPlayer;
                if (player != null)
                {
                    player.GetMyFriendsCompleted -= new AsyncEventHandler(this.player_GetMyFriendsCompleted);
                    if (e.Result.ReturnValue)
                    {
                        if (NorroNexGameManager.CurrentSession != null
                            && NorroNexGameManager.CurrentSession.CurrentPlayer != null
                            && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                        {
                            UpdateFriendsPictureWall(player);
                            foreach (var item in player.MyFirends)
                            {
                                NorroNexCache.Friends.Add(item);
                            }
                        }
                        FriendsListPage.MarkSearchFriendsSuccess();
                    }
                }
            });
        }

        /// <summary>
        /// Clears every per-player cache, notification and flag, and detaches this page's handlers
        /// from the current session and player. Completions of requests already sent therefore no
        /// longer update the page. Callers run it before loading a different player.
        /// </summary>
        private void ResetPlayer()
        {
            NorroNexCache.Friends.Clear();
            NorroNexCache.Followings.Clear();
            NorroNexCache.Followers.Clear();
            NorroNexCache.HomeTimeline.Clear();
            NorroNexCache.ActivatedTask.Clear();
            NorroNexCache.FinishedTask.Clear();
            NotificationComponent.Reset();
            _FriendNotification = null;
            _MessageNotification = null;
            _FollowerNotification = null;
            // With the task cache now empty, this redraws the task tile if the page is the frame's
            // content.
            UpdateTaskInfo();
            this._IsGetingLatestStatus = false;
            this.progressIndicator.IsIndeterminate = false;
            this._IsSearchingTimeline = false;
            this._TimelineListBox.IsLoadVisible = false;
            if (NorroNexGameManager.CurrentSession != null)
            {
                NorroNexGameManager.CurrentSession.GameGetProfileCompleted -= new AsyncEventHandler(this.CurrentSession_GameGetProfileCompleted);
                var me = NorroNexGameManager.CurrentSession.CurrentPlayer;
                if (me != null)
                {
                    me.PlayerGetProfileCompleted -= new AsyncEventHandler(this.player_PlayerGetProfileCompleted);
                    me.GetMyFriendsCompleted -= new AsyncEventHandler(this.player_GetMyFriendsCompleted);
                }
            }
        }

        /// <summary>
        /// 至顶部刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _TimelineListBox_PullDownToRefresh(object sender, EventArgs e)
        {
            SearchLatestHomeTimeline();
        }

        #region 获取第一页的最新一切时间线
        
        private bool _IsGetingLatestStatus = false;
        private Timeline _latestHometimelineSearch = null;
        private void SearchLatestHomeTimeline()
        {
            // Skips the pull while the initial timeline load is still running with nothing cached,
            // and while a pull is already pending.
            if (_IsSearchingTimeline && NorroNexCache.HomeTimeline.Count <= 0)
            {
                return;
            }
            if (_IsGetingLatestStatus)
            {
                return;
            }
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid
                && NorroNexGameManager.CurrentSession.CurrentPlayer != null)
            {
                this.progressIndicator.IsIndeterminate = true;
                this._IsGetingLatestStatus = true;
                // Each pull uses a new Timeline and asks for the first page at offset 0, apart
                // from the paging search.
                _latestHometimelineSearch = new Timeline(NorroNexGameManager.CurrentSession);
                _latestHometimelineSearch.HomeTimelineCompleted += new AsyncEventHandler(this._latestHometimelineSearch_HomeTimelineCompleted);
                _latestHometimelineSearch.HomeTimeline(NorroNexGuide.StatusCategory, 0, TIMELINE_PAGE_SIZE);
            }
        }

        void _latestHometimelineSearch_HomeTimelineCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                _latestHometimelineSearch.HomeTimelineCompleted -= new AsyncEventHandler(this._latestHometimelineSearch_HomeTimelineCompleted);
                // Results for a category other than the current one are discarded.
                if (_latestHometimelineSearch.Category == NorroNexGuide.StatusCategory)
                {
                    if (e.Result.ReturnValue)
                    {
                        foreach (var item in this._latestHometimelineSearch.Statuses)
                        {
                            item.DateTime = item.DateTime.ToLocalTime();
                        }
                        // New statuses go on top of the list, and the first item is scrolled into
                        // view.
                        NorroNexCache.HomeTimeline.AppendToTop(this._latestHometimelineSearch.Statuses);
                        if (NorroNexCache.HomeTimeline.Count > 0)
                        {
                            this._TimelineListBox.ScrollIntoView(NorroNexCache.HomeTimeline.First());
                        }
                    }
                }

                // The spinner and the busy flag are cleared whatever the outcome, so another pull
                // can start.
                this.progressIndicator.IsIndeterminate = false;
                this._IsGetingLatestStatus = false;
            });
        }
        #endregion 获取第一页的最新一切时间线

        private void UpdateVersion()
        {
            this._Version.Text = NorroNexVersion.GetVersion();
        }

        private void UpdateFirstStartTask()
        {
            if (NorroNexGuide.CheckSession())
            {
                // Without a login but with a session, the task tile shows one task: the sign-in
                // prompt.
                this._MissionsCount.Text = "01";
                this._MissionText.Text = AppResources.SignInMission;
            }
        }

        /// <summary>
        /// Static so other code can refresh the task tile; it acts only when the frame currently
        /// shows a GameCenterPage.
        /// </summary>
        internal static void UpdateTaskInfo()
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                Page page = frame.Content as Page;
                if (page != null && page is GameCenterPage)
                {
                    (page as GameCenterPage).UpdateTaskCount();
                }
            }
        }

        private void UpdateTaskCount()
        {
            TaskCache cache = NorroNexCache.ActivatedTask;
            // Example: three active tasks show "03" along with the first task's description; an
            // empty cache shows "00" and hides the text.
            this._MissionsCount.Text = cache.Count.ToString("D2");
            if (cache.Count > 0)
            {
                var task = cache[0];
                this._MissionText.Text = task.Description;
                this._MissionText.Visibility = Visibility.Visible;
            }
            else
            {
                this._MissionText.Text = "";
                this._MissionText.Visibility = Visibility.Collapsed;
            }
        }

        private void _ChangeAvatar_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Any exception raised while showing the chooser is swallowed, and the avatar stays
            // unchanged.
            try
            {
                // A 100×100 pixel size makes the chooser return a cropped photo of that size.
                Microsoft.Phone.Tasks.PhotoChooserTask photoChooserTask = new Microsoft.Phone.Tasks.PhotoChooserTask()
                {
                    PixelWidth = 100,
                    PixelHeight = 100,
                };
                photoChooserTask.ShowCamera = true;
                photoChooserTask.Completed += new EventHandler<Microsoft.Phone.Tasks.PhotoResult>(this.photoChooserTask_Completed);
                photoChooserTask.Show();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The raw bytes are what gets uploaded. The decoded image is kept so it can replace the
        /// avatar only after the upload succeeds.
        /// </summary>
        private byte[] SelectBitmap;
        private BitmapImage bmp;

        private void photoChooserTask_Completed(object sender, Microsoft.Phone.Tasks.PhotoResult e)
        {
            if (e.ChosenPhoto != null)
            {
                #region 保存图片
                bmp = new BitmapImage();
                // SetSource consumes the stream, so it is rewound to the start before the bytes
                // are copied out.
                bmp.SetSource(e.ChosenPhoto);

                System.IO.Stream stream = e.ChosenPhoto;
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                SelectBitmap = new byte[stream.Length];
                stream.Read(SelectBitmap, 0, (int)stream.Length);
                stream.Flush();
                #endregion 保存图片结束
                var session = NorroNexGameManager.CurrentSession;
                // Only a signed-in player on a valid session is asked to confirm the upload.
                if (session != null && session.IsValid && session.CurrentPlayer != null
                    && !session.CurrentPlayer.IsAnonymous)
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        var result = MessageBox.Show(AppResources.GameCenterPage_UploadPhotoWarningContent,
                            AppResources.GameCenterPage_UploadPhotoWarningTitle,
                            MessageBoxButton.OKCancel);
                        if (result == MessageBoxResult.OK)
                        {
                            this.progressIndicator.IsIndeterminate = true;
                            var player = session.CurrentPlayer;
                            player.UploadPhotoCompleted += new AsyncEventHandler(this.player_UploadPhotoCompleted);
                            player.UploadPhoto(this.SelectBitmap);
                        }
                    });
                }
            }
        }

        private void player_UploadPhotoCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                if (NorroNexGameManager.CurrentSession.CurrentPlayer != null)
                {
                    // Detaches from whoever is current now, which is the player the upload was
                    // attached to unless the account changed meanwhile.
                    NorroNexGameManager.CurrentSession.CurrentPlayer.UploadPhotoCompleted -= new AsyncEventHandler(this.player_UploadPhotoCompleted);
                }
                // On success the avatar shows the locally decoded image and the byte buffer is
                // released. On failure a network message or the service's error text is shown.
                if (e.Result.ReturnValue)
                {
                    this.SelectBitmap = null;
                    this._UserAvatar.Source = this.bmp;
                }
                else
                {
                    if (ErrorHandler.IsNetworkError(e.Result.ErrorCode))
                    {
                        MessageBox.Show(ElviRix.Silverlight.LanguageResources.AppResources.Network_ConnectFailedText);
                    }
                    else
                    {
                        MessageBox.Show(e.Result.ErrorMessage);
                    }
                }
                this.progressIndicator.IsIndeterminate = false;
            });
        }

        #region 红色通知信息

        internal static NotificationItem MessageNotification
        {
            // The value is stored in a static field, so it outlives page instances.
            get
            {
                return _MessageNotification;
            }
            // Setting the notification redraws the message badge immediately if this page is on
            // screen; otherwise the next OnNavigatedTo redraws it.
            set
            {
                _MessageNotification = value;
                var frame = NorroNexUIManager.GetFrame();
                if (frame != null && ((ContentControl)frame).Content is GameCenterPage)
                {
                    ((GameCenterPage)((ContentControl)frame).Content).UpdateMessageCount();
                }
            }
        }

        private static NotificationItem _MessageNotification;
        private void UpdateMessageCount()
        {
            if (MessageNotification == null)
            {
                // With no notification the badge hides, the count reads "00" and the tile turns
                // dark gray.
                this._NewMessagesCount.Text = "0";
                this._NewMessages.Visibility = Visibility.Collapsed;

                this._UnreadCount.Text = "00";
                this._MessagesTile.Background = new SolidColorBrush(Color.FromArgb(255, 80, 80, 80));
                this.LatestMessage.Text = AppResources.GameCenterPage_LatestMessageText;
            }
            else
            {
                // The raw Data string is shown in the badge. For the tile count it is parsed, with
                // unparsable text giving 0 and "00".
                this._NewMessagesCount.Text = MessageNotification.Data;

                this._NewMessages.Visibility = Visibility.Visible;

                int unreadMessageCount;
                int.TryParse(MessageNotification.Data, out unreadMessageCount);
                this._UnreadCount.Text = unreadMessageCount.ToString("D2");
                this.LatestMessage.Text = String.Format(AppResources.GameCenterPage_NewMessagesTips, MessageNotification.Data);
                // The tile turns green only for a positive count; for zero its background is left
                // as it was.
                if (unreadMessageCount > 0)
                {
                    this._MessagesTile.Background = new SolidColorBrush(Color.FromArgb(255, 0, 114, 52));
                }
            }
        }

        internal static NotificationItem FriendNotification
        {
            get
            {
                return _FriendNotification;
            }
            set
            {
                _FriendNotification = value;
                var frame = NorroNexUIManager.GetFrame();
                if (frame != null && ((ContentControl)frame).Content is GameCenterPage)
                {
                    ((GameCenterPage)((ContentControl)frame).Content).UpdateFriendCount();
                }
            }
        }

        internal static NotificationItem FollowerNotification
        {
            get
            {
                return _FollowerNotification;
            }
            set
            {
                _FollowerNotification = value;
                var frame = NorroNexUIManager.GetFrame();
                if (frame != null && ((ContentControl)frame).Content is GameCenterPage)
                {
                    ((GameCenterPage)((ContentControl)frame).Content).UpdateFriendCount();
                }
            }
        }

        private static NotificationItem _FriendNotification;
        private static NotificationItem _FollowerNotification;
        /// <summary>
        /// One pending notification shows its own Data text. Both are parsed and summed, so "2" and
        /// "3" show "5", and text that does not parse counts as 0.
        /// </summary>
        private void UpdateFriendCount()
        {
            if (FriendNotification == null && FollowerNotification == null)
            {
                this._NewFriendsCount.Text = "0";
                this._NewFriends.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (FriendNotification == null)
                {
                    this._NewFriendsCount.Text = FollowerNotification.Data;
                    this._NewFriends.Visibility = Visibility.Visible;
                }
                else
                {
                    if (FollowerNotification == null)
                    {
                        this._NewFriendsCount.Text = FriendNotification.Data;
                        this._NewFriends.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        int friendrequestcount = 0;
                        int.TryParse(FriendNotification.Data, out friendrequestcount);
                        int followercount = 0;
                        int.TryParse(FollowerNotification.Data, out followercount);
                        this._NewFriendsCount.Text = (friendrequestcount + followercount).ToString();
                        this._NewFriends.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        #endregion 红色通知信息

        #region  动态磁贴

        /// <summary>
        /// All tile timers start in the constructor and run for as long as the page lives.
        /// </summary>
        private void InitializeTileAnimationTimer()
        {
            SetOnlinePlayerAnimationTimer();
            SetAchievementAnimationTimer();
            SetAnnouncementAnimationTimer();
            SetLeaderboadrAnimationTimer();
            SetExpAnimation();
        }

        #region 在线玩家数磁贴
        private DispatcherTimer _OnlinePlayerAnimationTimer;

        /// <summary>
        /// Ticks every 2 seconds.
        /// </summary>
        private void SetOnlinePlayerAnimationTimer()
        {
            this._OnlinePlayerAnimationTimer = new DispatcherTimer();
            this._OnlinePlayerAnimationTimer.Interval = new TimeSpan(0, 0, 2);
            this._OnlinePlayerAnimationTimer.Tick += new EventHandler(this._OnlinePlayerAnimationTimer_Tick);
            this._OnlinePlayerAnimationTimer.Start();
        }

        private int OnlinePlayerAnimationInterval = 0;
        /// <summary>
        /// A five-tick cycle: tick 1 runs the first animation, tick 3 the second, and tick 5 resets
        /// the counter. Each animation therefore repeats every 10 seconds.
        /// </summary>
        private void _OnlinePlayerAnimationTimer_Tick(object sender, EventArgs e)
        {
            OnlinePlayerAnimationInterval++;
            if (OnlinePlayerAnimationInterval <= 1)
            {
                this._OnlinePlayer.BeginAnimation1();
            }
            else if (OnlinePlayerAnimationInterval > 1 && OnlinePlayerAnimationInterval <= 2)
            {
            }
            else if (OnlinePlayerAnimationInterval > 2 && OnlinePlayerAnimationInterval <= 3)
            {
                this._OnlinePlayer.BeginAnimation2();
            }
            else if (OnlinePlayerAnimationInterval > 3 && OnlinePlayerAnimationInterval <= 4)
            {
            }
            else
            {
                OnlinePlayerAnimationInterval = 0;
            }
        }
        #endregion

        #region 成就磁贴
        private DispatcherTimer _AchievementAnimationTimer;

        private void SetAchievementAnimationTimer()
        {
            this._AchievementAnimationTimer = new DispatcherTimer();
            // Ticks every 3 seconds.
            this._AchievementAnimationTimer.Interval = new TimeSpan(0, 0, 3);
            this._AchievementAnimationTimer.Tick += new EventHandler(this._AchievementAnimationTimer_Tick);
            this._AchievementAnimationTimer.Start();
        }

        private int AchievementAnimationInterval = 0;
        /// <summary>
        /// Animates on odd ticks and resets on even ones, so the tile animates every 6 seconds.
        /// </summary>
        private void _AchievementAnimationTimer_Tick(object sender, EventArgs e)
        {
            AchievementAnimationInterval++;
            if (AchievementAnimationInterval <= 1)
            {
                this._Achievement.BeginAnimation();
            }
            else
            {
                AchievementAnimationInterval = 0;
            }
        }
        #endregion

        #region 公告磁贴
        private DispatcherTimer _AnnouncementAnimationTimer;

        private void SetAnnouncementAnimationTimer()
        {
            this._AnnouncementAnimationTimer = new DispatcherTimer();
            // Ticks every 2 seconds.
            this._AnnouncementAnimationTimer.Interval = new TimeSpan(0, 0, 2);
            this._AnnouncementAnimationTimer.Tick += new EventHandler(this._AnnouncementAnimationTimer_Tick);
            this._AnnouncementAnimationTimer.Start();
        }

        private int AnnouncementAnimationInterval = 0;
        /// <summary>
        /// Animates on the second tick of a three-tick cycle, so the tile animates every 6 seconds,
        /// 4 seconds after start.
        /// </summary>
        private void _AnnouncementAnimationTimer_Tick(object sender, EventArgs e)
        {
            AnnouncementAnimationInterval++;
            if (AnnouncementAnimationInterval <= 1)
            {
            }
            else if (AnnouncementAnimationInterval > 1 && AnnouncementAnimationInterval <= 2)
            {
                this._Announcement.BeginAnimation();
            }
            else
            {
                AnnouncementAnimationInterval = 0;
            }
        }
        #endregion

        #region 排行榜磁贴
        private DispatcherTimer _LeaderboardAnimationTimer;

        private void SetLeaderboadrAnimationTimer()
        {
            this._LeaderboardAnimationTimer = new DispatcherTimer();
            // Ticks every 4 seconds.
            this._LeaderboardAnimationTimer.Interval = new TimeSpan(0, 0, 4);
            this._LeaderboardAnimationTimer.Tick += new EventHandler(this._LeaderboardAnimationTimer_Tick);
            this._LeaderboardAnimationTimer.Start();
        }

        private int LeaderboardAnimationInterval = 0;
        /// <summary>
        /// Animates on the second tick of a three-tick cycle, so the tile animates every 12
        /// seconds, 8 seconds after start.
        /// </summary>
        private void _LeaderboardAnimationTimer_Tick(object sender, EventArgs e)
        {
            LeaderboardAnimationInterval++;
            if (LeaderboardAnimationInterval <= 1)
            {
            }
            else if (LeaderboardAnimationInterval > 1 && LeaderboardAnimationInterval <= 2)
            {
                this._LeaderboardTile.BeginAnimation();
            }
            else
            {
                LeaderboardAnimationInterval = 0;
            }
        }
        #endregion

        #region 经验条动画
        private void SetExpAnimation()
        {
            // Runs once, from the constructor.
            this.ExpStoryboard.Begin(this);
        }
        #endregion

        #endregion

        private void Rectangle_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Tapping this rectangle closes an open group panel.
            if (this._GroupPanel.Visibility == Visibility.Visible)
            {
                this.GroupsOutStoryboard.Begin(this);
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Plays the page transition each time the page is loaded into the visual tree.
            PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedFromEffect(this);
        }

        /// <summary>
        /// Set by the constructor to the newest instance.
        /// </summary>
        internal static GameCenterPage _Current = null;

        /// <summary>
        /// Number of recent games shown, capped at three by UpdatePlayerInfo.
        /// </summary>
        private int recentGameCounts = 0;

        // The view's storyboards stand in the page's resources, read by key. They are begun with
        // the page, the name scope in which their targets (_GroupPanel, _UserLevelBar) are found.
        private System.Windows.Media.Animation.Storyboard GroupsInStoryboard
        {
            get { return (System.Windows.Media.Animation.Storyboard)this.Resources["GroupsInStoryboard"]; }
        }

        private System.Windows.Media.Animation.Storyboard GroupsOutStoryboard
        {
            get { return (System.Windows.Media.Animation.Storyboard)this.Resources["GroupsOutStoryboard"]; }
        }

        private System.Windows.Media.Animation.Storyboard ExpStoryboard
        {
            get { return (System.Windows.Media.Animation.Storyboard)this.Resources["ExpStoryboard"]; }
        }
    }
}
