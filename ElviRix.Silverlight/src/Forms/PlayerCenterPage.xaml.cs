/*
 * Shows the current session's player profile (title, name and photo) and lets the player log off,
 * switch account, or pick and upload a new photo. The page has two modes, chosen by whether
 * SelectBitmap holds bytes. With no bytes it shows the Switch and Logoff buttons and an orange
 * border. With bytes it shows Submit and Cancel, a gray border and an upload tip. An upload runs
 * buttonSubmit_Click, then UploadPhoto, then player_UploadPhotoCompleted, then UpdatePlayerProfile
 * and a session Query, and ends in session_QuerySessionCompleted, which clears the bytes and
 * rebuilds the page. UI changes made in completion handlers go through Dispatcher.BeginInvoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ElviRix.Features;
using System.IO;
using Microsoft.Phone.Tasks;
using ElviRix.Service;


namespace ElviRix.Silverlight.Forms
{
    public partial class PlayerCenterPage : PhoneApplicationPage
    {
        /// <summary>
        /// Raw bytes of the photo picked in task_Completed, kept between navigations. Null means no
        /// photo is waiting, which puts InitPlayer in normal mode; it is set back to null only
        /// after an upload and session refresh both succeed.
        /// </summary>
        private byte[] SelectBitmap = null;



        public PlayerCenterPage()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(PlayerCenterPage_Loaded);
            
        }

        private void PlayerCenterPage_Loaded(object sender, RoutedEventArgs e)
        {
            // init tips
            textBlockTips.Visibility = System.Windows.Visibility.Collapsed;

            // A blank or whitespace-only name leaves the brush as the XAML set it; otherwise the
            // name is read as a relative URI and the image is stretched to fill.
            if ((NorroNexSLFormManager.BackgroundImage != null) && (NorroNexSLFormManager.BackgroundImage.Trim() != ""))
            {
                BitmapImage b = new BitmapImage(new Uri(NorroNexSLFormManager.BackgroundImage, UriKind.Relative));
                imgBrush.ImageSource = b;
                imgBrush.Stretch = Stretch.Fill;
            }
        }

        /// <summary>
        /// InitPlayer runs on every arrival at this page, so the mode always matches SelectBitmap
        /// at that moment, including when the page is shown again after the photo chooser.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            // init player controls
            this.InitPlayer();

            this.OnNavigatedFrom(e);

        }

        // init player
        private void InitPlayer()
        {
            // With no valid session nothing is updated, and the controls keep whatever state they
            // already had.
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid)
            {

                // title
                if (NorroNexGameManager.CurrentSession.Profile != null)
                    ApplicationTitle.Text = NorroNexGameManager.CurrentSession.Profile.Name;

                //photo
                if (SelectBitmap == null)
                {
                    // Normal mode: the profile name and server photo are loaded by InitProfile.
                    border.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Orange);
                    this.ShowButtons(true);
                    this.InitProfile();
                }
                else
                {
                    // Pending mode: the preview is decoded again from the saved bytes through a
                    // new MemoryStream, so it does not depend on the chooser's stream still being
                    // open.
                    border.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
                    this.ShowButtons(false);

                    textBlockTips.Visibility = System.Windows.Visibility.Visible;
                    textBlockTips.Text = ElviRix.Silverlight.MyResources.Strings.UploadPhoto;

                    BitmapImage b = new BitmapImage();
                    b.SetSource(new MemoryStream(this.SelectBitmap));

                    imagePhoto.Source = b;
                }
               
            }
        }

        /// <summary>
        /// Switch/Logoff and Submit/Cancel are shown as opposite pairs, so exactly one pair is
        /// visible after each call.
        /// </summary>
        private void ShowButtons(bool bShow)
        {
            if (bShow)
            {
                buttonSwitch.Visibility = System.Windows.Visibility.Visible;
                buttonLogoff.Visibility = System.Windows.Visibility.Visible;

                buttonSubmit.Visibility = System.Windows.Visibility.Collapsed;
                buttonCancel.Visibility = System.Windows.Visibility.Collapsed;
               
            }
            else
            {
                buttonSwitch.Visibility = System.Windows.Visibility.Collapsed;
                buttonLogoff.Visibility = System.Windows.Visibility.Collapsed;

                buttonSubmit.Visibility = System.Windows.Visibility.Visible;
                buttonCancel.Visibility = System.Windows.Visibility.Visible;
            }
        }


        private void InitProfile()
        {
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid)
            {
                MyPlayer player = NorroNexGameManager.CurrentSession.CurrentPlayer;

                // Anonymous players get no name or photo here, so the XAML defaults stay in place.
                if (player != null && player.IsAnonymous == false)
                {
                    textBlockName.Text = player.Title;

                    if (player.Photo != null)
                    {
                        // Photo.Url is parsed with the default Uri constructor, so it must be an
                        // absolute address.
                        BitmapImage b = new BitmapImage(new Uri(player.Photo.Url));

                        imagePhoto.Source = b;
                    }
                }
            }
        }

        private void ShowProgressBar(bool p)
        {
            if (p)
            {
                textBlockLoading.Visibility = System.Windows.Visibility.Visible;
                ProgressLoading.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                textBlockLoading.Visibility = System.Windows.Visibility.Collapsed;
                ProgressLoading.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        // logoff
        private void buttonLogoff_Click(object sender, RoutedEventArgs e)
        {
            // Logged-in players must confirm and are then logged off asynchronously; anonymous
            // players just go back.
            if (NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous == false)
            {
                string strTips = ElviRix.Silverlight.MyResources.Strings.LogonTipsAnonymous;
                string strCaption = ElviRix.Silverlight.MyResources.Strings.LogonCaption;

                if (System.Windows.MessageBox.Show(strTips, strCaption, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    this.ShowProgressBar(true);

                    MyPlayer p = NorroNexGameManager.CurrentSession.CurrentPlayer;

                    // The handler is attached before Logoff starts, so the completion cannot
                    // arrive unheard. Each confirmed tap adds one subscription, which the handler
                    // removes.
                    p.LogoffCompleted += new AsyncEventHandler(player_LogoffCompleted);

                    p.Logoff();
                }
            }
            else
            {
                this.NavigationService.GoBack();
            }
        }

        private void player_LogoffCompleted(object sender, AsyncEventArgs e)
        {
            MyPlayer p = sender as MyPlayer;

            // Removing a new delegate works because delegates compare equal when their target and
            // method match.
            p.LogoffCompleted -= new AsyncEventHandler(player_LogoffCompleted);

            AsyncProcessResult r = e.Result;

            // Only a successful result is acted on. The session gets a fresh MyPlayer built for
            // it, and the page hides the progress bar and goes back on the UI thread.
            if (r.ReturnValue)
            {
                NorroNexGameManager.CurrentSession.CurrentPlayer = new MyPlayer(NorroNexGameManager.CurrentSession);

                this.Dispatcher.BeginInvoke(() =>
                {
                    this.ShowProgressBar(false);

                    this.NavigationService.GoBack();
                });
            }
        }

        // switch
        private void buttonSwitch_Click(object sender, RoutedEventArgs e)
        {
            // Navigate pushes a new entry, so this page stays on the back stack beneath the login
            // page.
            this.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LoginAndRegisterPage.xaml", UriKind.Relative));
        }

        // change picture
        private void buttonChange_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                
                PhotoChooserTask task = new PhotoChooserTask();

                // Setting both pixel sizes asks the chooser to crop the picture to 100 by 100, and
                // ShowCamera also lets the player take a new photo.
                task.PixelWidth = 100;
                task.PixelHeight = 100;

                task.ShowCamera = true;

                task.Completed += new EventHandler<PhotoResult>(task_Completed);

                task.Show();
            }
            catch (Exception)
            {
            }
        }

        private void task_Completed(object sender, PhotoResult e)
        {
            // ChosenPhoto is null when no photo comes back, for example when the chooser is
            // cancelled. In that case SelectBitmap keeps its earlier value. The mode change itself
            // happens in InitPlayer when the page is navigated to again, not here.
            if (e.ChosenPhoto != null)
            {
                // show image
                System.Windows.Media.Imaging.BitmapImage bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.SetSource(e.ChosenPhoto);
                imagePhoto.Source = bitmap;

                // read bytes
                Stream stream = e.ChosenPhoto;

                // The stream is rewound so the byte copy starts at the first byte wherever
                // SetSource left the position.
                stream.Seek(0, SeekOrigin.Begin);

                // The buffer is sized to the whole stream, and the int cast on Read assumes the
                // photo fits in an int length, which a 100 by 100 crop easily does.
                SelectBitmap = new byte[stream.Length];

                stream.Read(SelectBitmap, 0, (int)stream.Length);

                stream.Flush();
            }
        }

        // upload photo
        private void buttonSubmit_Click(object sender, RoutedEventArgs e)
        {
            // Uploading needs a valid session and a logged-in player; otherwise the tap does
            // nothing and the progress bar stays hidden.
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid
                && NorroNexGameManager.CurrentSession.CurrentPlayer != null
                && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                this.ShowProgressBar(true);
                this.textBlockTips.Visibility = System.Windows.Visibility.Collapsed;

                MyPlayer p = NorroNexGameManager.CurrentSession.CurrentPlayer;

                p.UploadPhotoCompleted += new AsyncEventHandler(player_UploadPhotoCompleted);

                p.UploadPhoto(this.SelectBitmap);
            }
        }


        private void player_UploadPhotoCompleted(object sender, AsyncEventArgs e)
        {
            // The handler is detached from whichever player is current when the result arrives.
            if (NorroNexGameManager.CurrentSession.CurrentPlayer != null)
            {
                NorroNexGameManager.CurrentSession.CurrentPlayer.UploadPhotoCompleted -= new AsyncEventHandler(player_UploadPhotoCompleted);
            }

            // On success the progress bar stays up while a session query refreshes the profile, so
            // the new photo URL can be shown.
            if (e.Result.ReturnValue == true)
            {
                this.UpdatePlayerProfile();
            }
            else
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    // Network failures get a generic localized message, and other failures show
                    // the server's error text.
                    if (ErrorHandler.IsNetworkError(e.Result.ErrorCode))
                    {
                        MessageBox.Show(ElviRix.Silverlight.MyResources.Strings.NetworkInvalid);
                    }
                    else
                    {
                        MessageBox.Show(e.Result.ErrorMessage);
                    }

                    this.ShowProgressBar(false);
                });

            }
        }


        /// <summary>
        /// Only starts the query. All UI work, including hiding the progress bar, happens in
        /// session_QuerySessionCompleted.
        /// </summary>
        private void UpdatePlayerProfile()
        {
            if (NorroNexGameManager.CurrentSession != null
                && NorroNexGameManager.CurrentSession.CurrentPlayer != null
                && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                GameSession s = NorroNexGameManager.CurrentSession;

                s.QuerySessionCompleted += new AsyncEventHandler(session_QuerySessionCompleted);

                s.Query();
            }
        }

        private void session_QuerySessionCompleted(object sender, AsyncEventArgs e)
        {
            // The progress bar is hidden whatever the query result is.
            this.Dispatcher.BeginInvoke(() =>
                {
                    this.ShowProgressBar(false);
                });

            if (e.Result.ReturnValue == true)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    this.textBlockTips.Text = ElviRix.Silverlight.MyResources.Strings.UpdatePhoto;
                    this.textBlockTips.Visibility = System.Windows.Visibility.Visible;

                    // Clearing the bytes before InitPlayer puts the page back in normal mode,
                    // where InitProfile loads the photo from the refreshed profile. The success
                    // tip stays visible because InitPlayer's normal path never hides it.
                    this.SelectBitmap = null;

                    this.ShowButtons(true);

                    this.InitPlayer();
                });
            }
            else
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show(e.Result.ErrorMessage);
                });
            }
        }

        // cancel
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel restores normal-mode buttons and the server photo, or a bundled placeholder
            // when there is none, but it leaves SelectBitmap as it is.
            this.ShowButtons(true);

            this.textBlockTips.Visibility = System.Windows.Visibility.Collapsed;

            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid
                && NorroNexGameManager.CurrentSession.CurrentPlayer != null
                && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous
                && NorroNexGameManager.CurrentSession.CurrentPlayer.Photo != null)
            {
                this.imagePhoto.Source = new BitmapImage(
                    new Uri(NorroNexGameManager.CurrentSession.CurrentPlayer.Photo.Url));
            }
            else
            {
                BitmapImage b = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/UnkownUser_90.png", UriKind.Relative));

                this.imagePhoto.Source = b;
            }


            // Orange matches the border that InitPlayer uses in normal mode.
            this.border.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Orange);
        }
    }

    public enum LogonCenterStates
    {
        Normal,
        NewAccount,
        SelectionPicture
    }
}
