/*
 * Composes a message in the chat box and sends it to a receiver held in a static property that is
 * read when the page is navigated to. When a receiver is set, its title is shown and the picker
 * button is hidden; otherwise the picker needs a signed-in, non-anonymous player, or the user is
 * prompted to sign in. Sending checks for text and a receiver, then starts the current player's
 * asynchronous send with a completion handler that runs once. On success a toast shows and a
 * one-shot timer opens a thread with the receiver after a second; on failure a toast and a network
 * error line appear.
 */
using ElviRix.Silverlight.LanguageResources;
using ElviRix.Silverlight.Utility;
using System.Threading;
using System.Windows;
using ElviRix.Silverlight.Controls;
using ElviRix.Features;
using Microsoft.Phone.Controls;


namespace ElviRix.Silverlight.Forms
{
    public partial class SendMessagePage : PhoneApplicationPage
    {
        public SendMessagePage()
        {
            InitializeComponent();           
        }

        private void AddToPlayer_Click(object sender, RoutedEventArgs e)
        {
            // Each link of the session chain is checked in turn, so a missing session or player
            // falls through to the sign-in prompt instead of dereferencing null.
            if(NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid && NorroNexGameManager.CurrentSession.CurrentPlayer != null && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                NorroNexUIManager.ShowToPlayerSelection();
            }
            else
            {
                // The logon page opens only when the box returns OK.
                MessageBoxResult result = MessageBox.Show(AppResources.SignInMission, "", MessageBoxButton.OK);

                if (result == MessageBoxResult.OK)
                {
                    NorroNexUIManager.ShowLogon();
                }
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (_SendToPlayer != null)
            {
                SendTo.Text = _SendToPlayer.Title;
                // With a receiver already fixed, hiding the picker stops it from being changed on
                // this page.
                AddToPlayer.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Clearing the static receiver on leave means a later visit starts with no receiver
            // unless one is set again before navigating here; it is also cleared before the
            // one-second timer reads it, so leaving early skips opening the new thread.
            _SendToPlayer = null;
        }

        /// <summary>
        /// Static, so the receiver outlives any one page instance and is read again by the timer
        /// callback.
        /// </summary>
        internal static Player _SendToPlayer { get; set; }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            // Text is checked before the receiver, so an empty message with no receiver reports
            // only the empty-content warning.
            if (string.IsNullOrEmpty(_ChatBox.Text))
            {
                MessageBox.Show(AppResources.NullContentWarningText);
                return;
            }

            if (_SendToPlayer == null)
            {
                MessageBox.Show(AppResources.SendMessagePage_NullReceiverWarningText);
                return;
            }

            SendMessage();
        }

        private void SendMessage()
        {
            // When the login check fails nothing is sent and the progress indicator is left
            // unchanged.
            if (NorroNexGuide.CheckLogin())
            {
                ProgressIndicator.IsIndeterminate = true;

                ElviRix.Features.MyPlayer player = NorroNexGameManager.CurrentSession.CurrentPlayer as ElviRix.Features.MyPlayer;
                // A handler is added on every send and removed in the completion handler, so
                // repeated sends do not stack handlers.
                player.SendMessageCompleted += new AsyncEventHandler(player_SendMessageCompleted);
                player.SendMessage(_SendToPlayer, _ChatBox.Text);           
            }
        }

        void player_SendMessageCompleted(object sender, AsyncEventArgs e)
        {
            ElviRix.Features.MyPlayer player = sender as ElviRix.Features.MyPlayer;

            if (player != null)
            {
                player.SendMessageCompleted -= player_SendMessageCompleted;

                // The UI updates are queued on the page's dispatcher rather than run on whatever
                // thread raised the completion.
                this.Dispatcher.BeginInvoke(() =>
                {
                    ProgressIndicator.IsIndeterminate = false;

                    if (e.Result.ReturnValue)
                    {
                        ToastPrompt toastPrompt = new ToastPrompt();
                        toastPrompt.Message = AppResources.SendMessagePage_SendMessageSucceedText;
                        toastPrompt.Show();

                        System.Threading.Timer timer1 = new System.Threading.Timer(OnTimerDone);
                        // A due time of 1000 ms with period -1 fires the callback once, on a
                        // thread-pool thread.
                        timer1.Change(1000, -1);
                    }
                    else
                    {
                        ToastPrompt toastPrompt = new ToastPrompt();
                        toastPrompt.Message = AppResources.SendMessagePage_SendMessageFailedText;
                        toastPrompt.Show();

                        NoResult.Text = AppResources.Network_ConnectFailedText;
                        NoResult.Visibility = Visibility.Visible;
                    }
                });
            }
        }

        private void OnTimerDone(object state)
        {
            // The timer thread cannot touch page state directly, so the work is queued on the
            // dispatcher.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (_SendToPlayer != null && NorroNexGuide.CheckLogin())
                {
                    // The thread and flag are set before ShowMessage navigates.
                    MessagesPage._CurrentThread = new ElviRix.Features.MessageThread(NorroNexGameManager.CurrentSession.CurrentPlayer, _SendToPlayer);
                    MessagesPage._IsFromSendMessagesPage = true;
                    NorroNexUIManager.ShowMessage();
                }
            });
        }

        private void _ChatBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Above 600 pixels of box height the scroll bar appears as needed; at or below it
            // scrolling is disabled.
            if (_ChatBox.ActualHeight > 600)
                _ScrollViewer.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto;
            else
                _ScrollViewer.VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Disabled;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded and Unloaded start the page's enter and leave transition effects.
            PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedFromEffect(this);
        }

    }
}
