/*
 * Lists the players currently online, as reported by the form manager's session, under a single
 * pivot page, and opens a profile form for the one tapped. Initialize starts the session's
 * asynchronous GetOnlinePlayers request with the progress bar shown. The completion handler hides
 * the bar and switches the list's text from loading to no items. On success it also replaces the
 * rows with the session's OnlinePlayers.
 */
using System;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;

namespace ElviRix.Forms
{
    /// <summary>
    /// Online player form
    /// </summary>
    public class NorroNexOnlinePlayerForm : NorroNexAnimationForm
    {
        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        private NorroNexListView<OnlinePlayer> m_ListView;
        private NorroNexProgressBar m_ProgressBar;

        /// <summary>
        /// Construct an online player form
        /// </summary>
        /// <param name="manager">Form manager</param>
        protected internal NorroNexOnlinePlayerForm(NorroNexFormManager manager)
            : base(manager)
        {
            //Init
            m_Title = "OnlinePlayer";
            SupportGesture = GestureType.HorizontalDrag | GestureType.Flick | GestureType.VerticalDrag;

            //Init Back Button
            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);

            AddControl(m_BackButton);

            m_Pivot = new NorroNexPivot(this);
            // In landscape the pivot shares the back button's row, and its title starts at x 100,
            // past the button's right edge at 95.
            m_Pivot.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 35, 800, 70) : new Rectangle(0, 70, 480, 70);
            m_Pivot.LeftSpace = FormManager.ScreenMode == ScreenMode.Landscape ? 100 : 15;
            m_Pivot.AddPage(AppResources.OnlinePlayerFormTitle);
            AddControl(m_Pivot);

            m_ListView = new NorroNexListView<OnlinePlayer>(this);
            m_ListView.Text = AppResources.Loading;
            // The list begins where the pivot ends, at y 105 in landscape and y 140 in portrait.
            m_ListView.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 105, 800, 370) : new Rectangle(0, 140, 480, 660);
            m_ListView.Click += m_ListView_Click;
            m_ListView.DrawAdapter = new OnlinePlayerListViewDrawAdapter(m_ListView);

            AddControl(m_ListView);

            m_ProgressBar = new NorroNexProgressBar(this);
            m_ProgressBar.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(160, 170, 50, 50) : new Rectangle(0, 220, 50, 50);
            m_ProgressBar.Visible = false;

            AddControl(m_ProgressBar);
        }

        /// <summary>
        /// Rows are already OnlinePlayer items, so the selected one is handed to the profile form
        /// as it is.
        /// </summary>
        void m_ListView_Click(object sender, EventArgs e)
        {
            OnlinePlayer player = m_ListView.SelectItem;

            NorroNexPlayerProfileForm profileForm = new NorroNexPlayerProfileForm(FormManager);

            profileForm.Player = player;

            profileForm.Show();
        }

        /// <summary>
        /// Query all online player
        /// </summary>
        private void InitOnlinePlayer()
        {
            // Shown before the request so it stays visible while the reply is pending; the
            // completion handler hides it.
            m_ProgressBar.Visible = true;

            // CurrentSession is used without a null check, so a session must exist before this
            // form initializes.
            GameSession session = FormManager.CurrentSession;
            session.GetOnlinePlayersCompleted += new AsyncEventHandler(session_ProcessCompleted);

            session.GetOnlinePlayers();
        }

        private void session_ProcessCompleted(object sender, AsyncEventArgs e)
        {
            // Set whatever the outcome, so a failed request shows NoItems rather than Loading.
            m_ListView.Text = AppResources.NoItems;

            m_ProgressBar.Visible = false;

            if (e.Result.ReturnValue)
            {
                // Rows are cleared only on success; on failure any rows already listed stay.
                m_ListView.Items.Clear();

                // The sender is the session that raised the event, and its OnlinePlayers holds the
                // reply.
                GameSession session = sender as GameSession;

                if (session != null)
                {
                    foreach (OnlinePlayer player in session.OnlinePlayers)
                    {
                        m_ListView.AddItem(player);
                    }
                }
            }
        }

        #region Framework

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            // The request starts here, before base.Initialize, and runs while content loads.
            InitOnlinePlayer();

            base.Initialize();
        }

        /// <summary>
        /// Load content
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
        }

        /// <summary>
        /// Unload content
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="gameTime">Data</param> 
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="gameTime">Data</param> 
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        #endregion
    }
}
