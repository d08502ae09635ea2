/*
 * Shows the signed-in player's own scores. When the page loads it applies the shared background
 * image, puts the session profile name in the title and asks the current player for its scores
 * without waiting. The completion handler detaches itself. On success it moves to the UI thread,
 * rebuilds the bound Items list from player.MyScores and hides the loading indicator. A separate
 * handler moves the loading controls and resizes the list when the orientation changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ElviRix.Silverlight.MyResources;

using System.IO.IsolatedStorage;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using ElviRix.Features;

namespace ElviRix.Silverlight
{
    public partial class MyScoresPage : PhoneApplicationPage
    {
        // Constructor
        public MyScoresPage()
        {
            InitializeComponent();

            // Session checks and the score request wait for Loaded rather than running in the
            // constructor.
            this.Loaded += new RoutedEventHandler(MyScores_Loaded);

            // Created once here; each refresh clears and refills this same instance, so the bound
            // list follows through the collection's own change notifications.
            Items = new ObservableCollection<ItemViewModel>();

            // Bind the page's controls to this page
            DataContext = this;

            // Both orientation values come from NorroNexSLFormManager, so this page follows the
            // same orientation policy as the other forms.
            SupportedOrientations = NorroNexSLFormManager.SupportedOrientation;
            Orientation = NorroNexSLFormManager.Orientation;
        }

        /// <summary>
        /// A collection for ItemViewModel objects.
        /// </summary>
        public ObservableCollection<ItemViewModel> Items { get; private set; }

        private void MyScores_Loaded(object sender, RoutedEventArgs e)
        {
            // A null or whitespace path leaves the brush as the XAML defines it.
            if (NorroNexSLFormManager.BackgroundImage != null && NorroNexSLFormManager.BackgroundImage.Trim() != "")
            {
                BitmapImage bi = new BitmapImage(new Uri(NorroNexSLFormManager.BackgroundImage, UriKind.Relative));
                imgBrush.ImageSource = bi;
                imgBrush.Stretch = Stretch.Fill;
            }

            // If any of these checks fails, no request is made and the loading indicator stays
            // visible.
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid && NorroNexGameManager.CurrentSession.CurrentPlayer != null)
            {
                if (NorroNexGameManager.CurrentSession.Profile != null)
                {
                    ApplicationTitle.Text = NorroNexGameManager.CurrentSession.Profile.Name;
                }

                var player = NorroNexGameManager.CurrentSession.CurrentPlayer;

                // The handler is attached just before the call so the result reaches this page;
                // the handler removes itself once it runs.
                player.GetMyScoresCompleted += new AsyncEventHandler(player_GetMyScoresCompleted);

                player.GetMyScores();
            }
        }

        void player_GetMyScoresCompleted(object sender, AsyncEventArgs e)
        {
            MyPlayer player1 = sender as MyPlayer;

            // Removing with a new delegate works because delegates compare equal by target and
            // method, so later requests on the same player no longer call back here.
            player1.GetMyScoresCompleted -= new AsyncEventHandler(player_GetMyScoresCompleted);

            // On a false result nothing is updated and the loading indicator stays on screen.
            if (e.Result.ReturnValue)
            {
                var player = sender as Player;

                if (player != null)
                {
                    // The completion may arrive off the UI thread, so the bound collection and the
                    // controls are only touched inside BeginInvoke.
                    Dispatcher.BeginInvoke(
                    () =>
                    {
                        // Clearing first means a repeated load replaces the list instead of
                        // appending to it.
                        Items.Clear();
                        foreach (Score score in player.MyScores)
                        {
                            // Each score becomes one row: game name, leaderboard name, then the
                            // score image URL.
                            Items.Add(new ItemViewModel() { LineOne = score.GameName, LineTwo = score.LeaderboardName, LineThree= score.Image.Url });
                        }

                        ProgressLoading1.Visibility = System.Windows.Visibility.Collapsed;
                        textBlockLoading1.Visibility = System.Windows.Visibility.Collapsed;

                    });
                }
            }
        }

        
        // When page orientation changes
        private void PhoneApplicationPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Portrait orientation required
            if (Orientation == PageOrientation.Portrait || Orientation == PageOrientation.PortraitUp || Orientation == PageOrientation.PortraitDown)
            {
                textBlockLoading1.Margin = new Thickness(180, 70, 0, 0);
                ProgressLoading1.Margin = new Thickness(40, 100, 0, 0);

                // 480 in portrait and 800 in landscape make the list span the full width of the
                // screen in each orientation.
                ListBox.Width = 480;
            }
            // Landscape orientation required
            else
            {
                textBlockLoading1.Margin = new Thickness(355, 50, 0, 0);
                ProgressLoading1.Margin = new Thickness(215, 80, 0, 0);

                ListBox.Width = 800;
            }
        }
    }
}
