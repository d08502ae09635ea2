/*
 * Drives a five-tab pivot of game lists. Four tabs are server searches sorted by "Rank" (with the
 * "#Promote#" filter), "Download", "Online" and "ReleaseDate"; the fifth shows the signed-in
 * player's own games. A tab loads its first page when its pivot item is selected, and more pages
 * when its list box scrolls to the bottom, until PagingHelper.CanNext or the player's result Tag
 * allows no more. For each list, an IsSearching flag drops overlapping calls and a Success flag
 * chooses between the first request and the next page. Completion handlers post their work to the
 * UI thread and append results to the bound collections.
 */
using Microsoft.Phone.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using ElviRix.Silverlight.Utility;
using System.Collections.ObjectModel;
using ElviRix.Features;
using ElviRix.Silverlight.LanguageResources;
using System.Windows.Input;
using ElviRix.Silverlight.Controls;

namespace ElviRix.Silverlight.Forms
{
    public partial class FeaturedGamePage : PhoneApplicationPage
    {
        /// <summary>
        /// Page size for every next-page request and for the first Recent request; the first server
        /// request uses the search's own Size instead.
        /// </summary>
        private const int PAGE_SIZE = 30;
        /// <summary>
        /// Cap on items per list: it is the limit given to PagingHelper.CanNext, and next-page
        /// sizes are clipped against it.
        /// </summary>
        private const int MAXSIZE = 999;

        #region Fields
        /// <summary>
        /// Tab chosen from the "type" query value; it is used only to pick the pivot index on a new
        /// navigation.
        /// </summary>
        private FeaturedType _FeaturedType;

        /// <summary>
        /// One GameSearch per server tab, each with its own completion handler; all stay null
        /// without a session, which makes the Search methods return at once.
        /// </summary>
        private GameSearch _FeaturedSearch;
        private GameSearch _MostOnlineSearch;
        private GameSearch _HotSearch;
        private GameSearch _NewSearch;

        /// <summary>
        /// Collections bound to the five list boxes in the constructor; results are only appended
        /// to them, never removed.
        /// </summary>
        private ObservableCollection<MyGame> _FeaturedGames = new ObservableCollection<MyGame>();
        private ObservableCollection<MyGame> _MostOnlineGames = new ObservableCollection<MyGame>();
        private ObservableCollection<MyGame> _HotGames = new ObservableCollection<MyGame>();
        private ObservableCollection<MyGame> _NewGames = new ObservableCollection<MyGame>();
        private ObservableCollection<MyGame> _RecentGames = new ObservableCollection<MyGame>();

        /// <summary>
        /// Set when a request starts and cleared in its completion handler, so scrolling during a
        /// request does not send a second one.
        /// </summary>
        private bool _IsSearchingFeatured;
        private bool _IsSearchingMostOnline;
        private bool _IsSearchingHot;
        private bool _IsSearchingNew;
        private bool _IsSearchingRecent;

        /// <summary>
        /// Null unless the player was logged in when the page was built; the Recent tab then shows
        /// RecentResult instead of loading.
        /// </summary>
        private MyPlayer _CurrentPlayer;

        /// <summary>
        /// True after the last request for that list succeeded. It switches the next call to the
        /// next-page request, and a failure sets it back, so the next trigger repeats the
        /// first-style request.
        /// </summary>
        private bool _SearchFeaturedSuccess = false;
        private bool _SearchMostOnlineSuccess = false;
        private bool _SearchHotSuccess = false;
        private bool _SearchNewSuccess = false;
        private bool _SearchRecentSuccess = false;

        /// <summary>
        /// Taken from the Tag of each successful GetMyGames result; false stops further Recent
        /// pages.
        /// </summary>
        private bool _CanNextRecent = true;
        /// <summary>
        /// Start of the Recent page last asked for in next-page mode; it begins at 0 and grows by
        /// PAGE_SIZE each time such a request is sent.
        /// </summary>
        private int _RecentOffset;
        #endregion

        public FeaturedGamePage()
        {
            InitializeComponent();

            this.InitializeGameSearch();

            // Binding here lets the handlers' later Add calls appear in the lists without
            // rebinding.
            this._FeaturedListBox.ItemsSource = this._FeaturedGames;
            this._MostOnlineListBox.ItemsSource = this._MostOnlineGames;
            this._HotListBox.ItemsSource = this._HotGames;
            this._NewListBox.ItemsSource = this._NewGames;
            this._RecentListBox.ItemsSource = this._RecentGames;
        }

