/*
 * Page that shows one game's profile, taken from the static Profile property. On Loaded it fills
 * in the known name and photo, subscribes to the profile's completion event and starts GetProfile;
 * the completion handler then fills in the details and hides the loading indicators on the UI
 * thread. Navigation overrides save the game's ID, name and photo URL to page State and rebuild
 * Profile from them when it is null. The orientation handler repositions the canvas children for
 * portrait or landscape.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ElviRix.Features;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;

namespace ElviRix.Silverlight
{
    public partial class GameProfilePage : PhoneApplicationPage
    {
        #region Properties

        /// <summary>
        /// Shared by every instance of the page; OnNavigatedTo rebuilds it from State only when it
        /// is null, so a value set before navigating here is kept.
        /// </summary>
        public static ElviRix.Features.MyGame Profile { get; set; }

        #endregion

        #region Constructor

        public GameProfilePage()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(GameProfilePage_Loaded);
            this.SupportedOrientations = NorroNexSLFormManager.SupportedOrientation;
            this.Orientation = NorroNexSLFormManager.Orientation;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Unsubscribes first so a result that arrives after leaving no longer reaches this page's
        /// handler. PhotoUrl is saved only when an image exists, which is why the restore checks
        /// for that key separately.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (Profile != null)
            {
                Profile.GameGetProfileCompleted -= new AsyncEventHandler(Profile_GameGetProfileCompleted);
                State["GameID"] = Profile.GameID;
                State["Name"] = Profile.Name;
                if (Profile.Image != null) State["PhotoUrl"] = Profile.Image.Url;
            }
            base.OnNavigatedFrom(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Restores only when a GameID was saved and no Profile is present; the values are cast
            // back to string as they were stored.
            if (State.ContainsKey("GameID") && Profile == null)
            {
                Profile = new MyGame((string)State["GameID"]);
                if (State.ContainsKey("Name")) Profile.Name = (string)State["Name"];
                if (State.ContainsKey("PhotoUrl")) Profile.Image = new XImage((string)State["PhotoUrl"]);
            }
            base.OnNavigatedTo(e);
        }

        #endregion

        #region Eventos

        private void GameProfilePage_Loaded(object sender, RoutedEventArgs e)
        {
            // A blank or null setting leaves the brush as declared; a non-blank setting is loaded
            // as a relative URI and fills the area.
            if (NorroNexSLFormManager.BackgroundImage != null && NorroNexSLFormManager.BackgroundImage.Trim() != "")
            {
                BitmapImage bi1 = new BitmapImage();
                bi1.UriSource = new Uri(NorroNexSLFormManager.BackgroundImage, UriKind.Relative);
                imgBrush.ImageSource = bi1;
                imgBrush.Stretch = Stretch.UniformToFill;
            }
            // Shows the image1/image2 pair and collapses the W variants; the orientation handler
            // puts each pair at the same spot.
            image1.Visibility = Visibility.Visible;
            image2.Visibility = Visibility.Visible;
            image1W.Visibility = Visibility.Collapsed;
            image2W.Visibility = Visibility.Collapsed;
            if (Profile != null)
            {
                textBlockName.Text = Profile.Name;
                if (Profile.Image != null)
                {
                    // Uri(string) parses the stored URL as an absolute URI.
                    imagePhoto.Source = new BitmapImage(new Uri(Profile.Image.Url));
                }
                // The handler is added on every Loaded, and Loaded can fire again when the page is
                // returned to, so any earlier subscription is removed first.
                Profile.GameGetProfileCompleted -= new AsyncEventHandler(Profile_GameGetProfileCompleted);
                Profile.GameGetProfileCompleted += new AsyncEventHandler(Profile_GameGetProfileCompleted);
                // Results arrive only through GameGetProfileCompleted; the fields stay as set
                // above until then.
                Profile.GetProfile();
            }
            // The title shows the current session's player name only when that session is valid
            // and has a profile.
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid && NorroNexGameManager.CurrentSession.Profile != null)
            {
                ApplicationTitle.Text = NorroNexGameManager.CurrentSession.Profile.Name;
            }
        }

        /// <summary>
        /// Control updates are queued on the page's Dispatcher, so they run on the UI thread
        /// whichever thread raises the event.
        /// </summary>
        private void Profile_GameGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            // On a false ReturnValue the detail fields keep their old text, but the loading
            // indicators are still hidden below.
            if (e.Result.ReturnValue)
            {
                MyGame g;
                // Only a MyGame sender is used; for any other sender the details are skipped.
                if ((g = sender as MyGame) != null)
                    base.Dispatcher.BeginInvoke(() =>
                    {
                        textBlockName.Text = g.Name;
                        if (Profile.Image != null)
                        {
                            imagePhoto.Source = new BitmapImage(new Uri(g.Image.Url));
                        }
                        // Converts escaped backslash-r-backslash-n text into real line breaks, so
                        // "a\r\nb" sent as literal characters shows as two lines; a null
                        // description becomes empty.
                        textBlockDescription.Text = g.Description == null ? "" : g.Description.Replace("\\r\\n", "\r\n");
                        textBlockURL.Text = g.Profile.URL;
                        // The download and online counts are shown as plain numbers.
                        textBlockDownload.Text = g.Profile.TotalNumber.ToString();
                        textBlockPlayers.Text = g.Profile.OnlineNumber.ToString();
                    });
            }
            // Runs after either outcome, so the spinner and loading text never stay up once a
            // result comes back.
            base.Dispatcher.BeginInvoke(() =>
                    {
                        textBlockLoading1.Visibility = Visibility.Collapsed;
                        ProgressLoading1.Visibility = Visibility.Collapsed;
                    });
        }

        private void textBlockURL_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Does nothing on blank text. Otherwise the trimmed text must parse as an absolute
            // URI, and any failure in parsing or launching is swallowed, so the tap just has no
            // effect.
            if (textBlockURL.Text != null && textBlockURL.Text.Trim() != "")
            {
                try
                {
                    WebBrowserTask webBrowserTask = new WebBrowserTask();
                    webBrowserTask.Uri = new Uri(textBlockURL.Text.Trim(), UriKind.Absolute);
                    webBrowserTask.Show();
                }
                catch (Exception) { }
            }
        }

        private void textBlockMarketplace_Click(object sender, RoutedEventArgs e)
        {
            // Each link in the chain is checked so a missing profile or a blank marketplace ID
            // leaves the tap inert; launch failures are ignored.
            if (Profile != null && Profile.Profile != null && Profile.Profile.MarketplaceId != null && Profile.Profile.MarketplaceId.Trim() != "")
            {
                try
                {
                    MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
                    marketplaceDetailTask.ContentIdentifier = Profile.Profile.MarketplaceId;
                    marketplaceDetailTask.Show();
                }
                catch (Exception) { }
            }
        }

        #endregion

        #region Acciones

        /// <summary>
        /// Chooses between two fixed layouts. Portrait uses a 280-high panel with the
        /// icon-and-count row at top 204; every image and its W variant get identical positions.
        /// </summary>
        private void PhoneApplicationPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            if (Orientation == PageOrientation.Portrait || Orientation == PageOrientation.PortraitDown || Orientation == PageOrientation.PortraitUp)
            {
                ContentPanel.Height = 280d;
                textBlockLoading1.SetValue(Canvas.LeftProperty, (double)180);
                textBlockLoading1.SetValue(Canvas.TopProperty, (double)70);
                ProgressLoading1.SetValue(Canvas.LeftProperty, (double)40);
                ProgressLoading1.SetValue(Canvas.TopProperty, (double)100);
                textBlockMarketplace.SetValue(Canvas.LeftProperty, (double)97);
                textBlockMarketplace.SetValue(Canvas.TopProperty, (double)127);
                image1.SetValue(Canvas.LeftProperty, (double)114);
                image1.SetValue(Canvas.TopProperty, (double)204);
                image1W.SetValue(Canvas.LeftProperty, (double)114);
                image1W.SetValue(Canvas.TopProperty, (double)204);
                textBlockDownload.SetValue(Canvas.LeftProperty, (double)176);
                textBlockDownload.SetValue(Canvas.TopProperty, (double)204);
                image2.SetValue(Canvas.LeftProperty, (double)311);
                image2.SetValue(Canvas.TopProperty, (double)204);
                image2W.SetValue(Canvas.LeftProperty, (double)311);
                image2W.SetValue(Canvas.TopProperty, (double)204);
                textBlockPlayers.SetValue(Canvas.LeftProperty, (double)367);
                textBlockPlayers.SetValue(Canvas.TopProperty, (double)204);
            }
            else
            {
                // Landscape orientations use a 200-high panel with the row raised to top 120 and
                // shifted right, for example image1 moving from left 114 to 365.
                ContentPanel.Height = 200d;
                textBlockLoading1.SetValue(Canvas.LeftProperty, (double)355);
                textBlockLoading1.SetValue(Canvas.TopProperty, (double)50);
                ProgressLoading1.SetValue(Canvas.LeftProperty, (double)215);
                ProgressLoading1.SetValue(Canvas.TopProperty, (double)80);
                textBlockMarketplace.SetValue(Canvas.LeftProperty, (double)110);
                textBlockMarketplace.SetValue(Canvas.TopProperty, (double)105);
                image1.SetValue(Canvas.LeftProperty, (double)365);
                image1.SetValue(Canvas.TopProperty, (double)120);
                image1W.SetValue(Canvas.LeftProperty, (double)365);
                image1W.SetValue(Canvas.TopProperty, (double)120);
                textBlockDownload.SetValue(Canvas.LeftProperty, (double)418);
                textBlockDownload.SetValue(Canvas.TopProperty, (double)120);
                image2.SetValue(Canvas.LeftProperty, (double)532);
                image2.SetValue(Canvas.TopProperty, (double)120);
                image2W.SetValue(Canvas.LeftProperty, (double)532);
                image2W.SetValue(Canvas.TopProperty, (double)120);
                textBlockPlayers.SetValue(Canvas.LeftProperty, (double)592);
                textBlockPlayers.SetValue(Canvas.TopProperty, (double)120);
            }
        }

        #endregion
    }
}
