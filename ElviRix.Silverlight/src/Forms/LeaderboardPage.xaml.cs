/*
 * Shows one leaderboard, chosen by the static _Profile, as four pivot tabs: all-time, daily and
 * weekly high scores plus friends' scores. Each tab has its own Leaderboard object, busy flag,
 * success flag and bound ObservableCollection. Initialize builds the Leaderboard objects only when
 * a session check passes and _Profile is set. Pivot changes and scroll-to-bottom events then call
 * the matching Search method, which requests a page of up to 30 scores, capped at 999 per tab.
 * Each completion handler runs on the UI dispatcher, folds ranks 1 to 3 into one shared row, gives
 * every other rank its own row and updates the loading bar. Navigation saves the profile into page
 * State and rebuilds it when the static field is empty, and tapping a row opens that player's
 * profile.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.Utility;
using ElviRix.Features;

namespace ElviRix.Silverlight.Forms
{
    public partial class LeaderboardPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        /// <summary>
        /// Number of scores asked for in one full request.
        /// </summary>
        private const int PAGE_SIZE = 30;
        /// <summary>
        /// Upper limit on how many scores a tab will load; PagingHelper.CanNext and the size of the
        /// last page are both measured against it.
        /// </summary>
        private const int MAXSIZE = 999;
        /// <summary>
        /// Each tab has its own Leaderboard object, so each keeps its own Offset and Scores. They
        /// stay null if Initialize found no session or profile, and then every Search method
        /// returns at once.
        /// </summary>
        private Leaderboard _lbGlobal;
        private Leaderboard _lbDaily;
        private Leaderboard _lbWeekly;
        private Leaderboard _lbFriends;
        /// <summary>
        /// Set while a request for that tab is in flight and cleared in its completion handler, so
        /// repeated scroll or pivot events don't start a second request.
        /// </summary>
        private bool _IsSearchingGlobal;
        private bool _IsSearchingDaily;
        private bool _IsSearchingWeekly;
        private bool _IsSearchingFriends;
        /// <summary>
        /// Whether the last request for that tab succeeded. True makes the next Search move past
        /// the current Offset, false makes it retry at the same Offset, and a pivot change only
        /// loads a tab while this is false.
        /// </summary>
        private bool _SearchGlobalSuccess;
        private bool _SearchDailySuccess;
        private bool _SearchWeeklySuccess;
        private bool _SearchFriendsSuccess;

        /// <summary>
        /// ElviRix.Silverlight使用者請勿使用這個類別
        /// </summary>
        internal static LeaderboardProfile _Profile;

        /// <summary>
        /// Row collections bound to the four list boxes. This page only ever appends to them: one
        /// shared row for ranks 1 to 3, then one row per later rank.
        /// </summary>
        ObservableCollection<LeaderboardItem> _GlobalScores = new ObservableCollection<LeaderboardItem>();
        ObservableCollection<LeaderboardItem> _FriendsScores = new ObservableCollection<LeaderboardItem>();
        ObservableCollection<LeaderboardItem> _DailyScores = new ObservableCollection<LeaderboardItem>();
        ObservableCollection<LeaderboardItem> _WeeklyScores = new ObservableCollection<LeaderboardItem>();

        /// <summary>
        /// Initialize runs here for the case where _Profile was set before navigation. If it is
        /// null, OnNavigatedTo can rebuild it from page State and call Initialize again. Each list
        /// box is bound straight to its collection, so rows appended by the completion handlers
        /// appear in the view.
        /// </summary>
        public LeaderboardPage()
        {
            InitializeComponent();

            Initialize();

            this.DataContext = this;
            _GlobalLeaderboardListBox.ItemsSource = this._GlobalScores;
            _DailyLeaderboardListBox.ItemsSource = this._DailyScores;
            _WeeklyLeaderboardListBox.ItemsSource = this._WeeklyScores;
            _FriendsLeaderboardListBox.ItemsSource = this._FriendsScores;
            _FriendsLeaderboardListBox.MaxIndexInViewport = 8;
        }

        /// <summary>
        /// When leaving forward, the profile's ID, Title and DataType go into page State so
        /// OnNavigatedTo can recreate the profile if the static field is empty on return. Leaving
        /// by Back clears the static profile instead, because the page is being left for good.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.Back)
            {
                if (_Profile != null)
                {
                    State["ID"] = _Profile.ID;
                    State["Title"] = _Profile.Title;
                    State["DataType"] = _Profile.DataType;
                }
            }
            else
            {
                _Profile = null;
            }
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Rebuilds the profile only when State holds an ID and the static field is empty, such as
        /// after the app was restored. A missing Title becomes an empty string and a missing
        /// DataType becomes the enum's default. Initialize is then needed because the constructor
        /// ran without a profile and left the leaderboards null.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (State.ContainsKey("ID") && _Profile == null)
            {
                string id = (string)State["ID"];
                string title = "";
                LeaderboardType type = default(LeaderboardType);
                if (State.ContainsKey("Title")) title = (string)State["Title"];
                if (State.ContainsKey("DataType")) type = (LeaderboardType)State["DataType"];

                LeaderboardPage._Profile = LeaderboardProfile.Create(id, title, type);
                Initialize();
            }
        }

        /// <summary>
        /// Does nothing unless NorroNexGuide.CheckSession returns true and a profile is set. The
        /// four objects share the current session and profile and differ only in which request each
        /// tab sends. A second call replaces the fields with fresh objects, so paging starts over.
        /// </summary>
        private void Initialize()
        {
            if (NorroNexGuide.CheckSession() && _Profile != null)
            {
                pivot.Title = _Profile.Title.ToUpper();
                _lbGlobal = new Leaderboard(NorroNexGameManager.CurrentSession, _Profile);
                _lbDaily = new Leaderboard(NorroNexGameManager.CurrentSession, _Profile);
                _lbWeekly = new Leaderboard(NorroNexGameManager.CurrentSession, _Profile);
                _lbFriends = new Leaderboard(NorroNexGameManager.CurrentSession, _Profile);
                _lbGlobal.GetHighScoresCompleted += (new AsyncEventHandler(_lbGlobal_GetHighScoresCompleted));
                _lbDaily.GetHighScoresCompleted += (new AsyncEventHandler(_lbDaily_GetHighScoresCompleted));
                _lbWeekly.GetHighScoresCompleted += (new AsyncEventHandler(_lbWeekly_GetHighScoresCompleted));
                _lbFriends.GetFriendsScoresCompleted += (new AsyncEventHandler(_lbFriends_GetFriendsScoresCompleted));
            }
        }

        /// <summary>
        /// Pivot indexes 0 to 3 are the global, daily, weekly and friends tabs. A tab only loads
        /// here while its last request has not succeeded, so the first visit fetches the first page
        /// and a failed load is retried on the next visit. Later pages come from scroll-to-bottom.
        /// </summary>
        private void pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (pivot.SelectedIndex)
            {
                case 0:
                    if (!this._SearchGlobalSuccess)
                        SearchGlobal();
                    break;
                case 1:
                    if (!this._SearchDailySuccess)
                        SearchDaily();
                    break;
                case 2:
                    if (!this._SearchWeeklySuccess)
                        SearchWeekly();
                    break;
                case 3:
                    if (!this._SearchFriendsSuccess)
                        SearchFriends();
                    break;
            }
        }

        /// <summary>
        /// Only hides the loading bar, once PagingHelper reports that no further page fits under
        /// MAXSIZE. Showing it again is left to the Search methods.
        /// </summary>
        private void SetLoadingBarVisible(DynamicLoadListBox loadListBox, IPaging search)
        {
            if (!PagingHelper.CanNext(search, MAXSIZE))
                loadListBox.IsLoadVisible = false;
        }

        /// <summary>
        /// Returns without a request when there is no leaderboard, when a request is already
        /// running, or when no further page fits under MAXSIZE.
        /// </summary>
        private void SearchGlobal()
        {
            if (_lbGlobal == null) return;
            if (_IsSearchingGlobal) return;
            if (!PagingHelper.CanNext(_lbGlobal, MAXSIZE)) return;
            _GlobalLeaderboardListBox.IsLoadVisible = true;
            _IsSearchingGlobal = true;
            // After a success it asks for the page after the current Offset, trimmed so the total
            // stays within 999. With Offset 960 it asks from 990 for Math.Min(999 - 960 - 30, 30)
            // = 9 scores. After a failure, or before any request, it repeats the current Offset
            // with a full page of 30.
            if (_SearchGlobalSuccess)
                _lbGlobal.GetHighScores(ScoreTimeRange.All, _lbGlobal.Offset + PAGE_SIZE, Math.Min(MAXSIZE - _lbGlobal.Offset - PAGE_SIZE, PAGE_SIZE));
            else
                _lbGlobal.GetHighScores(ScoreTimeRange.All, _lbGlobal.Offset, PAGE_SIZE);
        }

        /// <summary>
        /// Raised when the global request ends. All the work is queued onto the page's Dispatcher,
        /// so the bound collection and list box are changed on the UI thread.
        /// </summary>
        private void _lbGlobal_GetHighScoresCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (e.Result.ReturnValue)
                {
                    Leaderboard lb = sender as Leaderboard;
                    if (lb != null)
                    {
                        // Ranks 1, 2 and 3 share one row. Ranks 1 and 2 are stored and skipped
                        // with continue, and the row is appended only when rank 3 arrives. Every
                        // rank above 3 gets a new row that is appended at once, so ranks 1 to 5
                        // give three rows: the top row, then 4, then 5.
                        LeaderboardItem lbItem = new LeaderboardItem();
                        //Add score to item list
                        for (int i = 0; i < lb.Scores.Count; i++)
                        {
                            int rank = lb.Scores[i].Rank;
                            if (rank <= 3)
                            {
                                if (rank == 1)
                                {
                                    lbItem.FirstRank = lb.Scores[i];
                                    continue;
                                }
                                else if (rank == 2)
                                {
                                    lbItem.SecondRank = lb.Scores[i];
                                    continue;
                                }
                                else if (rank == 3)
                                    lbItem.ThirdRank = lb.Scores[i];
                            }
                            else
                            {
                                lbItem = new LeaderboardItem();
                                lbItem.NormalRank = lb.Scores[i];
                            }
                            // A page holding only ranks 1 and 2 never reaches this line, so the
                            // shared row is not added in the loop. The check after the loop adds
                            // it, but only while the collection is still empty.
                            _GlobalScores.Add(lbItem);
                        }
                        //如果lb.Scores.Count有資料，但lbItem加入資料後會莫名地變成0，因此需要判斷並強制加入_GlobalScores中
                        if (lb.Scores.Count > 0 && _GlobalScores.Count == 0)
                            _GlobalScores.Add(lbItem);

                        // MyScore is taken from the first response that carries one and is not
                        // replaced by later pages.
                        if (_GlobalLeaderboardListBox.MyScore == null) _GlobalLeaderboardListBox.MyScore = lb.MyScore;
                    }

                    SetLoadingBarVisible(_GlobalLeaderboardListBox, _lbGlobal);

                    // 999 scores fill 997 rows, because ranks 1 to 3 share one row (1 + 996 =
                    // 997). So at MAXSIZE - 2 rows the cap has been reached, and a blank row is
                    // appended if the list box has the player's score and is in the Down state.
                    if (_GlobalScores.Count == MAXSIZE - 2 &&
                        _GlobalLeaderboardListBox.MyScore != null &&           //有我的分數（難有不存在的情況
                        _GlobalLeaderboardListBox.State == LeaderboardListBoxState.Down)//在我的分數下面（難有不在的情況）
                    {
                        _GlobalScores.Add(new LeaderboardItem());
                    }
                }
                else
                {
                    // On failure the loading bar is hidden. The success flag below then stays
                    // false, so the next Search repeats the same Offset.
                    _GlobalLeaderboardListBox.IsLoadVisible = false;
                }

                // Cleared whether or not the request succeeded, so the tab can be requested again.
                _IsSearchingGlobal = false;
                _SearchGlobalSuccess = e.Result.ReturnValue;
            }));
        }

        /// <summary>
        /// Same guards, paging arithmetic and retry rule as SearchGlobal, for ScoreTimeRange.Daily.
        /// </summary>
        private void SearchDaily()
        {
            if (_lbDaily == null) return;
            if (_IsSearchingDaily) return;
            if (!PagingHelper.CanNext(_lbDaily, MAXSIZE)) return;
            _IsSearchingDaily = true;
            _DailyLeaderboardListBox.IsLoadVisible = true;
            if (_SearchDailySuccess)
                _lbDaily.GetHighScores(ScoreTimeRange.Daily, _lbDaily.Offset + PAGE_SIZE, Math.Min(MAXSIZE - _lbDaily.Offset - PAGE_SIZE, PAGE_SIZE));
            else
                _lbDaily.GetHighScores(ScoreTimeRange.Daily, _lbDaily.Offset, PAGE_SIZE);
        }

        /// <summary>
        /// Same row building, blank-row rule and flag handling as the global handler, applied to
        /// the daily collection and list box.
        /// </summary>
        private void _lbDaily_GetHighScoresCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (e.Result.ReturnValue)
                {
                    Leaderboard lb = sender as Leaderboard;
                    if (lb != null)
                    {
                        LeaderboardItem lbItem = new LeaderboardItem();
                        //Add score to item list
                        for (int i = 0; i < lb.Scores.Count; i++)
                        {
                            int rank = lb.Scores[i].Rank;
                            if (rank <= 3)
                            {
                                if (rank == 1)
                                {
                                    lbItem.FirstRank = lb.Scores[i];
                                    continue;
                                }
                                else if (rank == 2)
                                {
                                    lbItem.SecondRank = lb.Scores[i];
                                    continue;
                                }
                                else if (rank == 3)
                                    lbItem.ThirdRank = lb.Scores[i];
                            }
                            else
                            {
                                lbItem = new LeaderboardItem();
                                lbItem.NormalRank = lb.Scores[i];
                            }
                            _DailyScores.Add(lbItem);
                        }

                        //如果lb.Scores.Count有資料，但lbItem加入資料後會莫名地變成0，因此需要判斷並強制加入_DailyScores中
                        if (lb.Scores.Count > 0 && _DailyScores.Count == 0)
                            _DailyScores.Add(lbItem);

                        if (_DailyLeaderboardListBox.MyScore == null) _DailyLeaderboardListBox.MyScore = lb.MyScore;
                    }

                    SetLoadingBarVisible(_DailyLeaderboardListBox, _lbDaily);

                    if (_DailyScores.Count == MAXSIZE - 2 &&
                        _DailyLeaderboardListBox.MyScore != null &&           //有我的分數（難有不存在的情況
                        _DailyLeaderboardListBox.State == LeaderboardListBoxState.Down)//在我的分數下面（難有不在的情況）
                    {
                        _DailyScores.Add(new LeaderboardItem());
                    }
                }
                else
                {
                    _DailyLeaderboardListBox.IsLoadVisible = false;
                }

                _IsSearchingDaily = false;
                _SearchDailySuccess = e.Result.ReturnValue;
            }));
        }

        /// <summary>
        /// Guards and the busy flag work as in SearchGlobal, here for the weekly tab.
        /// </summary>
        private void SearchWeekly()
        {
            if (_lbWeekly == null) return;
            if (_IsSearchingWeekly) return;
            if (!PagingHelper.CanNext(_lbWeekly, MAXSIZE)) return;
            _IsSearchingWeekly = true;
            _WeeklyLeaderboardListBox.IsLoadVisible = true;
            // The paging rule matches SearchGlobal, using the Weekly range.
            if (_SearchWeeklySuccess)
                _lbWeekly.GetHighScores(ScoreTimeRange.Weekly, _lbWeekly.Offset + PAGE_SIZE, Math.Min(MAXSIZE - _lbWeekly.Offset - PAGE_SIZE, PAGE_SIZE));
            else
                _lbWeekly.GetHighScores(ScoreTimeRange.Weekly, _lbWeekly.Offset, PAGE_SIZE);
        }

        /// <summary>
        /// Same handling as the global handler, applied to the weekly collection and list box.
        /// </summary>
        private void _lbWeekly_GetHighScoresCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (e.Result.ReturnValue)
                {
                    Leaderboard lb = sender as Leaderboard;
                    if (lb != null)
                    {
                        LeaderboardItem lbItem = new LeaderboardItem();
                        //Add score to item list
                        for (int i = 0; i < lb.Scores.Count; i++)
                        {
                            int rank = lb.Scores[i].Rank;
                            if (rank <= 3)
                            {
                                if (rank == 1)
                                {
                                    lbItem.FirstRank = lb.Scores[i];
                                    continue;
                                }
                                else if (rank == 2)
                                {
                                    lbItem.SecondRank = lb.Scores[i];
                                    continue;
                                }
                                else if (rank == 3)
                                    lbItem.ThirdRank = lb.Scores[i];
                            }
                            else
                            {
                                lbItem = new LeaderboardItem();
                                lbItem.NormalRank = lb.Scores[i];
                            }
                            _WeeklyScores.Add(lbItem);
                        }

                        //如果lb.Scores.Count有資料，但lbItem加入資料後會莫名地變成0，因此需要判斷並強制加入_WeeklyScores中
                        if (lb.Scores.Count > 0 && _WeeklyScores.Count == 0)
                            _WeeklyScores.Add(lbItem);

                        if (_WeeklyLeaderboardListBox.MyScore == null) _WeeklyLeaderboardListBox.MyScore = lb.MyScore;
                    }

                    SetLoadingBarVisible(_WeeklyLeaderboardListBox, _lbWeekly);

                    if (_WeeklyScores.Count == MAXSIZE - 2 &&
                        _WeeklyLeaderboardListBox.MyScore != null &&           //有我的分數（難有不存在的情況
                        _WeeklyLeaderboardListBox.State == LeaderboardListBoxState.Down)//在我的分數下面（難有不在的情況）
                    {
                        _WeeklyScores.Add(new LeaderboardItem());
                    }
                }
                else
                {
                    _WeeklyLeaderboardListBox.IsLoadVisible = false;
                }
                _IsSearchingWeekly = false;
                _SearchWeeklySuccess = e.Result.ReturnValue;
            }));
        }

        /// <summary>
        /// Same guards and paging as SearchGlobal, but it calls GetFriendsScores, which takes no
        /// time range. The friends leaderboard reports back through its own
        /// GetFriendsScoresCompleted event.
        /// </summary>
        private void SearchFriends()
        {
            if (_lbFriends == null) return;
            if (_IsSearchingFriends) return;
            if (!PagingHelper.CanNext(_lbFriends, MAXSIZE)) return;
            _FriendsLeaderboardListBox.IsLoadVisible = true;
            _IsSearchingFriends = true;
            if (_SearchFriendsSuccess)
                _lbFriends.GetFriendsScores(_lbFriends.Offset + PAGE_SIZE, Math.Min(MAXSIZE - _lbFriends.Offset - PAGE_SIZE, PAGE_SIZE));
            else
                _lbFriends.GetFriendsScores(_lbFriends.Offset, PAGE_SIZE);
        }

        /// <summary>
        /// Builds rows like the global handler, with two differences: a partly filled top row is
        /// added when a rank above 3 arrives, and the blank row has no count condition.
        /// </summary>
        private void _lbFriends_GetFriendsScoresCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (e.Result.ReturnValue)
                {
                    Leaderboard lb = sender as Leaderboard;
                    if (lb != null)
                    {
                        LeaderboardItem lbItem = new LeaderboardItem();
                        //Add score to item list
                        for (int i = 0; i < lb.Scores.Count; i++)
                        {
                            int rank = lb.Scores[i].Rank;
                            if (rank <= 3)
                            {
                                if (rank == 1)
                                {
                                    lbItem.FirstRank = lb.Scores[i];
                                    continue;
                                }
                                else if (rank == 2)
                                {
                                    lbItem.SecondRank = lb.Scores[i];
                                    continue;
                                }
                                else if (rank == 3)
                                    lbItem.ThirdRank = lb.Scores[i];
                            }
                            else
                            {
                                // A top row that holds rank 1 or 2 but no rank 3 was never
                                // appended, so it is added before a new row replaces it. Ranks 1,
                                // 2 and 5 give the top row and then a row for 5.
                                if ((lbItem.FirstRank != null || lbItem.SecondRank != null) && lbItem.ThirdRank == null)
                                    _FriendsScores.Add(lbItem);
                                lbItem = new LeaderboardItem();
                                lbItem.NormalRank = lb.Scores[i];
                            }
                            _FriendsScores.Add(lbItem);
                        }

                        //如果lb.Scores.Count有資料，但lbItem加入資料後會莫名地變成0，因此需要判斷並強制加入_FriendsScores中
                        if (lb.Scores.Count > 0 && _FriendsScores.Count == 0)
                            _FriendsScores.Add(lbItem);

                        if (_FriendsLeaderboardListBox.MyScore == null) _FriendsLeaderboardListBox.MyScore = lb.MyScore;
                    }

                    SetLoadingBarVisible(_FriendsLeaderboardListBox, _lbFriends);

                    // Unlike the other tabs there is no count check here. Each successful page
                    // ends with a blank row whenever the player's score is set and the list box is
                    // in the Down state.
                    if (_FriendsLeaderboardListBox.MyScore != null &&
                        _FriendsLeaderboardListBox.State == LeaderboardListBoxState.Down)
                    {
                        _FriendsScores.Add(new LeaderboardItem());
                    }
                }
                else
                {
                    _FriendsLeaderboardListBox.IsLoadVisible = false;
                }
                _IsSearchingFriends = false;
                _SearchFriendsSuccess = e.Result.ReturnValue;
            }));
        }

        /// <summary>
        /// Each tab's scroll-to-bottom event asks for its next page. The Search guards drop the
        /// call if a request is running or the cap is reached.
        /// </summary>
        private void _GlobalLeaderboardListBox_ScrollToBottom(object sender, EventArgs e)
        {
            SearchGlobal();
        }

        private void _DailyLeaderboardListBox_ScrollToBottom(object sender, EventArgs e)
        {
            SearchDaily();
        }

        private void _WeeklyLeaderboardListBox_ScrollToBottom(object sender, EventArgs e)
        {
            SearchWeekly();
        }

        private void _FriendsLeaderboardListBox_ScrollToBottom(object sender, EventArgs e)
        {
            SearchFriends();
        }

        /// <summary>
        /// Opens the search screen through NorroNexUIManager.
        /// </summary>
        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch();
        }

        /// <summary>
        /// Opens the status editor in UpdateStatusType.New mode.
        /// </summary>
        private void NewStatusButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.New);
        }

        /// <summary>
        /// The tapped element's DataContext is the row, and this handler reads its rank 1 slot.
        /// Empty slots and anonymous scores are ignored.
        /// </summary>
        private void First_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            LeaderboardItem lbItem = element.DataContext as LeaderboardItem;
            if (lbItem != null)
            {
                var score = lbItem.FirstRank;
                if (score != null && !score.IsAnonymous)
                {
                    // The player is stored in PlayerProfilePage's static _Player field before
                    // ShowPlayerProfile is called.
                    var player = new OnlinePlayer(score.PlayerID, score.Account, score.Title);
                    player.PhotoUrl = score.ImageUrl;
                    PlayerProfilePage._Player = player;
                    NorroNexUIManager.ShowPlayerProfile();
                }
            }
        }
        /// <summary>
        /// Same as First_Tap, but reads the row's rank 2 slot.
        /// </summary>
        private void Second_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            LeaderboardItem lbItem = element.DataContext as LeaderboardItem;
            if (lbItem != null)
            {
                var score = lbItem.SecondRank;
                if (score != null && !score.IsAnonymous)
                {
                    var player = new OnlinePlayer(score.PlayerID, score.Account, score.Title);
                    player.PhotoUrl = score.ImageUrl;
                    PlayerProfilePage._Player = player;
                    NorroNexUIManager.ShowPlayerProfile();
                }
            }
        }
        /// <summary>
        /// Same as First_Tap, but reads the row's rank 3 slot.
        /// </summary>
        private void Third_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            LeaderboardItem lbItem = element.DataContext as LeaderboardItem;
            if (lbItem != null)
            {
                var score = lbItem.ThirdRank;
                if (score != null && !score.IsAnonymous)
                {
                    var player = new OnlinePlayer(score.PlayerID, score.Account, score.Title);
                    player.PhotoUrl = score.ImageUrl;
                    PlayerProfilePage._Player = player;
                    NorroNexUIManager.ShowPlayerProfile();
                }
            }
        }

        /// <summary>
        /// Same as First_Tap, but reads the NormalRank slot used by rows for rank 4 and below.
        /// </summary>
        private void Item_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            LeaderboardItem lbItem = element.DataContext as LeaderboardItem;
            if (lbItem != null)
            {
                var score = lbItem.NormalRank;
                if (score != null && !score.IsAnonymous)
                {
                    var player = new OnlinePlayer(score.PlayerID, score.Account, score.Title);
                    player.PhotoUrl = score.ImageUrl;
                    PlayerProfilePage._Player = player;
                    NorroNexUIManager.ShowPlayerProfile();
                }
            }
        }

        /// <summary>
        /// Starts the navigated-to effect from PageNavigationEffect when the page loads, and
        /// Unloaded starts the matching navigated-from effect.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            ElviRix.Silverlight.Utility.PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            ElviRix.Silverlight.Utility.PageNavigationEffect.BeginNavigatedFromEffect(this);
        }
    }
}
