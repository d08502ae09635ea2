/*
 * Start menu page. On load it lays out the controls for the current orientation, builds the menu
 * list from the static button flags and shows the current player's photo and logon text. It does
 * the photo update again when the session finishes creating. Taps on a menu row are routed by the
 * row's Tag. Some rows raise static events the host subscribes to, some navigate to other pages
 * and the rate row opens the marketplace review task. Tapping the logon text goes to the login
 * page for anonymous players or the player center otherwise. Because the flags are static and read
 * only at Loaded, they must be set before the page loads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ElviRix.Silverlight.MyResources;

using System.IO.IsolatedStorage;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using ElviRix.Features;
using System.Windows.Input;
using ElviRix.Silverlight.Controls;

namespace ElviRix.Silverlight
{
    public partial class StartupPage : PhoneApplicationPage
    {
        public StartupPage()
        {
            WrapPanel panel = new WrapPanel();
            InitializeComponent();

            
            // Building the menu and touching the session wait until the page is loaded.
            this.Loaded += new RoutedEventHandler(StartupPage_Loaded);
            // Orientation settings come from NorroNexSLFormManager, so every form shares one
            // orientation policy.
            SupportedOrientations = NorroNexSLFormManager.SupportedOrientation;
            Orientation = NorroNexSLFormManager.Orientation;

            // Items is the source for the menu list; ShowButtons refills it on each load.
            Items = new ObservableCollection<ItemViewModel>();
            
            DataContext = this;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// A collection for ItemViewModel objects.
        /// </summary>
        public ObservableCollection<ItemViewModel> Items { get; private set; }

        
        // About Button
        private static bool m_AboutButton = true;
        /// <summary>
        /// Each of these static flags is shared by every StartupPage instance. It is read only when
        /// ShowButtons runs on Loaded, so a change shows up the next time a page loads, not on the
        /// page already displayed.
        /// </summary>
        public static bool AboutButton {
            get {
                return m_AboutButton;
            }
            set {
                m_AboutButton = value;
            }
        }

        private static bool m_RateButton = true;
        public static bool RateButton
        {
            get
            {
                return m_RateButton;
            }
            set
            {
                m_RateButton = value;
            }
        }

        private static bool m_ContinueButton = true;
        public static bool ContinueButton {
            get {
                return m_ContinueButton;
            }
            set {
                m_ContinueButton = value;
            }
        }

        private static bool m_NewgameButton = true;
        public static bool NewgameButton
        {
            get
            {
                return m_NewgameButton;
            }
            set
            {
                m_NewgameButton = value;
            }
        }

        private static bool m_HelpButton = true;
        public static bool HelpButton {
            get {
                return m_HelpButton;
            }
            set {
                m_HelpButton = value;
            }
        }

        /// <summary>
        /// Options and achievements start hidden while the other optional rows start shown. With
        /// the defaults the menu has 7 rows: new game, continue, game center, leaderboards, help,
        /// rate and about.
        /// </summary>
        private static bool m_OptionsButton = false;
        public static bool OptionsButton
        {
            get {
                return m_OptionsButton;
            }
            set {
                m_OptionsButton = value;
            }
        }

        private static bool m_LeaderboardButton = true;
        public static bool LeaderboardButton {
            get {
                return m_LeaderboardButton;
            }
            set {
                m_LeaderboardButton = value;
            }
        }

        private static bool m_achievementsButton = false;
        public static bool AchievementsButton
        {
            get
            {
                return m_achievementsButton;
            }
            set {
                m_achievementsButton = value;
            }
        }        

        /// <summary>
        /// The order of the Add calls fixes the order of the rows. The game center row has no flag
        /// and is always added.
        /// </summary>
        private void ShowButtons()
        {
            // Clearing first keeps a reloaded page from showing each row twice.
            Items.Clear();
            if (NewgameButton)
                Items.Add(new ItemViewModel() { LineOne = AppResources.StartupNewGame, LineTwo = "/ElviRix.Silverlight;component/Images/Playing_40.png", Tag = "NEW GAME" });

            if (ContinueButton)
                Items.Add(new ItemViewModel() { LineOne = AppResources.StartupContinue, LineTwo = "/ElviRix.Silverlight;component/Images/Continue_50.png", Tag = "CONTINUE" });

            Items.Add(new ItemViewModel() { LineOne = AppResources.StartupGameCenter, LineTwo = "/ElviRix.Silverlight;component/Images/Elvirix_50.png", Tag = "GAME CENTER" });

            if( LeaderboardButton )
                Items.Add(new ItemViewModel() { LineOne = AppResources.StartupLeaderboards, LineTwo = "/ElviRix.Silverlight;component/Images/Leaderboard_50.png", Tag="LEADERBOARDS" });

            if( AchievementsButton )
                Items.Add(new ItemViewModel() { LineOne = AppResources.StartupAchievements, LineTwo = "/ElviRix.Silverlight;component/Images/Cup_50.png", Tag="ACHIEVEMENTS" });

            if (HelpButton)
                Items.Add(new ItemViewModel() { LineOne = AppResources.StartupHelp, LineTwo = "/ElviRix.Silverlight;component/Images/Help_50.png", Tag="HELP" });

            if (RateButton)
                Items.Add(new ItemViewModel() { LineOne = AppResources.StartupRate, LineTwo = "/ElviRix.Silverlight;component/Images/Vote_50.png", Tag="RATE" });

            if( AboutButton )
                Items.Add(new ItemViewModel() { LineOne =AppResources.StartupAbout, LineTwo = "/ElviRix.Silverlight;component/Images/About_50.png", Tag="ABOUT" });

            if (OptionsButton)
                Items.Add(new ItemViewModel() { LineOne=AppResources.StartupOptions, LineTwo = "/ElviRix.Silverlight;component/Images/Options_50.png", Tag="OPTIONS" });
        }



        /// <summary>
        /// A static shortcut to NorroNexGameManager.CurrentSession.
        /// </summary>
        public static GameSession CurrentSession
        {
            get {
                return NorroNexGameManager.CurrentSession;
            }
        }

        private void StartupPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (NorroNexSLFormManager.BackgroundImage != null && NorroNexSLFormManager.BackgroundImage.Trim() != "")
            {
                BitmapImage bi = new BitmapImage(new Uri(NorroNexSLFormManager.BackgroundImage, UriKind.Relative));
                imgBrush.ImageSource = bi;
            }

            // Layout is applied here as well as on orientation change, so the first display
            // matches the orientation set in the constructor.
            SetOrientation();

            ShowButtons();

            if(NorroNexGameManager.CurrentSession != null )
            {
                // When the session finishes creating, the photo and logon text are refreshed
                // through CurrentSession_CreateSessionCompleted.
                NorroNexGameManager.CurrentSession.CreateSessionCompleted += 
                    new AsyncEventHandler(CurrentSession_CreateSessionCompleted);

                // If a player already exists, the photo is shown now instead of waiting for
                // session creation.
                if( NorroNexGameManager.CurrentSession.CurrentPlayer != null )
                {
                    UpdatePlayerPhoto(NorroNexGameManager.CurrentSession);
                }
            }

            
        }

        void CurrentSession_CreateSessionCompleted(object sender, AsyncEventArgs e)
        {
            // A failed session creation leaves the photo and logon text as they were.
            if (e.Result.ReturnValue)
            {
                GameSession session = sender as GameSession;

                UpdatePlayerPhoto(session);
            }
        }


        /// <summary>
        /// The session argument is not read; the lambda reads NorroNexGameManager.CurrentSession
        /// instead.
        /// </summary>
        public void UpdatePlayerPhoto(GameSession session)
        {
            // Session completion may run off the UI thread, so the image and text controls are
            // changed only through the dispatcher.
            Dispatcher.BeginInvoke(
                    new Action(
                    () =>
                    {
                        // An anonymous player gets the unknown-user image and the login prompt.
                        // Tapping the text then leads to the login and register page.
                        if (NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                        {

                            BitmapImage bi = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/UnkownUser_90.png", UriKind.Relative));
                            imagePhoto.Source = bi;
                            imagePhoto.Visibility = Visibility.Visible;

                            textBlockLogon.Text = MyResources.Strings.StartupLogin;
                        }
                        else
                        {
                            // A missing Photo or a blank URL falls back to the default user image.
                            // Any other URL is passed to Uri without a UriKind, so it is read as
                            // an absolute address.
                            string url = NorroNexGameManager.CurrentSession.CurrentPlayer.Photo == null ? null : NorroNexGameManager.CurrentSession.CurrentPlayer.Photo.Url;

                            if (url == null || url.Trim() == "")
                            {
                                BitmapImage bi = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/DefaultUser_90.png", UriKind.Relative));
                                imagePhoto.Source = bi;
                            }
                            else
                            {
                                imagePhoto.Source = new BitmapImage(new Uri(url));
                            }

                            textBlockLogon.Text = NorroNexGameManager.CurrentSession.CurrentPlayer.Title;
                        }
                        
                    })
                );
        }


        // Button click events
        public static event EventHandler NewGameButtonClick;
        /// <summary>
        /// These static events, together with NewGameButtonClick above, let the host react to menu
        /// rows. They are raised with the page as sender, and if nothing is subscribed the tap has
        /// no effect.
        /// </summary>
        public static event EventHandler ContinueButtonClick;
        public static event EventHandler HelpButtonClick;
        public static event EventHandler AboutButtonClick;
        public static event EventHandler OptionsButtonClick;




        /// <summary>
        /// Release restores the 34 size that the press raised to 36. Navigation happens only for a
        /// valid session: anonymous players go to login and register, and signed-in players go to
        /// the player center.
        /// </summary>
        private void textBlockLogon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            if (NorroNexGameManager.CurrentSession != null && 
                NorroNexGameManager.CurrentSession.IsValid)
            {
                textBlockLogon.FontSize = 34;

                if (NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                {
                     NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LoginAndRegisterPage.xaml", UriKind.RelativeOrAbsolute));
                }
                else
                {
                    NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/PlayerCenterPage.xaml", UriKind.RelativeOrAbsolute));
                }
            }
        }

        private void textBlockLogon_MouseLeave(object sender, MouseEventArgs e)
        {
            textBlockLogon.FontSize = 34;
        }

        /// <summary>
        /// Enlarging the text on press gives tap feedback; release or leaving the text sets it back
        /// to 34.
        /// </summary>
        private void textBlockLogon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            textBlockLogon.FontSize = 36;

        }

        /// <summary>
        /// Menu row text grows from 35 to 37 while pressed, and leaving or releasing sets it back
        /// to 35.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock txtb = sender as TextBlock;

            if (txtb != null)
                txtb.FontSize = 37;
        }

        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock txtb = sender as TextBlock;

            if( txtb != null )
                txtb.FontSize = 35;
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock txtb = sender as TextBlock;

            if (txtb != null)
                txtb.FontSize = 35;
        }

        /// <summary>
        /// The selected index is used as an index into Items, so the list must show Items in the
        /// same order. The range check skips the -1 that means no selection.
        /// </summary>
        private void ListBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ListBox.SelectedIndex >= 0 && ListBox.SelectedIndex < Items.Count)
            {
                ItemViewModel view = Items[ListBox.SelectedIndex];

                switch (view.Tag.ToString())
                {
                    case "NEW GAME":
                        if (NewGameButtonClick != null)
                        {
                            NewGameButtonClick(this, EventArgs.Empty);
                        }
                        break;

                    case "CONTINUE":
                        if (ContinueButtonClick != null)
                        {
                            ContinueButtonClick(this, EventArgs.Empty);
                        }
                        break;

                    case "GAME CENTER":
                        NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/LobbyPage.xaml", UriKind.RelativeOrAbsolute));
                        break;

                    case "LEADERBOARDS":
                        if(NorroNexGameManager.CurrentSession != null && 
                            NorroNexGameManager.CurrentSession.IsValid)
                        {
                            // With more than one leaderboard profile the user picks one first.
                            // With exactly one, that profile goes into LeaderboardPage._Profile
                            // before navigating, so that page knows which one to show. With none,
                            // nothing happens.
                            if( NorroNexGameManager.CurrentSession.LeaderboardProfiles.Count > 1 )
                            {
                                NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LeaderboardSelectionPage.xaml", UriKind.RelativeOrAbsolute));
                            }
                            else if (NorroNexGameManager.CurrentSession.LeaderboardProfiles.Count == 1)
                            {
                                Forms.LeaderboardPage._Profile = NorroNexGameManager.CurrentSession.LeaderboardProfiles[0];
                                NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LeaderboardPage.xaml", UriKind.RelativeOrAbsolute));
                            }
                        }
                        
                        break;

                    case "ACHIEVEMENTS":
                        NorroNexSLFormManager.ShowAchievements(this);
                        break;

                    case "HELP":
                        if (HelpButtonClick != null)
                        {
                            HelpButtonClick(this, EventArgs.Empty);

                        }
                        break;

                    case "RATE":
                        // Any exception from opening the review task is swallowed, so the tap
                        // simply has no effect.
                        try
                        {
                            global::Microsoft.Phone.Tasks.MarketplaceReviewTask marketplaceReviewTask = new Microsoft.Phone.Tasks.MarketplaceReviewTask();


                            marketplaceReviewTask.Show();
                        }
                        catch (Exception) { }
                        break;

                    case "ABOUT":
                        if (AboutButtonClick != null)
                        {
                            AboutButtonClick(this, EventArgs.Empty);
                        }
                        break;

                    case "OPTIONS":
                        if (OptionsButtonClick != null)
                        {
                            OptionsButtonClick(this, EventArgs.Empty);
                        }
                        break;
                }
            }
        }

        private void PhoneApplicationPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            SetOrientation();
        }

        /// <summary>
        /// Every position here is a fixed pixel value for a 480-wide portrait or 800-wide landscape
        /// screen. For example, in portrait the photo sits at top 155, the logon text at 211 and
        /// the list starts at 270, below both.
        /// </summary>
        void SetOrientation()
        {
            // Portrait orientation required
            if (Orientation == PageOrientation.Portrait || Orientation == PageOrientation.PortraitUp || Orientation == PageOrientation.PortraitDown)
            {
                rectangle1.Margin = new Thickness(0, 200, 0, 0);
                rectangle1.Height = 600;
                rectangle1.Width = 480;
                

                border1.Margin = new Thickness(15, 150, 0, 0);
                imagePhoto.Margin = new Thickness(20, 155, 0, 0);
                textBlockLogon.Margin = new Thickness(135, 211, 0, 0);
                // The right margin of -12 lets the list reach slightly past the right edge of its
                // container.
                ListBox.Margin = new Thickness(0, 270, -12, 0);

                
            }
            // Landscape orientation required
            else
            {
                rectangle1.Margin = new Thickness(0, 110, 0, 0);
                rectangle1.Height = 370;
                rectangle1.Width = 800;

                border1.Margin = new Thickness(20, 60, 0, 0);
                imagePhoto.Margin = new Thickness(25, 65, 0, 0);
                textBlockLogon.Margin = new Thickness(150, 120, 0, 0);


                ListBox.Margin = new Thickness(0, 180, -12, 0);
               
            }
        }
    }
}
