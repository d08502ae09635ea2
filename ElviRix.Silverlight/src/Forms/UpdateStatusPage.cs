/*
 * Runs one compose page that either posts a new status, comments on or replies to an existing
 * status, or reposts it, chosen by the static _Type that is set before navigation along with
 * _OriginStatus, _ScreenShot and _Tag. On a New navigation, OnNavigatedTo calls InitializeStragety
 * to set the title, the panels and the starting text for the mode. It then fills a row of image
 * check boxes, one per SNS provider of the current session, either at once or after session
 * creation completes. The send button disables itself and dispatches by _Type to UpdateStatus,
 * BeginComment or BeginRepost; these may detour through logon or social connect, whose callbacks
 * re-enter the same methods. Completion handlers run on the dispatcher, unsubscribe themselves,
 * re-enable the shared btn field, show a toast and, on success, start a one-second timer that
 * navigates back.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.IO;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.Utility;
using ElviRix.Silverlight.LanguageResources;
using ElviRix.Features;

namespace ElviRix.Silverlight.Forms
{
    public partial class UpdateStatusPage : PhoneApplicationPage
    {
        /// <summary>
        /// Upper bound on Content.Text, checked only in UpdateStatus before a new post; the comment
        /// and repost paths do not test it.
        /// </summary>
        private const int MaxLength = 140;

        //用此变量来判断页面是否可以正常显示。导航到本页面时会检测此变量的值，如果为False则跳转之前的页面。否则正常显示。
        internal static bool _Tag = false;

        /// <summary>
        /// Image attached to a new post, set by the caller before navigation or by task_Completed
        /// after a photo is picked. UpdateStatus tests screenShot.Source to decide whether to
        /// attach, then encodes this bitmap.
        /// </summary>
        internal static WriteableBitmap _ScreenShot;

        /// <summary>
        /// Mode of the page, read by the load handler, InitializeStragety, GetContent and both send
        /// dispatchers (SendButton_Click and LoginCompleted); it is set before navigating here.
        /// </summary>
        internal static UpdateStatusType _Type;

        /// <summary>
        /// Status being commented on, replied to or reposted. Its CommentCompleted and
        /// RepostCompleted events are subscribed on each send and removed in the handlers. When it
        /// is null, comment and repost sends return without a request.
        /// </summary>
        internal static NorroNexStatus _OriginStatus;

        /// <summary>
        /// Title of the account being replied to, read from the "commentTo" query value in Reply
        /// mode and used both in the page title and in the reply prefix built by GetContent.
        /// </summary>
        private string commentTo;

        /// <summary>
        /// Send button captured on click. The completion handlers and ConnectCompleted dereference
        /// it directly, so those paths rely on a click having set it first.
        /// </summary>
        private ApplicationBarIconButton btn;

        public UpdateStatusPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(UpdateStatusPage_Loaded);
        }

        /// <summary>
        /// Places the caret after load. For a repost it goes at the start, so typed text comes
        /// before the prefilled "//@" trail; otherwise it goes after any prefilled text. The box
        /// then takes focus.
        /// </summary>
        private void UpdateStatusPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (_Type == UpdateStatusType.Repost)
            {
                this.Content.SelectionStart = 0;
            }
            else
            {
                this.Content.SelectionStart = this.Content.Text.Length;
            }

            this.Content.Focus();
        }

        /// <summary>
        /// Configures the page for _Type: the title, which panels show, and the starting text. New
        /// shows the picture and SNS panels; Comment and Reply hide them and may show the
        /// also-repost option; any other value is handled as Repost and may show the
        /// comment-to-publisher options.
        /// </summary>
        private void InitializeStragety()
        {
            if (_Type == UpdateStatusType.New)
            {
                ApplicationTitle.Text = AppResources.UpdateStatusPage_NewStatusTitle;
                PicturePanel.Visibility = Visibility.Visible;
                SNSPanel.Visibility = Visibility.Visible;

                // A new post can be prefilled from the "content" query value; an absent or empty
                // value leaves the text unchanged.
                if (this.NavigationContext.QueryString.ContainsKey("content"))
                {
                    string content = this.NavigationContext.QueryString["content"];
                    if (!string.IsNullOrEmpty(content))
                    {
                        Content.Text = content;
                    }
                }
            }
            else if (_Type == UpdateStatusType.Comment)
            {
                ApplicationTitle.Text = AppResources.UpdateStatusPage_CommentStatusTitle;
                PicturePanel.Visibility = Visibility.Collapsed;
                SNSPanel.Visibility = Visibility.Collapsed;
                SetPictureButton.Visibility = Visibility.Collapsed;

                CommentWithRepostStrategy();
            }
            else if (_Type == UpdateStatusType.Reply)
            {
                // The query string is indexed directly, so Reply mode needs a "commentTo" value in
                // the navigation URI; a missing key throws.
                commentTo = this.NavigationContext.QueryString["commentTo"];

                // Example: a title resource of "Reply" and commentTo "abc" give "Reply abc".
                ApplicationTitle.Text = string.Format(AppResources.UpdateStatusPage_ReplyToTitle + " {0}", commentTo);
                PicturePanel.Visibility = Visibility.Collapsed;
                SNSPanel.Visibility = Visibility.Collapsed;
                SetPictureButton.Visibility = Visibility.Collapsed;

                CommentWithRepostStrategy();
            }
            else
            {
                ApplicationTitle.Text = AppResources.UpdateStatusPage_RepostStautsTitle;
                PicturePanel.Visibility = Visibility.Collapsed;
                SNSPanel.Visibility = Visibility.Collapsed;
                SetPictureButton.Visibility = Visibility.Collapsed;

                RepostWithCommentStrategy();
            }

            // This runs for every branch except a new post, so the text set from the "content"
            // query value for a new post is kept.
            if (_Type != UpdateStatusType.New)
                Content.Text = GetContent(_OriginStatus);
            // The attached image is assigned in every mode, but this method makes the picture
            // panel visible only for New.
            screenShot.Source = _ScreenShot;
        }

        private String GetContent(NorroNexStatus status)
        {
            if (status == null)
            {
                return string.Empty;
            }

            String content = string.Empty;
            if (_Type == UpdateStatusType.Repost)
            {
                if (_OriginStatus.Origin != null && !_OriginStatus.Origin.IsDeleted)
                {
                    content = string.Format("//@{0}: {1}", GetPublisherTitle(status), status.Content);
                }
            }

            if (_Type == UpdateStatusType.Reply)
            {
                content = string.Format("{0}@{1}: ", AppResources.UpdateStatusPage_ReplyText, commentTo);
            }

            return content;
        }

        /// <summary>
        /// Labels the comment-to-publisher box with the publisher title. The original-publisher box
        /// is shown only when the status is itself a repost and its publisher ID differs from the
        /// origin's publisher ID; BeginRepost reads that box only while it is visible.
        /// </summary>
        private void RepostWithCommentStrategy()
        {
            if (_OriginStatus != null)
            {
                _CommentContainer.Visibility = Visibility.Visible;
                _CommentToPublisher.Content = string.Format("{0} {1}", AppResources.UpdateStatusPage_CommentToPublisherCheckBoxContent, GetPublisherTitle(_OriginStatus));

                if (_OriginStatus.Origin != null && _OriginStatus.Publisher.ID != _OriginStatus.Origin.Publisher.ID)
                {
                    _CommentToOriginalPublisher.Visibility = Visibility.Visible;
                    _CommentToOriginalPublisher.Content = string.Format("{0} {1}", AppResources.UpdateStatusPage_CommentToOriginaPublisherCheckBoxContent, GetPublisherTitle(_OriginStatus.Origin));
                }
            }
        }

        /// <summary>
        /// Shows the also-repost box for comments and replies, unless the status is a repost whose
        /// origin was deleted; with no _OriginStatus, nothing changes.
        /// </summary>
        private void CommentWithRepostStrategy()
        {
            if (_OriginStatus != null)
            {
                if (_OriginStatus.Origin != null && _OriginStatus.Origin.IsDeleted)
                {
                    return;
                }
                _RepostContainer.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Display title for a status: the publisher title for Normal, the fixed app name for
        /// GlobalAnnouncement, and the game name for every other type; a null status gives empty.
        /// </summary>
        private string GetPublisherTitle(NorroNexStatus status)
        {
            if (status == null)
            {
                return string.Empty;
            }
            else
            {
                string result = string.Empty;
                if (status.Type == StatusType.Normal)
                {
                    result = status.Publisher.Title;
                }
                else if (status.Type == StatusType.GlobalAnnouncement)
                {
                    result = "ElviRix";
                }
                else
                {
                    result = status.GameName;
                }
                return result;
            }
        }

        /// <summary>
        /// 根据页面跳转的方式进行操作
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (!_Tag)//如果判断值为假,则返回上一个页面
            {
                // Going back happens only when there is history; the method then carries on to the
                // New-navigation check below.
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }

            // Initialization and provider loading run only for New navigation. Returning here by
            // back navigation, for instance from the photo chooser or a logon page, keeps the
            // typed text, the image and the existing check boxes instead of adding a second set.
            if (e.NavigationMode == NavigationMode.New)
            {
                InitializeStragety();

                if (NorroNexGuide.CheckSession())
                {
                    // Providers already in the session are shown at once; with an empty list, the
                    // page subscribes to CreateSessionCompleted and builds the same boxes there.
                    if (NorroNexGameManager.CurrentSession.SNSProviders.Count > 0)
                    {
                        foreach (SNSProvider sp in NorroNexGameManager.CurrentSession.SNSProviders)
                        {
                            // Each provider becomes a 70x70 image check box whose Tag holds the
                            // provider, which GetSelectedSNSProvider reads back. The logo must be
                            // an absolute URI, or the Uri constructor throws.
                            Uri uri = new Uri(sp.Logo, UriKind.Absolute);
                            BitmapImage image = new BitmapImage(uri);
                            ImageCheckBox cb = new ImageCheckBox()
                            {
                                OriginalImageSource = image,
                                Width = 70,
                                Height = 70,
                                Margin = new Thickness(12, 0, 10, 0),
                                Tag = sp
                            };
                            cb.Checked += new RoutedEventHandler(icb_Checked);
                            SNSProviders.Children.Add(cb);
                        }
                    }
                    else
                    {
                        NorroNexGameManager.CurrentSession.CreateSessionCompleted += new AsyncEventHandler(CurrentSession_CreateSessionCompleted);
                    }
                }
            }
        }

        private void CurrentSession_CreateSessionCompleted(object sender, AsyncEventArgs e)
        {
            // The event may arrive off the UI thread, so the box creation is marshalled through
            // the dispatcher; a failed session creation adds no boxes.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (e.Result.ReturnValue)
                {
                    foreach (SNSProvider sp in NorroNexGameManager.CurrentSession.SNSProviders)
                    {
                        Uri uri = new Uri(sp.Logo, UriKind.Absolute);
                        BitmapImage image = new BitmapImage(uri);
                        ImageCheckBox cb = new ImageCheckBox()
                        {
                            OriginalImageSource = image,
                            Width = 70,
                            Height = 70,
                            Margin = new Thickness(12, 0, 10, 0),
                            Tag = sp
                        };
                        cb.Checked += new RoutedEventHandler(icb_Checked);
                        SNSProviders.Children.Add(cb);
                    }
                }
            });
        }

        /// <summary>
        /// Makes the provider boxes a single choice: checking one unchecks every other child. The
        /// cast expects every child of SNSProviders to be an ImageCheckBox.
        /// </summary>
        private void icb_Checked(object sender, RoutedEventArgs e)
        {
            ImageCheckBox currentCB = sender as ImageCheckBox;

            for (int i = 0; i < SNSProviders.Children.Count; i++)
            {
                ImageCheckBox icb = SNSProviders.Children[i] as ImageCheckBox;
                if (currentCB != icb)
                {
                    icb.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// The button is disabled before dispatching so a second tap cannot start another request;
        /// the completion handlers, ConnectCompleted and LoginCompleted turn it back on. Reply uses
        /// the same comment path as Comment.
        /// </summary>
        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            btn = sender as ApplicationBarIconButton;
            btn.IsEnabled = false;

            switch (_Type)
            {
                case UpdateStatusType.New:
                    UpdateStatus();
                    break;
                case UpdateStatusType.Comment:
                    BeginComment();
                    break;
                case UpdateStatusType.Repost:
                    BeginRepost();
                    break;
                case UpdateStatusType.Reply:
                    BeginComment();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Posts a new status after checking, in order, the session, that there is text or an
        /// image, and the length limit. With a provider checked, it posts through that provider's
        /// contract, and a missing contract opens social connect, whose callback reruns this
        /// method. With no provider, an anonymous player is sent to logon, whose callback repeats
        /// the send dispatch.
        /// </summary>
        private void UpdateStatus()
        {
            if (!NorroNexGuide.CheckSession())
            {
                return;
            }

            // Empty text is allowed when an image is attached; the image branch then supplies
            // placeholder text.
            if (string.IsNullOrEmpty(Content.Text) && screenShot.Source == null)
            {
                MessageBox.Show(AppResources.NullContentWarningText);
                return;
            }

            // Example: 141 characters are refused with a warning; 140 are sent.
            if (Content.Text.Length > MaxLength)
            {
                MessageBox.Show(AppResources.UpdateStatusPage_OverlengthWarningText);
                return;
            }

            MyPlayer player = NorroNexGameManager.CurrentSession.CurrentPlayer;
            MyStatus status = null;

            SNSProvider provider = this.GetSelectedSNSProvider();

            if (provider != null)
            {
                SNSContract contract = player.GetSNSContract(provider);
                if (contract == null)
                {
                    NorroNexUIManager.ShowSocialConnect(provider, ConnectCompleted);
                    return;
                }

                status = new MyStatus(contract);
                status.UpdateStatusCompleted += new AsyncEventHandler(status_UpdateStatusCompleted);
            }
            else
            {
                if (player.IsAnonymous)
                {
                    NorroNexUIManager.ShowLogon(LoginCompleted);
                    return;
                }
                else
                {
                    status = new MyStatus();
                    status.UpdateStatusCompleted += new AsyncEventHandler(status_UpdateStatusCompleted);
                }
            }

            // Without an image only the text is sent. With one, _ScreenShot is encoded in memory
            // as a JPEG at quality 100 and sent as bytes along with the text.
            if (screenShot.Source == null)
            {
                status.UpdateStatus(Content.Text);
            }
            else
            {
                btn.IsEnabled = false;
                // The busy indicator is turned on only for image posts; the completion handler
                // turns it off in both cases.
                ProgressIndicator.IsIndeterminate = true;
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    _ScreenShot.SaveJpeg(memoryStream, _ScreenShot.PixelWidth, _ScreenShot.PixelHeight, 0, 100);
                    byte[] bytes = memoryStream.ToArray();

                    // screenShot.Source is non-null in this branch, so this only fills an empty
                    // box with the share-image text, which also stays visible in the text box.
                    if (screenShot.Source != null && string.IsNullOrEmpty(Content.Text))
                        Content.Text = AppResources.UpdateStatusPage_ShareImageText;

                    status.UpdateStatus(Content.Text, bytes);
                }
            }
        }

        /// <summary>
        /// Runs when the logon UI closes. It re-enables the button, and if the player is now logged
        /// in, it repeats the same dispatch on _Type as SendButton_Click; the send methods may
        /// disable the button again.
        /// </summary>
        private void LoginCompleted(object sender, EventArgs e)
        {
            if (btn != null)
                btn.IsEnabled = true;

            if (NorroNexGuide.CheckLogin())
            {
                switch (_Type)
                {
                    case UpdateStatusType.New:
                        UpdateStatus();
                        break;
                    case UpdateStatusType.Comment:
                        BeginComment();
                        break;
                    case UpdateStatusType.Repost:
                        BeginRepost();
                        break;
                    case UpdateStatusType.Reply:
                        BeginComment();
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Callback from social connect: with a contract, UpdateStatus runs again from the top;
        /// without one, the button is re-enabled so the user can try again.
        /// </summary>
        private void ConnectCompleted(object sender, SocialConnectCompletedEventArgs e)
        {
            if (e.Contract != null)
            {
                this.UpdateStatus();
            }
            else
            {
                btn.IsEnabled = true;
            }
        }

        #region UpdateStatusComplete

        /// <summary>
        /// Handles the post result on the UI thread. Removing a new delegate works because
        /// delegates to the same method and target compare equal. On success, the returned status
        /// time is converted to local time, a toast is shown, and a timer returns to the previous
        /// page.
        /// </summary>
        private void status_UpdateStatusCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                MyStatus status = sender as MyStatus;
                status.UpdateStatusCompleted -= new AsyncEventHandler(status_UpdateStatusCompleted);

                #region

                btn.IsEnabled = true;

                if (e.Result.ReturnValue)
                {
                    NorroNexStatus _status = e.Result.Tag as NorroNexStatus;
                    _status.DateTime = _status.DateTime.ToLocalTime();

                    ToastPrompt toast = new ToastPrompt() { Message = AppResources.UpdateStatusPage_UpdateStatusSucceedText };
                    toast.Show();
                    Timer t = new Timer(OnTimerDone);
                    // A period of -1 (Timeout.Infinite) makes the timer fire once, 1000 ms after
                    // this call.
                    t.Change(1000, -1);
                }
                else
                {
                    // For these three error codes, the post is retried by running UpdateStatus
                    // again, which builds a new MyStatus and subscribes afresh; each such failure
                    // starts another full attempt.
                    if (e.Result.ErrorCode == 1029 || e.Result.ErrorCode == 1025 || e.Result.ErrorCode == 1024)
                    {
                        UpdateStatus();//重新更新状态.
                    }
                    else
                    {
                        ToastPrompt toast = new ToastPrompt() { Message = AppResources.Network_ConnectFailedText };
                        toast.Show();
                    }
                }

                ProgressIndicator.IsIndeterminate = false;

                #endregion
            });
        }

        /// <summary>
        /// Returns the provider of the checked box, or null when none is checked. If several boxes
        /// were checked, the last one in child order wins, though icb_Checked unchecks the others
        /// whenever a box is checked.
        /// </summary>
        private SNSProvider GetSelectedSNSProvider()
        {
            SNSProvider result = null;

            for (int i = 0; i < SNSProviders.Children.Count; i++)
            {
                ImageCheckBox icb = SNSProviders.Children[i] as ImageCheckBox;
                if (icb != null)
                {
                    if (icb.IsChecked.Value)
                    {
                        result = icb.Tag as SNSProvider;
                    }
                }
            }

            return result;
        }

        #endregion

        #region CommentWithRepostStrategy

        /// <summary>
        /// The repost is started right after the comment, without waiting for CommentCompleted;
        /// each request has its own completion handler, and each handler re-enables the button and
        /// may navigate back.
        /// </summary>
        private void BeginComment()
        {
            CommentStatus(Content.Text);

            if (_CommentWithRepost.IsChecked.Value)
            {
                // For a reply or comment with "also repost" checked, the typed text is passed with
                // append set to true, so the origin trail of the status is added to the repost.
                RepostStatus(Content.Text, true);
            }
        }

        /// <summary>
        /// Comments on _OriginStatus. It returns silently with no session, empty text or no status;
        /// an anonymous player is sent to logon, whose callback reruns the whole send. The handler
        /// is subscribed before Comment is called, so an early result is not missed.
        /// </summary>
        private void CommentStatus(String content)
        {
            if (!NorroNexGuide.CheckSession())
            {
                return;
            }

            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            if (_OriginStatus == null)
            {
                return;
            }

            MyPlayer player = NorroNexGameManager.CurrentSession.CurrentPlayer;
            if (player.IsAnonymous)
            {
                NorroNexUIManager.ShowLogon(LoginCompleted);
                return;
            }

            btn.IsEnabled = false;
            ProgressIndicator.IsIndeterminate = true;


            _OriginStatus.CommentCompleted += new AsyncEventHandler(_OriginStatus_CommentCompleted);
            _OriginStatus.Comment(content);
        }

        /// <summary>
        /// Comments on the origin of a repost and is called only from BeginRepost. Unlike
        /// CommentStatus, it does not touch the button or the progress indicator, subscribes no
        /// completion handler, and opens logon without a callback.
        /// </summary>
        private void CommentOriginalStatus(string content)
        {
            if (!NorroNexGuide.CheckSession())
            {
                return;
            }

            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            if (_OriginStatus == null || _OriginStatus.Origin == null)
            {
                return;
            }
            MyPlayer player = NorroNexGameManager.CurrentSession.CurrentPlayer;
            if (player.IsAnonymous)
            {
                NorroNexUIManager.ShowLogon();
                return;
            }

            _OriginStatus.Origin.Comment(content);
        }

        private void _OriginStatus_CommentCompleted(object sender, AsyncEventArgs e)
        {
            // Handles the comment result on the UI thread. It clears the busy state, then either
            // shows a success toast and schedules the return after one second, or shows a failure
            // toast and stays on the page.
            this.Dispatcher.BeginInvoke(() =>
            {
                _OriginStatus.CommentCompleted -= new AsyncEventHandler(_OriginStatus_CommentCompleted);
                #region

                btn.IsEnabled = true;
                ProgressIndicator.IsIndeterminate = false;

                if (e.Result.ReturnValue)
                {
                    ToastPrompt toast = new ToastPrompt() { Message = AppResources.UpdateStatusPage_CommentStatusSucceedText };
                    toast.Show();
                    Timer t = new Timer(OnTimerDone);
                    t.Change(1000, -1);
                }
                else
                {
                    ToastPrompt toast = new ToastPrompt() { Message = AppResources.UpdateStatusPage_CommentStatusFailedText };
                    toast.Show();
                }
                #endregion
            });
        }

        #endregion

        #region RepostWithCommentStrategy

        /// <summary>
        /// Reposts with the typed text, or with the default repost text when the box is empty. The
        /// trail is not appended, because GetContent already put it in the text box for Repost
        /// mode.
        /// </summary>
        private void BeginRepost()
        {
            string content = Content.Text;
            if (string.IsNullOrEmpty(content))
            {
                content = AppResources.UpdateStatusPage_RepostStautsText;
            }
            RepostStatus(content, false);

            if (_CommentToPublisher.IsChecked.Value)
            {
                // The comment reuses the repost text, including the default repost text when the
                // box was empty.
                CommentStatus(content);
            }

            // The original-publisher box counts only when RepostWithCommentStrategy made it
            // visible, so a hidden but checked box has no effect.
            if (_CommentToOriginalPublisher.Visibility == Visibility.Visible)
            {
                if (_CommentToOriginalPublisher.IsChecked.Value)
                {
                    CommentOriginalStatus(content);
                }
            }
        }

        /// <summary>
        /// Reposts _OriginStatus with the given text, after the same session, empty-text,
        /// null-status and login checks as CommentStatus; the handler is subscribed before Repost
        /// is called.
        /// </summary>
        private void RepostStatus(String content, bool IsAppendOriginalContent)
        {
            if (!NorroNexGuide.CheckSession())
            {
                return;
            }

            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            if (_OriginStatus == null)
            {
                return;
            }

            MyPlayer player = NorroNexGameManager.CurrentSession.CurrentPlayer;
            if (player.IsAnonymous)
            {
                NorroNexUIManager.ShowLogon(LoginCompleted);
                return;
            }

            btn.IsEnabled = false;
            ProgressIndicator.IsIndeterminate = true;

            String contentWithOriginalContent = content;
            // With append set, the comment text is followed directly by the repost trail of the
            // status, with no separator.
            if (IsAppendOriginalContent && _OriginStatus.Origin != null && !_OriginStatus.Origin.IsDeleted)
            {
                // Example: content "nice", publisher title "abc" and status text "hi" give
                // "nice//@abc: hi".
                contentWithOriginalContent += string.Format("//@{0}: {1}", GetPublisherTitle(_OriginStatus), _OriginStatus.Content);
            }

            _OriginStatus.RepostCompleted += new AsyncEventHandler(_OriginStatus_RepostCompleted);
            _OriginStatus.Repost(contentWithOriginalContent);
        }

        private void _OriginStatus_RepostCompleted(object sender, AsyncEventArgs e)
        {
            // Handles the repost result on the UI thread. Like the post handler, it converts the
            // returned status time to local time, then either shows a toast and schedules the
            // return on success, or shows a failure toast.
            this.Dispatcher.BeginInvoke(() =>
            {
                _OriginStatus.RepostCompleted -= new AsyncEventHandler(_OriginStatus_RepostCompleted);
                #region

                btn.IsEnabled = true;
                ProgressIndicator.IsIndeterminate = false;

                if (e.Result.ReturnValue)
                {
                    NorroNexStatus status = e.Result.Tag as NorroNexStatus;
                    status.DateTime = status.DateTime.ToLocalTime();

                    ToastPrompt toast = new ToastPrompt() { Message = AppResources.UpdateStatusPage_RepostSucceedText };
                    toast.Show();
                    Timer t = new Timer(OnTimerDone);
                    t.Change(1000, -1);
                }
                else
                {
                    ToastPrompt toast = new ToastPrompt() { Message = AppResources.UpdateStatusPage_RepostFailedText };
                    toast.Show();
                }
                #endregion
            });
        }

        #endregion

        #region ChangePicture

        private void SetPictureButton_Click(object sender, RoutedEventArgs e)
        {
            ChangePicture();
        }

        /// <summary>
        /// Opens the photo picker with the camera option; any exception from showing it is
        /// swallowed, and the page stays as it is.
        /// </summary>
        private void ChangePicture()
        {
            try
            {
                PhotoChooserTask photoChooserTask = new PhotoChooserTask();
                photoChooserTask.ShowCamera = true;
                photoChooserTask.Completed += new EventHandler<PhotoResult>(task_Completed);
                photoChooserTask.Show();
            }
            catch (System.Exception)
            { }
        }

        /// <summary>
        /// Uses a picked photo as the attachment: shows it, copies it into a WriteableBitmap for
        /// UpdateStatus to encode, and reveals the picture panel. A cancelled pick has a null
        /// ChosenPhoto and changes nothing.
        /// </summary>
        private void task_Completed(object sender, PhotoResult e)
        {
            if (e.ChosenPhoto != null)
            {
                BitmapImage bi = new BitmapImage();
                bi.SetSource(e.ChosenPhoto);
                screenShot.Source = bi;
                _ScreenShot = new WriteableBitmap(screenShot.Source as BitmapSource);
                PicturePanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Removes the attachment from view. UpdateStatus decides by screenShot.Source, so the post
        /// goes out without an image even though _ScreenShot still holds the last bitmap.
        /// </summary>
        private void DeleteImage_Tap(object sender, GestureEventArgs e)
        {
            screenShot.Source = null;
            this.PicturePanel.Visibility = Visibility.Collapsed;
        }
        #endregion

        /// <summary>
        /// A System.Threading.Timer callback runs on a thread-pool thread, so navigation is
        /// marshalled to the dispatcher; it goes back only if there is history.
        /// </summary>
        private void OnTimerDone(object state)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();
            });
        }
        
        #region Share

        /// <summary>
        /// Passes the current text to the email composer as its body; the image and the send state
        /// are not involved, and errors from showing the task are ignored.
        /// </summary>
        private void _ShareEmailMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                EmailComposeTask task = new EmailComposeTask();
                task.Body = Content.Text;
                task.Show();
            }
            catch { }
        }

        /// <summary>
        /// Works like the email share, using the SMS composer with the current text as its body.
        /// </summary>
        private void _ShareSMSMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                SmsComposeTask task = new SmsComposeTask();
                task.Body = Content.Text;
                task.Show();
            }
            catch { }
        }

        #endregion

        /// <summary>
        /// Plays the enter transition when the page loads; the unload handler below plays the leave
        /// transition.
        /// </summary>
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
