/*
 * Lists the session's leaderboard profiles and opens the leaderboard page for the one tapped. The
 * list is bound once in the constructor to a collection the page owns. If the session already
 * holds profiles they are copied in at once; otherwise the page waits for CreateSessionCompleted
 * and fills the list from there. Tapping a row hands its profile to LeaderboardPage through a
 * static field before navigating.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using ElviRix.Features;
using System.Collections.ObjectModel;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Forms
{
    public partial class LeaderboardSelectionPage : PhoneApplicationPage
    {
        /// <summary>
        /// Stays the same instance for the page's lifetime because it is bound as ItemsSource; it
        /// is cleared and refilled, never replaced.
        /// </summary>
        ObservableCollection<LeaderboardProfile> _TempLeaderbord = new ObservableCollection<LeaderboardProfile>();
        public LeaderboardSelectionPage()
        {
            InitializeComponent();
            lsLeaderboard.ItemsSource = _TempLeaderbord;
            AddLeaderboardProfile();
        }

        /// <summary>
        /// The body runs through the Dispatcher because it changes the bound collection and the
        /// list's loading indicator. It unsubscribes first, so each subscription is handled once.
        /// Clear before copying keeps profiles from being listed twice; on failure the indicator is
        /// hidden and the list is left as it is.
        /// </summary>
        void CurrentSession_CreateSessionCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                NorroNexGameManager.CurrentSession.CreateSessionCompleted -= new AsyncEventHandler(CurrentSession_CreateSessionCompleted);
                lsLeaderboard.IsLoadVisible = false;
                if (e.Result.ReturnValue && NorroNexGameManager.CurrentSession.LeaderboardProfiles != null)
                {
                    _TempLeaderbord.Clear();
                    for (int i = 0; i < NorroNexGameManager.CurrentSession.LeaderboardProfiles.Count; i++)
                    {
                        _TempLeaderbord.Add(NorroNexGameManager.CurrentSession.LeaderboardProfiles[i]);
                    }
                }
            });
        }

        /// <summary>
        /// If CheckSession fails, nothing is copied and no handler is subscribed. A null or empty
        /// profile list counts as not loaded yet, so the page subscribes instead of showing an
        /// empty list.
        /// </summary>
        private void AddLeaderboardProfile()
        {
            if (NorroNexGuide.CheckSession())
            {
                if (NorroNexGameManager.CurrentSession.LeaderboardProfiles != null && NorroNexGameManager.CurrentSession.LeaderboardProfiles.Count > 0)
                {
                    lsLeaderboard.IsLoadVisible = false;
                    for (int i = 0; i < NorroNexGameManager.CurrentSession.LeaderboardProfiles.Count; i++)
                    {
                        _TempLeaderbord.Add(NorroNexGameManager.CurrentSession.LeaderboardProfiles[i]);
                    }
                    return;
                }
                NorroNexGameManager.CurrentSession.CreateSessionCompleted += new AsyncEventHandler(CurrentSession_CreateSessionCompleted);
            }
        }

        #region NorroNexUI Handler

        /// <summary>
        /// The sender is expected to be the tapped ListBoxItem, whose DataContext is the bound
        /// profile; any other sender or data is ignored.
        /// </summary>
        private void lsLeaderboard_TapItem(object sender, EventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null)
            {
                LeaderboardProfile profile = item.DataContext as LeaderboardProfile;
                if (profile != null)
                {
                    LeaderboardPage._Profile = profile;
                    base.NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LeaderboardPage.xaml", UriKind.Relative));
                }
            }
        }

        #endregion

        #region RightHandler

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch();
        }

        private void NewStatusButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.New);
        }

        #endregion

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
