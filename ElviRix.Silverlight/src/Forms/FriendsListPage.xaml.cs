/*
 * Shows three pivot tabs, one each for the signed-in player's friends, followings and followers,
 * each bound to a shared list in NorroNexCache and filled page by page. For each tab, a Get method
 * checks login and that tab's flags, attaches a completion handler, and asks the current player
 * for the next page starting at the cache's current count. The handler detaches itself, then on
 * the UI thread adds the returned players, records whether more pages remain and clears the
 * in-flight flag. Tab changes, back navigation, scroll-to-bottom, the refresh button and taps on
 * the result text all lead into these Get methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ElviRix.Features;
using ElviRix.Silverlight.LanguageResources;
using ElviRix.Silverlight.Utility;
using ElviRix.Silverlight.Controls;
using AsyncEventArgs = ElviRix.AsyncEventArgs;
namespace ElviRix.Silverlight.Forms
{
    /// <summary>
    /// Friends list
    /// </summary>
    public partial class FriendsListPage : PhoneApplicationPage
    {
        /// <summary>
        /// Number of items asked for per request; a tab's first request, or any request before a
        /// load has succeeded, always asks for exactly this many.
        /// </summary>
        private const int PAGE_SIZE = 30;
        /// <summary>
        /// Ceiling used to size requests after a successful load: the count asked for is MAXSIZE
        /// minus the cached count, capped at PAGE_SIZE.
        /// </summary>
        private const int MAXSIZE = 999;
        /// <summary>
        /// Becomes false once the server reports no further followings pages; GetFollowings then
        /// does nothing until a refresh sets it back to true.
        /// </summary>
        private bool _CanNextFollowings = true;
        /// <summary>
        /// The friends flags are static, so their state outlives this page instance and can also be
        /// set through MarkSearchingFriends and MarkSearchFriendsSuccess.
        /// </summary>
        private static bool _IsSearchingFriends = false;
        /// <summary>
        /// True after a friends request succeeds; tab selection and back navigation fetch friends
        /// only while it is false.
        /// </summary>
        private static bool _SearchFriendsSuccess = false;
        private static bool _CanNextFriends = true;
        /// <summary>
        /// Blocks overlapping followings requests: it is set before a request starts and cleared in
        /// the completion handler.
        /// </summary>
        private bool _IsSearchingFollowings;
        private bool _SearchFollowingsSuccess;
        private bool _CanNextFollowers = true;
        private bool _IsSearchingFollowers;
        private bool _SearchFollowersSuccess;

        /// <summary>
        /// The list boxes are bound directly to the cache collections, so adding to or clearing
        /// those collections updates the tabs with no further code.
        /// </summary>
        public FriendsListPage()
        {
            InitializeComponent();

            // 数据绑定  
            _FriendsListBox.ItemsSource = NorroNexCache.Friends;
            _FollowingsListBox.ItemsSource = NorroNexCache.Followings;
            _FollowersListBox.ItemsSource = NorroNexCache.Followers;
        }

        #region Pivot Methods
        /// <summary>
        /// Loads the newly selected tab only when it has not had a successful load yet; each case
        /// returns early if CheckLogin fails.
        /// </summary>
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (pivot.SelectedIndex)
            {
                case 0:
                    if (!NorroNexGuide.CheckLogin())
                        return;
                    if (!_SearchFriendsSuccess)
                        GetFriends();
                    break;
                case 1:
                     if (!NorroNexGuide.CheckLogin())
                        return;
                    if (!_SearchFollowingsSuccess)
                        GetFollowings();
                    break;
                case 2:
                    if (!NorroNexGuide.CheckLogin())
                        return;
                    if (!_SearchFollowersSuccess)
                        GetFollowers();
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 页面参数
        /// <summary>
        /// On a new navigation, a true refresh value wipes all three tabs. On back navigation, the
        /// visible tab is loaded again if its last load did not succeed.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                // The query string indexer is used here, so a navigation URI without a refresh key
                // throws instead of falling back to a default.
                var refresh = Convert.ToBoolean(
                    NavigationContext.QueryString["refresh"]);

                if (refresh)
                    Refresh();
            }
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                switch (pivot.SelectedIndex)
                {
                    case 0:
                        if (!_SearchFriendsSuccess)
                            GetFriends();
                        break;
                    case 1:
                        if (!_SearchFollowingsSuccess)
                            GetFollowings();
                        break;
                    case 2:
                        if (!_SearchFollowersSuccess)
                            GetFollowers();
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Clears the cached lists and resets the flags of all three tabs but starts no request;
        /// the next Get call begins again at offset 0 with a full page.
        /// </summary>
        private void Refresh()
        {
            //刷新好友页面
            NorroNexCache.Friends.Clear();
            _IsSearchingFriends = false;
            _SearchFriendsSuccess = false;
            _CanNextFriends = true;
            NorroNexCache.Followings.Clear();
            _IsSearchingFollowings = false;
            _SearchFollowingsSuccess = false;
            _CanNextFollowings = true;
            NorroNexCache.Followers.Clear();
            _IsSearchingFollowers = false;
            _SearchFollowersSuccess = false;
            _CanNextFollowers = true;
        }
        #endregion

        #region Me Friends Methods
        
        #region Friend List

        /// <summary>
        /// The guards run in this order: login, a request already in flight, then no further pages.
        /// If any of them applies, the call does nothing.
        /// </summary>
        private void GetFriends()
        {
            if (!NorroNexGuide.CheckLogin())
                return;
            if (_IsSearchingFriends)
                return;
            if (!_CanNextFriends)
                return;
            // Hides any earlier message and shows the list's loading bar while the page loads.
            _FriendsResult.Visibility = Visibility.Collapsed;
            _FriendsListBox.IsLoadVisible = true;
            // Set before the request so repeated scroll-to-bottom events cannot start a second
            // one.
            _IsSearchingFriends = true;
            var player = NorroNexGameManager.CurrentSession.CurrentPlayer;
            // The handler is attached for each request and removed by the handler itself, so
            // subscriptions do not build up across pages.
            player.GetMyFriendsCompleted += player_GetMyFriendsCompleted;
            // After a first success the request is capped by MAXSIZE. With 985 cached it asks for
            // Min(14, 30) = 14 items from offset 985, and with 999 cached it asks for 0.
            if (_SearchFriendsSuccess)
            {
                player.GetMyFriends(NorroNexCache.Friends.Count,
                                    Math.Min(MAXSIZE - NorroNexCache.Friends.Count, PAGE_SIZE));
            }
            else
            {
                // Until a load has succeeded, a full page is requested at the current cache count.
                // That count is 0 after a refresh or a failure, since both clear the cache.
                player.GetMyFriends(NorroNexCache.Friends.Count, PAGE_SIZE);
            }
        }
        /// <summary>
        /// Completion handler. The sender must be the MyPlayer that raised the event; its MyFirends
        /// holds the page that was just returned.
        /// </summary>
        void player_GetMyFriendsCompleted(object sender, AsyncEventArgs e)
        {
            var mySelf = sender as MyPlayer;
            if (mySelf == null)
                return;
            // Detaching first means this handler runs once per request.
            mySelf.GetMyFriendsCompleted -= player_GetMyFriendsCompleted;

            // Everything that touches the controls and the bound cache is queued onto the UI
            // thread.
            Dispatcher.BeginInvoke(() =>
                                       {
                                           //输出结果
                                           if (e.Result.ReturnValue)
                                           {
                                               //搜索无结果
                                               if (mySelf.MyFirends.Count == 0&&NorroNexCache.Friends.Count==0)
                                               {
                                                   // The no-friends hint appears only when this page
                                                   // and the cache are both empty, so an empty later
                                                   // page leaves the already loaded list in view.
                                                   _FriendsResultText.Text = AppResources.FriendsPage_NoFriendHintText;
                                                   _FriendsResult.Visibility = Visibility.Visible;
                                               }
                                               else
                                               {
                                                   _FriendsResult.Visibility = Visibility.Collapsed;
                                               }
                                               // Each returned player is added through the cache,
                                               // and the list box shows it through its binding.
                                               foreach (var f in mySelf.MyFirends)
                                               {
                                                   NorroNexCache.AppendToFriendCache(f);
                                               }
                                               // Tag is read as a boxed bool that says whether more
                                               // pages remain; false stops further loads and hides
                                               // the loading bar.
                                               _CanNextFriends = (bool)e.Result.Tag;
                                               SetFriendsListBoxLoadingBarVisible();
                                           }
                                           else
                                           {
                                               //错误
                                               NorroNexCache.Friends.Clear();
                                               // A failure empties the cache, so a retry started
                                               // from the result text begins again at offset 0.
                                               _FriendsListBox.IsLoadVisible = false;
                                               _FriendsResultText.Text = AppResources.Network_ConnectFailedText;
                                               _FriendsResult.Visibility = Visibility.Visible;
                                           }

                                           //回设

                                           _IsSearchingFriends = false;
                                           // _SearchFriendsSuccess follows this result, so after a
                                           // failure the next tab selection or back navigation
                                           // fetches again.
                                           if (e.Result.ReturnValue)
                                           {
                                               _SearchFriendsSuccess = true;
                                           }
                                           else
                                           {
                                               _SearchFriendsSuccess = false;
                                           }

                                       });
        }
        /// <summary>
        /// Raised when the list is scrolled to the bottom; the guards in GetFriends ignore it while
        /// a request runs or once no pages remain.
        /// </summary>
        private void _FriendsListBox_ScrollToBottom(object sender, EventArgs e)
        {
            GetFriends();
        }
        /// <summary>
        /// Only ever hides the bar; it stays visible while more pages can be loaded, which invites
        /// further scrolling.
        /// </summary>
        private void SetFriendsListBoxLoadingBarVisible()
        {
            if (!_CanNextFriends)
            {
                _FriendsListBox.IsLoadVisible = false;
            }
        }
        /// <summary>
        /// Detaches any pending handler so a late result from an earlier request is not added to
        /// the cleared list, then resets the friends state and loads the first page.
        /// </summary>
        private void RefreshFriends()
        {
            if (!NorroNexGuide.CheckLogin())
                return;
            var mySelf = NorroNexGameManager.CurrentSession.CurrentPlayer;
            mySelf.GetMyFriendsCompleted -= player_GetMyFriendsCompleted;
            //准备刷新
            NorroNexCache.Friends.Clear();
            _IsSearchingFriends = false;
            _SearchFriendsSuccess = false;
            _CanNextFriends = true;
            GetFriends();
        }
        #endregion

        #region Following List

        /// <summary>
        /// Follows the same guards and paging as GetFriends, but uses the followings cache and this
        /// page's own instance flags.
        /// </summary>
        private void GetFollowings()
        {
            if (!NorroNexGuide.CheckLogin())
                return;
            if (_IsSearchingFollowings)
                return;
            if (!_CanNextFollowings)
                return;
            _FollowingsResult.Visibility = Visibility.Collapsed;
            _FollowingsListBox.IsLoadVisible = true;
            _IsSearchingFollowings = true;
            var player = NorroNexGameManager.CurrentSession.CurrentPlayer;
            player.GetMyFollowingsCompleted += player_GetMyFollowingsCompleted;
            if (_SearchFollowingsSuccess)
            {
                player.GetMyFollowings(NorroNexCache.Followings.Count,
                                    Math.Min(MAXSIZE - NorroNexCache.Followings.Count, PAGE_SIZE));
            }
            else
            {
                player.GetMyFollowings(NorroNexCache.Followings.Count, PAGE_SIZE);
            }
        }
        /// <summary>
        /// Works like the friends handler, but takes the returned page from MyFollowings and
        /// updates the followings flags and controls.
        /// </summary>
        void player_GetMyFollowingsCompleted(object sender, AsyncEventArgs e)
        {
            var mySelf = sender as MyPlayer;
            if (mySelf == null)
                return;
            mySelf.GetMyFollowingsCompleted -= player_GetMyFollowingsCompleted;

            Dispatcher.BeginInvoke(() =>
            {
                //输出结果
                if (e.Result.ReturnValue)
                {
                    //搜索无结果
                    if (mySelf.MyFollowings.Count == 0 && NorroNexCache.Followings.Count == 0)
                    {
                        // As with friends, the hint shows only when both the new page and the
                        // cached list are empty.
                        _FollowingsResultText.Text = AppResources.FriendsPage_NoFriendHintText;
                        _FollowingsResult.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        //搜索出一个结果
                        _FollowingsResult.Visibility = Visibility.Collapsed;
                    }
                    foreach (var f in mySelf.MyFollowings)
                    {
                        NorroNexCache.AppendToFriendCache(f);
                    }
                    // Same boxed-bool Tag that tells whether more followings pages remain.
                    _CanNextFollowings = (bool)e.Result.Tag;
                    SetFollowingListBoxLoadingBarVisible();
                }
                else
                {
                    //错误
                    NorroNexCache.Followings.Clear();
                    // On failure the list is cleared and the loading bar hidden, so a retry
                    // restarts from offset 0.
                    _FollowingsListBox.IsLoadVisible = false;
                    _FollowingsResultText.Text = AppResources.Network_ConnectFailedText;
                    _FollowingsResult.Visibility = Visibility.Visible;
                }

                //回设

                _IsSearchingFollowings = false;
                if (e.Result.ReturnValue)
                {
                    _SearchFollowingsSuccess = true;
                }
                else
                {
                    _SearchFollowingsSuccess = false;
                }

            });
        }
        private void _FollowingsListBox_ScrollToBottom(object sender, EventArgs e)
        {
            GetFollowings();
        }
        /// <summary>
        /// Detaches any pending followings handler before resetting, so a stale reply cannot fill
        /// the freshly cleared list, then loads page one.
        /// </summary>
        private void RefreshFollowing()
        {
            if (!NorroNexGuide.CheckLogin())
                return;
            var mySelf = NorroNexGameManager.CurrentSession.CurrentPlayer;
            mySelf.GetMyFollowingsCompleted -= player_GetMyFollowingsCompleted;
            //准备刷新
            NorroNexCache.Followings.Clear();
            _IsSearchingFollowings = false;
            _SearchFollowingsSuccess = false;
            _CanNextFollowings = true;
            GetFollowings();
        }
        /// <summary>
        /// Hides the followings loading bar only when no more pages remain.
        /// </summary>
        private void SetFollowingListBoxLoadingBarVisible()
        {
            if (!_CanNextFollowings)
            {
                _FollowingsListBox.IsLoadVisible = false;
            }
        }
        #endregion

        #region Follower List

        /// <summary>
        /// Unlike the other tabs, followers use _FollowersNoResult for the empty case and
        /// _FollowersResult only for network errors, so both are hidden before loading.
        /// </summary>
        private void GetFollowers()
        {
            if (!NorroNexGuide.CheckLogin())
                return;
            if (_IsSearchingFollowers)
                return;
            if (!_CanNextFollowers)
                return;
            _FollowersResult.Visibility = Visibility.Collapsed;
            _FollowersNoResult.Visibility = Visibility.Collapsed;
            _FollowersListBox.IsLoadVisible = true;
            _IsSearchingFollowers = true;
            var player = NorroNexGameManager.CurrentSession.CurrentPlayer;
            player.GetMyFollowersCompleted += player_GetMyFollowersCompleted;
            if (_SearchFollowersSuccess)
            {
                player.GetMyFollowers(NorroNexCache.Followers.Count,
                                    Math.Min(MAXSIZE - NorroNexCache.Followers.Count, PAGE_SIZE));
            }
            else
            {
                player.GetMyFollowers(NorroNexCache.Followers.Count, PAGE_SIZE);
            }
        }
        /// <summary>
        /// Works like the friends handler, reading the page from MyFollowers.
        /// </summary>
        void player_GetMyFollowersCompleted(object sender, AsyncEventArgs e)
        {
            var mySelf = sender as MyPlayer;
            if (mySelf == null)
                return;
            mySelf.GetMyFollowersCompleted -= player_GetMyFollowersCompleted;

            Dispatcher.BeginInvoke(() =>
            {
                //输出结果
                if (e.Result.ReturnValue)
                {
                    //搜索无结果
                    if (mySelf.MyFollowers.Count == 0 && NorroNexCache.Followers.Count == 0)
                    {
                        // The empty case shows the generic no-result text in its own control.
                        // ResultText_Click only looks at _FollowersResultText, so tapping this
                        // text does nothing.
                        _FollowersNoResult.Text = AppResources.NoResultText; ;
                        _FollowersNoResult.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        //搜索出一个结果
                        _FollowersNoResult.Visibility = Visibility.Collapsed;
                    }
                    foreach (var f in mySelf.MyFollowers)
                    {
                        NorroNexCache.AppendToFriendCache(f);
                    }
                    // Same boxed-bool Tag that tells whether more followers pages remain.
                    _CanNextFollowers = (bool)e.Result.Tag;
                    SetFollowersListBoxLoadingBarVisible();
                }
                else
                {
                    //错误
                    NorroNexCache.Followers.Clear();
                    // A failed request empties the followers list and shows the connection-failed
                    // text, which ResultText_Click uses to retry.
                    _FollowersListBox.IsLoadVisible = false;
                    _FollowersResultText.Text = AppResources.Network_ConnectFailedText;
                    _FollowersResult.Visibility = Visibility.Visible;
                }

                //回设

                _IsSearchingFollowers = false;
                if (e.Result.ReturnValue)
                {
                    _SearchFollowersSuccess = true;
                }
                else
                {
                    _SearchFollowersSuccess = false;
                }

            });
        }
        private void SetFollowersListBoxLoadingBarVisible()
        {
            if (!_CanNextFollowers)
            {
                _FollowersListBox.IsLoadVisible = false;
            }
        }
        private void _FollowersListBox_ScrollToBottom(object sender, EventArgs e)
        {
            GetFollowers();
        }
        /// <summary>
        /// Detaches any pending followers handler, resets the followers state and loads the first
        /// page again.
        /// </summary>
        private void RefreshFollowers()
        {
            if (!NorroNexGuide.CheckLogin())
                return;
            var mySelf = NorroNexGameManager.CurrentSession.CurrentPlayer;
            mySelf.GetMyFollowersCompleted -= player_GetMyFollowersCompleted;
            //准备刷新
            NorroNexCache.Followers.Clear();
            _IsSearchingFollowers = false;
            _SearchFollowersSuccess = false;
            _CanNextFollowers = true;
            GetFollowers();
        }
        #endregion

        #region Common
        /// <summary>
        /// Passes the tapped item's Player to the profile page through its static _Player field
        /// before showing it; a DataContext that is not a Player passes null.
        /// </summary>
        private void Friend_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                PlayerProfilePage._Player = element.DataContext as Player;
                NorroNexUIManager.ShowPlayerProfile();
            }
        }
        /// <summary>
        /// Refreshes only the visible tab and loads it at once, unlike Refresh, which resets all
        /// three tabs without loading.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            switch (pivot.SelectedIndex)
            {
                case 0:
                    RefreshFriends();
                    break;
                case 1:
                    RefreshFollowing();
                    break;
                case 2:
                    RefreshFollowers();
                    break;
                default:
                    break;
            }
        }
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch(SearchType.Player);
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
        /// <summary>
        /// Acts on whatever message is showing. The no-friends hint on the friends or followings
        /// tab is checked first and opens player search; otherwise the first tab showing the
        /// connection-failed text is retried, in the order friends, followings, followers.
        /// </summary>
        private void ResultText_Click(object sender, RoutedEventArgs e)
        {
            if (_FriendsResultText.Text == AppResources.FriendsPage_NoFriendHintText ||
                _FollowingsResultText.Text == AppResources.FriendsPage_NoFriendHintText)
            {
                NorroNexUIManager.ShowSearch(SearchType.Player);
            }
            else if (_FriendsResultText.Text == AppResources.Network_ConnectFailedText)
            {
                GetFriends();
            }
            else if (_FollowingsResultText.Text == AppResources.Network_ConnectFailedText)
            {
                GetFollowings();
            }
            else if (_FollowersResultText.Text == AppResources.Network_ConnectFailedText)
            {
                GetFollowers();
            }
        }
        #endregion

        #endregion

        #region NoResult
        private void _FriendsListBox_ItemsChanged(object sender, EventArgs e)
        {
            FriendStrategy();
        }

        private void _FriendsListBox_ItemsSourceLoaded(object sender, EventArgs e)
        {
            FriendStrategy();
        }

        /// <summary>
        /// Shows the friends result panel only when the bound collection is empty; the cast assumes
        /// ItemsSource implements ICollection.
        /// </summary>
        private void FriendStrategy()
        {
            if (_FriendsListBox.ItemsSource == null)
            {
                _FriendsResult.Visibility = Visibility.Collapsed;
            }
            else if (((System.Collections.ICollection)_FriendsListBox.ItemsSource).Count > 0)
            {
                _FriendsResult.Visibility = Visibility.Collapsed;
            }
            else
            {
                _FriendsResult.Visibility = Visibility.Visible;
            }
        }

        private void _FollowingsListBox_ItemsChanged(object sender, EventArgs e)
        {
            FollowingStrategy();
        }

        private void _FollowingsListBox_ItemsSourceLoaded(object sender, EventArgs e)
        {
            FollowingStrategy();
        }

        /// <summary>
        /// Applies the same empty-collection rule to the followings result panel.
        /// </summary>
        private void FollowingStrategy()
        {
            if (_FollowingsListBox.ItemsSource == null)
            {
                _FollowingsResult.Visibility = Visibility.Collapsed;
            }
            else if (((System.Collections.ICollection)_FollowingsListBox.ItemsSource).Count > 0)
            {
                _FollowingsResult.Visibility = Visibility.Collapsed;
            }
            else
            {
                _FollowingsResult.Visibility = Visibility.Visible;
            }
        }

        private void _FollowersListBox_ItemsChanged(object sender, EventArgs e)
        {
            FollowerStrategy();
        }

        private void _FollowersListBox_ItemsSourceLoaded(object sender, EventArgs e)
        {
            FollowerStrategy();
        }

        /// <summary>
        /// Applies the same empty-collection rule to the followers error panel.
        /// </summary>
        private void FollowerStrategy()
        {
            if (_FollowersListBox.ItemsSource == null)
            {
                _FollowersResult.Visibility = Visibility.Collapsed;
            }
            else if (((System.Collections.ICollection)_FollowersListBox.ItemsSource).Count > 0)
            {
                _FollowersResult.Visibility = Visibility.Collapsed;
            }
            else
            {
                _FollowersResult.Visibility = Visibility.Visible;
            }
        }
#endregion


        /// <summary>
        /// Internal static setters for the friends flags that act on every instance of the page.
        /// While _IsSearchingFriends is true, GetFriends does nothing until a friends completion
        /// handler clears it.
        /// </summary>
        internal static void MarkSearchingFriends()
        {
            _IsSearchingFriends = true;
        }

        internal static void MarkSearchFriendsSuccess()
        {
            _SearchFriendsSuccess = true;
        }
    }
}
