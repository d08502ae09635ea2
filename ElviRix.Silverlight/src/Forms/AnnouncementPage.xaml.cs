/*
 * Lists announcements in a list box with a loading bar, fetched through an Announcement object
 * tied to the current session. Each navigation to the page requests a list. The completion is
 * marshalled onto the UI thread with Dispatcher.BeginInvoke and appended to the observable
 * collection that the list box is bound to. Flags stop overlapping requests and stop further loads
 * once the result reports no more. A tapped item is handed to the profile page through a static
 * property.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ElviRix.Silverlight.Utility;
using ElviRix.Features;
using System.Collections.ObjectModel;
using ElviRix.Silverlight.Controls;

namespace ElviRix.Silverlight.Forms
{
    public partial class AnnouncementPage : PhoneApplicationPage
    {
        /// <summary>
        /// Bound as ItemsSource in the constructor. It is only appended to, or cleared when
        /// _Refresh is set.
        /// </summary>
        private ObservableCollection<AnnouncementItem> _Announcements = new ObservableCollection<AnnouncementItem>();
        /// <summary>
        /// Stays null when the session check fails during construction; GetAnnouncements and
        /// Refresh then do nothing.
        /// </summary>
        Announcement _Announcement = null;

        /// <summary>
        /// Updated from e.Result.Tag after each successful load. Once false, further loads are
        /// skipped and the loading bar is hidden.
        /// </summary>
        bool _CanNextAnnouncement = true;
        /// <summary>
        /// Set when a request starts and cleared in the callback on both success and failure, so
        /// navigating back while waiting does not issue a second request.
        /// </summary>
        bool _IsSearchingAnnouncement = false;
        bool _SearchAnnouncementSuccess = false;
        bool _Refresh = false;  //刷新标志，如果为ture，在获取资料后，将原先资料清除

        /// <summary>
        /// Static so the announcement profile page can read the tapped item after navigation.
        /// </summary>
        internal static AnnouncementItem _AnnouncementItem { set; get; }

        public AnnouncementPage()
        {
            InitializeComponent();

            // Runs before the binding, so the completion handler is subscribed once per page
            // instance.
            InitializeAnnouncement();

            _AnnouncementListBox.ItemsSource = _Announcements;

        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Runs on every arrival, including back navigation, and asks for another list only if
            // the guards in GetAnnouncements pass.
            GetAnnouncements();
        }

        private void InitializeAnnouncement()
        {
            if (NorroNexGuide.CheckSession())
            {
                _Announcement = new Announcement(NorroNexGameManager.CurrentSession);
                _Announcement.GetListCompleted += new AsyncEventHandler(_Announcement_GetListCompleted);
            }
        }

        private void GetAnnouncements()
        {
            if (!NorroNexGuide.CheckSession())
            {
                return;
            }

            if (_Announcement == null)
            {
                return;
            }

            if (_IsSearchingAnnouncement)
            {
                return;
            }

            if (!_CanNextAnnouncement)
            {
                return;
            }

            _IsSearchingAnnouncement = true;
            // The bar is hidden again on failure, or when no further items are available.
            _AnnouncementListBox.IsLoadVisible = true;

            if (_SearchAnnouncementSuccess)
            {
                _Announcement.GetList();
            }
            else
            {
                _Announcement.GetList();
            }
        }

        /// <summary>
        /// 过来通告列表数据
        /// </summary>
        void _Announcement_GetListCompleted(object sender, AsyncEventArgs e)
        {
            // The list is bound to UI controls, so the completion is moved onto the page's
            // dispatcher before it is touched.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (_Refresh)
                {
                    // The clear happens before ReturnValue is checked, so a refresh that fails
                    // still leaves the list empty.
                    _Refresh = false;
                    this._Announcements.Clear();
                }
                if (e.Result.ReturnValue)
                {
                    for (int i = 0; i < _Announcement.List.Count; i++)
                    {
                        // Turns the four-character text backslash-r-backslash-n into a real CR LF.
                        // For example, text stored as a\r\nb with literal backslashes shows as two
                        // lines, a and b.
                        _Announcement.List[i].Text = _Announcement.List[i].Text.Replace("\\r\\n", "\r\n");
                        _Announcements.Add(_Announcement.List[i]);
                    }

                    // Tag carries whether more announcements can be loaded.
                    this._CanNextAnnouncement = (bool)e.Result.Tag;

                    SetAnnouncementListBoxLoadingBarVisible();
                }
                else
                {
                    this._AnnouncementListBox.IsLoadVisible = false;
                }

                this._IsSearchingAnnouncement = false;
            });
        }

        /// <summary>
        /// Resets the flags so the next completion clears the old items before adding new ones.
        /// Setting _IsSearchingAnnouncement blocks GetAnnouncements until that completion arrives.
        /// </summary>
        private void Refresh()
        {
            if (NorroNexGameManager.CurrentSession == null || !NorroNexGameManager.CurrentSession.IsValid) return;

            if (_Announcement == null)
            {
                return;
            }

            _Refresh = true;
            _IsSearchingAnnouncement = true;
            _CanNextAnnouncement = true;
            _SearchAnnouncementSuccess = true;

            _Announcement.GetList();
        }

        /// <summary>
        /// 提交排行榜ListBox的Loading信息栏是否显示
        /// </summary>
        private void SetAnnouncementListBoxLoadingBarVisible()
        {
            // While more items can load, the bar stays visible as the load-more indicator.
            if (!_CanNextAnnouncement)
            {
                _AnnouncementListBox.IsLoadVisible = false;
            }
        }

        #region UI event handler

        private void StackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var s = sender as FrameworkElement;
            // DataContext is the bound AnnouncementItem; taps on anything else are ignored.
            var item = s.DataContext as AnnouncementItem;
            if (item != null)
            {
                _AnnouncementItem = item;
                NorroNexUIManager.ShowAnnouncementProfile();
            }
        }
        #endregion


        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch();
        }

        private void NewStatusButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.New);
        }

        #region 页面过渡效果处理

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Plays the entry transition when the page loads; the Unloaded handler plays the exit
            // one.
            PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedFromEffect(this);
        }

        #endregion
    }
}