        #region Initialization
        private void InitializeGameSearch()
        {
            // Without a session nothing is created. With a session but no login, the four server
            // searches still work and only the Recent tab has nothing to load.
            if (NorroNexGuide.CheckSession())
            {
                if (NorroNexGuide.CheckLogin())
                {
                    _CurrentPlayer = NorroNexGameManager.CurrentSession.CurrentPlayer;
                }

                _FeaturedSearch = new GameSearch(NorroNexGameManager.CurrentSession);
                _MostOnlineSearch = new GameSearch(NorroNexGameManager.CurrentSession);
                _HotSearch = new GameSearch(NorroNexGameManager.CurrentSession);
                _NewSearch = new GameSearch(NorroNexGameManager.CurrentSession);

                _FeaturedSearch.GetGameListCompleted += new AsyncEventHandler(_FeaturedSearch_GetGameListCompleted);
                _MostOnlineSearch.GetGameListCompleted += new AsyncEventHandler(_MostOnlineSearch_GetGameListCompleted);
                _HotSearch.GetGameListCompleted += new AsyncEventHandler(_HotSearch_GetGameListCompleted);
                _NewSearch.GetGameListCompleted += new AsyncEventHandler(_NewSearch_GetGameListCompleted);
            }
        }
        #endregion

        #region Overrides
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Unknown type values fall back to Featured; an empty value leaves the previous choice
            // in place.
            string type = NavigationContext.QueryString["type"];
            if (!string.IsNullOrEmpty(type))
            {
                switch (type)
                {
                    case "featured":
                        this._FeaturedType = FeaturedType.Featured;
                        break;
                    case "hot":
                        this._FeaturedType = FeaturedType.Hot;
                        break;
                    case "mostonline":
                        this._FeaturedType = FeaturedType.MostOnline;
                        break;
                    case "new":
                        this._FeaturedType = FeaturedType.New;
                        break;
                    case "recent":
                        this._FeaturedType = FeaturedType.Recent;
                        break;
                    default:
                        this._FeaturedType = FeaturedType.Featured;
                        break;
                }
            }

            // Only a new navigation picks the tab, so coming back keeps the tab the user left on.
            // A change of SelectedIndex raises SelectionChanged, which starts that tab's first
            // load.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New)
            {
                switch (this._FeaturedType)
                {
                    case FeaturedType.Featured:
                        this.pivot.SelectedIndex = 0;
                        break;
                    case FeaturedType.MostOnline:
                        this.pivot.SelectedIndex = 1;
                        break;
                    case FeaturedType.Hot:
                        this.pivot.SelectedIndex = 2;
                        break;
                    case FeaturedType.New:
                        this.pivot.SelectedIndex = 3;
                        break;
                    case FeaturedType.Recent:
                        this.pivot.SelectedIndex = 4;
                        break;
                }
            }
        }
        #endregion

