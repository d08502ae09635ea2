/*
 * Page showing the one achievement handed over through the static _Achievement. On arrival it
 * fills the page from the data already held, subscribes to GetProfileCompleted and requests the
 * profile while the progress bar spins. When the profile comes back, the page is filled again on
 * the UI thread from the fuller data. Leaving the page removes the handler, and the share button
 * opens the status page for a new post.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using ElviRix.Features;
using ElviRix.Silverlight.LanguageResources;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Forms
{
    /// <summary>
    /// Details of one achievement: what it is, whether and when the player earned it, how many
    /// players and which friends have it. AchievementPage hands the achievement over through
    /// _Achievement before navigating here.
    /// </summary>
    public partial class AchievementProfilePage : PhoneApplicationPage
    {
        /// <summary>
        /// Being static, the field outlives each page instance and is read again on every
        /// navigation here; while it is null the page stays empty and no profile is requested.
        /// </summary>
        internal static Achievement _Achievement;

        public AchievementProfilePage()
        {
            InitializeComponent();
            ShareButton.Text = AppResources.AchievementProfilePage_ShareButtonContent;
        }

        #region Overrides

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (_Achievement == null)
                return;

            ShowAchievement(_Achievement);
            // The list shows what is known at once; the profile then adds the obtained count and
            // the friends.
            _Achievement.GetProfileCompleted += new AsyncEventHandler(_Achievement_GetProfileCompleted);
            ProgressIndicator.IsIndeterminate = true;
            _Achievement.GetProfile();
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if (_Achievement != null)
            {
                // A new delegate for the same method removes the one added in OnNavigatedTo,
                // because delegates compare equal by target and method. Without this, each visit
                // would add another handler, and one completion would run the callback once per
                // visit.
                _Achievement.GetProfileCompleted -= new AsyncEventHandler(_Achievement_GetProfileCompleted);
            }
        }

        #endregion

        #region Privates

        private void ShowAchievement(Achievement achievement)
        {
            _Name.Text = achievement.Name;
            _Point.Text = achievement.Point.ToString();
            _GameName.Text = string.Format("{0} {1}", AppResources.AchievementProfilePage_AchievementFromText, achievement.GameName);
            _Description.Text = achievement.Description;
            _ObtainedTime.Text = achievement.IsEarned
                ? string.Format("{0} {1}", AppResources.AchievementProfilePage_ObtainedTimeText, achievement.Time)
                : AppResources.AchievementProfilePage_NotEarnedText;
            _ObtainedPlayerNumber.Text = string.Format("{0} {1}", AppResources.AchievementProfilePage_ObtainedPlayerNumberText, achievement.ObtainedPlayerNumber);
            _FriendsTitle.Text = AppResources.AchievementProfilePage_ObtainedFriendText;
            _FriendsListBox.ItemsSource = achievement.Friends;

            Uri uri = null;
            // An image URL that is not an absolute URI is skipped rather than throwing, leaving
            // whatever image was already there.
            if (Uri.TryCreate(achievement.ImageUrl, UriKind.Absolute, out uri))
            {
                _Image.Source = new BitmapImage(uri);
            }
        }

        #endregion

        #region Callbacks

        private void _Achievement_GetProfileCompleted(object sender, AsyncEventArgs e)
        {
            // Completion may arrive off the UI thread.
            Dispatcher.BeginInvoke(() =>
            {
                ProgressIndicator.IsIndeterminate = false;
                var achievement = sender as Achievement;
                // A failed request only stops the spinner, leaving the first view as it was.
                if (achievement != null && e.Result.ReturnValue)
                {
                    // Clearing ItemsSource first makes the list rebind even when Friends returns
                    // the same collection object it returned before.
                    _FriendsListBox.ItemsSource = null;
                    ShowAchievement(achievement);
                }
            });
        }

        #endregion

        #region EventHandlePart

        private void ShareButton_Click(object sender, RoutedEventArgs e)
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

        #endregion
    }
}
