/*
 * Lists the current player's message threads in pages of 30. The next page loads when the list box
 * scrolls to its bottom, and the list restarts from offset 0 on refresh or back navigation.
 * Requests go through the player's GetMessageThread, and results arrive through
 * GetMessageThreadCompleted, which the page subscribes to on navigation in and drops on navigation
 * out. The completion handler runs on the dispatcher, fills the bound collection and updates the
 * paging flags that SearchThreads and Refresth read. _IsSearchingThreads allows at most one
 * request at a time.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;


using ElviRix.Silverlight;
using ElviRix.Features;

namespace ElviRix.Silverlight.Forms
{
    public partial class MessageThreadListPage : PhoneApplicationPage
    {
        private ObservableCollection<MessageThread> _MessageThreads = new ObservableCollection<MessageThread>();

        public MessageThreadListPage()
        {
            InitializeComponent();
            // The list box stays bound to this one collection; later loads only clear it and add
            // to it.
            _MessageThreadListBox.ItemsSource = _MessageThreads;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (e.NavigationMode == NavigationMode.New)
            {
                // A new visit loads from the current offset through SearchThreads, while a back
                // visit uses Refresth to reload from offset 0.
                RegisterGetThreadsEvent();
                SearchThreads();
            }
            if (e.NavigationMode == NavigationMode.Back)
            {
                RegisterGetThreadsEvent();
                Refresth();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Unsubscribing with a new delegate works because delegates to the same method on the
            // same instance compare equal.
            UnregisterGetThreadsEvent();
        }

        private const int PAGE_SIZE = 30;
        /// <summary>
        /// Caps offset plus count. For example, at offset 990 a request asks for Math.Min(999 -
        /// 990, 30) = 9 threads.
        /// </summary>
        private const int MAXSIZE = 999;
        private bool _IsSearchingThreads;
        /// <summary>
        /// Result of the last completed request. SearchThreads uses it to choose between moving to
        /// the next offset and retrying the same one.
        /// </summary>
        private bool _SearchThreadsSuccess;
        /// <summary>
        /// Read from the result's Tag after each successful load. Once it is false, SearchThreads
        /// stops asking for more.
        /// </summary>
        private bool _CanNext = true;
        private int _ThreadOffset;

        private void RegisterGetThreadsEvent()
        {
            if (!NorroNexGuide.CheckLogin())
            {
                return;
            }
            MyPlayer CurrentPlayer = NorroNexGameManager.CurrentSession.CurrentPlayer;
            CurrentPlayer.GetMessageThreadCompleted += new AsyncEventHandler(player_GetMessageThreadCompleted); 
        }

        private void UnregisterGetThreadsEvent()
        {
            if (!NorroNexGuide.CheckLogin())
            {
                return;
            }
            MyPlayer CurrentPlayer = NorroNexGameManager.CurrentSession.CurrentPlayer;
            CurrentPlayer.GetMessageThreadCompleted -= new AsyncEventHandler(player_GetMessageThreadCompleted);
        }
        
        void player_GetMessageThreadCompleted(object sender, AsyncEventArgs e)
        {
            MyPlayer player = sender as MyPlayer;
            if (player != null)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    ProgressIndicator.IsIndeterminate = false;
                    if (e.Result.ReturnValue)
                    {
                        // NoMessage visibility follows the size of the batch just returned, not
                        // the total in the list.
                        if (player.MessageThread.Count == 0)                       
                        {
                            NoMessage.Visibility = Visibility.Visible;
                        }
                        else                            
                        {
                            NoMessage.Visibility = Visibility.Collapsed;
                        }
                        // Offset 0 means a first load or a refresh, so the old items are replaced
                        // rather than extended.
                        if (_ThreadOffset == 0)
                        {
                            _MessageThreads.Clear();
                        }
                        for (int i = 0; i < player.MessageThread.Count; i++)
                        {
                            // Times are converted to local time in place on the player's thread
                            // objects before they are added.
                            player.MessageThread[i].LastTime = player.MessageThread[i].LastTime.ToLocalTime();
                            _MessageThreads.Add(player.MessageThread[i]);
                        }
                        _CanNext = (bool)e.Result.Tag;
                        SetThreadsListBoxLoadingBarVisible();
                    }
                    else
                    {
                        // The failure text only appears when no page has loaded. A failed later
                        // page just hides the loading bar, and the offset is kept so that the next
                        // scroll retries it.
                        if (_ThreadOffset == 0)
                        {
                            NoMessage.Text = LanguageResources.AppResources.Network_ConnectFailedText;
                            NoMessage.Visibility = Visibility.Visible;
                        }
                        _MessageThreadListBox.IsLoadVisible = false;
                    }
                    _IsSearchingThreads = false;
                    _SearchThreadsSuccess = e.Result.ReturnValue;
                });
            }
        }

        private void SearchThreads()
        {
            if (!NorroNexGuide.CheckLogin())
            {
                return;
            }
            if (_IsSearchingThreads)
            {
                return;
            }
            if (!_CanNext)
            {
                return;
            }

            _IsSearchingThreads = true;            
            MyPlayer CurrentPlayer = NorroNexGameManager.CurrentSession.CurrentPlayer;
            // After a success the offset first moves forward one page, for example from 0 to 30,
            // so the next 30 are fetched. After a failure, or before any result, the same offset
            // is requested again.
            if (_SearchThreadsSuccess)
            {
                _ThreadOffset += PAGE_SIZE;
                CurrentPlayer.GetMessageThread(_ThreadOffset, Math.Min(MAXSIZE - _ThreadOffset, PAGE_SIZE));
            }
            else
            {
                CurrentPlayer.GetMessageThread(_ThreadOffset, PAGE_SIZE);
            }
        }

        private void _MessageThreadListBoxItem_Tap(object sender, GestureEventArgs e)
        {

            FrameworkElement fe = e.OriginalSource as FrameworkElement;
            if (fe != null)
            {
                MessageThread messageThread = fe.DataContext as MessageThread;
                if (messageThread != null)
                {
                    // The static fields are set before ShowMessage so that MessagesPage can read
                    // them when it is shown.
                    MessagesPage._CurrentThread = messageThread;
                    MessagesPage._IsFromSendMessagesPage = false; 
                    NorroNexUIManager.ShowMessage();
                }
            }
        }

        #region Threads ListBox

        private void SetThreadsListBoxLoadingBarVisible()
        {
            if (!_CanNext)
            {
                _MessageThreadListBox.IsLoadVisible = false;
            }
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSendMessage();
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            Refresth();
        }

        private void Refresth()
        {
            if (!NorroNexGuide.CheckLogin())
            {
                return;
            }
            if (_IsSearchingThreads)
            {
                return;
            }
            _IsSearchingThreads = true;
            ProgressIndicator.IsIndeterminate = true;
            // Returns paging to the first page. Because the offset is 0, the completion handler
            // then clears the list.
            _ThreadOffset = 0;
            MyPlayer CurrentPlayer = NorroNexGameManager.CurrentSession.CurrentPlayer;
            CurrentPlayer.GetMessageThread(_ThreadOffset, PAGE_SIZE);
        }

        #endregion

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Utility.PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            Utility.PageNavigationEffect.BeginNavigatedFromEffect(this);
        }

        private void _MessageThreadListBox_ScrollToBottom(object sender, EventArgs e)
        {
            // Each scroll to the bottom asks for the next page. The guards in SearchThreads drop
            // the request while another is running or when no more pages exist.
            SearchThreads();
        }

    }
}
