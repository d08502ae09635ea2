/*
 * A phone page that lists the current player's achievements and loads them page by page. If
 * NorroNexGuide.CheckSession passes, the constructor creates a GameAchievement for the current
 * session and binds the list box to _Achievements. Navigating to the page and the list's
 * ScrollToBottom both call SearchAchievements, which skips the call when there is no session, a
 * request is already running, or PagingHelper.CanNext returns false for MAXSIZE. The completion
 * callback runs on the UI thread, appends the results, updates the loading indicator and clears
 * the in-flight flag. _SearchCurrentAchievementsSuccess decides whether the next request moves the
 * offset forward or repeats it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using ElviRix.Features;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Forms
{
    public partial class AchievementPage : PhoneApplicationPage
    {
        public AchievementPage()
        {
            InitializeComponent();
            InitializeAchievements();
            _AchievementListBox.ItemsSource = _Achievements;
        }

        #region Overrides

        /// <summary>
        /// Runs on every navigation to the page, including a return to it; the guards in
        /// SearchAchievements stop a duplicate request while one is still pending.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            SearchAchievements();
        }

        #endregion

        #region Privates

        private void InitializeAchievements()
        {
            // Without a valid session _AchievementSearch stays null, and SearchAchievements then
            // does nothing.
            if (NorroNexGuide.CheckSession())
            {
                _AchievementSearch = new GameAchievement(NorroNexGameManager.CurrentSession);
                _AchievementSearch.GetAchievementsCompleted +=new AsyncEventHandler(_AchievementSearch_GetAchievementsCompleted);
                if (NorroNexGameManager.CurrentSession.CurrentPlayer != null)
                {
                    _AchievementSearch.Owner = NorroNexGameManager.CurrentSession.CurrentPlayer;
                }
            }
        }

        #region Search Operations

        private void SearchAchievements()
        {
            if (_AchievementSearch == null)
                return;

            if (_IsSearchingCurrentAchievements)
                return;

            if (!PagingHelper.CanNext(_AchievementSearch, MAXSIZE))
                return;

            // The flag is set before the request goes out so a scroll event that arrives meanwhile
            // is ignored.
            _IsSearchingCurrentAchievements = true;
            _AchievementListBox.IsLoadVisible = true;

            if (_SearchCurrentAchievementsSuccess)
            {
                // After a success the offset moves forward one page and the count is capped at
                // MAXSIZE. With Offset 30 this asks for 30 items from 60; with Offset 960 it asks
                // for min(999 - 960 - 30, 30) = 9 items from 990.
                _AchievementSearch.GetAchievements(_AchievementSearch.Offset + PAGE_SIZE, Math.Min(MAXSIZE - _AchievementSearch.Offset - PAGE_SIZE, PAGE_SIZE));
            }
            else
            {
                // Used for the first request, since the success flag starts false, and after a
                // failed one, which repeats the same offset.
                _AchievementSearch.GetAchievements(_AchievementSearch.Offset, PAGE_SIZE);
            }
        }

        #endregion

        #region Utility

        private void SetLoadingBarVisible(DynamicLoadListBox loadListBox, IPaging search)
        {
            // Hides the loading indicator only when no further page can be fetched; otherwise it
            // stays visible for the next load.
            if (!PagingHelper.CanNext(search, MAXSIZE))
            {
                loadListBox.IsLoadVisible = false;
            }
        }

        #endregion

        #endregion

        #region Callbacks

        private void _AchievementSearch_GetAchievementsCompleted(object sender, AsyncEventArgs e)
        {
            // The update is marshalled to the UI thread because it changes the bound collection
            // and the list box.
            Dispatcher.BeginInvoke(() =>
            {
                if (e.Result.ReturnValue)
                {
                    foreach (var a in _AchievementSearch.Achievements)
                    {
                        _Achievements.Add(a);
                    }
                    SetLoadingBarVisible(_AchievementListBox, _AchievementSearch);
                }
                else
                {
                    _AchievementListBox.IsLoadVisible = false;
                }

                // The flags are cleared only after the results have been added, so the next page
                // cannot be requested before this one is shown.
                _IsSearchingCurrentAchievements = false;
                _SearchCurrentAchievementsSuccess = e.Result.ReturnValue;
            });
        }

        #endregion

        #region EventHandlePart

        #region Custom Event

        private void StackPanel_Tap(object sender, GestureEventArgs e)
        {
            var button = sender as FrameworkElement;
            var item = button.DataContext as Achievement;
            if (item != null)
            {
                // The tapped achievement is stored in AchievementProfilePage._Achievement before
                // NorroNexUIManager is asked to show the profile.
                AchievementProfilePage._Achievement = item;
                NorroNexUIManager.ShowAchievementsProfile();
            }
        }

        private void _AchievementListBox_ScrollToBottom(object sender, EventArgs e)
        {
            SearchAchievements();
        }

        #endregion

        #region Click

        private void SearchButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch();
        }

        private void NewStatusButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.New);
        }

        #endregion

        #region Page Events

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedFromEffect(this);
        }

        #endregion

        #endregion

        #region Privates

        private const int PAGE_SIZE = 30;
        private const int MAXSIZE = 999;
        private ObservableCollection<Achievement> _Achievements = new ObservableCollection<Achievement>();
        private GameAchievement _AchievementSearch;
        private bool _IsSearchingCurrentAchievements;
        private bool _SearchCurrentAchievementsSuccess;

        #endregion
    }
}
