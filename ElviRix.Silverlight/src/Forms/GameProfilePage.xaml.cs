/*
 * Shows a game's profile page. The name, developer and icon come from the navigation query string,
 * and the description comes from the static GameDescription when it is set. OnNavigatedTo then
 * starts an asynchronous profile request on a new static _Game. Its completion fills in the online
 * and download counts, a fallback description and a row of thumbnails of the players currently
 * playing. Taps on a thumbnail or on the developer store a Player in PlayerProfilePage._Player
 * before asking NorroNexUIManager to show the player profile. GameDescription is cleared when the
 * page is left by Back navigation.
 */
using Microsoft.Phone.Controls;
using ElviRix.Features;
using ElviRix.Silverlight;
using ElviRix.Silverlight.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ElviRix.Silverlight.Utility;
using System.Windows.Navigation;

namespace ElviRix.Silverlight.Forms
{
    public partial class GameProfilePage : PhoneApplicationPage
    {
        /// <summary>
        /// Set from outside before navigating here, and it takes priority over the description
        /// returned with the profile.
        /// </summary>
        static internal string GameDescription = null;
        static MyGame _Game;

        public GameProfilePage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // All four keys must be in the query string, because the dictionary indexer throws on
            // a missing key. The url must also be absolute, or the Uri constructor throws.
            string id = NavigationContext.QueryString["ID"];
            string name=NavigationContext.QueryString["Name"];
            string developer=NavigationContext.QueryString["Developer"];
            string url = NavigationContext.QueryString["url"];

            this.name.Text = name;
            // A name wider than 247 narrows the scroll viewer to 203 and turns on horizontal
            // scrolling, with a hint shown. A shorter name gets the full 247 width with scrolling
            // disabled.
            if (this.name.ActualWidth > 247)
            {
                _ScrollViewer.Width = 203;
                _ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                _CompleteNameHint.Visibility = Visibility.Visible;
            }
            else
            {
                _ScrollViewer.Width = 247;
                _ScrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                _CompleteNameHint.Visibility = Visibility.Collapsed;
            }
            this.developer.Text = developer;
            img.Source = new BitmapImage(new Uri(url));

            // The paragraph is filled only while empty, so returning to the same page instance
            // does not add the text twice.
            if (_ContentParagraph.Inlines.Count <= 0 && !string.IsNullOrEmpty(GameDescription))
            {
                // Literal backslash-r-backslash-n sequences in the text become real line breaks,
                // so the text a\r\nb is shown as two lines.
                string content = GameDescription == null ? "" : GameDescription.Replace("\\r\\n", "\r\n");
                IList<Inline> list = UrlParserHelper.ParseContent(content, new SolidColorBrush(Colors.White), TextDecorations.Underline);
                foreach (Inline inline in list)
                {
                    _ContentParagraph.Inlines.Add(inline);
                }
            }

            // _Game is replaced on each navigation, and the button and panel handlers act on the
            // latest one.
            _Game=new MyGame(id);
            _Game.GameGetProfileCompleted+=_Game_GameGetProfileCompleted;
            _Game.GetProfile();
            ProgressIndicator.IsIndeterminate = true;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if (e.NavigationMode == NavigationMode.Back)
            {
                GameDescription = null;
            }
        }

        void _Game_GameGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            // The profile event may arrive off the UI thread, so all control updates are
            // marshalled through the page's Dispatcher.
            Dispatcher.BeginInvoke(() =>
            {
                if (e.Result.ReturnValue)
                {
                    ProgressIndicator.IsIndeterminate = false;

                    if (_Game.Profile != null)
                    {
                        OnlineNum.Text = _Game.Profile.OnlineDeviceNumber.ToString();
                        // The download count is shown with a leading slash, so 1200 is displayed
                        // as /1200.
                        DownloadNum.Text = string.Format("/{0}", _Game.Profile.DownloadNumber.ToString());

                        // The returned description is used only if GameDescription did not already
                        // fill the paragraph.
                        if (_ContentParagraph.Inlines.Count <= 0)
                        {
                            string content = _Game.Description == null ? "" : _Game.Description.Replace("\\r\\n", "\r\n");
                            IList<Inline> list = UrlParserHelper.ParseContent(content, new SolidColorBrush(Colors.White), TextDecorations.Underline);
                            foreach (Inline inline in list)
                            {
                                _ContentParagraph.Inlines.Add(inline);
                            }
                        }

                        // Thumbnails are rebuilt from scratch on each completion, so repeated
                        // results do not add duplicates.
                        CurrentPlayingPanel.Children.Clear();
                        for (int i = 0; i < _Game.CurrentPlaying.Count; i++)
                        {
                            Player player = _Game.CurrentPlaying[i];
                            WrappedImage image = new WrappedImage();
                            Gestures.AddTapHandler(image, image_Tap);
                            image.Width = 72;
                            image.Height = 72;
                            image.Stretch = Stretch.UniformToFill;
                            image.Margin = new Thickness(0, 5, 5, 0);
                            image.Background = new SolidColorBrush(Color.FromArgb(255, 33, 33, 33));
                            // Only well-formed absolute photo URLs are loaded; otherwise the image
                            // keeps its dark grey background.
                            if (player.PhotoUrl != null && Uri.IsWellFormedUriString(player.PhotoUrl, UriKind.Absolute))
                            {
                                image.Source = new BitmapImage(new Uri(player.PhotoUrl, UriKind.Absolute));
                            }
                            // The Tag carries the player to image_Tap.
                            image.Tag = player;
                            CurrentPlayingPanel.Children.Add(image);
                        }
                    }
                }
            });
        }

        void image_Tap(object sender, GestureEventArgs e)
        {
            var wi = sender as WrappedImage;
            // The tapped thumbnail's player is handed over through the static field before the
            // profile page is requested.
            PlayerProfilePage._Player = wi.Tag as Player;
            NorroNexUIManager.ShowPlayerProfile();
        }

        private void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            _Game.Promote();
        }

        private void DeveloperPanel_Tap(object sender, GestureEventArgs e)
        {
            // Does nothing until the profile has loaded. After that, a Player is built from the
            // profile's developer id, email and developer name.
            if (_Game.Profile != null)
            {
                Player player = new OnlinePlayer(_Game.Profile.DeveloperId, _Game.Profile.Email, _Game.Profile.Developer);
                PlayerProfilePage._Player = player;
                NorroNexUIManager.ShowPlayerProfile();
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch(SearchType.Game);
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
    }
}
