/*
 * Shows online players in pages loaded from the game session. The first page is fetched when pivot
 * item 0 is selected, and the next page each time the list scrolls to its bottom.
 * SearchOnlinePlayer starts a request, and the GetOnlinePlayersCompleted handler, subscribed once
 * in the constructor, merges the results on the UI thread. Three flags coordinate them:
 * _IsSearchingOnline blocks overlapping requests, _CanNextOnline stops paging once a response
 * reports no more, and _SearchOnlineSuccess decides whether selecting the pivot again retries the
 * first load.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Phone.Controls;

using ElviRix.Features;
using System.Collections.ObjectModel;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.Utility;
using System.Linq;

namespace ElviRix.Silverlight.Forms
{
    public partial class OnlinePlayerPage : PhoneApplicationPage
    {
        ObservableCollection<OnlinePlayer> _OnlinePlayers = new ObservableCollection<OnlinePlayer>();

        const int PAGE_SIZE = 30;
        const int MAXSIZE = 999;
        bool _IsSearchingOnline = false;
        bool _CanNextOnline = true;
        bool _SearchOnlineSuccess = false;
        int _OnlineOffset = 0;

        public OnlinePlayerPage()
        {
            InitializeComponent();
            InitializeSearch();
            _OnlinePlayerListBox.ItemsSource = _OnlinePlayers;
        }

        private void InitializeSearch()
        {
            if (NorroNexGuide.CheckSession())
            {
                NorroNexGameManager.CurrentSession.GetOnlinePlayersCompleted += new AsyncEventHandler(CurrentSession_GetOnlinePlayersCompleted);
            }
        }

        /// <summary>
        /// Only pivot item 0 triggers loading, and only until a request has succeeded; item 1 does
        /// nothing here.
        /// </summary>
        private void pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (pivot.SelectedIndex)
            {
                case 0:
                    if (!_SearchOnlineSuccess)
                    {
                        SearchOnlinePlayer();
                    }
                    break;
                case 1:
                    break;

            }
        }

        /// <summary>
        /// Returns without a request when there is no valid session, a request is already running,
        /// or the last response ended paging. The busy flag is set before the call so a scroll
        /// event arriving meanwhile is dropped.
        /// </summary>
        private void SearchOnlinePlayer()
        {
            if (NorroNexGameManager.CurrentSession == null || !NorroNexGameManager.CurrentSession.IsValid)
            {
                return;
            }
            if (_IsSearchingOnline)
            {
                return;
            }
            if (!_CanNextOnline)
            {
               
                return;
            }

            _OnlinePlayerListBox.IsLoadVisible = true;
            _IsSearchingOnline = true;

            //已在线查找成功过一次
            if (_SearchOnlineSuccess)
            {
                //下一页
                _OnlineOffset += OnlinePlayerPage.PAGE_SIZE;
                // The start index is the number of players already held, and the size is capped so
                // the total stays at 999. For example, with 990 players held it asks for
                // Math.Min(9, 30) = 9.
                NorroNexGameManager.CurrentSession.GetOnlinePlayers(_OnlinePlayers.Count, Math.Min(OnlinePlayerPage.MAXSIZE - _OnlinePlayers.Count, OnlinePlayerPage.PAGE_SIZE));
            }
            else
            {
                NorroNexGameManager.CurrentSession.GetOnlinePlayers(_OnlinePlayers.Count, OnlinePlayerPage.PAGE_SIZE);
            }
        }


        /// <summary>
        /// The work runs on the UI thread because it changes the bound collection and the list's
        /// loading bar. On failure the bar is hidden at once; on success it stays visible until
        /// _CanNextOnline turns false.
        /// </summary>
        void CurrentSession_GetOnlinePlayersCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                if (e.Result.ReturnValue)
                {

                    GameSession session = sender as GameSession;
                    if (session != null)
                    {
                      
                        // Players whose ID is already listed are skipped, so overlapping pages
                        // never produce duplicate rows; each check scans the whole collection.
                        for (int i = 0; i < session.OnlinePlayers.Count; i++)
                        {
                            //强制去重
                            if (!_OnlinePlayers.Any(f => f.ID == session.OnlinePlayers[i].ID))
                            {
                                _OnlinePlayers.Add(session.OnlinePlayers[i]);
                            }
                        }
                        // The unboxing cast throws if Tag is not a boxed bool.
                        _CanNextOnline = (bool)e.Result.Tag;
                    }
                }
                else
                {
                    _OnlinePlayerListBox.IsLoadVisible = false;
                }
                _IsSearchingOnline = false;
                // A failed request clears the success flag, so the next time pivot item 0 is
                // selected the load runs again from the current count.
                _SearchOnlineSuccess = e.Result.ReturnValue;
                SetOnlinePlayerListBoxLoadingBarVisible();
            });
        }

        void SetOnlinePlayerListBoxLoadingBarVisible()
        {
            if (!_CanNextOnline)
            {
                _OnlinePlayerListBox.IsLoadVisible = false;
            }
        }

        /// <summary>
        /// Uses the tapped element's DataContext as the player. If it is not a Player, null is
        /// stored and the profile page is still shown.
        /// </summary>
        private void StackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            FrameworkElement element = e.OriginalSource as FrameworkElement;

            if (element != null)
            {
                PlayerProfilePage._Player = element.DataContext as Player;
                NorroNexUIManager.ShowPlayerProfile();
            }
        }

        /// <summary>
        /// Each scroll to the bottom asks for another page; the guards in SearchOnlinePlayer drop
        /// it while a request is busy or once paging has ended.
        /// </summary>
        private void _OnlinePlayerListBox_ScrollToBottom(object sender, EventArgs e)
        {
            SearchOnlinePlayer();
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
            PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedFromEffect(this);
        }
    }
}
