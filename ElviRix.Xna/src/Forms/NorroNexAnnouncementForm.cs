/*
 * Shows the list of announcements for the current session. The constructor builds a back button, a
 * one-page pivot header, a list view and a hidden progress bar, all sized for the screen mode.
 * Initialize starts an asynchronous fetch through Announcement when the session is valid and shows
 * the progress bar; the completion handler hides it and refills the list. Tapping an item opens a
 * profile form for the selected item.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;

namespace ElviRix.Forms
{
    public class NorroNexAnnouncementForm : NorroNexAnimationForm
    {
        NorroNexButton m_BackButton;
        NorroNexPivot m_Pivot;
        NorroNexListView<AnnouncementItem> m_ListView;
        NorroNexProgressBar m_ProgressBar;

        /// <summary>
        /// On each Initialize with a valid session, this is replaced by a new Announcement with its
        /// own completion handler.
        /// </summary>
        public Announcement Profile { get; internal set; }

        protected internal NorroNexAnnouncementForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "Announcement";
            SupportGesture = GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.Flick;
            CreateControls();
        }

        void CreateControls()
        {
            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);

            m_Pivot = new NorroNexPivot(this);
            // Sizes follow the screen mode: Landscape uses an 800-pixel-wide layout, the other mode
            // a 480-pixel-wide one.
            m_Pivot.LeftSpace = FormManager.ScreenMode == ScreenMode.Landscape ? 100 : 15;
            m_Pivot.AddPage(AppResources.AnnouncementFormTitle);
            m_Pivot.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 35, 800, 70) : new Rectangle(0, 70, 480, 70);
            AddControl(m_Pivot);

            m_ListView = new NorroNexListView<AnnouncementItem>(this);
            m_ListView.Text = AppResources.Loading;
            m_ListView.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 105, 800, 370) : new Rectangle(0, 140, 480, 660);
            // The click handler is attached before any item exists, so it checks SelectIndex
            // itself.
            m_ListView.Click += new EventHandler(m_ListView_Click);
            m_ListView.DrawAdapter = new AnnouncementListViewDrawAdapter(m_ListView);
            AddControl(m_ListView);

            m_ProgressBar = new NorroNexProgressBar(this);
            m_ProgressBar.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(160, 170, 50, 50) : new Rectangle(0, 220, 50, 50);

            m_ProgressBar.Visible = false;
            AddControl(m_ProgressBar);
        }

        void m_ListView_Click(object sender, EventArgs e)
        {
            // A negative index means no item is selected, so nothing opens.
            if (m_ListView.SelectIndex >= 0)
            {
                new NorroNexAnnouncementProfileForm(FormManager) { Profile = m_ListView.SelectItem }.Show();
            }
        }

        public override void Initialize()
        {
            // The fetch starts before the base initialization runs.
            InitAnnouncement();
            base.Initialize();
        }

        void InitAnnouncement()
        {
            if (FormManager.CurrentSession != null && FormManager.CurrentSession.IsValid)
            {
                m_ProgressBar.Visible = true;
                Profile = new Announcement(FormManager.CurrentSession);
                Profile.GetListCompleted += new AsyncEventHandler(Profile_GetListCompleted);
                Profile.GetList();
            }
            else
            {
                // Without a valid session no request is made, and the list only shows the no-items
                // text.
                m_ListView.Text = AppResources.NoItems;
            }
        }

        void Profile_GetListCompleted(object sender, AsyncEventArgs e)
        {
            m_ProgressBar.Visible = false;
            if (e.Result.ReturnValue)
            {
                Announcement announce = sender as Announcement;
                if (announce != null)
                {
                    // The list is cleared before adding, so a repeated load does not duplicate
                    // entries, and the no-items text replaces the Loading text.
                    m_ListView.Text = AppResources.NoItems;
                    m_ListView.Items.Clear();
                    foreach (AnnouncementItem item in announce.List)
                    {
                        m_ListView.AddItem(item);
                    }
                }
            }
            else
            {
                // When the fetch fails, the Loading text is cleared and the list contents stay as
                // they were.
                m_ListView.Text = "";
            }
        }
    }
}