        #region Search
        /// <summary>
        /// Starts a tab's load only until its first success; after that the tab grows through its
        /// ScrollToBottom handler.
        /// </summary>
        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (this.pivot.SelectedIndex)
            {
                case 0:
                    if (!this._SearchFeaturedSuccess)
                    {
                        this.SearchFeatured();
                    }
                    break;
                case 1:
                    if (!this._SearchMostOnlineSuccess)
                    {
                        this.SearchMostOnline();
                    }
                    break;
                case 2:
                    if (!this._SearchHotSuccess)
                    {
                        this.SearchHot();
                    }
                    break;
                case 3:
                    if (!this._SearchNewSuccess)
                    {
                        this.SearchNew();
                    }
                    break;
                case 4:
                    if (!this._SearchRecentSuccess)
                    {
                        this.SearchRecent();
                    }
                    break;
            }
        }

        private void StackPanel_Tap(object sender, GestureEventArgs e)
        {
            // DataContext flows down from the list item, so a tap on any child element resolves to
            // that item's MyGame; taps that yield no MyGame are ignored.
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            MyGame game = element.DataContext as MyGame;

            if (game != null)
            {
                NorroNexUIManager.ShowGameProfile(game.Profile);
            }
        }

        /// <summary>
        /// 精品游戏
        /// </summary>
        private void SearchFeatured()
        {
            // Returns while there is no session, while a request is in flight, or when
            // PagingHelper.CanNext rules out another page.
            if (this._FeaturedSearch == null)
            {
                return;
            }

            if (this._IsSearchingFeatured)
            {
                return;
            }

            if (!PagingHelper.CanNext(this._FeaturedSearch, MAXSIZE)) 
            {
                return;
            }

            // The loading bar is shown here and is hidden only by the completion handler.
            this._FeaturedListBox.IsLoadVisible = true;
            this._IsSearchingFeatured = true;

            // Next-page request: it starts one page past the search's Offset and clips its size
            // against MAXSIZE. For example, Offset 960 gives offset 990 and size Math.Min(999 -
            // 960 - 30, 30) = 9.
            if (this._SearchFeaturedSuccess)
            {
                this._FeaturedSearch.GetGameList(GameType.Game, "", "Rank", "#Promote#", PublishStatus.Published, this._FeaturedSearch.Offset + PAGE_SIZE, Math.Min(MAXSIZE - this._FeaturedSearch.Offset - PAGE_SIZE, PAGE_SIZE));
            }
            else
            {
                // First request, or a retry after a failure, using the Offset and Size the search
                // currently holds.
                this._FeaturedSearch.GetGameList(GameType.Game, "", "Rank", "#Promote#", PublishStatus.Published, this._FeaturedSearch.Offset, this._FeaturedSearch.Size);
            }
        }

        /// <summary>
        /// 热门游戏
        /// </summary>
        private void SearchMostOnline()
        {
            // Same guards and paging as SearchFeatured, sorted by "Download" with no filter.
            if (this._MostOnlineSearch == null)
            {
                return;
            }

            if (this._IsSearchingMostOnline)
            {
                return;
            }

            if (!PagingHelper.CanNext(this._MostOnlineSearch, MAXSIZE)) 
            {
                return;
            }

            this._MostOnlineListBox.IsLoadVisible = true;
            this._IsSearchingMostOnline = true;

            if (this._SearchMostOnlineSuccess)
            {
                this._MostOnlineSearch.GetGameList(GameType.Game, "", "Download", "", PublishStatus.Published, this._MostOnlineSearch.Offset + PAGE_SIZE, Math.Min(MAXSIZE - this._MostOnlineSearch.Offset - PAGE_SIZE, PAGE_SIZE));
            }
            else
            {
                this._MostOnlineSearch.GetGameList(GameType.Game, "", "Download", "", PublishStatus.Published, this._MostOnlineSearch.Offset, this._MostOnlineSearch.Size);
            }
        }

        /// <summary>
        /// 当前最受欢迎的游戏
        /// </summary>
        private void SearchHot()
        {
            // Same flow as SearchFeatured, sorted by "Online" with no filter.
            if (this._HotSearch == null)
            {
                return;
            }

            if (this._IsSearchingHot)
            {
                return;
            }

            if (!PagingHelper.CanNext(this._HotSearch, MAXSIZE)) 
            {
                return;
            }

            this._HotListBox.IsLoadVisible = true;
            this._IsSearchingHot = true;

            if (this._SearchHotSuccess)
            {
                this._HotSearch.GetGameList(GameType.Game, "", "Online", "", PublishStatus.Published, this._HotSearch.Offset + PAGE_SIZE, Math.Min(MAXSIZE - this._HotSearch.Offset - PAGE_SIZE, PAGE_SIZE));
            }
            else
            {
                this._HotSearch.GetGameList(GameType.Game, "", "Online", "", PublishStatus.Published, this._HotSearch.Offset, this._HotSearch.Size);
            }
        }

        /// <summary>
        /// 最新游戏
        /// </summary>
        private void SearchNew()
        {
            // Same flow as SearchFeatured, sorted by "ReleaseDate" with no filter.
            if (this._NewSearch == null)
            {
                return;
            }

            if (this._IsSearchingNew)
            {
                return;
            }

            if (!PagingHelper.CanNext(this._NewSearch, MAXSIZE)) 
            {
                return;
            }

            this._NewListBox.IsLoadVisible = true;
            this._IsSearchingNew = true;

            if (this._SearchNewSuccess)
            {
                this._NewSearch.GetGameList(GameType.Game, "", "ReleaseDate", "", PublishStatus.Published, this._NewSearch.Offset + PAGE_SIZE, Math.Min(MAXSIZE - this._NewSearch.Offset - PAGE_SIZE, PAGE_SIZE));
            }
            else
            {
                this._NewSearch.GetGameList(GameType.Game, "", "ReleaseDate", "", PublishStatus.Published, this._NewSearch.Offset, this._NewSearch.Size);
            }
        }

        /// <summary>
        /// 最新玩过和拥有的游戏列表
        /// </summary>
        private void SearchRecent()
        {
            // With no signed-in player, the RecentResult text is shown instead of sending a
            // request.
            if (this._CurrentPlayer == null)
            {
                this.RecentResult.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            if (this._IsSearchingRecent)
            {
                return;
            }

            // _CanNextRecent comes from the previous result's Tag and ends paging when false.
            if (!this._CanNextRecent)
            {
                return;
            }

            this.RecentResult.Visibility = Visibility.Collapsed;
            this._RecentListBox.IsLoadVisible = true;
            this._IsSearchingRecent = true;
            // Hooked for every request; the handler unhooks itself when the request completes, so
            // one handler is attached per request in flight.
            this._CurrentPlayer.GetMyGamesCompleted += new AsyncEventHandler(_CurrentPlayer_GetMyGamesCompleted);

            // Trace: the first call asks for offset 0, size 30. The next call asks for offset 30,
            // size Math.Min(999 - 0, 30) = 30, and sets _RecentOffset to 30. If that request
            // fails, Success turns false and the next call asks for offset 30 again through the
            // else branch.
            if (this._SearchRecentSuccess)
            {
                this._CurrentPlayer.GetMyGames(this._RecentOffset + PAGE_SIZE, Math.Min(MAXSIZE - this._RecentOffset, PAGE_SIZE));
                this._RecentOffset += PAGE_SIZE;
            }
            else
            {
                this._CurrentPlayer.GetMyGames(this._RecentOffset, PAGE_SIZE);
            }
        }

        private void _NewSearch_GetGameListCompleted(object sender, AsyncEventArgs e)
        {
            // Posts the work to the UI thread, where the bound collection and list box are
            // updated; the IsSearching flag is cleared in that same work, so no new request starts
            // before this page is added.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (e.Result.ReturnValue)
                {
                    foreach (MyGame game in _NewSearch.GameList)
                    {
                        this._NewGames.Add(game);
                    }
                    // Hides the loading bar when no further page is allowed; otherwise the bar
                    // stays visible for the next scroll.
                    SetLoadingBarVisible(this._NewListBox, _NewSearch);
                }
                else
                {
                    // On failure the bar hides and Success turns false, so the next trigger
                    // retries with the search's own Offset and Size.
                    this._NewListBox.IsLoadVisible = false;
                }

                this._IsSearchingNew = false;
                this._SearchNewSuccess = e.Result.ReturnValue;
            });

        }
        /// <summary>
        /// Same flow as the New handler, applied to the Hot list.
        /// </summary>
        private void _HotSearch_GetGameListCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                if (e.Result.ReturnValue)
                {
                    foreach (MyGame game in _HotSearch.GameList)
                    {
                        this._HotGames.Add(game);
                    }
                    SetLoadingBarVisible(this._HotListBox, _HotSearch);
                }
                else
                {
                    this._HotListBox.IsLoadVisible = false;
                }

                this._IsSearchingHot = false;
                this._SearchHotSuccess = e.Result.ReturnValue;
            });

        }
        /// <summary>
        /// Same flow, except that each description's literal text backslash-r backslash-n is turned
        /// into a real newline before display.
        /// </summary>
        private void _MostOnlineSearch_GetGameListCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                if (e.Result.ReturnValue)
                {
                    foreach (MyGame game in _MostOnlineSearch.GameList)
                    {
                        game.Description = game.Description.Replace("\\r\\n", "\n");
                        this._MostOnlineGames.Add(game);
                    }
                    SetLoadingBarVisible(this._MostOnlineListBox, _MostOnlineSearch);
                }
                else
                {
                    this._MostOnlineListBox.IsLoadVisible = false;
                }

                this._IsSearchingMostOnline = false;
                this._SearchMostOnlineSuccess = e.Result.ReturnValue;
            });
        }
        /// <summary>
        /// Same as the MostOnline handler, applied to the Featured list.
        /// </summary>
        private void _FeaturedSearch_GetGameListCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                if (e.Result.ReturnValue)
                {
                    foreach (MyGame game in _FeaturedSearch.GameList)
                    {
                        game.Description = game.Description.Replace("\\r\\n", "\n");
                        this._FeaturedGames.Add(game);
                    }
                    SetLoadingBarVisible(this._FeaturedListBox, _FeaturedSearch);
                }
                else
                {
                    this._FeaturedListBox.IsLoadVisible = false;
                }

                this._IsSearchingFeatured = false;
                this._SearchFeaturedSuccess = e.Result.ReturnValue;
            });
        }

        void _CurrentPlayer_GetMyGamesCompleted(object sender, AsyncEventArgs e)
        {
            // Unhooked first, matching the hook that SearchRecent adds for each request.
            this._CurrentPlayer.GetMyGamesCompleted -= new AsyncEventHandler(_CurrentPlayer_GetMyGamesCompleted);

            this.Dispatcher.BeginInvoke(() =>
                {
                    if (e.Result.ReturnValue)
                    {
                        // An empty page shows RecentResult; this check runs for every page, not
                        // only the first.
                        if (this._CurrentPlayer.MyGames.Count == 0)
                        {
                            this.RecentResult.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            this.RecentResult.Visibility = Visibility.Collapsed;
                        }

                        for (int i = 0; i < this._CurrentPlayer.MyGames.Count; i++)
                        {
                            this._RecentGames.Add(this._CurrentPlayer.MyGames[i]);
                        }

                        // Tag is cast to bool and decides whether SearchRecent may ask for another
                        // page.
                        this._CanNextRecent = (bool)e.Result.Tag;
                        this.SetRecentListBoxLoadingBarVisible();
                    }
                    else
                    {
                        this._RecentListBox.IsLoadVisible = false;
                        // On failure RecentResult switches to the network-failure text, and a
                        // later call asks for the same offset again.
                        this.RecentResult.Text = AppResources.Network_ConnectFailedText;
                        this.RecentResult.Visibility = Visibility.Visible;
                    }

                    this._IsSearchingRecent = false;
                    this._SearchRecentSuccess = e.Result.ReturnValue;
                });
        }
        #endregion

        #region LoadingBar Visibility
        /// <summary>
        /// Only ever hides the bar; each Search method shows it again when it starts a request.
        /// </summary>
        private void SetLoadingBarVisible(DynamicLoadListBox loadListBox, IPaging search)
        {
            if (!PagingHelper.CanNext(search, FeaturedGamePage.MAXSIZE))
            {
                loadListBox.IsLoadVisible = false;
            }
        }

        private void SetRecentListBoxLoadingBarVisible()
        {
            if (!this._CanNextRecent)
            {
                this._RecentListBox.IsLoadVisible = false;
            }
        }
        #endregion

        #region Bottom
        /// <summary>
        /// Scroll-to-bottom handlers; the Search methods' guards drop calls made while a request is
        /// running or after paging has ended.
        /// </summary>
        private void _HotListBox_ScrollToBottom(object sender, EventArgs e)
        {
            this.SearchHot();
        }

        private void _FeaturedListBox_ScrollToBottom(object sender, EventArgs e)
        {
            this.SearchFeatured();
        }

        private void _MostOnlineListBox_ScrollToBottom(object sender, EventArgs e)
        {
            this.SearchMostOnline();
        }

        private void _NewListBox_ScrollToBottom(object sender, EventArgs e)
        {
            this.SearchNew();
        }

        private void _RecentListBox_ScrollToBottom(object sender, EventArgs e)
        {
            this.SearchRecent();
        }
        #endregion

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch(SearchType.Game);
        }

        private void NewStatusButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.New);
        }

        /// <summary>
        /// Plays the PageNavigationEffect transitions as the page loads and unloads.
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
