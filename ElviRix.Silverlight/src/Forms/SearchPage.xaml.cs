/*
 * Runs the search page. A keyword confirmed with Enter starts both a paged game search and a paged
 * player search, and each fills an observable collection bound to its own list box. Until a
 * keyword is entered, recommended players are fetched into the shared NorroNexCache list, and a
 * static flag keeps this from repeating once one fetch has succeeded. Each search keeps a busy
 * flag, a success flag and a refresh flag. Completion handlers post to the UI thread, drop results
 * whose Tag is not the current keyword, clear the list on the first page and append items. Taps
 * either open a profile or pass the choice to a handler registered through
 * AddChosenSearchResultEventHandler and navigate back.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ElviRix.Features;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.Utility;
using ElviRix.Silverlight.LanguageResources;

namespace ElviRix.Silverlight.Forms
{
    public partial class SearchPage : PhoneApplicationPage
    {
        /// <summary>
        /// Page length used once a search has succeeded; also the fallback request size when the
        /// search object reports a Size of 0.
        /// </summary>
        private const int PAGE_SIZE = 30;
        //最大搜索数小于UI列表显示最大数量
        private const int MAXSIZE = 999;

        #region 搜索相关对象
        private GameSession _Session;
        /// <summary>
        /// True from InitializeSearch until the first successful game result for the current
        /// keyword arrives. While it is true, that first result clears the old list, and
        /// scroll-to-bottom paging is ignored.
        /// </summary>
        private bool _RefreshGames;
        private bool _RefreshPlayers;

        private GameSearch _GameSearch;
        private ObservableCollection<MyGame> _GamesResult = new ObservableCollection<MyGame>();

        /// <summary>
        /// Set while a game request is in flight so that SearchGames ignores repeat calls from
        /// Enter or scrolling; reset by the completion handler or by InitializeSearch.
        /// </summary>
        private bool _IsSearchingGames = false;
        /// <summary>
        /// Whether the last game request succeeded. It decides whether the next call advances by
        /// PAGE_SIZE or repeats the request at the current offset.
        /// </summary>
        private bool _SearchGamesSuccess = false;
        
        private PlayerSearch _PlayerSearch;
        private ObservableCollection<Player> _PlayersResult = new ObservableCollection<Player>();

        private bool _IsSearchingPlayers = false;
        private bool _SearchPlayersSuccess = false;

        /// <summary>
        /// Created once per page instance and kept across keyword refreshes, unlike the game and
        /// player search objects, which are replaced for each keyword.
        /// </summary>
        private PlayerSearch _RecommededPlayerSearch;
        // 是否已经搜索过推荐好友了
        private static bool _RecommededPlayerLoaded = false;

        #endregion

        /// <summary>
        /// 检索结果被选中事件
        /// 当前来讲只有2个页面会能够调起这个页面
        /// 好友列表和朋友列表
        /// 这里主要是为了区分2边的单击事件实现不同
        /// </summary>
        private static event EventHandler<ChosenSearchResultArgs> _ChosenSearchResultEvent;

        /// <summary>
        /// Assigns rather than adds, so only the most recently registered handler is called, and
        /// passing null restores profile navigation. Because the field is static, the handler also
        /// stays in effect for later SearchPage instances until it is replaced.
        /// </summary>
        internal static void AddChosenSearchResultEventHandler(EventHandler<ChosenSearchResultArgs> hanlder)
        {
            _ChosenSearchResultEvent = hanlder;
        }
        

        /// <summary>
        /// Keyword the visible results belong to. It stays null until the first Enter search, and
        /// that is what lets SearchRecommendedPlayer run. Completion handlers compare it with each
        /// result's Tag.
        /// </summary>
        string _CurrentKeyword;

        /// <summary>
        /// Binds both result lists and the cached recommended players before any search runs. The
        /// search objects are then created against the session that is current at construction
        /// time.
        /// </summary>
        public SearchPage()
        {
            InitializeComponent();

            _Session = NorroNexGameManager.CurrentSession;
            _GamesListBox.ItemsSource = _GamesResult;
            _PlayersListBox.ItemsSource = _PlayersResult;

            _PromotionalPlayerListBox.ItemsSource = NorroNexCache.RecommendedPlayer;

            InitializeSearch(_Session);

            // KeyUp is handled at page level, so an Enter pressed in the keyword box reaches
            // SearchPage_KeyUp.
            this.KeyUp += new KeyEventHandler(SearchPage_KeyUp);
            
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // The type query parameter is required, because the dictionary indexer throws when it
            // is absent. Values other than game or player leave the pivot on its current item.
            string type = NavigationContext.QueryString["type"];
            switch (type)
            {
                case "game":
                    pivot.SelectedIndex = 0;
                    break;
                case "player":
                    pivot.SelectedIndex = 1;
                    break;
                default:
                    break;
            }
            //如果是新导航过来的
            //重新获取推荐玩家列表
            if (NavigationMode.New == e.NavigationMode)
            {
                // The flag is static, so recommendations are fetched again only while no fetch has
                // succeeded in this app run.
                if (!_RecommededPlayerLoaded)
                {
                    SearchRecommendedPlayer();
                }
                if ( NorroNexCache.RecommendedPlayer.Count > 0)
                {
                    // Setting ItemsSource to null first forces the list box to rebind, even though
                    // the same cached collection is assigned again.
                    _PromotionalPlayerListBox.ItemsSource = null;
                    _PromotionalPlayerListBox.ItemsSource = NorroNexCache.RecommendedPlayer;
                    ProgressIndicator.IsIndeterminate = false;
                }
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Saves the recommended-player cache only when the page is left by Back, not on
            // forward navigation to a profile.
            if (NavigationMode.Back == e.NavigationMode)
            {
                //退出该页面时保存缓存
                NorroNexCache.RecommendedPlayer.Save();
            }
        }

        /// <summary>
        /// 初始化游戏、玩家及推荐玩家的搜索对象
        /// </summary>
        /// <param name="session"></param>
        private void InitializeSearch(GameSession session)
        {
            _RefreshGames = true;
            _IsSearchingGames = false;
            _SearchGamesSuccess = false;
            _GamesSearchResult.Visibility = System.Windows.Visibility.Collapsed;
            // Paging position is held in the search object through Offset and Size, so a new
            // object is what restarts paging for a new keyword.
            _GameSearch = new GameSearch(session);
            _GameSearch.SearchCompleted += new AsyncEventHandler(_GameSearch_SearchCompleted);

            _RefreshPlayers = true;
            _IsSearchingPlayers = false;
            _SearchPlayersSuccess = false;
            _PlayerSearchResult.Visibility = System.Windows.Visibility.Collapsed;
            _PlayerSearch = new PlayerSearch(session);
            _PlayerSearch.SearchCompleted += new AsyncEventHandler(_PlayerSearch_SearchCompleted);

            // Creating the recommended search only when it is null keeps its completion handler
            // from being attached more than once across refreshes.
            if (null == _RecommededPlayerSearch)
            {
                _RecommededPlayerSearch = new PlayerSearch(session);
                _RecommededPlayerSearch.SearchCompleted += new AsyncEventHandler(_PromotionPlayerSearch_SearchCompleted);
            }
        }

        /// <summary>
        ///  清除搜索结果，重新开始一次新的搜索，当关键字改变的时候调用
        /// </summary>
        private void RefresthSearch()
        {
            if (null != _GameSearch)
            {
                // Removal works with a new delegate instance because delegates compare by target
                // and method, so the discarded object no longer reports to this page.
                _GameSearch.SearchCompleted -= new AsyncEventHandler(_GameSearch_SearchCompleted);
                _GameSearch = null;
                _GamesResult.Clear();
            }

            if (null != _PlayerSearch)
            {
                _PlayerSearch.SearchCompleted -= new AsyncEventHandler(_PlayerSearch_SearchCompleted);
                _PlayerSearch = null;
                _PlayersResult.Clear();
            }

            // Without a session the search objects stay null, and SearchGames and SearchPlayers
            // then return without searching.
            if (_Session != null)
            {
                InitializeSearch(_Session);
            }
        }

        /// <summary>
        ///  开始搜索游戏与玩家
        /// </summary>
        /// <param name="keyword"></param>
        private void BeginSearch(string keyword)
        {
            // Both searches start back to back and complete independently through their own
            // handlers.
            SearchGames(keyword);
            SearchPlayers(keyword);
        }

        private void SearchPage_KeyUp(object sender, KeyEventArgs e)
        {
            // Empty text is ignored. A real search hides the recommendation list and moves focus
            // off the keyword box.
            if (e.Key == Key.Enter && string.IsNullOrEmpty(_SearchKeyword.Text) == false)
            {
                _PromotionalPlayerListBox.Visibility = System.Windows.Visibility.Collapsed;
                _PromotianalPlayerSearchResult.Visibility = System.Windows.Visibility.Collapsed;
                this.Focus();
                ProgressIndicator.IsIndeterminate = false;
                // The keyword is stored before the new searches start, so their completion
                // handlers can match each result's Tag against it.
                _CurrentKeyword = _SearchKeyword.Text;
                RefresthSearch();
                BeginSearch(_SearchKeyword.Text);
            }
        }
        /// <summary>
        /// 设置查询显示进度条是否可见
        /// </summary>
        /// <param name="loadListBox"></param>
        /// <param name="search"></param>
        private void SetLoadingBarVisible(DynamicLoadListBox loadListBox, IPaging search)
        {
            // Hides the footer loading bar once PagingHelper reports that no further page fits
            // within MAXSIZE.
            if (!PagingHelper.CanNext(search, MAXSIZE))
            {
                loadListBox.IsLoadVisible = false;
                return;
            }

            loadListBox.IsLoadVisible = true;
        }
        
        #region 游戏结果相关
        private void SearchGames(string keyword)
        {
            //不能休息界面游戏关键字查询
            if (string.IsNullOrEmpty(keyword))
            {
                return;
            }
            if (null == _GameSearch)
            {
                return;
            }
            if (_IsSearchingGames)
            {
                return;
            }
            // No request is made once PagingHelper reports that MAXSIZE has been reached, so
            // scrolling then has no effect.
            if (!PagingHelper.CanNext(_GameSearch, MAXSIZE))
            {
                return;
            }
            _GamesListBox.IsLoadVisible = true;
            _IsSearchingGames = true;

            // After a success, the next request starts one page past the current Offset, and its
            // length is cut so it stays within MAXSIZE. For example, Offset 960 gives a start of
            // 990 and a size of min(999 − 960 − 30, 30) = 9.
            if (_SearchGamesSuccess)
            {
                _GameSearch.Search(keyword, (_GameSearch.Offset + PAGE_SIZE), Math.Min(MAXSIZE - _GameSearch.Offset - PAGE_SIZE, PAGE_SIZE));
            }
            else
            {
                // On the first call or after a failure, the same offset is requested again with
                // the object's own Size, or with PAGE_SIZE when that Size is 0.
                int size = _GameSearch.Size;
                if (size == 0)
                {
                    size = PAGE_SIZE;
                }

                _GameSearch.Search(keyword, _GameSearch.Offset, size);
            }
        }

        private void _GameSearch_SearchCompleted(object sender, AsyncEventArgs e)
        {
            // All list and control updates are posted through Dispatcher so that they run on the
            // UI thread.
            Dispatcher.BeginInvoke((Action)(() =>
                   {
                       if (false == _RefreshPlayers)
                       {
                           _GamesListBox.IsLoadVisible = false;
                       }

                       if (e.Result.ReturnValue)
                       {
                           // Results for another keyword are discarded. This return skips
                           // resetting _IsSearchingGames, which is then left to the next
                           // InitializeSearch.
                           if (e.Result.Tag as string != _CurrentKeyword)
                           {
                               return;
                           }
                           // Only the first successful page of a keyword clears the list and
                           // decides whether the no-result message shows; later pages just append.
                           if (_RefreshGames)
                           {
                               _GamesResult.Clear();
                               _RefreshGames = false;

                               if (_GameSearch.GameList.Count == 0)
                               {
                                   _GamesSearchResult.Text = string.Format(LanguageResources.AppResources.SearchPage_NoSearchResultText, _CurrentKeyword);
                                   _GamesSearchResult.Visibility = System.Windows.Visibility.Visible;
                               }
                               else
                               {
                                   _GamesSearchResult.Visibility = System.Windows.Visibility.Collapsed;
                               }
                           }
                           for (int i = 0; i < _GameSearch.GameList.Count; i++)
                           {
                               _GamesResult.Add(_GameSearch.GameList[i]);
                           }

                           SetLoadingBarVisible(_GamesListBox, _GameSearch);
                       }
                       else
                       {
                           _GamesListBox.IsLoadVisible = false;
                       }
                       _IsSearchingGames = false;
                       // Recording success last means the next SearchGames call moves forward
                       // after a success and repeats the same page after a failure.
                       _SearchGamesSuccess = e.Result.ReturnValue;
                   }));
        }
        //加载更多
        private void _GamesListBox_ScrollToBottom(object sender, EventArgs e)
        {
            // Scrolling is ignored until the first page for the keyword has arrived, so paging
            // cannot run ahead of the initial search.
            if (false == _RefreshGames)
            {
                SearchGames(_CurrentKeyword);
            }
        }

        /// <summary>
        /// 选择游戏进入游戏内页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Game_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // OriginalSource is the element actually tapped inside the item template, and its
            // DataContext is the bound MyGame.
            FrameworkElement fe = e.OriginalSource as FrameworkElement;
            MyGame game = fe.DataContext as MyGame;
            if (null != game)
            {
                // With no registered handler, the tap opens the game profile. With one, the game
                // is handed to the caller and the page goes back.
                if (null == _ChosenSearchResultEvent)
                {
                    NorroNexUIManager.ShowGameProfile(game.Profile);
                }
                else
                {
                    _ChosenSearchResultEvent(this, new ChosenSearchResultArgs(game));

                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                }
            }
        }

        #endregion


        #region 玩家结果相关
        /// <summary>
        /// Same guards and paging rule as SearchGames, applied to the player search and its list.
        /// </summary>
        private void SearchPlayers(string keyword)
        {
            //不能休息界面游戏关键字查询
            if (string.IsNullOrEmpty(keyword))
            {
                return;
            }
            if (null == _PlayerSearch)
            {
                return;
            }
            if (_IsSearchingPlayers)
            {
                return;
            }
            if (!PagingHelper.CanNext(_PlayerSearch, MAXSIZE))
            {
                return;
            }
            _PlayersListBox.IsLoadVisible = true;
            _IsSearchingPlayers = true;

            if (_SearchPlayersSuccess)
            {
                // For example, a first success at Offset 0 requests from 30 with a size of min(999
                // − 0 − 30, 30) = 30.
                _PlayerSearch.Search(keyword, (_PlayerSearch.Offset + PAGE_SIZE), Math.Min(MAXSIZE - _PlayerSearch.Offset - PAGE_SIZE, PAGE_SIZE));
            }
            else
            {
                int size = _PlayerSearch.Size;
                if (size == 0)
                {
                    size = PAGE_SIZE;
                }

                _PlayerSearch.Search(keyword, _PlayerSearch.Offset, size);
            }
        }

        /// <summary>
        /// Mirrors the game handler: results for a stale keyword are dropped, and the first page
        /// clears the list and sets the no-result text.
        /// </summary>
        private void _PlayerSearch_SearchCompleted(object sender, AsyncEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
                   {
                       if (false == _RefreshGames)
                       {
                           _PlayersListBox.IsLoadVisible = false;
                       }

                       if (e.Result.ReturnValue)
                       {
                           if (e.Result.Tag as string != _CurrentKeyword)
                           {
                               return;
                           }
                           if (_RefreshPlayers)
                           {
                               _PlayersResult.Clear();
                               _RefreshPlayers = false;

                               if (_PlayerSearch.PlayerList.Count == 0)
                               {
                                   _PlayerSearchResult.Text = string.Format(LanguageResources.AppResources.SearchPage_NoSearchResultText, _CurrentKeyword);
                                   _PlayerSearchResult.Visibility = System.Windows.Visibility.Visible;
                               }
                               else
                               {
                                   _PlayerSearchResult.Visibility = System.Windows.Visibility.Collapsed;
                               }
                           }
                           for (int i = 0; i < _PlayerSearch.PlayerList.Count; i++)
                           {
                               _PlayersResult.Add(_PlayerSearch.PlayerList[i]);
                           }

                           SetLoadingBarVisible(_PlayersListBox, _PlayerSearch);
                       }
                       else
                       {
                           _PlayersListBox.IsLoadVisible = false;
                       }
                       _IsSearchingPlayers = false;
                       _SearchPlayersSuccess = e.Result.ReturnValue;
                   }));
        }

        private void _PlayersListBox_ScrollToBottom(object sender, EventArgs e)
        {
            // As with games, paging by scrolling waits until the first player page for the keyword
            // has arrived.
            if (false == _RefreshPlayers)
            {
                SearchPlayers(_CurrentKeyword);
            }
        }

        /// <summary>
        /// 选择用户跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Player_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement fe = e.OriginalSource as FrameworkElement;
            if (null != fe)
            {
                Player player = fe.DataContext as Player;
                if (null != player)
                {
                    if (null == _ChosenSearchResultEvent)
                    {
                        // The profile page reads the player from this static field, so it is set
                        // before navigating.
                        PlayerProfilePage._Player = player;
                        NorroNexUIManager.ShowPlayerProfile();
                    }
                    else
                    {
                        _ChosenSearchResultEvent(this, new ChosenSearchResultArgs(player));

                        // Removing the newest back-stack entry before GoBack skips the page
                        // directly beneath this one and returns to the page before it, which
                        // Game_Tap does not do.
                        if ((NavigationService.BackStack.Count() > 0))
                        {
                            NavigationService.RemoveBackEntry();
                        }
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                    }
                }
            }
        }

        #endregion

        #region 推荐玩家部分的相关处理
        /// <summary>
        /// 搜索推荐的玩家列表
        /// </summary>
        private void SearchRecommendedPlayer()
        {
            // Recommendations are fetched only while no keyword search has been made on this page.
            // The search is started with a null keyword.
            if (_CurrentKeyword == null)
            {
                ProgressIndicator.IsIndeterminate = true;
                _RecommededPlayerSearch.Search(null);
            }
        }

        private void _PromotionPlayerSearch_SearchCompleted(object sender, AsyncEventArgs e)
        {
            Dispatcher.BeginInvoke((Action)(() =>
                   {

                       // Only a successful fetch sets the static loaded flag and replaces the
                       // cached list. On failure the cache keeps its earlier entries and the
                       // progress indicator is left as it is.
                       if (e.Result.ReturnValue)
                       {
                           ProgressIndicator.IsIndeterminate = false;
                           _RecommededPlayerLoaded = true;
                           //清除默认显示的列表
                           NorroNexCache.RecommendedPlayer.Clear();
                           for (int i = 0; i < _RecommededPlayerSearch.PlayerList.Count; i++)
                           {
                               NorroNexCache.RecommendedPlayer.Add(_RecommededPlayerSearch.PlayerList[i]);
                           }
                           // Saved right away, so the replaced list is stored even if the page is
                           // later left other than by Back.
                           NorroNexCache.RecommendedPlayer.Save();
                       }
                   }));
        }

        /// <summary>
        /// 因为使用缓存，需要手工刷新下好友状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentPlayer_AddFollowCompleted(object sender, AsyncEventArgs e)
        {
            // Removes itself from the sender when it runs, so each follow request is handled once.
            Dispatcher.BeginInvoke((Action)(() =>
                   {
                       MyPlayer myPlayer = sender as MyPlayer;
                       myPlayer.AddFollowCompleted -= new AsyncEventHandler(CurrentPlayer_AddFollowCompleted);
                       if (e.Result.ReturnValue)
                       {
                           ToastPrompt toast = new ToastPrompt() { Message = LanguageResources.AppResources.SearchPage_FollowSucceedText };
                           toast.Show();

                           Player addPlayer = e.Result.Tag as Player;
                           if (null != addPlayer)
                           {
                               NorroNexCache.RefreshFriendCache(addPlayer);
                           }

                           // Hides the follow icon from the most recent FollowRecommented_Tap.
                           if (null != FollowRecommentedImage)
                           {
                               FollowRecommentedImage.Visibility = System.Windows.Visibility.Collapsed;
                           }
                       }
                       else
                       {
                           ToastPrompt toast = new ToastPrompt() { Message = LanguageResources.AppResources.SearchPage_FollowFailedText };
                           toast.Show();
                       }
                   }));
        }

        private void _PromotionalPlayer_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Uses sender, the element the handler is attached to, rather than OriginalSource as
            // the result-list taps do.
            FrameworkElement fe = sender as FrameworkElement;
            Player player = fe.DataContext as Player;
            if (null != player)
            {
                if (null == _ChosenSearchResultEvent)
                {
                    PlayerProfilePage._Player = player;
                    NorroNexUIManager.ShowPlayerProfile();
                }
                else
                {
                    _ChosenSearchResultEvent(this, new ChosenSearchResultArgs(player));

                    if ((NavigationService.BackStack.Count() > 0))
                    {
                        NavigationService.RemoveBackEntry();
                    }
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                }
            }
        }

        /// <summary>
        /// Holds the follow icon from the latest FollowRecommented_Tap so that the completion
        /// handler can hide it.
        /// </summary>
        private Image FollowRecommentedImage;

        private void FollowRecommented_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FollowRecommentedImage = sender as Image;
            FrameworkElement fe = sender as FrameworkElement;
            Player player = fe.DataContext as Player;

            if (null != player)
            {
                // A session with a current player is required. A user who is not logged in is
                // offered the sign-in page, and no follow is sent.
                if (NorroNexGuide.CheckSession() && null != NorroNexGameManager.CurrentSession.CurrentPlayer)
                {
                    if (!NorroNexGuide.CheckLogin())
                    {
                        MessageBoxResult result = MessageBox.Show(AppResources.SignInMission , "", MessageBoxButton.OKCancel);
                        if (result == MessageBoxResult.OK)
                        {
                            NorroNexUIManager.ShowLogon();
                        }
                        return;
                    }
                    // A tap on the current user's own entry sends nothing.
                    if (NorroNexGameManager.CurrentSession.CurrentPlayer.ID != player.ID)
                    {
                        // Only sends a request when the current user is not yet following this
                        // player. FollowPlayer and Friends are ignored.
                        if (player.FollowState == FollowState.None || player.FollowState == FollowState.FollowMe)
                        {
                            // The handler is attached for each request;
                            // CurrentPlayer_AddFollowCompleted detaches it again.
                            NorroNexGameManager.CurrentSession.CurrentPlayer.AddFollowCompleted += new AsyncEventHandler(CurrentPlayer_AddFollowCompleted);
                            NorroNexGameManager.CurrentSession.CurrentPlayer.AddFollow(player);
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Page load and unload play the shared navigation transition effects.
        /// </summary>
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
