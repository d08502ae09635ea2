/*
 * Shows one player's photo, title and medals, with the medals ordered by
 * MedalFilter.OrderByHighLevelInGroup. The player arrives through the static _Player field, which
 * must be set before the page is created for the constructor to fill the view. Leaving the page
 * saves the player's identifying values into the page State. When the page is reached again with
 * _Player null, Activated rebuilds an OnlinePlayer from those values and loads its medals through
 * an asynchronous profile request.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using ElviRix.Silverlight.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ElviRix.Features;
using ElviRix.Silverlight.Utility;
using System.Windows.Media.Imaging;
using System.Collections.Generic;

namespace ElviRix.Silverlight.Forms
{
    public partial class PlayerMedalsPage : PhoneApplicationPage
    {
        #region Private Fields

        /// <summary>
        /// Shared by all instances of this page; when it is null, the constructor leaves the view
        /// empty until OnNavigatedTo restores the player.
        /// </summary>
        internal static Player _Player;

        #endregion

        #region Public Constructors

        public PlayerMedalsPage()
        {
            InitializeComponent();
            this.LayoutRoot.DataContext = _Player;
            if (_Player != null)
            {
                if (!string.IsNullOrEmpty(_Player.PhotoUrl))
                {
                    // With UriKind.Absolute, the Uri constructor throws for a relative or
                    // malformed PhotoUrl.
                    this._PlayerPhoto.Source = new BitmapImage(new Uri(_Player.PhotoUrl, UriKind.Absolute));
                }
                this.ApplicationTitle.Text = _Player.Title;
                List<Medal> sortList = MedalFilter.OrderByHighLevelInGroup(_Player.Medals);
                _MedalsListBox.ItemsSource = sortList;
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // The constructor has already run by this point, so a restored player is filled in by
            // Activated rather than by the constructor.
            if (_Player == null)
            {
                Activated();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // The values are saved on every navigation away, so they are present if the page is
            // created again later.
            Deactivated();
        }

        #endregion

        #region Private Methods

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch();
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

        private void Deactivated()
        {
            // Medals are not saved; Activated fetches them again through GetProfile.
            if (NorroNexGuide.CheckSession() && _Player != null)
            {
                State["PlayerId"] = _Player.ID;
                State["PlayerAccount"] = _Player.AccountName;
                State["PlayerTitle"] = _Player.Title;
                State["PlayerPhoto"] = _Player.PhotoUrl;
            }
        }

        private void Activated()
        {
            if (NorroNexGuide.CheckSession())
            {
                string playerID     = string.Empty;
                string playerAccount= string.Empty;
                string playerTitle  = string.Empty;
                string playerPhoto  = string.Empty;

                // Any missing key leaves its value as an empty string, which is passed on to
                // OnlinePlayer unchanged.
                if (State.ContainsKey("PlayerId"))
                {
                    playerID = (string)State["PlayerId"];
                }
                if (State.ContainsKey("PlayerAccount"))
                {
                    playerAccount = (string)State["PlayerAccount"];
                }
                if (State.ContainsKey("PlayerTitle"))
                {
                    playerTitle = (string)State["PlayerTitle"];
                }
                if (State.ContainsKey("PlayerPhoto"))
                {
                    playerPhoto = (string)State["PlayerPhoto"];
                }

                _Player = new OnlinePlayer(playerID, playerAccount, playerTitle);
                // The handler is attached before GetProfile, so it is already in place even if the
                // request completes at once.
                _Player.PlayerGetProfileCompleted += new AsyncEventHandler(_Player_PlayerGetProfileCompleted);
                _Player.GetProfile();
                // The loading indicator stays on until the completion handler turns it off.
                _MedalsListBox.IsLoadVisible = true;

                if (!string.IsNullOrEmpty(playerPhoto))
                {
                    this._PlayerPhoto.Source = new BitmapImage(new Uri(playerPhoto, UriKind.Absolute));
                }
                // Title and photo come from the saved values right away rather than waiting for
                // the profile.
                this.ApplicationTitle.Text = playerTitle;
            }
        }

        void _Player_PlayerGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            // The update is queued onto the page's UI thread, which owns the list box. On failure
            // the indicator is still hidden, and the list keeps whatever items it had.
            base.Dispatcher.BeginInvoke(() =>
            {
                _MedalsListBox.IsLoadVisible = false;
                if (e.Result.ReturnValue)
                {
                    List<Medal> sortList = MedalFilter.OrderByHighLevelInGroup(_Player.Medals);
                    _MedalsListBox.ItemsSource = sortList;
                }
            });
        }

        #endregion
    }
}
