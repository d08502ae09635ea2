/*
 * Shows one announcement's title and body, taking the item from a static field on AnnouncementPage
 * when navigated to. When that field is null, the item is rebuilt from the page's State
 * dictionary, which Deactivated fills on each navigation away. The body text is turned into
 * inlines by UrlParserHelper.ParseContent before display. The app-bar buttons open search or a new
 * status update.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;


using ElviRix.Silverlight;
using ElviRix.Features;

using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Forms
{
    public partial class AnnouncementProfilePage : PhoneApplicationPage
    {
        /// <summary>
        /// Set on each navigation to this page. It stays null if neither the static field nor saved
        /// State supplies an item, and the content is then left unchanged.
        /// </summary>
        private AnnouncementItem _AnnouncementItem;

        public AnnouncementProfilePage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            _AnnouncementItem = AnnouncementPage._AnnouncementItem;
            if (_AnnouncementItem == null)
            {
                // Restoring happens before the second null check, so a rebuilt item is shown
                // through the same path.
                Activated();
            }
            if (_AnnouncementItem != null)
            {
                PageTitle.Text = _AnnouncementItem.Title;
                // Earlier inlines are cleared so that returning to the page does not append the
                // body a second time.
                _Content.Inlines.Clear();
                // The stored text may hold the literal two-character sequences backslash-r and
                // backslash-n; these become real line breaks. A null body becomes empty.
                var text = _AnnouncementItem.Text == null ? "" : _AnnouncementItem.Text.Replace("\\r\\n", "\r\n");
                // The helper gets the text plus a light grey brush (197,198,197) and an underline
                // decoration, and returns the inlines to add.
                var inlines = Utility.UrlParserHelper.ParseContent(text, new SolidColorBrush(Color.FromArgb(255, 197,198,197)), TextDecorations.Underline);
                foreach (var inline in inlines)
                {
                    _Content.Inlines.Add(inline);
                }                
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            Deactivated();
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowSearch();
        }

        private void NewStatusButton_Click(object sender, RoutedEventArgs e)
        {
            NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.New);   
        }

        #region PhoneNavigation
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedFromEffect(this);
        }
        #endregion

        #region ӿ״̬

        private void Deactivated()
        {
            GameSession session = NorroNexGameManager.CurrentSession;
            // State is only written when the session check passes and an item is shown.
            if (NorroNexGuide.CheckSession() && _AnnouncementItem != null)
            {
                State["ID"] = _AnnouncementItem.ID;
                State["Publisher"] = _AnnouncementItem.Publisher;
                State["PublisherName"] = _AnnouncementItem.PublisherName;
                State["Level"] = _AnnouncementItem.Level;
                State["Text"] = _AnnouncementItem.Text;
                State["Title"] = _AnnouncementItem.Title;
                State["Type"] = _AnnouncementItem.Type;
            }
        }

        private void Activated()
        {
            // ID marks that a saved item exists. The other keys are optional and are left at their
            // defaults when missing. Level was stored as an int and must be read back as one.
            if (NorroNexGuide.CheckSession() && State.ContainsKey("ID"))
            {
                _AnnouncementItem = new AnnouncementItem();
                _AnnouncementItem.ID = (string)State["ID"];
                if (State.ContainsKey("Publisher"))
                {
                    _AnnouncementItem.Publisher = (string)State["Publisher"];
                }
                if (State.ContainsKey("PublisherName"))
                {
                    _AnnouncementItem.PublisherName = (string)State["PublisherName"];
                }
                if (State.ContainsKey("Level"))
                {
                    _AnnouncementItem.Level = (int)State["Level"];
                }
                if (State.ContainsKey("Text"))
                {
                    _AnnouncementItem.Text = (string)State["Text"];
                }
                if (State.ContainsKey("Title"))
                {
                    _AnnouncementItem.Title = (string)State["Title"];
                }
                if (State.ContainsKey("Type"))
                {
                    _AnnouncementItem.Type = (string)State["Type"];
                }
            }
        }
        #endregion
    }
}
