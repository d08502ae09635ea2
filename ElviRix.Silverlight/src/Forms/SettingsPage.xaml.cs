/*
 * Lets the user turn the level-up and notification message boxes on or off with two toggle
 * switches. The constructor reads both values from NorroNexGuide, OnNavigatedTo puts them on the
 * switches, the switch handlers update the fields, and Back navigation writes the fields back.
 */
using Microsoft.Phone.Controls;
using ElviRix.Silverlight;
using ElviRix.Silverlight.Utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;

namespace ElviRix.Silverlight.Forms
{
    public partial class SettingsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Both flags start true and are overwritten from NorroNexGuide in the constructor, so the
        /// initializers only matter if that read changes.
        /// </summary>
        private bool _ShowNotificationMessageBox = true;
        private bool _ShowLevelUpMessageBox = true;

        public SettingsPage()
        {
            _ShowLevelUpMessageBox = NorroNexGuide.ShowLevelUpMessageBox;
            _ShowNotificationMessageBox = NorroNexGuide.ShowNotificationMessageBox;
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // The switches are set on each navigation to this page, so they match the fields this
            // instance holds, including edits that have not been saved yet.
            levelUpSwitch.IsChecked = _ShowLevelUpMessageBox;
            notificationSwitch.IsChecked = _ShowNotificationMessageBox;
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Changes are written back to NorroNexGuide only on Back navigation; leaving the page any
            // other way keeps the edits pending on this instance.
            if (e.NavigationMode == NavigationMode.Back)
            {
                NorroNexGuide.ShowNotificationMessageBox = _ShowNotificationMessageBox;
                NorroNexGuide.ShowLevelUpMessageBox = _ShowLevelUpMessageBox;
            }
        }

        private void levelUpSwitch_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; a null state leaves the field unchanged. The Checked
            // and Unchecked handlers share this body and read the switch's current state rather
            // than assuming one.
            var b = (sender as Controls.ToggleSwitch).IsChecked;
            if (b != null) _ShowLevelUpMessageBox = b.Value;
        }

        private void levelUpSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            var b = (sender as Controls.ToggleSwitch).IsChecked;
            if (b != null) _ShowLevelUpMessageBox = b.Value;
        }

        private void notificationSwitch_Checked(object sender, RoutedEventArgs e)
        {
            var b = (sender as Controls.ToggleSwitch).IsChecked;
            if (b != null) _ShowNotificationMessageBox = b.Value;
        }

        private void notificationSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            var b = (sender as Controls.ToggleSwitch).IsChecked;
            if (b != null) _ShowNotificationMessageBox = b.Value;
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
