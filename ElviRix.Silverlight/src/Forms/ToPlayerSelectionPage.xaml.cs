/*
 * Lets the user pick a message recipient from friends held in the shared NorroNexCache.Friends,
 * which is filled page by page. GetFriends starts an asynchronous request on the current player.
 * The completion handler moves to the UI thread, appends the results and updates the paging flags.
 * Scrolling to the bottom requests the next page. A tapped friend or a search result is stored in
 * SendMessagePage._SendToPlayer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using ElviRix.Features;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.LanguageResources;
using ElviRix.Silverlight.Utility;


namespace ElviRix.Silverlight.Forms
{
    public partial class ToPlayerSelectionPage : PhoneApplicationPage
    {
        #region 变量

        const int PAGE_SIZE = 30;
        /// <summary>
        /// Cleared when the server reports no further page; after that, GetFriends does nothing.
        /// </summary>
        private bool _CanNextFriends = true;
        /// <summary>
        /// Upper bound on offset plus count; the page size is trimmed near it so a request does not
        /// go past it.
        /// </summary>
        private const int MAXSIZE = 999;
        private int _FriendsOffset;
        #endregion

        #region 构造

        public ToPlayerSelectionPage()
        {
            InitializeComponent();
            this._FriendsListBox.ItemsSource = NorroNexCache.Friends;
            // Continue paging after the friends already held in the shared cache.
            this._FriendsOffset = NorroNexCache.Friends.Count;
        }
        #endregion

        #region 导航

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (!NorroNexGuide.CheckLogin())
                return;
            // Fetches only when the cache is empty, so friends loaded on an earlier visit are
            // reused without a new request.
            if (NorroNexCache.Friends.Count <= 0)
            {
                GetFriends();
            }
        }
        #endregion

        #region 获取、加载 好友

        /// <summary>
        /// Set while a request is outstanding, so repeated scroll-to-bottom events cannot start
        /// overlapping requests.
        /// </summary>
        private bool _IsSearchingFriends = false;

        /// <summary>
        /// Whether the last request succeeded; this decides whether the next call advances the
        /// offset or retries the same one.
        /// </summary>
        private bool _SearchFriendsSuccess = false;

        private void GetFriends()
        {
            //检测玩家是否已登录
            if (!NorroNexGuide.CheckLogin())
            {
                return;
            }
            if (_IsSearchingFriends)
            {
                return;
            }
            if (!_CanNextFriends)
            {
                return;
            }
            _IsSearchingFriends = true;
            _FriendsListBox.IsLoadVisible = true;

            MyPlayer player = NorroNexGameManager.CurrentSession.CurrentPlayer;

            // The handler is attached for each request and detached in the completion handler, so
            // each response is handled once.
            player.GetMyFriendsCompleted += new AsyncEventHandler(player_GetMyFriendsCompleted);

            // Example: with an empty cache, the first call asks for offset 0 and count 30, and
            // after a success the next asks for offset 30 and count 30. At offset 990 the count
            // becomes Min(9, 30) = 9. After a failure the offset is kept, so the same page is
            // retried.
            if (_SearchFriendsSuccess)
            {
                _FriendsOffset += PAGE_SIZE;
                player.GetMyFriends(_FriendsOffset, Math.Min(MAXSIZE - _FriendsOffset, PAGE_SIZE));
            }
            else
            {
                player.GetMyFriends(_FriendsOffset, PAGE_SIZE);
            }
        }

        private void player_GetMyFriendsCompleted(object sender, AsyncEventArgs e)
        {
            MyPlayer player = sender as MyPlayer;
            if (player != null)
            {
                player.GetMyFriendsCompleted -= this.player_GetMyFriendsCompleted;

                //异步UI线程
                this.Dispatcher.BeginInvoke(() =>
                {
                    _FriendsListBox.IsLoadVisible = false;
                    if (e.Result.ReturnValue)
                    {
                        AddFriends();
                        //如果没有下一页了，不能再继续获取
                        this._CanNextFriends = (bool)e.Result.Tag;
                        //是否设置“加载中”的图像显示
                        SetFriendsListBoxLoadingBarVisible();
                    }
                    else
                    {
                        //显示错误消息
                        _FriendsListBox.IsLoadVisible = false;
                        NoResult.Text = AppResources.Network_ConnectFailedText;
                        NoResult.Visibility = Visibility.Visible;
                    }
                    // Reset on both paths so the next scroll can request again; after a success,
                    // that request moves on to the next page.
                    _IsSearchingFriends = false;
                    _SearchFriendsSuccess = e.Result.ReturnValue;
                });
            }
        }

        /// <summary>
        /// Copies every entry of the player's MyFirends into the cache, which updates the bound
        /// list box; the empty hint depends on that list's count, not on the cache total.
        /// </summary>
        private void AddFriends()
        {
            MyPlayer myPlayer = NorroNexGameManager.CurrentSession.CurrentPlayer;

            //如果为0
            if (myPlayer.MyFirends.Count == 0)
            {
                this.NoResult.Text = AppResources.SendMessagePage_NoFriendHintText;
                this.NoResult.Visibility = Visibility.Visible;
            }
            else
            {
                this.NoResult.Visibility = Visibility.Collapsed;
            }

            for (int i = 0; i < myPlayer.MyFirends.Count; i++)
            {
                NorroNexCache.Friends.Add(myPlayer.MyFirends[i]);
            }
        }

        private void SetFriendsListBoxLoadingBarVisible()
        {
            if (!_CanNextFriends)
            {
                _FriendsListBox.IsLoadVisible = false;
            }
        }

        //被选中的好友
        private void Select_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The tapped element's DataContext is the bound friend; if it is not a Player, null is
            // stored as the recipient.
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                SendMessagePage._SendToPlayer = element.DataContext as Player;
                if( this.NavigationService.CanGoBack )
                    this.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Guards in GetFriends ignore this while a request runs or after the last page.
        /// </summary>
        private void _FriendsListBox_ScrollToBottom(object sender, EventArgs e)
        {
            GetFriends();
        }

        #endregion

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch(SearchType.Player, SearchPlayerCompleted);
        }

        /// <summary>
        /// Stores a Player chosen from the search as the recipient; unlike a tap, this does not
        /// navigate back.
        /// </summary>
        private void SearchPlayerCompleted(object sender, ChosenSearchResultArgs e)
        {
            if (e.Result != null)
            {
                Player player = e.Result as Player;
                if (player != null)
                {
                    SendMessagePage._SendToPlayer = player;
                }
            }
        }

        private void NewStatusButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.New);
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedFromEffect(this);
        }

    }
}
