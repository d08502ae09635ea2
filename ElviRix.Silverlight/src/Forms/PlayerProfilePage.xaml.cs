/*
 * Shows another player's profile, with follow/unfollow and message buttons. The player comes from
 * the static _Player field, which must be set before the page is constructed because the
 * constructor binds the layout to it. If the field is null on arrival, OnNavigatedTo rebuilds the
 * player from page State, which OnNavigatedFrom fills with the player's ID, account, title and
 * photo. A new navigation, or a back navigation after the signed-in player changed, starts an
 * asynchronous profile request. Its completion handler marshals to the UI thread and fills level,
 * badge, medals, recent games and buttons. Follow and unfollow go through the signed-in player,
 * and their completion handlers detach themselves, show a toast and redraw the title and buttons.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using ElviRix.Features;
using ElviRix.Silverlight;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.LanguageResources;
using ElviRix.Silverlight.Utility;


namespace ElviRix.Silverlight.Forms
{
    public partial class PlayerProfilePage : PhoneApplicationPage
    {
        /// <summary>
        /// Static, so it is shared by every instance of the page. Other pages are handed their
        /// players the same way, for example PlayerMedalsPage._Player in MedalsPanel_Tap.
        /// </summary>
        internal static Player _Player = null;

        /// <summary>
        /// RecentGamesListBox binds to this one instance; UpdateDetail clears and refills it rather
        /// than replacing it, so the binding stays attached.
        /// </summary>
        ObservableCollection<MyGame> _RecentGames = new ObservableCollection<MyGame>();

        public PlayerProfilePage()
        {
            InitializeComponent();

            // Binds to whatever _Player holds at construction time.
            LayoutRoot.DataContext = _Player;

            RecentGamesListBox.ItemsSource = _RecentGames;
        }

        /// <summary>
        /// ID of the signed-in player when the last profile request was made. Back navigation
        /// compares it with the current signed-in player to decide whether to reload, because
        /// UpdateButton depends on who is signed in.
        /// </summary>
        string _LastPlayerId = string.Empty;
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // A null static player means nothing was handed in, so it is rebuilt from the values
            // Deactivated saved in page State.
            if (_Player == null)
            {
                Activated();
            }

            // Still null when Activated found no valid session, in which case the name is left
            // empty.
            if (_Player != null)
            {
                name.Text = _Player.Title;

                UpdatePlayerTitle();
            }

            // A new navigation always fetches the profile. A back navigation fetches it only when
            // a different player has signed in meanwhile, for instance after the logon page that
            // the buttons can open. Other navigation modes fetch nothing.
            if (e.NavigationMode == NavigationMode.New)
            {
                GetProfile();
            }
            else if (e.NavigationMode == NavigationMode.Back)
            {
                if (NorroNexGameManager.CurrentSession.CurrentPlayer != null
                    && _LastPlayerId != NorroNexGameManager.CurrentSession.CurrentPlayer.ID)
                {
                    // The progress indicator shows busy and both buttons are disabled until the
                    // new profile arrives; UpdateButton then sets them again.
                    ProgressIndicator.IsIndeterminate = true;
                    AddOrRmeovFriendButton.IsEnabled = false;
                    SendMessageButton.IsEnabled = false;

                    GetProfile();
                }
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            Deactivated();
        }

        private void GetProfile()
        {
            // A request is made only with a valid session and a signed-in player; otherwise the
            // page keeps whatever it shows.
            if (NorroNexGuide.CheckSession()
                 && NorroNexGameManager.CurrentSession.CurrentPlayer != null)
            {
                _LastPlayerId = NorroNexGameManager.CurrentSession.CurrentPlayer.ID;

                // Subscribed per request and removed in the completion handler, so repeated
                // requests do not stack handlers.
                _Player.PlayerGetProfileCompleted += new AsyncEventHandler(_Player_PlayerGetProfileCompleted);
                _Player.GetProfile();
            }
        }

        void _Player_PlayerGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            // Detaches first. UI changes go through the Dispatcher so that they run on the UI
            // thread, whichever thread raised the event. On a false ReturnValue the page is left
            // unchanged.
            _Player.PlayerGetProfileCompleted -= new AsyncEventHandler(_Player_PlayerGetProfileCompleted);

            if (e.Result.ReturnValue)
            {
                this.Dispatcher.BeginInvoke(() =>
                    {
                        ProgressIndicator.IsIndeterminate = false;

                        UpdateDetail();
                    });
            }
        }

        /// <summary>
        /// Must run on the UI thread. It fills the page from the fetched profile in a fixed order:
        /// level, badge, title, buttons, medals, then games.
        /// </summary>
        private void UpdateDetail()
        {
            // update level, UpgradeRate & avatar
            if (_Player.Level != null)
            {
                // The progress value is UpgradeRate times 100, so 0.35 shows as 35.
                PlayerLevel.Text = string.Format("L. {0}", _Player.Level.Value);
                UpgradeRate.Value = _Player.Level.UpgradeRate * 100;
                // PhotoUrl must be an absolute URI for this constructor, and the avatar is set
                // only when a level is present.
                avatar.Source = new BitmapImage(new Uri(_Player.PhotoUrl, System.UriKind.Absolute));
            }

            // update BadgeIcon
            if (_Player.Badges != null
                && _Player.Badges.Count > 0)
            {
                // Only the first badge is shown; a null or empty list leaves the icon as it was.
                _BadgeIcon.Visibility = Visibility.Visible;
                _BadgeIcon.Source = new BitmapImage(new Uri(_Player.Badges[0].ImageUrl, UriKind.Absolute));
            }

            // update name & following icon
            UpdatePlayerTitle();

            // Runs after UpdatePlayerTitle so that the button labels match the follow state that
            // was just drawn.
            UpdateButton();

            // update medals
            MedalsPanel.Children.Clear();
            var medals = MedalFilter.FilterByHighLevelInGroup(_Player.Medals);
            for (int i = 0; i < medals.Count; i++)
            {
                var medal = medals[i];

                Image image = new Image();

                image.Height = 64;
                image.Width = 64;
                image.Margin = new Thickness(7, 0, 4, 0);
                image.Stretch = System.Windows.Media.Stretch.UniformToFill;
                // A medal with a null or non-absolute URL still gets an empty 64×64 slot, and its
                // Tag is still set.
                if (medal.ImageUrl != null && Uri.IsWellFormedUriString(medal.ImageUrl, UriKind.Absolute))
                {
                    image.Source = new BitmapImage(new Uri(medal.ImageUrl, UriKind.Absolute));
                }
                image.Tag = medal;

                MedalsPanel.Children.Add(image);

                // Caps the panel at six images: with 10 medals, i runs from 0 to 5 and the loop
                // breaks after adding the sixth.
                if (i >= 5) break;
            }

            // update recent games
            _RecentGames.Clear();
            // Each game is added one by one, so the ListBox updates through the collection's
            // change notifications.
            for (int i = 0; i < _Player.MyGames.Count; i++)
            {
                _RecentGames.Add(_Player.MyGames[i]);
            }
        }

        /// <summary>
        /// Limits the name's width using its measured ActualWidth. With any follow state, a name
        /// wider than 356 is clipped to a 356-wide scroll viewer; with none, a name wider than 432
        /// is clipped to 388. In both cases the hint is shown. Example: a 400-pixel name is clipped
        /// to 356 under FollowState.Friends, but under FollowState.None it fits and the viewer
        /// width goes back to NaN (auto).
        /// </summary>
        private void UpdatePlayerTitle()
        {
            if (_Player.FollowState != FollowState.None)
            {
                if (name.ActualWidth > 356)
                {
                    _CompleteNameHint.Visibility = Visibility.Visible;

                    _NameScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    _NameScrollViewer.Width = 356;
                }
                else
                {
                    _CompleteNameHint.Visibility = Visibility.Collapsed;

                    _NameScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    _NameScrollViewer.Width = Double.NaN;
                }
            }
            else
            {
                if (name.ActualWidth > 432)
                {
                    _CompleteNameHint.Visibility = Visibility.Visible;

                    _NameScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    _NameScrollViewer.Width = 388;
                }
                else
                {
                    _CompleteNameHint.Visibility = Visibility.Collapsed;

                    _NameScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    _NameScrollViewer.Width = Double.NaN;
                }
            }

            // Update follow Icon
            if (_Player.FollowState == FollowState.Friends)
            {
                // Friends, FollowPlayer and FollowMe each load their own icon from the app's
                // resources; None hides the icon.
                FriendIcon.Source = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/PlayerProfile/FriendIcon.png", UriKind.Relative));
                FriendIcon.Visibility = Visibility.Visible;
            }
            else if (_Player.FollowState == FollowState.FollowPlayer)
            {
                FriendIcon.Source = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/PlayerProfile/FollowingIcon.png", UriKind.Relative));
                FriendIcon.Visibility = Visibility.Visible;
            }
            else if (_Player.FollowState == FollowState.FollowMe)
            {
                FriendIcon.Source = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/PlayerProfile/FollowerIcon.png", UriKind.Relative));
                FriendIcon.Visibility = Visibility.Visible;
            }
            else
            {
                FriendIcon.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Signed in and viewing someone else: messaging is enabled and the label reads Unfollow
        /// for Friends or FollowPlayer, Follow otherwise. Viewing one's own profile disables both
        /// buttons. Not signed in: both stay enabled, and their click handlers then show the
        /// sign-in prompt.
        /// </summary>
        private void UpdateButton()
        {
            if (NorroNexGuide.CheckLogin())
            {
                if (NorroNexGameManager.CurrentSession.CurrentPlayer.ID != _Player.ID)
                {
                    SendMessageButton.IsEnabled = true;

                    if (_Player.FollowState == FollowState.Friends)
                    {
                        AddOrRmeovFriendButton.Content = AppResources.PlayerProfilePage_AddOrRmeovFriendButtonContent_Unfollow;
                    }
                    else if (_Player.FollowState == FollowState.FollowPlayer)
                    {
                        AddOrRmeovFriendButton.Content = AppResources.PlayerProfilePage_AddOrRmeovFriendButtonContent_Unfollow;
                    }
                    else if (_Player.FollowState == FollowState.FollowMe)
                    {
                        AddOrRmeovFriendButton.Content = AppResources.PlayerProfilePage_AddOrRmeovFriendButtonContent_Follow;
                    }
                    else
                    {
                        AddOrRmeovFriendButton.Content = AppResources.PlayerProfilePage_AddOrRmeovFriendButtonContent_Follow;
                    }

                    AddOrRmeovFriendButton.IsEnabled = true;
                }
                else
                {
                    AddOrRmeovFriendButton.Content = AppResources.PlayerProfilePage_AddOrRmeovFriendButtonContent_Follow;
                    SendMessageButton.IsEnabled = false;
                    AddOrRmeovFriendButton.IsEnabled = false;
                }
            }
            else
            {
                AddOrRmeovFriendButton.IsEnabled = true;
                SendMessageButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Taps whose source element has no MyGame as its DataContext are ignored.
        /// </summary>
        private void StackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement item = e.OriginalSource as FrameworkElement;

            // open game profile page
            var game = item.DataContext as MyGame;
            if (game == null) return;

            NorroNexUIManager.ShowGameProfile(game.Profile);
        }

        private void SendMessageButton_Click(object sender, RoutedEventArgs e)
        {
            // Needs a valid session with a non-anonymous signed-in player; otherwise the user is
            // asked whether to open the logon page.
            if (NorroNexGameManager.CurrentSession != null
                && NorroNexGameManager.CurrentSession.IsValid
                && NorroNexGameManager.CurrentSession.CurrentPlayer != null
                && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                if (_Player != null)
                {
                    // The recipient is handed over through a static field before navigating, the
                    // same way this page gets its own player.
                    SendMessagePage._SendToPlayer = _Player;
                    NorroNexUIManager.ShowSendMessage();
                }
            }
            else
            {
                var result = MessageBox.Show(AppResources.SignInMission, "", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    NorroNexUIManager.ShowLogon();
                }
            }
        }

        private void AddOrRmeovFriendButton_Click(object sender, RoutedEventArgs e)
        {
            if (NorroNexGameManager.CurrentSession != null
                && NorroNexGameManager.CurrentSession.IsValid
                && NorroNexGameManager.CurrentSession.CurrentPlayer != null
                && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                // Matches UpdateButton's label. Friends or FollowPlayer means this player is
                // already followed, so the user must confirm before unfollowing; any other state
                // follows at once.
                if (_Player.FollowState == FollowState.Friends
                    || _Player.FollowState == FollowState.FollowPlayer)
                {
                    var result = MessageBox.Show(AppResources.PlayerProfilePage_UnfollowWarningContent, AppResources.PlayerProfilePage_UnfollowWarningTitle, MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK)
                    {
                        DeleteFriend();
                    }
                }
                else
                {
                    AddFriend();
                }
            }
            else
            {
                var result = MessageBox.Show(AppResources.SignInMission, "", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    NorroNexUIManager.ShowLogon();
                }
            }
        }

        private void AddFriend()
        {
            if (_Player == null) return;

            // Repeats the session checks and refuses to follow oneself. The button stays disabled
            // until the completion handler re-enables it, which blocks a second tap while the
            // request is pending.
            if (NorroNexGameManager.CurrentSession != null
                && NorroNexGameManager.CurrentSession.CurrentPlayer != null
                && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous
                && NorroNexGameManager.CurrentSession.CurrentPlayer.ID != _Player.ID)
            {
                AddOrRmeovFriendButton.IsEnabled = false;

                var player = NorroNexGameManager.CurrentSession.CurrentPlayer;

                player.AddFollowCompleted += new AsyncEventHandler(player_AddFollowCompleted);
                player.AddFollow(_Player);
            }
        }

        /// <summary>
        /// Detaches itself, then reports through a toast on the UI thread. On success, the player
        /// in Result.Tag has its friend cache refreshed before the title and buttons are redrawn.
        /// The label is then forced to Unfollow after UpdateButton, whatever state that call read.
        /// The button is re-enabled after either outcome.
        /// </summary>
        void player_AddFollowCompleted(object sender, AsyncEventArgs e)
        {
            var player = sender as MyPlayer;
            if (player != null)
            {
                player.AddFollowCompleted -= new AsyncEventHandler(player_AddFollowCompleted);

                this.Dispatcher.BeginInvoke(() =>
                {
                    if (e.Result.ReturnValue)
                    {
                        var toast = new ToastPrompt() { Message = AppResources.PlayerProfilePage_FollowSucceedText};
                        toast.Show();

                        var followed = e.Result.Tag as Player;
                        if (followed != null)
                        {
                            NorroNexCache.RefreshFriendCache(followed);
                        }

                        UpdatePlayerTitle();

                        UpdateButton();

                        AddOrRmeovFriendButton.Content = AppResources.PlayerProfilePage_AddOrRmeovFriendButtonContent_Unfollow;
                    }
                    else
                    {
                        var toast = new ToastPrompt() { Message = AppResources.PlayerProfilePage_FollowFailedText };
                        toast.Show();
                    }

                    AddOrRmeovFriendButton.IsEnabled = true;
                });
            }
        }

        /// <summary>
        /// Same guards as AddFriend, reached only after the user confirms in
        /// AddOrRmeovFriendButton_Click.
        /// </summary>
        private void DeleteFriend()
        {
            if (_Player == null) return;

            if (NorroNexGameManager.CurrentSession != null
                && NorroNexGameManager.CurrentSession.CurrentPlayer != null
                && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous 
                && NorroNexGameManager.CurrentSession.CurrentPlayer.ID != _Player.ID)
            {
                this.AddOrRmeovFriendButton.IsEnabled = false;

                var player = NorroNexGameManager.CurrentSession.CurrentPlayer;

                player.RemoveFollowCompleted += new AsyncEventHandler(player_RemoveFollowCompleted);
                player.RemoveFollow(_Player);
            }
        }

        /// <summary>
        /// Same flow as the follow handler, ending with the Follow label and the button re-enabled
        /// after either outcome.
        /// </summary>
        void player_RemoveFollowCompleted(object sender, AsyncEventArgs e)
        {
            var player = sender as MyPlayer;
            if (player != null)
            {
                player.RemoveFollowCompleted -= new AsyncEventHandler(player_RemoveFollowCompleted);

                this.Dispatcher.BeginInvoke(() =>
                {
                    if (e.Result.ReturnValue)
                    {
                        var toast = new ToastPrompt() { Message = AppResources.PlayerProfilePage_UnfollowSucceedText};
                        toast.Show();

                        var followed = e.Result.Tag as Player;
                        if (followed != null)
                        {
                            NorroNexCache.RefreshFriendCache(followed);
                        }

                        UpdatePlayerTitle();

                        UpdateButton();

                        AddOrRmeovFriendButton.Content = AppResources.PlayerProfilePage_AddOrRmeovFriendButtonContent_Follow;
                    }
                    else
                    {
                        var toast = new ToastPrompt() { Message = AppResources.PlayerProfilePage_UnfollowFailedText };
                        toast.Show();
                    }

                    AddOrRmeovFriendButton.IsEnabled = true;
                });
            }
        }

        private void MedalsPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The medals page receives the player through its static field before navigation.
            PlayerMedalsPage._Player = _Player;
            NorroNexUIManager.ShowPlayerMedals();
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
            // Starts the page's entrance effect once loaded.
            PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedFromEffect(this);
        }

        /// <summary>
        /// Saves what Activated needs to rebuild the player; with no valid session nothing is
        /// saved.
        /// </summary>
        private void Deactivated()
        {
            if (NorroNexGuide.CheckSession())
            {
                State["PlayerId"] = _Player.ID;
                State["PlayerAccount"] = _Player.AccountName;
                State["PlayerTitle"] = _Player.Title;
                State["PlayerPhoto"] = _Player.PhotoUrl;
            }
        }

        /// <summary>
        /// A missing key keeps its empty-string default, while a present non-string value becomes
        /// null through "as". With no valid session _Player stays null.
        /// </summary>
        private void Activated()
        {
            if (NorroNexGuide.CheckSession())
            {
                string id = string.Empty;
                string account = string.Empty;
                string title = string.Empty;
                string photo = string.Empty;
                if (State.ContainsKey("PlayerId"))
                {
                    id = State["PlayerId"] as string;
                }
                if (State.ContainsKey("PlayerAccount"))
                {
                    account = State["PlayerAccount"] as string;
                }
                if (State.ContainsKey("PlayerTitle"))
                {
                    title = State["PlayerTitle"] as string;
                }
                if (State.ContainsKey("PlayerPhoto"))
                {
                    photo = State["PlayerPhoto"] as string;
                }

                _Player = new OnlinePlayer(id, account, title);
            }
        }
    }
}
