/*
 * Shows leaderboard scores in a list view, one pivot page per kind of board. There are five online
 * pages when the form manager had a valid session at construction, and a single offline page
 * otherwise. LoadContent focuses the page given by FocusPage and loads it, and each later focus
 * change restarts the form's animation and loads again. A load clears the list, shows the progress
 * bar and starts an asynchronous request on a new Leaderboard or on the session's current player.
 * Each completion handler hides the bar and fills the list through UpdateListView only if the
 * request succeeded and its page is still focused; tapping a non-anonymous row opens that player's
 * profile form.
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
    /// <summary>
    /// The leaderboard form of elvirix
    /// </summary>
    public class NorroNexLeaderboardForm : NorroNexAnimationForm
    {
        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        private NorroNexListView<Score> m_ListView;
        private NorroNexProgressBar m_ProgressBar;
        /// <summary>
        /// Leaderboard of the latest Global, Daily or Weekly load; the high scores handler lists a
        /// reply only if its sender is this instance.
        /// </summary>
        private Leaderboard m_Leaderboard;

        /// <summary>
        /// Leaderboard profile
        /// </summary>
        public LeaderboardProfile Profile { get; set; }

        /// <summary>
        /// Focus item index of pivot
        /// </summary>
        public int FocusPage { get; set; }

        private List<string> TextList = new List<string>(); 

        /// <summary>
        /// Construct a leaderboard form
        /// </summary>
        /// <param name="manager">Form manager</param>
        protected internal NorroNexLeaderboardForm(NorroNexFormManager manager)
            : base(manager)
        {
            //Init
            m_Title = "Leaderboard";
            SupportGesture = GestureType.HorizontalDrag | GestureType.Flick | GestureType.VerticalDrag;

            //Init Back Button
            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);

            AddControl(m_BackButton);

            m_Pivot = new NorroNexPivot(this);
            // In landscape the pivot shares the back button's row, so its page titles start at x
            // 100, clear of the button's right edge at 95; in portrait it sits lower and titles
            // start at 15.
            m_Pivot.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 35, 800, 70) : new Rectangle(0, 70, 480, 70);
            m_Pivot.LeftSpace = FormManager.ScreenMode == ScreenMode.Landscape ? 100 : 15;

            // The order of the AddPage calls fixes the indexes the completion handlers test:
            // Global 0, Daily 1, Weekly 2, Friends 3, My Scores 4. The set of pages is chosen once
            // here, so a session that becomes valid later does not add them.
            if (FormManager.CurrentSession != null && FormManager.CurrentSession.IsValid)
            {
                m_Pivot.AddPage(AppResources.LeaderboardGlobal);
                m_Pivot.AddPage(AppResources.LeaderboardDaily);
                m_Pivot.AddPage(AppResources.LeaderboardWeekly);
                m_Pivot.AddPage(AppResources.LeaderboardFriends);
                m_Pivot.AddPage(AppResources.LeaderboardMyScores);
            }
            else
            {
                m_Pivot.AddPage(AppResources.LeaderboardOfflineScores);
            }

            m_Pivot.FoucsItemChanged += m_Pivot_FoucsItemChanged;
            AddControl(m_Pivot);

            m_ListView = new NorroNexListView<Score>(this);
            // The list starts where the pivot ends: y 105 in landscape (35 + 70) and y 140 in
            // portrait (70 + 70).
            m_ListView.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 105, 800, 370) : new Rectangle(0, 140, 480, 660);
            m_ListView.Click += m_ListView_Click;
            m_ListView.DrawAdapter = new LeaderboardListViewDrawAdapter(m_ListView);
            // Loading stays as the list's text until a completion handler replaces it with
            // NoItems.
            m_ListView.Text = AppResources.Loading;

            AddControl(m_ListView);

            m_ProgressBar = new NorroNexProgressBar(this);
            m_ProgressBar.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(160, 170, 50, 50) : new Rectangle(0, 220, 50, 50);
            m_ProgressBar.Visible = false;

            AddControl(m_ProgressBar);
        }

        void m_Pivot_FoucsItemChanged(object sender, EventArgs e)
        {
            this.ResetAnimation();
            LoadLeaderboard();
        }


        /// <summary>
        /// Rows are Score items, and anonymous scores open nothing. The profile gets a new
        /// OnlinePlayer built from the score's PlayerID and Account, and the row's image is reused
        /// as the photo when one is already present.
        /// </summary>
        void m_ListView_Click(object sender, EventArgs e)
        {
            var item = m_ListView.SelectItem;

            if (!item.IsAnonymous)
            {
                var profileForm = new NorroNexPlayerProfileForm(FormManager);

                profileForm.Player = new OnlinePlayer(item.PlayerID, item.Account);

                if (item.Image != null)
                {
                    profileForm.Player.Photo = item.Image;
                }

                profileForm.Show();
            }
        }

        #region Load LeaderBoard

        /// <summary>
        /// Starts the request for the focused pivot page; the results arrive later through one of
        /// the completion handlers below.
        /// </summary>
        private void LoadLeaderboard()
        {
            Leaderboard leaderboard = null;
            
            // Clearing first keeps rows of the previous page from showing while the new request
            // runs, and leaves the list empty if the request fails.
            m_ListView.Items.Clear();
            
            if (Profile != null && m_Pivot.FoucsItem != null)
            {
                // The focused page's display name is matched against the resource strings to get a
                // fixed key. A page whose name matches none keeps the initial key, which no case
                // of the switch handles, so nothing is requested.
                var name = "";

                if (m_Pivot.FoucsItem.Name == AppResources.LeaderboardGlobal)
                {
                    name = "Global";
                }
                else if (m_Pivot.FoucsItem.Name == AppResources.LeaderboardDaily)
                {
                    name = "Daily";
                }
                else if (m_Pivot.FoucsItem.Name == AppResources.LeaderboardWeekly)
                {
                    name = "Weekly";
                }
                else if (m_Pivot.FoucsItem.Name == AppResources.LeaderboardFriends)
                {
                    name = "Friends";
                }
                else if (m_Pivot.FoucsItem.Name == AppResources.LeaderboardMyScores)
                {
                    name = "My Scores";
                }

                switch (name)
                {
                    case "Global":
                        {
                            m_ListView.Text = AppResources.Loading;
                            m_ProgressBar.Visible = true;
                            // A new Leaderboard is built for every load, so a reply to an earlier
                            // request can still arrive after the user has moved on. The completion
                            // handlers guard against this by checking which page is focused, and the
                            // high scores' handler also that the reply is the latest load's.
                            m_Leaderboard = leaderboard = new Leaderboard(FormManager.CurrentSession, Profile);
                            leaderboard.GetHighScoresCompleted += new AsyncEventHandler(leaderboard_GetHighScoresCompleted);
                            leaderboard.GetHighScores();
                        }

                        break;

                    case "Daily":
                        {
                            m_ListView.Text = AppResources.Loading;
                            m_ProgressBar.Visible = true;
                            m_Leaderboard = leaderboard = new Leaderboard(FormManager.CurrentSession, Profile);
                            leaderboard.GetHighScoresCompleted += new AsyncEventHandler(leaderboard_GetHighScoresCompleted);
                            // Daily and Weekly use the same handler as Global and differ only in
                            // the time range passed with the request.
                            leaderboard.GetHighScores(ScoreTimeRange.Daily, 0, 30);
                        }
                        break;

                    case "Weekly":
                        {
                            m_ListView.Text = AppResources.Loading;
                            m_ProgressBar.Visible = true;
                            m_Leaderboard = leaderboard = new Leaderboard(FormManager.CurrentSession, Profile);
                            leaderboard.GetHighScoresCompleted += new AsyncEventHandler(leaderboard_GetHighScoresCompleted);
                            leaderboard.GetHighScores(ScoreTimeRange.Weekly, 0, 30);
                        }
                        break;

                    case "Friends":
                        {
                            m_ListView.Text = AppResources.Loading;
                            m_ProgressBar.Visible = true;
                            // Unlike the high score pages, this instance is not kept in
                            // m_Leaderboard; the friends handler checks only that index 3 is still
                            // focused.
                            leaderboard = new Leaderboard(FormManager.CurrentSession, Profile);
                            leaderboard.GetFriendsScoresCompleted += new AsyncEventHandler(leaderboard_GetFriendsScoresCompleted);
                            // The friends are the session's current player's; the Friends page
                            // exists only when a valid session was present at construction.
                            leaderboard.GetFriendsScores();
                        }
                        break;

                    case "My Scores":
                        {
                            m_ListView.Text = AppResources.Loading;
                            m_ProgressBar.Visible = true;
                            // The current player belongs to the session and outlives this form, so
                            // the My Scores handler unsubscribes itself when it runs. Otherwise
                            // each reload would add one more subscription, and a later reply would
                            // run the handler once per earlier load.
                            FormManager.CurrentSession.CurrentPlayer.GetMyScoresCompleted += new AsyncEventHandler(leaderboard_GetMyScoresCompleted);
                            FormManager.CurrentSession.CurrentPlayer.GetMyScores();
                        }
                        break;
                }
            }

            // Checked outside the Profile test, so the offline page loads even when Profile is
            // null. It uses its own Leaderboard with an Int profile rather than Profile, and it
            // does not show the progress bar.
            if (m_Pivot.FoucsItem.Name == AppResources.LeaderboardOfflineScores)
            {
                leaderboard = new Leaderboard(FormManager.CurrentSession, LeaderboardProfile.Create("", LeaderboardType.Int));
                leaderboard.GetLocalScoresCompleted += new AsyncEventHandler(leaderboard_GetLocalScoresCompleted);
                leaderboard.GetLocalScores();
            }
        }

        /// <summary>
        /// Checks the focused page by name because the offline page also has index 0, the index
        /// Global has when the online pages exist.
        /// </summary>
        void leaderboard_GetLocalScoresCompleted(object sender, AsyncEventArgs e)
        {
            m_ProgressBar.Visible = false;
            m_ListView.Text = AppResources.NoItems;
            m_ListView.ScrollToTop();

            if (e.Result.ReturnValue && m_Pivot.FoucsItem != null && m_Pivot.FoucsItem.Name == AppResources.LeaderboardOfflineScores)
            {
                UpdateListView(sender);
            }
        }

        /// <summary>
        /// The sender is the player the request was started on; index 4 is My Scores only in the
        /// online page set.
        /// </summary>
        void leaderboard_GetMyScoresCompleted(object sender, AsyncEventArgs e)
        {
            ((Player)sender).GetMyScoresCompleted -= leaderboard_GetMyScoresCompleted;
            m_ProgressBar.Visible = false;
            m_ListView.Text = AppResources.NoItems;
            m_ListView.ScrollToTop();

            if (e.Result.ReturnValue && m_Pivot.FoucsIndex == 4)
            {
                UpdateListView(sender);
            }
        }

        /// <summary>
        /// Index 3 is the Friends page; a reply arriving after the user has moved to another page
        /// is dropped.
        /// </summary>
        void leaderboard_GetFriendsScoresCompleted(object sender, AsyncEventArgs e)
        {
            m_ProgressBar.Visible = false;
            m_ListView.Text = AppResources.NoItems;
            m_ListView.ScrollToTop();

            if (e.Result.ReturnValue && m_Pivot.FoucsIndex == 3)
            {
                UpdateListView(sender);
            }
        }

        void leaderboard_GetHighScoresCompleted(object sender, AsyncEventArgs e)
        {
            m_ProgressBar.Visible = false;
            m_ListView.Text = AppResources.NoItems;
            m_ListView.ScrollToTop();

            // Indexes 0 to 2 are Global, Daily and Weekly, which all share this handler: only the
            // latest load's reply is listed.
            if (e.Result.ReturnValue && m_Pivot.FoucsIndex >= 0 && m_Pivot.FoucsIndex < 3 && sender == m_Leaderboard)
            {
                UpdateListView(sender);
            }
        }

        /// <summary>
        /// Leaderboard requests pass their Leaderboard as sender, and its Scores are listed. Any
        /// other sender is cast to MyPlayer, as the My Scores handler's sender is, and MyScore
        /// picks its rows. Null scores leave the list unchanged, which is empty after
        /// LoadLeaderboard's clear.
        /// </summary>
        private void UpdateListView(object sender)
        {
            Leaderboard leaderboard = sender as Leaderboard;
            List<Score> scores = leaderboard != null ? leaderboard.Scores : MyScore((MyPlayer)sender);
            if (scores != null)
            {
                m_ListView.Items.Clear();

                foreach (var score in scores)
                {
                    m_ListView.AddItem(score);
                }
            }
        }

        /// <summary>
        /// The player's scores come for every board of the game: only this board's is listed, with
        /// the player's name and photo, as the board's other rows are drawn.
        /// </summary>
        private List<Score> MyScore(MyPlayer player)
        {
            // Profile is set here, since My Scores is requested only after LoadLeaderboard has
            // checked Profile for null. For example, with MyScores holding entries for boards A, B
            // and A again and Profile.ID equal to A, two scores are listed.
            List<Score> scores = player.MyScores.FindAll(s => s.LeaderboardId == Profile.ID);
            foreach (Score score in scores)
            {
                // These are the fields the click handler reads (IsAnonymous, PlayerID, Account),
                // so tapping one of the player's own rows opens their profile like any other row.
                score.IsAnonymous = player.IsAnonymous;
                score.PlayerID = player.ID;
                score.Account = player.AccountName;
                score.Title = player.Title;
                score.ImageUrl = player.PhotoUrl;
            }
            return scores;
        }

        #endregion

        #region Framework

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Load content
        /// </summary>
        public override void LoadContent()
        {
            // FocusPage must be set before content loads; the pivot is focused on it first so that
            // LoadLeaderboard requests that page's data.
            m_Pivot.FoucsIndex = FocusPage;
            LoadLeaderboard();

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

        /// <summary>
        /// Is support animation
        /// </summary>
        public override bool IsSupportAnimation
        {
            get
            {
                return true;
            }
        }
        #endregion
    }
}
