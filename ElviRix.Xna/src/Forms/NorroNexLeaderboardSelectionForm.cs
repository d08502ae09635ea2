/*
 * Shows the current session's leaderboard profiles in a one-page pivot over a list. Tapping a row
 * opens a leaderboard form for that profile. The constructor only lays out controls by screen
 * mode, and Initialize fills the list from the session; the other overrides just call the base
 * form.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;


namespace ElviRix.Forms
{
    using Controls;
    using Features;
    using Font;

    /// <summary>
    /// Lists the session's leaderboards on one pivot page; tapping one opens that leaderboard.
    /// </summary>
    public class NorroNexLeaderboardSelectionForm : NorroNexAnimationForm
    {
        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        /// <summary>
        /// Holds the profiles exactly as the session lists them, in the same order.
        /// </summary>
        private NorroNexListView<LeaderboardProfile> m_ListView;

        protected internal NorroNexLeaderboardSelectionForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "LeaderboardSelection";
            // Gestures are turned off.
            SupportGesture = GestureType.None;

            //初始化BackButton
            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);

            //初始化Pivot
            m_Pivot = new NorroNexPivot(this);
            // The pivot spans the full screen width: it starts at y 35 in landscape and at y 70 in
            // portrait, below the back button.
            m_Pivot.Rectangle = (FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(0, 35, 800, 70) : new Rectangle(0, 70, 480, 70);
            // In landscape, 100 keeps the page header clear of the back button, which spans x 15
            // to 95.
            m_Pivot.LeftSpace = (FormManager.ScreenMode == ScreenMode.Landscape) ? 100 : 15;
            // There is only one page and no focus-change handler, so swiping the pivot changes
            // nothing in the list.
            m_Pivot.AddPage(AppResources.LeaderboardSelectionFormTitle);
            AddControl(m_Pivot);

            //初始化ListView
            m_ListView = new NorroNexListView<LeaderboardProfile>(this);
            // The list starts at the pivot's bottom edge: 35 + 70 = 105 in landscape and 70 + 70 =
            // 140 in portrait.
            m_ListView.Rectangle = (FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(0, 105, 800, 370) : new Rectangle(0, 140, 480, 660);
            m_ListView.Click += new EventHandler(m_ListView_Click);
            // This text stays until Initialize fills the list.
            m_ListView.Text = AppResources.Loading;
            AddControl(m_ListView);
        }

        #region ListView Event Methods
        void m_ListView_Click(object sender, EventArgs e)
        {
            //如果不透明
            if (m_ListView.SelectItem != null)
            {
                // A new leaderboard form is created on every tap.
                NorroNexLeaderboardForm _Form = new NorroNexLeaderboardForm(FormManager);
                _Form.Profile = m_ListView.SelectItem;
                _Form.Show();
            }
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Rebuilds the list from the session on every Initialize, so earlier items are not
        /// duplicated. Throws if no session exists.
        /// </summary>
        public override void Initialize()
        {
            if (FormManager.CurrentSession == null)
            {
                throw new NullReferenceException("Game Session can not be null");
            }
            m_ListView.Items.Clear();
            GameSession _Session = FormManager.CurrentSession;
            {
                // The list shows items in the order the session's LeaderboardProfiles gives them.
                foreach (LeaderboardProfile item in _Session.LeaderboardProfiles)
                {
                    m_ListView.AddItem(item);
                }
            }
            // Set after filling, so the text shows only when the session has no leaderboards.
            m_ListView.Text = AppResources.NoItems;
            // The base Initialize runs only after the list is filled.
            base.Initialize();
        }
        /// <summary>
        /// These overrides add no behavior; they only forward to the base form.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
        }
        public override void UnloadContent()
        {
            base.UnloadContent();
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        #endregion
    }
}
