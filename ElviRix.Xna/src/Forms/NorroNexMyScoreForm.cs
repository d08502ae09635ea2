/*
 * Lists the current player's scores in this game. LoadContent starts GetMyScores on the session's
 * current player and shows the progress bar. The completion handler takes itself off, then
 * rebuilds the list from player.MyScores and stamps each score with the session profile's name
 * when a profile exists. The list text changes from Loading to NoItems when the call ends, and it
 * is cleared only once at least one score has been added. So a failed call and an empty result
 * both leave NoItems showing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;

namespace ElviRix.Forms
{
    /// <summary>
    /// The current player's scores in this game, one row per leaderboard with its rank.
    /// </summary>
    public class NorroNexMyScoreForm : NorroNexAnimationForm
    {
        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        private NorroNexListView<Score> m_ListView;
        private NorroNexProgressBar m_ProgressBar;

        protected internal NorroNexMyScoreForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "MyScore";
            SupportGesture = GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.Flick;

            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);

            m_Pivot = new NorroNexPivot(this);
            m_Pivot.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 35, 800, 70) : new Rectangle(0, 70, 480, 70);
            m_Pivot.LeftSpace = FormManager.ScreenMode == ScreenMode.Landscape ? 100 : 15;
            m_Pivot.AddPage(AppResources.LobbyMyScores);
            AddControl(m_Pivot);

            m_ListView = new NorroNexListView<Score>(this);
            // This text is shown until the scores call completes.
            m_ListView.Text = AppResources.Loading;
            m_ListView.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 105, 800, 370) : new Rectangle(0, 140, 480, 660);
            m_ListView.DrawAdapter = new MyScoreListViewDrawAdapter(m_ListView);
            AddControl(m_ListView);

            m_ProgressBar = new NorroNexProgressBar(this);
            m_ProgressBar.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(160, 170, 50, 50) : new Rectangle(0, 220, 50, 50);
            m_ProgressBar.Visible = false;
            AddControl(m_ProgressBar);
        }

        private void InitMyScore()
        {
            // This runs on every LoadContent. Each run attaches the handler once, and the handler
            // removes it again, so a single fetch gets a single callback.
            m_ProgressBar.Visible = true;
            Player player = FormManager.CurrentSession.CurrentPlayer;
            player.GetMyScoresCompleted += new AsyncEventHandler(player_GetMyScoresCompleted);
            player.GetMyScores();
        }

        /// <summary>
        /// The player outlives this form, so the handler is taken off before the list is filled.
        /// </summary>
        private void player_GetMyScoresCompleted(object sender, AsyncEventArgs e)
        {
            Player player = sender as Player;
            player.GetMyScoresCompleted -= player_GetMyScoresCompleted;
            m_ProgressBar.Visible = false;
            // Setting NoItems before the result check makes a failed call and an empty result end
            // the same way.
            m_ListView.Text = AppResources.NoItems;
            if (e.Result.ReturnValue)
            {
                // Clearing first means a repeated load replaces the rows instead of adding to
                // them.
                m_ListView.Items.Clear();
                foreach (Score score in player.MyScores)
                {
                    // The player's scores come without the game's name, which the rows show.
                    if (FormManager.CurrentSession.Profile != null)
                    {
                        // Without a session profile the score keeps whatever GameName it already
                        // had.
                        score.GameName = FormManager.CurrentSession.Profile.Name;
                    }
                    m_ListView.AddItem(score);
                }
                if (m_ListView.Items.Count > 0)
                {
                    m_ListView.Text = "";
                }
            }
        }

        public override void LoadContent()
        {
            // The fetch starts before the base content loads. Its result arrives later through
            // player_GetMyScoresCompleted.
            InitMyScore();
            base.LoadContent();
        }
    }
}
