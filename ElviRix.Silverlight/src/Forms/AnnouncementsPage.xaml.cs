/*
 * Loads the announcement list for the current game session and shows it as a bound list on a phone
 * page. When the page loads, it applies the configured background, titles the page with the
 * profile name and starts an asynchronous list request. The completion handler rebuilds Items on
 * the UI thread and hides the loading indicators. Choosing an entry stores it in a static field on
 * AnnouncementPage before navigating to the profile page. Orientation changes move the loading
 * controls and resize the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ElviRix.Silverlight.Forms;

namespace ElviRix.Silverlight.Forms
{
    public partial class AnnouncementsPage : PhoneApplicationPage
    {
        ElviRix.Features.Announcement Profile;

        // Constructor
        public AnnouncementsPage()
        {
            InitializeComponent();

            // Items is created before DataContext is set, so bindings to it find a collection
            // rather than null.
            Items = new ObservableCollection<ItemViewModel>();
            // Set the page DataContext property to this.
            this.Loaded += AnnouncementsPage_Loaded;
            this.DataContext = this;
            this.SupportedOrientations = NorroNexSLFormManager.SupportedOrientation;
            this.Orientation = NorroNexSLFormManager.Orientation;
        }

        public ObservableCollection<ItemViewModel> Items
        {
            get;
            private set;
        }

        private void AnnouncementsPage_Loaded(object sender, RoutedEventArgs e)
        {
            // A null, empty or whitespace-only path leaves the brush unchanged; any other value is
            // treated as a relative URI.
            if (NorroNexSLFormManager.BackgroundImage != null && NorroNexSLFormManager.BackgroundImage.Trim() != "")
            {
                System.Windows.Media.Imaging.BitmapImage Im = new System.Windows.Media.Imaging.BitmapImage(new Uri(NorroNexSLFormManager.BackgroundImage, UriKind.Relative));
                imgBrush.ImageSource = Im;
                imgBrush.Stretch = System.Windows.Media.Stretch.UniformToFill;
            }

            // Without a valid session, no request is made and the list stays empty.
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid)
            {
                if (NorroNexGameManager.CurrentSession.Profile != null)
                {
                    this.ApplicationTitle.Text = NorroNexGameManager.CurrentSession.Profile.Name;
                }

                Profile = new ElviRix.Features.Announcement(NorroNexGameManager.CurrentSession);
                // The handler is attached before GetList is called, so the completion event has a
                // subscriber when it is raised.
                Profile.GetListCompleted += Profile_GetListCompleted;
                Profile.GetList();
            }
        }

        void Profile_GetListCompleted(object sender, ElviRix.AsyncEventArgs e)
        {
            // On a failed result the list is left as it was, but the loading indicators below are
            // still hidden.
            if (e.Result.ReturnValue)
            {
                if (sender as ElviRix.Features.Announcement != null)
                {
                    // Dispatcher.BeginInvoke queues the collection changes onto the page's UI
                    // thread, where the bound ObservableCollection must be changed.
                    Dispatcher.BeginInvoke(() =>
                    {
                        Items.Clear();

                        string BadgeImage;
                        foreach (ElviRix.Features.AnnouncementItem i in (sender as ElviRix.Features.Announcement).List)
                        {
                            BadgeImage = "";
                            // Only levels 1 and 2 get a badge; level 2, for example, yields
                            // "/ElviRix.Silverlight;component/Images/Level2_50.png", and any other
                            // level gives an empty string.
                            if (i.Level > 0 && i.Level < 3)
                            {
                                BadgeImage = string.Format("/ElviRix.Silverlight;component/Images/Level{0}_50.png", i.Level);
                            }

                            Items.Add(new ItemViewModel() { LineOne = i.Title, LineTwo = i.PublisherName, LineThree = BadgeImage, Tag = i });
                        }
                    });
                }
            }

            Dispatcher.BeginInvoke(() =>
            {
                textBlockLoading1.Visibility = Visibility.Collapsed;
                ProgressLoading1.Visibility = Visibility.Collapsed;
            });
        }

        #region Page Events

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection sets SelectedIndex to -1 and raises this event again; the
            // check ignores that case.
            if (ListBox.SelectedIndex >= 0)
            {
                AnnouncementPage._AnnouncementItem = ((ItemViewModel)ListBox.SelectedItem).Tag as ElviRix.Features.AnnouncementItem;
                NavigationService.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/AnnouncementProfilePage.xaml", UriKind.Relative));
            }
        }

        private void PhoneApplicationPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            if (Orientation == PageOrientation.Portrait || Orientation == PageOrientation.PortraitDown ||
                Orientation == PageOrientation.PortraitUp)
            {
                textBlockLoading1.Margin = new Thickness(180, 70, 0, 0);
                ProgressLoading1.Margin = new Thickness(40, 100, 0, 0);
                ListBox.Width = 480;
            }
            else
            {
                textBlockLoading1.Margin = new Thickness(355, 50, 0, 0);
                ProgressLoading1.Margin = new Thickness(215, 80, 0, 0);
                ListBox.Width = 800;
            }
        }

        #endregion
    }
}
