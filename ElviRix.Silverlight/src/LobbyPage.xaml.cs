/*
 * Shows a pivot lobby for the current game session and fills it from the session and the signed-in
 * player. When the page loads it sets the background and title, requests the profile or
 * leaderboard identity if missing, builds the lobby menu and fills the player center. Each
 * asynchronous player request ends in a completion handler that detaches itself and updates
 * controls through Dispatcher.BeginInvoke. Taps navigate to other pages; some first hand data over
 * through static fields on the target page. The pivot index is saved in page State across
 * navigation, and orientation changes move controls to fixed portrait or landscape coordinates.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using ElviRix.Features;
using ElviRix.Silverlight.MyResources;
using System.Collections.ObjectModel;
using ElviRix.Utility;

namespace ElviRix.Silverlight
{
    public partial class LobbyPage : PhoneApplicationPage
    {
        protected const int ElementsNumber = 4;
        /// <summary>
        /// Both collections are created before DataContext is set to the page, so XAML bindings to
        /// Items and FriendsItems find live collections from the start. Their setters are private,
        /// so later code clears and refills the same instances and bound lists see every change.
        /// </summary>
        public LobbyPage()
        {
            InitializeComponent();
            this.Items = new ObservableCollection<ItemViewModel>();
            this.FriendsItems = new ObservableCollection<Player>();
            // Setting DataContext to the page itself makes bindings in the page's XAML resolve
            // against this class's public properties, such as Items and FriendsItems.
            this.DataContext = this;

            this.Loaded += new RoutedEventHandler(Lobby_Loaded);

            // Supported orientations and the starting orientation come from NorroNexSLFormManager
            // rather than from the page markup, so they follow whatever that manager holds when
            // the page is constructed.
            this.SupportedOrientations = NorroNexSLFormManager.SupportedOrientation;
            this.Orientation = NorroNexSLFormManager.Orientation;
        }

        /// <summary>
        /// Stores the selected pivot index in the page's State dictionary before leaving, so
        /// OnNavigatedTo can reopen the same tab when the user comes back.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            this.State["Index"] = this.pivot.SelectedIndex;
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The key is present only after an earlier OnNavigatedFrom on this page instance's
            // state, so a first visit keeps the pivot's default tab.
            if (this.State.ContainsKey("Index"))
            {
                // The value was stored as a boxed int by OnNavigatedFrom, so the cast back to int
                // matches what was saved.
                this.pivot.SelectedIndex = (int)this.State["Index"];
            }

            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Runs the page's setup once it is in the visual tree. Without a valid session only the
        /// background and version text are set, and because InitLobby and InitMyCenter never run,
        /// the loading indicators on the tabs stay visible.
        /// </summary>
        void Lobby_Loaded(object sender, RoutedEventArgs e)
        {
            // A null or whitespace-only background path leaves the brush as declared in markup;
            // otherwise the path is loaded as a relative URI and scaled to fill the page.
            if (NorroNexSLFormManager.BackgroundImage != null && NorroNexSLFormManager.BackgroundImage.Trim() != "")
            {
                BitmapImage bi1 = new BitmapImage(new System.Uri(NorroNexSLFormManager.BackgroundImage, UriKind.Relative));
                this.imgBrush.ImageSource = bi1;
                this.imgBrush.Stretch = Stretch.UniformToFill;
            }

            // Everything session-related is skipped unless the session exists and reports IsValid;
            // InitMyCenter later reads CurrentSession without its own null check and relies on
            // this test.
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid)
            {
                if (NorroNexGameManager.CurrentSession.Profile != null)
                {
                    this.pivot.Title = NorroNexGameManager.CurrentSession.Profile.Name;
                }
                else
                {
                    // The handler is attached before GetProfile is called, so the completion event
                    // cannot fire before anyone listens; the handler sets the pivot title when the
                    // profile arrives.
                    NorroNexGameManager.CurrentSession.GameGetProfileCompleted += new AsyncEventHandler(CurrentSession_GameGetProfileCompleted);
                    NorroNexGameManager.CurrentSession.GetProfile();
                }

                // The leaderboard identity is requested only while no leaderboard profiles are
                // loaded. Its result is not awaited here; a tap on the leaderboards entry reads
                // LeaderboardProfiles.Count at tap time.
                if (NorroNexGameManager.CurrentSession.LeaderboardProfiles.Count <= 0)
                {
                    NorroNexGameManager.CurrentSession.GetLeaderboardIdentity();
                }

                // The lobby list is built first, then the player center, and each hides its own
                // loading indicators once its setup has been queued.
                this.InitLobby();
                this.InitMyCenter();
            }

            // The version text is set whether or not a session exists.
            this.textBlockVersion.Text = NorroNexVersion.GetVersion();
        }

        /// <summary>
        /// Runs when the session's profile request finishes. Removing a new delegate for the same
        /// method detaches the earlier subscription, so this handler reacts once per request. On
        /// failure the pivot title keeps its current value.
        /// </summary>
        void CurrentSession_GameGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            NorroNexGameManager.CurrentSession.GameGetProfileCompleted -= new AsyncEventHandler(CurrentSession_GameGetProfileCompleted);
            if (e.Result.ReturnValue)
            {
                // The title is set through the dispatcher because completion events are not
                // assumed to run on the UI thread.
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.pivot.Title = NorroNexGameManager.CurrentSession.Profile.Name;
                });
            }
        }

        public ObservableCollection<ItemViewModel> Items { get; private set; }

        public ObservableCollection<Player> FriendsItems { get; private set; }

        #region NorroNex
        /// <summary>
        /// Shows the version text on the first tab and hides it on the second and third. Any other
        /// index leaves its visibility as it was.
        /// </summary>
        private void pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (this.pivot.SelectedIndex)
            {
                case 0:
                    this.textBlockVersion.Visibility = Visibility.Visible;
                    break;
                case 1:
                    this.textBlockVersion.Visibility = Visibility.Collapsed;
                    break;
                case 2:
                    this.textBlockVersion.Visibility = Visibility.Collapsed;
                    // Friends load every time the friends tab is selected, and only for a
                    // signed-in, non-anonymous player. Without a session or with an anonymous
                    // player no request goes out, and the list stays as it was.
                    if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.CurrentPlayer != null && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                    {
                        // The completion handler is attached before the request starts, and it
                        // detaches itself when the friends request finishes.
                        MyPlayer player = NorroNexGameManager.CurrentSession.CurrentPlayer;
                        player.GetMyFriendsCompleted += new AsyncEventHandler(player_GetMyFriendsCompleted);
                        player.GetMyFriends();
                    }
                    break;
            }
        }

        
        /// <summary>
        /// Rebuilds the lobby menu from scratch: the list is cleared first, so calling this again
        /// never duplicates entries. LineOne holds the localized caption that
        /// TextBlock_MouseLeftButtonUp compares against to choose a page, so the caption doubles as
        /// the key for each entry. LineThree is a component image path, and LineTwo is left empty.
        /// </summary>
        private void InitLobby()
        {
            this.Items.Clear();
            this.Items.Add(new ItemViewModel()
            {
                LineOne = AppResources.LobbyLeaderboards,
                LineTwo = "",
                LineThree = "/ElviRix.Silverlight;component/Images/Leaderboard_50.png"
            });
            this.Items.Add(new ItemViewModel()
            {
                LineOne = AppResources.LobbyAchievements,
                LineTwo = "", 
                LineThree = "/ElviRix.Silverlight;component/Images/Cup_50.png"
            });
            this.Items.Add(new ItemViewModel()
            {
                LineOne = AppResources.LobbyOnlinePlayers,
                LineTwo = "",
                LineThree = "/ElviRix.Silverlight;component/Images/OnlinePlayer_50.png"
            });
            this.Items.Add(new ItemViewModel()
            {
                LineOne = AppResources.LobbyAnnouncements,
                LineTwo = "", 
                LineThree = "/ElviRix.Silverlight;component/Images/Announcement_50.png"
            });
            this.Items.Add(new ItemViewModel()
            {
                LineOne = AppResources.LobbyElviRixGames,
                LineTwo = "",
                LineThree = "/ElviRix.Silverlight;component/Images/Elvirix_50.png"
            });

            // BeginInvoke defers hiding the first tab's loading indicator until the current UI
            // work finishes, so the indicator goes away after the five entries have been added.
            this.Dispatcher.BeginInvoke(
                () =>
                {
                    this.textBlockLoading1.Visibility = Visibility.Collapsed;
                    this.ProgressLoading1.Visibility = Visibility.Collapsed; 
                }
            );
        }

        /// <summary>
        /// Picks a destination by comparing the tapped TextBlock's text with the same resource
        /// strings used for the lobby entries, so a caption that matches none of them does nothing.
        /// </summary>
        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock t = sender as TextBlock;
            if (t != null)
            {
                if (t.Text == AppResources.LobbyLeaderboards)
                {
                    if (NorroNexGameManager.CurrentSession != null)
                    {
                        // With more than one leaderboard profile the user picks one on a selection
                        // page. With exactly one, it is handed over directly. With zero, which is
                        // possible while GetLeaderboardIdentity is still pending, the tap does
                        // nothing. For example, a count of 3 opens the selection page, and a count
                        // of 1 opens LeaderboardPage with profile [0].
                        if (NorroNexGameManager.CurrentSession.LeaderboardProfiles.Count > 1)
                        {
                            this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LeaderboardSelectionPage.xaml", UriKind.Relative));
                        }
                        else if (NorroNexGameManager.CurrentSession.LeaderboardProfiles.Count == 1)
                        {
                            // The static field is assigned before Navigate so that LeaderboardPage
                            // can read the chosen profile when it opens.
                            Forms.LeaderboardPage._Profile = NorroNexGameManager.CurrentSession.LeaderboardProfiles[0];
                            this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LeaderboardPage.xaml", UriKind.Relative));
                        }
                    }
                }
                else if (t.Text == AppResources.LobbyAchievements)
                {
                    this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/AchievementPage.xaml", UriKind.Relative));
                }
                else if (t.Text == AppResources.LobbyOnlinePlayers)
                {
                    this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/OnlinePlayerPage.xaml", UriKind.Relative));
                }
                else if (t.Text == AppResources.LobbyAnnouncements)
                {
                    this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/AnnouncementsPage.xaml", UriKind.Relative));
                }
                else if (t.Text == AppResources.LobbyElviRixGames)
                {
                    // The same FeaturedGamePage serves two lists; the type query value chooses
                    // which one, featured here and recent from textBlock6_MouseLeftButtonUp.
                    this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/FeaturedGamePage.xaml?type=featured", UriKind.Relative));
                }
            }
        }
        #endregion

        #region My Center
        /// <summary>
        /// Fills the player center. For a signed-in, non-anonymous player it shows the three
        /// section labels, the URL and all twelve images, shows the name and profile, and starts
        /// the scores, achievements and games requests, whose handlers fill the images later.
        /// Otherwise it shows a placeholder photo and sign-in prompts and collapses those controls.
        /// Either way the loading indicators for the second and third tabs are hidden at the end.
        /// </summary>
        private void InitMyCenter()
        {
            if (NorroNexGameManager.CurrentSession.CurrentPlayer != null && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                this.textBlockMyScore.Visibility = Visibility.Visible;
                this.textBlockMyGames.Visibility = Visibility.Visible;
                this.textBlockMyAchievements.Visibility = Visibility.Visible;
                this.textBlockURL.Visibility = Visibility.Visible;

                this.imageMyAchievements1.Visibility = Visibility.Visible;
                this.imageMyAchievements2.Visibility = Visibility.Visible;
                this.imageMyAchievements3.Visibility = Visibility.Visible;
                this.imageMyAchievements4.Visibility = Visibility.Visible;

                this.imageMyGames1.Visibility = Visibility.Visible;
                this.imageMyGames2.Visibility = Visibility.Visible;
                this.imageMyGames3.Visibility = Visibility.Visible;
                this.imageMyGames4.Visibility = Visibility.Visible;

                this.imageMyScore1.Visibility = Visibility.Visible;
                this.imageMyScore2.Visibility = Visibility.Visible;
                this.imageMyScore3.Visibility = Visibility.Visible;
                this.imageMyScore4.Visibility = Visibility.Visible;

                MyPlayer player = NorroNexGameManager.CurrentSession.CurrentPlayer;

                // CurrentPlayer is a MyPlayer, and the code uses it as a Player to reach Title,
                // Profile and the request methods.
                this.textBlockName.Text = (player as Player).Title;

                // A profile that is already loaded is shown at once; otherwise UpdatePlayerProfile
                // runs later from player_PlayerGetProfileCompleted.
                if ((player as Player).Profile != null)
                {
                    this.UpdatePlayerProfile(player);
                }
                else
                {
                    (player as Player).PlayerGetProfileCompleted += new AsyncEventHandler(player_PlayerGetProfileCompleted);
                    (player as Player).GetProfile();
                }

                (player as Player).GetMyScoresCompleted += new AsyncEventHandler(player_GetMyScoresCompleted);
                (player as Player).GetMyScores();

                (player as Player).GetMyAchievementsCompleted += new AsyncEventHandler(player_GetMyAchievementsCompleted);
                (player as Player).GetMyAchievements();

                (player as Player).GetMyGamesCompleted += new AsyncEventHandler(player_GetMyGamesCompleted);
                (player as Player).GetMyGames();
            }
            else
            {
                // The placeholder photo is a relative component URI, unlike the player photos,
                // which are built from absolute URLs.
                this.imagePhoto.Source = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/UnkownUser_90.png", UriKind.Relative));
                this.textBlockName.Text = Strings.StartupLogin;
                this.textBlockDescription.Text = Strings.LobbyLogon;

                this.textBlockMyScore.Visibility = Visibility.Collapsed;
                this.textBlockMyGames.Visibility = Visibility.Collapsed;
                this.textBlockMyAchievements.Visibility = Visibility.Collapsed;
                this.textBlockURL.Visibility = Visibility.Collapsed;

                this.imageMyAchievements1.Visibility = Visibility.Collapsed;
                this.imageMyAchievements2.Visibility = Visibility.Collapsed;
                this.imageMyAchievements3.Visibility = Visibility.Collapsed;
                this.imageMyAchievements4.Visibility = Visibility.Collapsed;

                this.imageMyGames1.Visibility = Visibility.Collapsed;
                this.imageMyGames2.Visibility = Visibility.Collapsed;
                this.imageMyGames3.Visibility = Visibility.Collapsed;
                this.imageMyGames4.Visibility = Visibility.Collapsed;

                this.imageMyScore1.Visibility = Visibility.Collapsed;
                this.imageMyScore2.Visibility = Visibility.Collapsed;
                this.imageMyScore3.Visibility = Visibility.Collapsed;
                this.imageMyScore4.Visibility = Visibility.Collapsed;
            }

            // These indicators are hidden as soon as the requests have been started, not when
            // their results arrive, so the images can stay empty for a while after the indicators
            // disappear.
            this.Dispatcher.BeginInvoke(
                () =>
                {
                    this.textBlockLoading2.Visibility = Visibility.Collapsed;
                    this.ProgressLoading2.Visibility = Visibility.Collapsed;

                    this.textBlockLoading3.Visibility = Visibility.Collapsed;
                    this.ProgressLoading3.Visibility = Visibility.Collapsed; 
                }
            );
        }

        /// <summary>
        /// Runs when the games request finishes. It detaches itself, and on success places up to
        /// four game images in order. For example, six games fill imageMyGames1 to 4 from items 0
        /// to 3, and items 4 and 5 fall to the default branch. With fewer than four games, the
        /// remaining images keep their current source.
        /// </summary>
        void player_GetMyGamesCompleted(object sender, AsyncEventArgs e)
        {
            (sender as MyPlayer).GetMyGamesCompleted -= new AsyncEventHandler(player_GetMyGamesCompleted);

            if (e.Result.ReturnValue)
            {
                // If the sender is not a Player, nothing is drawn, even on success.
                Player player = sender as Player;
                if (player != null)
                {
                    this.Dispatcher.BeginInvoke(
                        () =>
                        {
                            int i = 0;
                            foreach (var item in player.MyGames)
                            {
                                switch (i)
                                {
                                    case 0:
                                        // new Uri with a single string argument expects an
                                        // absolute address, so each Image.Url is used as a full
                                        // URL.
                                        this.imageMyGames1.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    case 1:
                                        this.imageMyGames2.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    case 2:
                                        this.imageMyGames3.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    case 3:
                                        this.imageMyGames4.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    default:
                                        break;
                                }

                                i++;
                            }
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Runs when the achievements request finishes and works like player_GetMyGamesCompleted.
        /// It takes up to the first four entries of RencentAchievements in enumeration order, and
        /// extra entries are skipped by the default branch.
        /// </summary>
        void player_GetMyAchievementsCompleted(object sender, AsyncEventArgs e)
        {
            (sender as MyPlayer).GetMyAchievementsCompleted -= new AsyncEventHandler(player_GetMyAchievementsCompleted);

            if (e.Result.ReturnValue)
            {
                Player player = sender as Player;
                if (player != null)
                {
                    this.Dispatcher.BeginInvoke(
                        () =>
                        {
                            int i = 0;
                            foreach (var item in player.RencentAchievements)
                            {
                                switch (i)
                                {
                                    case 0:
                                        this.imageMyAchievements1.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    case 1:
                                        this.imageMyAchievements2.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    case 2:
                                        this.imageMyAchievements3.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    case 3:
                                        this.imageMyAchievements4.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    default:
                                        break;
                                }
                                i++;
                            }
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Runs when the scores request finishes and works the same way: the first four entries of
        /// MyScores map to imageMyScore1 to 4, and a failed result leaves the images unchanged.
        /// </summary>
        void player_GetMyScoresCompleted(object sender, AsyncEventArgs e)
        {
            (sender as MyPlayer).GetMyScoresCompleted -= new AsyncEventHandler(player_GetMyScoresCompleted);

            if (e.Result.ReturnValue)
            {
                Player player = sender as Player;
                if (player != null)
                {
                    this.Dispatcher.BeginInvoke(
                        () =>
                        {
                            int i = 0;
                            foreach (var item in player.MyScores)
                            {
                                switch (i)
                                {
                                    case 0:
                                        this.imageMyScore1.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    case 1:
                                        this.imageMyScore2.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    case 2:
                                        this.imageMyScore3.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    case 3:
                                        this.imageMyScore4.Source = new BitmapImage(new Uri(item.Image.Url));
                                        break;
                                    default:
                                        break;
                                }
                                i++;
                            }
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Like the other completion handlers, this one detaches itself. A failed result leaves the
        /// profile fields unchanged.
        /// </summary>
        void player_PlayerGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            (sender as MyPlayer).PlayerGetProfileCompleted -= new AsyncEventHandler(player_PlayerGetProfileCompleted);
            if (e.Result.ReturnValue)
            {
                // UpdatePlayerProfile does its own dispatching, so this handler can call it
                // straight from the completion event.
                MyPlayer player = sender as MyPlayer;
                if (player != null)
                {
                    this.UpdatePlayerProfile(player);
                }
            }
        }

        /// <summary>
        /// Writes the motto, home page and photo to the player center through the dispatcher. It is
        /// called both from InitMyCenter on the UI thread and from a completion handler that may
        /// not be on it. A null Photo keeps the current image, while the motto and home page are
        /// always overwritten from Profile.
        /// </summary>
        private void UpdatePlayerProfile(MyPlayer player)
        {
            this.Dispatcher.BeginInvoke(
                () =>
                {
                    this.textBlockDescription.Text = player.Profile.Motto;
                    this.textBlockURL.Text = player.Profile.HomePage;
                    if (player.Photo != null)
                        this.imagePhoto.Source = new BitmapImage(new Uri(player.Photo.Url));
                }
            );
        }

        private void textBlock4_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This page is addressed at the component root, unlike the other destinations, which
            // live under Forms.
            this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/MyScoresPage.xaml", UriKind.Relative));
        }
        private void textBlock5_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the same achievement page as the lobby's achievements entry.
            this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/AchievementPage.xaml", UriKind.Relative));
        }
        private void textBlock6_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens FeaturedGamePage with type=recent, while the lobby's games entry opens it with
            // type=featured.
            this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/FeaturedGamePage.xaml?type=recent", UriKind.Relative));
        }

        /// <summary>
        /// Uses the player name as a shortcut to sign in or to the player center.
        /// </summary>
        private void textBlockName_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid)
            {
                // Tapping the name routes anonymous players, or no player, to sign in and signed-in
                // players to their player center. Nothing happens without a valid session.
                if (NorroNexGameManager.CurrentSession.CurrentPlayer == null || NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                {
                    this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LoginAndRegisterPage.xaml", UriKind.Relative));
                }
                else
                {

                    this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/PlayerCenterPage.xaml", UriKind.Relative));
                }
            }
        }
        #endregion

        #region Friends
        /// <summary>
        /// Runs when the friends request finishes and detaches itself. On success it replaces the
        /// contents of FriendsItems on the UI thread, clearing first so repeated visits to the
        /// friends tab do not pile up entries. The friends tab's loading indicator is hidden
        /// whether the request succeeded or not.
        /// </summary>
        private void player_GetMyFriendsCompleted(object sender, AsyncEventArgs e)
        {
            (sender as MyPlayer).GetMyFriendsCompleted -= new AsyncEventHandler(player_GetMyFriendsCompleted);
            if (e.Result.ReturnValue)
            {
                this.Dispatcher.BeginInvoke(
                    () =>
                    {
                        // The sender is read inside the dispatched lambda; its MyFirends list is
                        // copied item by item into the bound collection.
                        MyPlayer player = sender as MyPlayer;

                        this.FriendsItems.Clear();
                        foreach (var item in player.MyFirends)
                        {
                            this.FriendsItems.Add(item);
                        }
                    }
                );
            }

            // This runs outside the success test, so a failed request also removes the indicator
            // and leaves the previous friends list in place.
            this.Dispatcher.BeginInvoke(
                () =>
                {
                    this.textBlockLoading3.Visibility = Visibility.Collapsed;
                    this.ProgressLoading3.Visibility = Visibility.Collapsed;
                }
            );
        }

        /// <summary>
        /// Opens the profile of the friend whose grid was tapped. The player comes from the grid's
        /// Tag, and a tap on anything without a Player there does nothing.
        /// </summary>
        private void FriendsGrid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid != null)
            {
                Player player = grid.Tag as Player;
                if (player != null)
                {
                    // The static field is set before Navigate so that PlayerProfilePage can pick
                    // up the chosen player when it loads.
                    Forms.PlayerProfilePage._Player = player;
                    this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/PlayerProfilePage.xaml",UriKind.Relative));
                }
            }
        }
        #endregion

        /// <summary>
        /// Moves controls to fixed positions for the new orientation. Any of the three portrait
        /// values selects the 480-wide layout, and every other orientation selects the 720-wide
        /// one.
        /// </summary>
        private void PhoneApplicationPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            if (this.Orientation == PageOrientation.Portrait ||
                this.Orientation == PageOrientation.PortraitDown ||
                this.Orientation == PageOrientation.PortraitUp
                )
            {
                // In portrait the player center is a single column. Score, achievement and game
                // rows sit at tops 190, 360 and 500, and each row's four images start at left 20
                // and step by 80, giving 20, 100, 180 and 260.
                this.FriendsListBox.Width = 480;
                this.listBoxLobby.Width = 480;
                this.textBlockLoading1.SetValue(Canvas.LeftProperty, 180d);
                this.textBlockLoading1.SetValue(Canvas.TopProperty, 70d);
                this.ProgressLoading1.SetValue(Canvas.LeftProperty, 40d);
                this.ProgressLoading1.SetValue(Canvas.TopProperty, 100d);
                this.textBlockLoading2.SetValue(Canvas.LeftProperty, 180d);
                this.textBlockLoading2.SetValue(Canvas.TopProperty, 70d);
                this.ProgressLoading2.SetValue(Canvas.LeftProperty, 40d);
                this.ProgressLoading2.SetValue(Canvas.TopProperty, 100d);
                // The third loading pair is placed with Margin rather than Canvas.Left and
                // Canvas.Top, so its position comes from margins, not canvas coordinates.
                this.textBlockLoading3.Margin = new Thickness(180d, 70, 0, 0);
                this.ProgressLoading3.Margin = new Thickness(40d, 100, 0, 0);
                this.textBlockURL.SetValue(Canvas.LeftProperty, 110d);
                this.textBlockURL.SetValue(Canvas.TopProperty, 104d);
                this.textBlockMyScore.SetValue(Canvas.LeftProperty, 10d);
                this.textBlockMyScore.SetValue(Canvas.TopProperty, 142d);
                this.textBlockMyAchievements.SetValue(Canvas.LeftProperty, 10d);
                this.textBlockMyAchievements.SetValue(Canvas.TopProperty, 298d);
                this.textBlockMyGames.SetValue(Canvas.LeftProperty, 10d);
                this.textBlockMyGames.SetValue(Canvas.TopProperty, 457d);
                this.imageMyAchievements1.SetValue(Canvas.LeftProperty, 20d);
                this.imageMyAchievements1.SetValue(Canvas.TopProperty, 360d);
                this.imageMyAchievements2.SetValue(Canvas.LeftProperty, 100d);
                this.imageMyAchievements2.SetValue(Canvas.TopProperty, 360d);
                this.imageMyAchievements3.SetValue(Canvas.LeftProperty, 180d);
                this.imageMyAchievements3.SetValue(Canvas.TopProperty, 360d);
                this.imageMyAchievements4.SetValue(Canvas.LeftProperty, 260d);
                this.imageMyAchievements4.SetValue(Canvas.TopProperty, 360d);
                this.imageMyScore1.SetValue(Canvas.LeftProperty, 20d);
                this.imageMyScore1.SetValue(Canvas.TopProperty, 190d);
                this.imageMyScore2.SetValue(Canvas.LeftProperty, 100d);
                this.imageMyScore2.SetValue(Canvas.TopProperty, 190d);
                this.imageMyScore3.SetValue(Canvas.LeftProperty, 180d);
                this.imageMyScore3.SetValue(Canvas.TopProperty, 190d);
                this.imageMyScore4.SetValue(Canvas.LeftProperty, 260d);
                this.imageMyScore4.SetValue(Canvas.TopProperty, 190d);
                this.imageMyGames1.SetValue(Canvas.LeftProperty, 20d);
                this.imageMyGames1.SetValue(Canvas.TopProperty, 500d);
                this.imageMyGames2.SetValue(Canvas.LeftProperty, 100d);
                this.imageMyGames2.SetValue(Canvas.TopProperty, 500d);
                this.imageMyGames3.SetValue(Canvas.LeftProperty, 180d);
                this.imageMyGames3.SetValue(Canvas.TopProperty, 500d);
                this.imageMyGames4.SetValue(Canvas.LeftProperty, 260d);
                this.imageMyGames4.SetValue(Canvas.TopProperty, 500d);
            }
            else
            {
                // In landscape the lists widen to 720, and the sections move into two columns.
                // Achievement images step by 70 from left 10, game images by 70 from 330 on the
                // same top of 203, and score images by 70 from 384 in a top row at 63. For
                // example, imageMyScore4 lands at 384 + 3 × 70 = 594.
                this.FriendsListBox.Width = 720;
                this.listBoxLobby.Width = 720;
                this.textBlockLoading1.SetValue(Canvas.LeftProperty, 355d);
                this.textBlockLoading1.SetValue(Canvas.TopProperty, 50d);
                this.ProgressLoading1.SetValue(Canvas.LeftProperty, 215d);
                this.ProgressLoading1.SetValue(Canvas.TopProperty, 80d);
                this.textBlockLoading2.SetValue(Canvas.LeftProperty, 355d);
                this.textBlockLoading2.SetValue(Canvas.TopProperty, 50d);
                this.ProgressLoading2.SetValue(Canvas.LeftProperty, 215d);
                this.ProgressLoading2.SetValue(Canvas.TopProperty, 80d);
                // These margins mirror the landscape canvas positions used for the first two
                // loading pairs: 355 and 50 for the text, 215 and 80 for the progress bar.
                this.textBlockLoading3.Margin = new Thickness(355d, 50, 0, 0);
                this.ProgressLoading3.Margin = new Thickness(215d, 80, 0, 0);
                this.textBlockURL.SetValue(Canvas.LeftProperty, 110d);
                this.textBlockURL.SetValue(Canvas.TopProperty, 1116d);
                this.textBlockMyScore.SetValue(Canvas.LeftProperty, 382d);
                this.textBlockMyScore.SetValue(Canvas.TopProperty, 14d);
                this.textBlockMyAchievements.SetValue(Canvas.LeftProperty, 19d);
                this.textBlockMyAchievements.SetValue(Canvas.TopProperty, 142d);
                this.textBlockMyGames.SetValue(Canvas.LeftProperty, 326d);
                this.textBlockMyGames.SetValue(Canvas.TopProperty, 142d);
                this.imageMyAchievements1.SetValue(Canvas.LeftProperty, 10d);
                this.imageMyAchievements1.SetValue(Canvas.TopProperty, 203d);
                this.imageMyAchievements2.SetValue(Canvas.LeftProperty, 80d);
                this.imageMyAchievements2.SetValue(Canvas.TopProperty, 203d);
                this.imageMyAchievements3.SetValue(Canvas.LeftProperty, 150d);
                this.imageMyAchievements3.SetValue(Canvas.TopProperty, 203d);
                this.imageMyAchievements4.SetValue(Canvas.LeftProperty, 220d);
                this.imageMyAchievements4.SetValue(Canvas.TopProperty, 203d);
                this.imageMyScore1.SetValue(Canvas.LeftProperty, 384d);
                this.imageMyScore1.SetValue(Canvas.TopProperty, 63d);
                this.imageMyScore2.SetValue(Canvas.LeftProperty, 454d);
                this.imageMyScore2.SetValue(Canvas.TopProperty, 63d);
                this.imageMyScore3.SetValue(Canvas.LeftProperty, 524d);
                this.imageMyScore3.SetValue(Canvas.TopProperty, 63d);
                this.imageMyScore4.SetValue(Canvas.LeftProperty, 594d);
                this.imageMyScore4.SetValue(Canvas.TopProperty, 63d);
                this.imageMyGames1.SetValue(Canvas.LeftProperty, 330d);
                this.imageMyGames1.SetValue(Canvas.TopProperty, 203d);
                this.imageMyGames2.SetValue(Canvas.LeftProperty, 400d);
                this.imageMyGames2.SetValue(Canvas.TopProperty, 203d);
                this.imageMyGames3.SetValue(Canvas.LeftProperty, 470d);
                this.imageMyGames3.SetValue(Canvas.TopProperty, 203d);
                this.imageMyGames4.SetValue(Canvas.LeftProperty, 540d);
                this.imageMyGames4.SetValue(Canvas.TopProperty, 203d);
            }
        }

    }
}
