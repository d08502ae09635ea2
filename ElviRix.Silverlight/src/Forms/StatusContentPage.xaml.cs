/*
 * Shows one status in a pivot page: the status itself with its publisher, counts, text, picture
 * and any origin status it reposts, plus comment and repost lists that are loaded in pages. The
 * status arrives through the static _Status, which another page sets before navigating here;
 * OnNavigatedTo fills the UI from it and sets which app bar menu items are enabled. Selecting a
 * pivot item or scrolling a list to its bottom starts an asynchronous load on _Status. The
 * completion handler is attached just before each call and detached when it fires, and it updates
 * the observable collections through the Dispatcher. On leaving, the status fields are saved into
 * the page State, and Activated rebuilds a status from them when the page is entered with no
 * static status.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using ElviRix.Features;
using ElviRix.Silverlight.LanguageResources;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Forms
{
    public partial class StatusContentPage : PhoneApplicationPage
    {
        /// <summary>
        /// Number of items asked for per request; the comment and repost offsets also advance by
        /// this amount after each successful load.
        /// </summary>
        private const int PAGE_SIZE = 30;

        /// <summary>
        /// Upper bound on how far paging may reach. Follow-up requests ask for at most MAXSIZE
        /// minus the new offset items, e.g. at offset 990 the count is Math.Min(9, 30) = 9.
        /// </summary>
        private const int MAXSIZE = 999;
 
        #region Members

        /// <summary>
        /// Status shown by the page. It is static so a caller can assign it before navigation, and
        /// Activated replaces it with a rebuilt status when it is null on entry.
        /// </summary>
        internal static NorroNexStatus _Status;

        #region Comments

        /// <summary>
        /// Bound to _CommentsListBox in the constructor; each successful load clears it and refills
        /// it from _Status.Comments.Statuses.
        /// </summary>
        private ObservableCollection<NorroNexStatus> _Comments = new ObservableCollection<NorroNexStatus>();
        /// <summary>
        /// True while a comments request is in flight, so GetComments and the refresh button do not
        /// start a second one; reset in the completion handler.
        /// </summary>
        private bool _IsSearchingComments = false;
        /// <summary>
        /// Set from the bool in e.Result.Tag after a successful load; once false, GetComments
        /// returns without asking for more and the list's loading bar is hidden.
        /// </summary>
        private bool _CanNextComments = true;
        /// <summary>
        /// Result of the last comments request. It decides whether the next GetComments advances
        /// the offset, and the pivot only starts a load while it is false.
        /// </summary>
        private bool _SearchCommentsSuccess = false;
        /// <summary>
        /// Start index of the next comments request; advanced by PAGE_SIZE after a success and
        /// reset to 0 by the refresh button.
        /// </summary>
        private int _CommentsOffset;

        #endregion

        #region Repost

        /// <summary>
        /// Bound to _RepostsListBox; cleared and refilled from _Status.Reposts.Statuses on every
        /// successful load.
        /// </summary>
        private ObservableCollection<NorroNexStatus> _Repost = new ObservableCollection<NorroNexStatus>();
        /// <summary>
        /// Guards against overlapping repost requests in the same way as _IsSearchingComments.
        /// </summary>
        private bool _IsSearchingRepost = false;
        /// <summary>
        /// Copied from e.Result.Tag after a successful repost load; false stops further paging.
        /// </summary>
        private bool _CanNextRepost = true;
        /// <summary>
        /// Whether the last repost request succeeded; chooses between repeating the current offset
        /// and moving to the next page.
        /// </summary>
        private bool _SearchRepostSuccess = false;
        /// <summary>
        /// Start index for the next repost request; reset to 0 by the refresh button.
        /// </summary>
        private int _RepostOffset;

        #endregion

        #endregion


        public StatusContentPage()
        {
            this.InitializeComponent();

            // Binds to whatever _Status holds at construction; OnNavigatedTo binds again because
            // Activated may create a new status object.
            LayoutRoot.DataContext = _Status;

            // The list boxes keep these collection instances for the page's lifetime, so later
            // loads change their contents rather than replacing them.
            _CommentsListBox.ItemsSource = _Comments;

            _RepostsListBox.ItemsSource = _Repost;
        }

        #region Initial status content

        /// <summary>
        /// Fills the top part of the page from _Status, then shows or hides the origin panel
        /// depending on whether this status is a repost. It does nothing when there is no status.
        /// </summary>
        private void InitializeStatusContent()
        {
            if (_Status == null)
                return;

            //set info
            if (_Status != null)
            {
                SetPublisherPhoto();
                SetPublisherName();
                SetCounts();
                SetContent();
            }

            //set origin info
            if (_Status.Origin != null)
            {
                // The origin panel is made visible before its contents are set; SetOriginContent
                // may still collapse the inner content panel when the origin is deleted.
                _OriginPanel.Visibility = Visibility.Visible;
                SetOriginPubisherName();
                SetOriginContent();
            }
            else
            {
                _OriginPanel.Visibility = Visibility.Collapsed;
            }

            //set from
            SetStatusFrom();
        }

        /// <summary>
        /// Picks the avatar by status type. Normal statuses use the publisher's photo URL, any
        /// other type uses GameImage. The bundled default image is used only when a Normal status
        /// has no publisher or no photo URL; a URL that is not absolute leaves the current image
        /// unchanged.
        /// </summary>
        private void SetPublisherPhoto()
        {
            if (_Status.Type == StatusType.Normal)
            {
                //from personal
                if (_Status.Publisher != null && _Status.Publisher.PhotoUrl != null)
                {
                    Uri uriSource;
                    // Uri.TryCreate returns false for a null or relative string, so only absolute
                    // URLs get loaded.
                    if (Uri.TryCreate(_Status.Publisher.PhotoUrl, UriKind.Absolute, out uriSource) && uriSource != null)
                    {
                        _PublisherPhoto.Source = new BitmapImage(uriSource);
                    }
                }
                else
                {
                    // Relative pack URI to an image compiled into the app assembly.
                    _PublisherPhoto.Source = new BitmapImage(new Uri("/ElviRix.Silverlight;component/Images/PlayerDefault.png", UriKind.Relative));
                }
            }
            else
            {
                //from game
                Uri uriSource;
                if (Uri.TryCreate(_Status.GameImage, UriKind.Absolute, out uriSource) && uriSource != null)
                {
                    _PublisherPhoto.Source = new BitmapImage(uriSource);
                }
            }
        }

        /// <summary>
        /// Normal statuses show the publisher's Title, global announcements a fixed app name, and
        /// any other type the game name. A Normal status without a publisher leaves the text as it
        /// was.
        /// </summary>
        private void SetPublisherName()
        {
            if (_Status.Type == StatusType.Normal)
            {
                //from personal
                if (_Status.Publisher != null)
                {
                    _PublisherName.Text = _Status.Publisher.Title;
                }
            }
            else if (_Status.Type == StatusType.GlobalAnnouncement)
            {
                //feedback
                _PublisherName.Text = "ElviRix";
            }
            else
            {
                //from game
                _PublisherName.Text = _Status.GameName;
            }
        }

        /// <summary>
        /// A count of zero or less hides its panel entirely instead of showing "0".
        /// </summary>
        private void SetCounts()
        {
            //repost count
            if (_Status.RepostCount <= 0)
            {
                _RepostCountPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                _RepostCountPanel.Visibility = Visibility.Visible;
                _RepostCount.Text = _Status.RepostCount.ToString();
            }

            //comment count
            if (_Status.CommentCount <= 0)
            {
                _CommentCountPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                _CommentCountPanel.Visibility = Visibility.Visible;
                _CommentCount.Text = _Status.CommentCount.ToString();
            }
        }

        /// <summary>
        /// Turns the status text into inlines through UrlParserHelper and shows the attached
        /// picture when its URL is a well-formed absolute URI, otherwise collapses the picture
        /// element. The deleted notice starts collapsed here and only SetOriginContent shows it.
        /// </summary>
        private void SetContent()
        {
            //content
            _ContentParagraph.Inlines.Clear();
            var inlineList = UrlParserHelper.ParseContent(_Status.Content);
            foreach (var inline in inlineList)
            {
                _ContentParagraph.Inlines.Add(inline);
            }

            //picture
            if (Uri.IsWellFormedUriString(_Status.PictureUrl, UriKind.Absolute))
            {
                var bitmap = new BitmapImage(new Uri(_Status.PictureUrl, UriKind.Absolute));
                // Picture size is only known after the download, so the element is resized in the
                // completion handler.
                bitmap.DownloadCompleted += new EventHandler(bitmap_ImageOpened);
                _Picture.Source = bitmap;
            }
            else
            {
                _Picture.Visibility = Visibility.Collapsed;
            }

            //deleted
            _DeletedContent.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs when the main picture has downloaded and fits it to a width of 432 with no height
        /// limit, keeping the aspect ratio.
        /// </summary>
        private void bitmap_ImageOpened(object sender, EventArgs e)
        {
            var bitmap = sender as BitmapImage;
            // Example: a 864x600 picture is too wide, so the scale is 432/864 = 0.5 and the
            // element becomes 432x300; a 300x200 picture keeps its size.
            Size size = ComputeImageSize(432, double.PositiveInfinity, bitmap.PixelWidth, bitmap.PixelHeight);
            _Picture.Width = size.Width;
            _Picture.Height = size.Height;
        }

        private void SetOriginPubisherName()
        {
            //set publisher
            if (_Status.Origin != null && !_Status.Origin.IsDeleted)
            {
                if (_Status.Origin.Type == StatusType.Normal)
                {
                    //from personal
                    _OriginPublisherName.Text = string.Format("@{0}", _Status.Origin.Publisher.Title);
                }
                else if (_Status.Origin.Type == StatusType.GlobalAnnouncement)
                {
                    _OriginPublisherName.Text = string.Format("@{0}", "ElviRix");
                }
                else
                {
                    //from game
                    _OriginPublisherName.Text = string.Format("@{0}", _Status.Origin.GameName);
                }
            }
        }

        /// <summary>
        /// Shows the origin status text and picture, or the deleted notice in place of the content
        /// panel when the origin is flagged as deleted.
        /// </summary>
        private void SetOriginContent()
        {
            if (_Status.Origin != null)
            {
                if (!_Status.Origin.IsDeleted)
                {
                    //delete content
                    if (_OriginContentParagraph.Inlines.Count > 2)
                    {
                        for (int i = 2; i < _OriginContentParagraph.Inlines.Count; i--, i++)
                        {
                            _OriginContentParagraph.Inlines.Remove(_OriginContentParagraph.Inlines.ElementAt(i));
                        }
                    }

                    //add content
                    var inlineList = UrlParserHelper.ParseContent(_Status.Origin.Content, new SolidColorBrush(Color.FromArgb(0xff, 0x5f, 0xb8, 0xe2)), null);
                    // Origin text is parsed with a fixed blue brush and appended after the kept
                    // inlines.
                    foreach (var inline in inlineList)
                    {
                        _OriginContentParagraph.Inlines.Add(inline);
                    }

                    //picture
                    if (Uri.IsWellFormedUriString(_Status.Origin.PictureUrl, UriKind.Absolute))
                    {
                        var bitmap = new BitmapImage(new Uri(_Status.Origin.PictureUrl, UriKind.Absolute));
                        bitmap.DownloadCompleted += new EventHandler(originBitmap_ImageOpened);
                        _OriginPicture.Source = bitmap;
                        // When the origin carries a picture, the repost's own picture is
                        // collapsed, so the page shows at most one of the two.
                        _Picture.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        _OriginPicture.Visibility = Visibility.Collapsed;
                    }
                }

                // deleted content
                if (_Status.Origin.IsDeleted)
                {
                    _DeletedContent.Visibility = Visibility.Visible;
                    _OriginContentPanel.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _DeletedContent.Visibility = Visibility.Collapsed;
                    _OriginContentPanel.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Same resizing as bitmap_ImageOpened but with a maximum width of 408 for the origin
        /// picture.
        /// </summary>
        private void originBitmap_ImageOpened(object sender, EventArgs e)
        {
            var bitmap = sender as BitmapImage;
            Size size = ComputeImageSize(408, double.PositiveInfinity, bitmap.PixelWidth, bitmap.PixelHeight);
            _OriginPicture.Width = size.Width;
            _OriginPicture.Height = size.Height;
        }

        private void SetStatusFrom()
        {
            _StatusFrom.Text = _Status.Sources;
        }

        /// <summary>
        /// Scales a source size down to fit within the maximum width and height while keeping its
        /// aspect ratio, and never scales up. A negative or NaN maximum and a zero, negative or NaN
        /// source dimension throw ArgumentOutOfRangeException. With maxHeight set to positive
        /// infinity, maxHeight / sourceHeight is infinite, so Math.Min always picks the width
        /// scale.
        /// </summary>
        private Size ComputeImageSize(double maxWidth, double maxHeight, double sourceWidth, double sourceHeight)
        {
            if (maxWidth < 0 || (double.IsNaN(maxWidth)))
            {
                throw new ArgumentOutOfRangeException();
            }
            if (maxHeight < 0 || (double.IsNaN(maxHeight)))
            {
                throw new ArgumentOutOfRangeException();
            }
            if (sourceWidth <= 0 || (double.IsNaN(sourceWidth)))
            {
                throw new ArgumentOutOfRangeException();
            }
            if (sourceHeight <= 0 || (double.IsNaN(sourceHeight)))
            {
                throw new ArgumentOutOfRangeException();
            }

            var isTooWide = sourceWidth > maxWidth;
            var isTooTall = sourceHeight > maxHeight;

            // Only one axis needs to be too large. Using the smaller of the two ratios makes both
            // axes fit, e.g. 1000x500 into 432x200 gives min(0.432, 0.4) = 0.4, which is 400x200.
            if (isTooWide || isTooTall)
            {
                var minScale = Math.Min(maxWidth / sourceWidth, maxHeight / sourceHeight);
                var newSize = new Size(sourceWidth * minScale, sourceHeight * minScale);
                return newSize;
            }
            else
                return new Size(sourceWidth, sourceHeight);
        }

        #endregion

        #region Page event

        /// <summary>
        /// Restores the status from State when the static is empty, fills the page, and enables the
        /// app bar menu items only when a valid session's current player is the status publisher;
        /// in every other case they are disabled.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (_Status == null)
            {
                // Rebuilds _Status from page State only when a valid session exists; otherwise
                // _Status stays null and the block below is skipped.
                Activated();
            }
            if (_Status != null)
            {
                // Rebinding is needed because Activated may have created a new object after the
                // constructor bound the old value.
                LayoutRoot.DataContext = _Status;
                InitializeStatusContent();

                //check publisher
                if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid && NorroNexGameManager.CurrentSession.CurrentPlayer != null && _Status.Publisher != null)
                {
                    // Menu items act on the status itself, such as deleting it, so they are
                    // enabled only for the player who published it.
                    if (_Status.Publisher.ID != NorroNexGameManager.CurrentSession.CurrentPlayer.ID)
                    {
                        foreach (Controls.ApplicationBarMenuItem item in AppBar.MenuItems)
                        {
                            item.IsEnabled = false;
                        }
                    }
                    else
                    {
                        foreach (Controls.ApplicationBarMenuItem item in AppBar.MenuItems)
                        {
                            item.IsEnabled = true;
                        }
                    }
                }
                else
                {
                    foreach (Controls.ApplicationBarMenuItem item in AppBar.MenuItems)
                    {
                        item.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Saves the status into page State every time the page is left, so Activated can rebuild
        /// it if the page is entered again without a status.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            Deactivated();
        }

        /// <summary>
        /// Pivot item 0 is the status itself and loads nothing; items 1 and 2 load the first page
        /// of comments or reposts the first time they are selected, and again after a failed load,
        /// because the success flags only become true after a good result.
        /// </summary>
        private void pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (pivot.SelectedIndex)
            {
                case 0:
                    break;
                case 1:
                    // Comment pivot item
                    if (!_SearchCommentsSuccess)
                    {
                        GetComments();
                    }
                    break;
              case 2:
                    if (!_SearchRepostSuccess)
                    {
                        GetReposts();
                    }
                    break;
              default:
                    break;
            }
        }

        #endregion

        #region Common Publisher Tap

        /// <summary>
        /// Hands the picture URL to the picture viewer through a static field before navigating.
        /// The URL is used as an absolute URI without a check, on the assumption that the picture
        /// is only tappable when SetContent loaded it.
        /// </summary>
        private void Picture_Tap(object sender, GestureEventArgs e)
        {
            PictureViewPage._UriSource = new Uri(_Status.PictureUrl, UriKind.Absolute);
            NorroNexUIManager.ShowPictureView();
        }

        /// <summary>
        /// Uses the tapped element's DataContext, so it works for the page header and for list
        /// items bound to other statuses. Normal statuses open the player profile, game statuses
        /// open the game profile, and announcements do nothing.
        /// </summary>
        private void Publisher_Tap(object sender, GestureEventArgs e)
        {
            var image = sender as FrameworkElement;
            var status = image.DataContext as NorroNexStatus;
            if (status != null)
            {
                if (status.Type == StatusType.Normal)
                {
                    //from personal
                    PlayerProfilePage._Player = status.Publisher;
                    NorroNexUIManager.ShowPlayerProfile();
                }
                else if (status.Type == StatusType.GlobalAnnouncement)
                {
                    //from feedback
                    //do nothing
                }
                else
                {
                    //from game
                    NorroNexUIManager.ShowGameProfile(status.GameId, status.GameName, status.GameDeveloper, status.GameImage);
                }
            }
        }

        #endregion

        #region Origin Publisher Tap

        /// <summary>
        /// Opens the origin picture in the viewer; only a status that has an origin is handled.
        /// </summary>
        private void OriginPicture_Tap(object sender, GestureEventArgs e)
        {
            if (_Status.Origin != null)
            {
                PictureViewPage._UriSource = new Uri(_Status.Origin.PictureUrl, UriKind.Absolute);
                NorroNexUIManager.ShowPictureView();
            }
        }

        /// <summary>
        /// Navigates to the profile of the origin's publisher or game, taking the status from the
        /// tapped element's DataContext.
        /// </summary>
        private void OriginPublisher_Tap(object sender, GestureEventArgs e)
        {
            var image = sender as FrameworkElement;
            var status = image.DataContext as NorroNexStatus;
            if (status != null && status.Origin != null)
            {
                if (status.Origin.Type == StatusType.Normal)
                {
                    //from personal
                    PlayerProfilePage._Player = status.Origin.Publisher;
                    NorroNexUIManager.ShowPlayerProfile();
                }
                else if (status.Origin.Type == StatusType.GlobalAnnouncement)
                {
                    
                }
                else
                {
                    //from game
                    NorroNexUIManager.ShowGameProfile(status.Origin.GameId, status.Origin.GameName, status.Origin.GameDeveloper, status.Origin.GameImage);
                }
            }
        }

        /// <summary>
        /// Same navigation as OriginPublisher_Tap but reads the page's _Status directly instead of
        /// a DataContext.
        /// </summary>
        private void OriginPublisherHyperlink_Click(object sender, RoutedEventArgs e)
        {
            if (_Status != null && _Status.Origin != null)
            {
                if (_Status.Origin.Type == StatusType.Normal)
                {
                    //from personal
                    PlayerProfilePage._Player = _Status.Origin.Publisher;
                    NorroNexUIManager.ShowPlayerProfile();
                }
                else if (_Status.Origin.Type == StatusType.GlobalAnnouncement)
                {
                    //from feedback
                }
                else
                {
                    //from game
                    NorroNexUIManager.ShowGameProfile(_Status.Origin.GameId, _Status.Origin.GameName, _Status.Origin.GameDeveloper, _Status.Origin.GameImage);
                }
            }
        }

        #endregion
   
        #region Comments

        /// <summary>
        /// Starts one comments request if a valid session exists, no request is running, and the
        /// last result allowed more pages. After a successful load it moves the offset one page
        /// forward; after a failure or before the first load it repeats the current offset, so a
        /// failed page is asked for again.
        /// </summary>
        private void GetComments()
        {
            if (NorroNexGameManager.CurrentSession == null || !NorroNexGameManager.CurrentSession.IsValid)
                return;

            if (_IsSearchingComments)
                return;

            if (!_CanNextComments)
                return;

            _CommentsListBox.IsLoadVisible = true;

            _IsSearchingComments = true;

            // The handler is attached per request and detached in the handler itself, so each call
            // gets exactly one completion callback.
            _Status.GetCommentsCompleted += new AsyncEventHandler(_Status_GetCommentsCompleted);
            if (_SearchCommentsSuccess)
            {
                _CommentsOffset += PAGE_SIZE;
                // The count is capped so offset plus count stays within MAXSIZE, e.g. offset 960
                // asks for Math.Min(39, 30) = 30 items.
                _Status.GetComments(_CommentsOffset, Math.Min(MAXSIZE - _CommentsOffset, PAGE_SIZE));
            }
            else
            {
                _Status.GetComments(_CommentsOffset, PAGE_SIZE);
            }
        }

        /// <summary>
        /// Completion of a comments request, possibly on a background thread, so UI changes are
        /// marshalled through the Dispatcher. On success, "no result" is shown only when both the
        /// response and the current list are empty; the list is then rebuilt from _Status.Comments
        /// with times converted to local time. The flags are updated on every outcome so the next
        /// request can start.
        /// </summary>
        void _Status_GetCommentsCompleted(object sender, AsyncEventArgs e)
        {
            _Status.GetCommentsCompleted -= new AsyncEventHandler(_Status_GetCommentsCompleted);

            Dispatcher.BeginInvoke(() =>
            {
                if (e.Result.ReturnValue)
                {
                    if (_Status.Comments.Statuses.Count == 0 && _Comments.Count == 0)
                    {
                        _CommentsResult.Text = AppResources.NoResultText;
                        _CommentsResult.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _CommentsResult.Visibility = Visibility.Collapsed;
                    }

                    _Comments.Clear();

                    for (int i = 0; i < _Status.Comments.Statuses.Count; i++)
                    {
                        // The converted time is written back onto the comment object itself, so
                        // the list shows local time.
                        _Status.Comments.Statuses[i].DateTime = _Status.Comments.Statuses[i].DateTime.ToLocalTime();
                        _Comments.Add(_Status.Comments.Statuses[i]);
                    }

                    // The request layer reports in Tag whether more comments can be loaded.
                    _CanNextComments = (bool)e.Result.Tag;

                    // ListBox is auto loading;
                    SetCommentsListBoxLoadingBarVisible();
                }
                else
                {
                    // Not in pop-upwindow, just hide the Loadbar;
                    _CommentsListBox.IsLoadVisible = false;
                }

                ProgressIndicator.IsIndeterminate = false;
                _IsSearchingComments = false;
                // Set last so that a failure keeps the same offset for the next attempt.
                _SearchCommentsSuccess = e.Result.ReturnValue;
            });
        }

        /// <summary>
        /// Set CommentListBoxLoadingBar Visibility
        /// </summary>
        private void SetCommentsListBoxLoadingBarVisible()
        {
            if (!_CanNextComments)
            {
                // Not in pop-upwindow, just hide the Loadbar;
                _CommentsListBox.IsLoadVisible = false;
            }
        }

        /// <summary>
        /// Reaching the end of the list asks for the next page; GetComments ignores the call while
        /// loading or when no more pages exist.
        /// </summary>
        private void _CommentsListBox_ScrollToBottom(object sender, EventArgs e)
        {
            GetComments();
        }

        #endregion

        #region Reposts

        /// <summary>
        /// Repost counterpart of GetComments with the same session, in-flight and more-pages
        /// checks, and the same offset rule.
        /// </summary>
        private void GetReposts()
        {
            if (NorroNexGameManager.CurrentSession == null || !NorroNexGameManager.CurrentSession.IsValid)
                return;

            if (_IsSearchingRepost)
                return;

            if (!_CanNextRepost)
                return;

            _RepostsListBox.IsLoadVisible = true;

            _IsSearchingRepost = true;

            _Status.GetRepostsCompleted += new AsyncEventHandler(_Status_GetRepostsCompleted);
            if (_SearchRepostSuccess)
            {
                _RepostOffset += PAGE_SIZE;
                _Status.GetReposts(_RepostOffset, Math.Min(MAXSIZE - _RepostOffset, PAGE_SIZE));
            }
            else
            {
                _Status.GetReposts(_RepostOffset, PAGE_SIZE);
            }
        }

        /// <summary>
        /// Repost counterpart of _Status_GetCommentsCompleted: on success it rebuilds _Repost from
        /// _Status.Reposts with local times and records whether more pages exist, then clears the
        /// busy flag and stores the result.
        /// </summary>
        void _Status_GetRepostsCompleted(object sender, AsyncEventArgs e)
        {
            _Status.GetRepostsCompleted -= new AsyncEventHandler(_Status_GetRepostsCompleted);

            Dispatcher.BeginInvoke(() =>
            {
                if (e.Result.ReturnValue)
                {
                    if (_Status.Reposts.Statuses.Count == 0 && _Repost.Count == 0)
                    {
                        _RepostsResult.Text = AppResources.NoResultText;
                        _RepostsResult.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _RepostsResult.Visibility = Visibility.Collapsed;
                    }

                    _Repost.Clear();

                    for (int i = 0; i < _Status.Reposts.Statuses.Count; i++)
                    {
                        _Status.Reposts.Statuses[i].DateTime = _Status.Reposts.Statuses[i].DateTime.ToLocalTime();
                        _Repost.Add(_Status.Reposts.Statuses[i]);
                    }

                    _CanNextRepost = (bool)e.Result.Tag;

                    // ListBox is auto loading;
                    SetRepostListBoxLoadingBarVisible();
                }
                else
                {
                    // Not in pop-upwindow, just hide the Loadbar;
                    _RepostsListBox.IsLoadVisible = false;
                }

                ProgressIndicator.IsIndeterminate = false;
                _IsSearchingRepost = false;
                _SearchRepostSuccess = e.Result.ReturnValue;
            });
        }

        /// <summary>
        /// Set RepostListBoxLoadingBar Visibility
        /// </summary>
        private void SetRepostListBoxLoadingBarVisible()
        {
            if (!_CanNextRepost)
            {
                // Not in pop-upwindow, just hide the Loadbar;
                _RepostsListBox.IsLoadVisible = false;
            }
        }

        private void _RepostsListBox_ScrollToBottom(object sender, EventArgs e)
        {
            GetReposts();
        }

        #endregion

        #region App bar event

        /// <summary>
        /// Reloads the first page of the selected list. It needs a logged-in user and an idle list,
        /// and unlike GetComments it ignores the more-pages flag and shows the page progress
        /// indicator instead of the list's loading bar.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            switch (pivot.SelectedIndex)
            {
                case 0:
                    break;
                case 1:
                    // Comment pivot item
                    if (!NorroNexGuide.CheckLogin())
                        return;

                    if (_IsSearchingComments)
                        return;

                    _IsSearchingComments = true;

                    ProgressIndicator.IsIndeterminate = true;

                    // Starting over from offset 0 lets the completion handler's rebuild replace
                    // whatever was shown.
                    _CommentsOffset = 0;

                    _Status.GetCommentsCompleted += new AsyncEventHandler(_Status_GetCommentsCompleted);
                    _Status.GetComments(_CommentsOffset, PAGE_SIZE);
                    break;
                case 2:
                    // Repost pivot item
                    if (!NorroNexGuide.CheckLogin())
                        return;

                    if (_IsSearchingRepost)
                        return;

                    _IsSearchingRepost = true;

                    ProgressIndicator.IsIndeterminate = true;

                    _RepostOffset = 0;

                    _Status.GetRepostsCompleted += new AsyncEventHandler(_Status_GetRepostsCompleted);
                    _Status.GetReposts(_RepostOffset, PAGE_SIZE);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the compose page as a comment on this status, handing the status over through a
        /// static field. It needs a valid session.
        /// </summary>
        private void CommentButton_Click(object sender, RoutedEventArgs e)
        {
            if (!NorroNexGuide.CheckSession())
                return;

            if (_Status == null)
                return;

            UpdateStatusPage._OriginStatus = _Status;

            NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.Comment);
        }

        private void RepostButton_Click(object sender, RoutedEventArgs e)
        {
            if (!NorroNexGuide.CheckSession())
                return;

            if (_Status == null)
                return;

            // A status whose origin has been deleted cannot be reposted, so the button does
            // nothing then.
            if (_Status.Origin != null && _Status.Origin.IsDeleted)
                return;

            UpdateStatusPage._OriginStatus = _Status;

            NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.Repost);
        }

        private void _MenuDelete_Click(object sender, EventArgs e)
        {
            Delete();
        }

        /// <summary>
        /// Asks for confirmation and then deletes the shown status. Menu items stay disabled until
        /// the result arrives so the delete cannot be started twice.
        /// </summary>
        private void Delete()
        {
            MessageBoxResult result = MessageBox.Show(AppResources.StatusContentPage_StatusDeleteWarnintText, AppResources.StatusContentPage_StatusDeleteWarnintTitle, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    ProgressIndicator.IsIndeterminate = true;
                    foreach (Controls.ApplicationBarMenuItem item in AppBar.MenuItems)
                    {
                        item.IsEnabled = false;
                    }

                    _Status.DeleteCompleted += new AsyncEventHandler(_Status_DeleteCompleted);
                    _Status.Delete();
                });
            }
        }

        /// <summary>
        /// On success the status is removed from the cached home timeline by ID and the page goes
        /// back when it can. On failure the menu items are enabled again and a network error is
        /// shown.
        /// </summary>
        void _Status_DeleteCompleted(object sender, AsyncEventArgs e)
        {
            _Status.DeleteCompleted -= new AsyncEventHandler(_Status_DeleteCompleted);

            Dispatcher.BeginInvoke(() =>
            {
                ProgressIndicator.IsIndeterminate = false;

                if (e.Result.ReturnValue)
                {
                    var status = NorroNexCache.HomeTimeline.FirstOrDefault(s => s.ID == _Status.ID);
                    if (status != null)
                    {
                        NorroNexCache.HomeTimeline.Remove(status);
                    }

                    if (this.NavigationService.CanGoBack)
                        this.NavigationService.GoBack();
                }
                else
                {
                    foreach (Controls.ApplicationBarMenuItem item in AppBar.MenuItems)
                    {
                        item.IsEnabled = true;
                    }
                    MessageBox.Show(AppResources.Network_ConnectFailedText);
                }
            });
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

        #region Page state

        /// <summary>
        /// Writes the status fields into page State under fixed keys, only when a valid session
        /// exists. Publisher fields are stored for Normal statuses and game fields for other types
        /// except announcements; origin content is stored only for an origin that is not deleted.
        /// The keys must match the ones Activated reads.
        /// </summary>
        private void Deactivated()
        {
            if (NorroNexGuide.CheckSession())
            {
                State["ID"] = _Status.ID;
                State["Type"] = _Status.Type;

                if (_Status.Type == StatusType.Normal)
                {
                    if (_Status.Publisher != null)
                    {
                        State["PublisherId"] = _Status.Publisher.ID;
                        State["PublisherAccount"] = _Status.Publisher.AccountName;
                        State["PublisherTitle"] = _Status.Publisher.Title;
                    }
                    if (_Status.Publisher != null && _Status.Publisher.PhotoUrl != null)
                    {
                        State["PublisherPhoto"] = _Status.Publisher.PhotoUrl;
                    }
                }
                else if (_Status.Type != StatusType.GlobalAnnouncement)
                {
                    State["GameId"] = _Status.GameId;
                    State["GameName"] = _Status.GameName;
                    State["GameImage"] = _Status.GameImage;
                }

                State["RepostCount"] = _Status.RepostCount;
                State["CommentCount"] = _Status.CommentCount;
                State["Content"] = _Status.Content;
                State["PictureUrl"] = _Status.PictureUrl;
                State["Sources"] = _Status.Sources;

                if (_Status.Origin != null)
                {
                    State["OriginID"] = _Status.Origin.ID;
                    State["OriginIsDeleted"] = _Status.Origin.IsDeleted;

                    if (!_Status.Origin.IsDeleted)
                    {
                        State["OriginType"] = _Status.Origin.Type;

                        if (_Status.Origin.Type == StatusType.Normal)
                        {
                            if (_Status.Origin.Publisher != null)
                            {
                                State["OriginPublisherId"] = _Status.Origin.Publisher.ID;
                                State["OriginPublisherAccount"] = _Status.Origin.Publisher.AccountName;
                                State["OriginPublisherTitle"] = _Status.Origin.Publisher.Title;
                            }
                        }
                        else if (_Status.Origin.Type != StatusType.GlobalAnnouncement)
                        {
                            State["OriginGameId"] = _Status.Origin.GameId;
                            State["OriginGameName"] = _Status.Origin.GameName;
                            State["OriginGameImage"] = _Status.Origin.GameImage;
                        }

                        State["OriginContent"] = _Status.Origin.Content;
                        State["OriginPicture"] = _Status.Origin.PictureUrl;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new status and fills it from the keys written by Deactivated, treating each
        /// key as optional except that nothing is restored without "ID". The casts rely on the
        /// stored values having the types Deactivated wrote. The origin publisher is restored
        /// without a photo URL because none is saved for it.
        /// </summary>
        private void Activated()
        {
            if (NorroNexGuide.CheckSession())
            {
                _Status = new NorroNexStatus();

                if (State.ContainsKey("ID"))
                {
                    _Status.ID = (string)State["ID"];
                    if (State.ContainsKey("Type"))
                    {
                        _Status.Type = (StatusType)State["Type"];

                        if (_Status.Type == StatusType.Normal)
                        {
                            if (State.ContainsKey("PublisherId"))
                            {
                                string id = string.Empty;
                                string account = string.Empty;
                                string title = string.Empty;
                                // Missing optional values fall back to empty strings rather than
                                // null, so the rebuilt publisher always has a non-null PhotoUrl.
                                string photo = string.Empty;

                                id = (string)State["PublisherId"];
                                if (State.ContainsKey("PublisherAccount"))
                                {
                                    account = (string)State["PublisherAccount"];
                                }
                                if (State.ContainsKey("PublisherTitle"))
                                {
                                    title = (string)State["PublisherTitle"];
                                }
                                if (State.ContainsKey("PublisherPhoto"))
                                {
                                    photo = (string)State["PublisherPhoto"];
                                }

                                Features.Player p = new OnlinePlayer(id, account, title);
                                p.PhotoUrl = photo;
                                _Status.Publisher = p;
                            }
                        }
                        else if (_Status.Type != StatusType.GlobalAnnouncement)
                        {
                            if (State.ContainsKey("GameId"))
                            {
                                _Status.GameId = (string)State["GameId"];
                                if (State.ContainsKey("GameName"))
                                {
                                    _Status.GameName = (string)State["GameName"];
                                }
                                if (State.ContainsKey("GameImage"))
                                {
                                    _Status.GameImage = (string)State["GameImage"];
                                }
                            }
                        }
                    }

                    if (State.ContainsKey("RepostCount"))
                    {
                        _Status.RepostCount = (int)State["RepostCount"];
                    }
                    if (State.ContainsKey("CommentCount"))
                    {
                        _Status.CommentCount = (int)State["CommentCount"];
                    }
                    if (State.ContainsKey("Content"))
                    {
                        _Status.Content = (string)State["Content"];
                    }
                    if (State.ContainsKey("PictureUrl"))
                    {
                        _Status.PictureUrl = (string)State["PictureUrl"];
                    }
                    if (State.ContainsKey("Sources"))
                    {
                        _Status.Sources = (string)State["Sources"];
                    }

                    if (State.ContainsKey("OriginID"))
                    {
                        _Status.Origin = new NorroNexStatus();
                        _Status.Origin.ID = (string)State["OriginID"];
                        if (State.ContainsKey("OriginIsDeleted"))
                        {
                            _Status.Origin.IsDeleted = (bool)State["OriginIsDeleted"];
                        }
                        if (State.ContainsKey("OriginType"))
                        {
                            _Status.Origin.Type = (StatusType)State["OriginType"];

                            if (_Status.Origin.Type == StatusType.Normal)
                            {
                                if (State.ContainsKey("OriginPublisherId"))
                                {
                                    string id = string.Empty;
                                    string account = string.Empty;
                                    string title = string.Empty;

                                    id = (string)State["OriginPublisherId"];
                                    if (State.ContainsKey("OriginPublisherAccount"))
                                    {
                                        account = (string)State["OriginPublisherAccount"];
                                    }
                                    if (State.ContainsKey("OriginPublisherTitle"))
                                    {
                                        title = (string)State["OriginPublisherTitle"];
                                    }

                                    Features.Player p = new OnlinePlayer(id, account, title);
                                    _Status.Origin.Publisher = p;
                                }
                            }
                            else if (_Status.Origin.Type != StatusType.GlobalAnnouncement)
                            {
                                if (State.ContainsKey("OriginGameId"))
                                {
                                    _Status.Origin.GameId = (string)State["OriginGameId"];
                                    if (State.ContainsKey("OriginGameName"))
                                    {
                                        _Status.Origin.GameName = (string)State["OriginGameName"];
                                    }
                                    if (State.ContainsKey("OriginGameImage"))
                                    {
                                        _Status.Origin.GameImage = (string)State["OriginGameImage"];
                                    }
                                }
                            }

                            if (State.ContainsKey("OriginContent"))
                            {
                                _Status.Origin.Content = (string)State["OriginContent"];
                            }
                            if (State.ContainsKey("OriginPicture"))
                            {
                                _Status.Origin.PictureUrl = (string)State["OriginPicture"];
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region  Comment and repost event

        /// <summary>
        /// After confirmation, deletes the comment bound to the menu item's DataContext through
        /// _Status; the comment goes back in e.Result.Tag.
        /// </summary>
        private void CommentDeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show(AppResources.StatusContentPage_CommentDeleteText, AppResources.StatusContentPage_CommentDeleteTitle, MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK)
            {
                FrameworkElement menuItem = sender as FrameworkElement;
                NorroNexStatus comment = menuItem.DataContext as NorroNexStatus;

                if (comment != null)
                {
                    ProgressIndicator.IsIndeterminate = true;

                    _Status.DeleteCommentCompleted += new AsyncEventHandler(_Status_DeleteCommentCompleted);
                    _Status.DeleteComment(comment);
                }
            }
       }

        /// <summary>
        /// The handler is detached inside the Dispatcher callback, and only when a status still
        /// exists. On success the comment from Tag is removed from the list and a toast reports the
        /// outcome either way.
        /// </summary>
        void _Status_DeleteCommentCompleted(object sender, AsyncEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (_Status != null)
                {
                    _Status.DeleteCommentCompleted -= new AsyncEventHandler(_Status_DeleteCommentCompleted);
                }

                if (e.Result.ReturnValue)
                {
                    NorroNexStatus comment = e.Result.Tag as NorroNexStatus;
                    if (comment != null)
                    {
                        _Comments.Remove(comment);
                    }

                    Controls.ToastPrompt toast = new Controls.ToastPrompt()
                    {
                        Message = AppResources.StatusContentPage_CommentDeleteSucceedText
                    };
                    toast.Show();
                }
                else
                {
                    Controls.ToastPrompt toast = new Controls.ToastPrompt()
                    {
                        Message = AppResources.StatusContentPage_CommentDeleteFailedText
                    };
                    toast.Show();
                }

                ProgressIndicator.IsIndeterminate = false;
            });
        }

        /// <summary>
        /// Opens the profile of the comment's author, if it has one.
        /// </summary>
        private void ProfileMenuItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement menuItem = sender as FrameworkElement;
            NorroNexStatus comment = menuItem.DataContext as NorroNexStatus;

            if (comment != null && comment.Publisher != null)
            {
                PlayerProfilePage._Player = comment.Publisher;
                NorroNexUIManager.ShowPlayerProfile();
            }
        }

        /// <summary>
        /// Replies to a comment: the page's status stays the origin, while the comment itself is
        /// passed to the compose page.
        /// </summary>
        private void CommentReplyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement menuItem = sender as FrameworkElement;
            NorroNexStatus comment = menuItem.DataContext as NorroNexStatus;

            if (comment != null)
            {
                UpdateStatusPage._OriginStatus = _Status;
                NorroNexUIManager.ShowUpdateStatus(comment);
            }
        }

        /// <summary>
        /// Reposting from the repost list uses the selected repost, not the page's status, as the
        /// origin.
        /// </summary>
        private void RepostMenuItem_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement menuItem = sender as FrameworkElement;
            NorroNexStatus repost = menuItem.DataContext as NorroNexStatus;

            if (repost != null)
            {
                UpdateStatusPage._OriginStatus = repost;
                NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.Repost);
            }
        }

        /// <summary>
        /// Deletes a repost shown in the list, using the same confirmation text as deleting the
        /// page's status. The handler is attached to that repost object, not to _Status.
        /// </summary>
        private void RepostDeleteMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show(AppResources.StatusContentPage_StatusDeleteWarnintText, AppResources.StatusContentPage_StatusDeleteWarnintTitle, MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                FrameworkElement menuItem = sender as FrameworkElement;
                NorroNexStatus repost = menuItem.DataContext as NorroNexStatus;

                if (repost != null)
                {
                    ProgressIndicator.IsIndeterminate = true;

                    repost.DeleteCompleted += new AsyncEventHandler(repost_DeleteCompleted);
                    repost.Delete();
                }
            }
        }

        /// <summary>
        /// The sender is taken as the repost whose delete finished; the handler is detached from it
        /// and, on success, the repost is removed from the cached home timeline and from the list.
        /// </summary>
        void repost_DeleteCompleted(object sender, AsyncEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                var repost = sender as NorroNexStatus;
                repost.DeleteCompleted -= new AsyncEventHandler(repost_DeleteCompleted);
                if (e.Result.ReturnValue)
                {
                    var status = NorroNexCache.HomeTimeline.FirstOrDefault(s => s.ID == repost.ID);
                    if (status != null)
                    {
                        NorroNexCache.HomeTimeline.Remove(status);
                    }
                    _Repost.Remove(repost);

                    Controls.ToastPrompt toast = new Controls.ToastPrompt()
                    {
                        Message = AppResources.StatusContentPage_RepostDeleteSucceedText
                    };
                    toast.Show();
                }
                else
                {
                    Controls.ToastPrompt toast = new Controls.ToastPrompt()
                    {
                        Message = AppResources.StatusContentPage_RepostDeleteFailedText
                    };
                    toast.Show();
                }

                ProgressIndicator.IsIndeterminate = false;
            });
        }
        #endregion
    }
}
