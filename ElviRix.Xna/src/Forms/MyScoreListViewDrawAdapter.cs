using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ElviRix.Controls;
using ElviRix.Features;

namespace ElviRix.Forms
{
    /// <summary>
    /// Draws one personal-score row: picture, game and leaderboard name, value, leaderboard icon
    /// and rank.
    /// </summary>
    public class MyScoreListViewDrawAdapter : NorroNexListViewDrawAdapter
    {
        /// <summary>
        /// Text column offset. The initial 125 is replaced in the constructor by 125 in Landscape
        /// mode or 90 otherwise.
        /// </summary>
        int TextLeft = 125;
        NorroNexFormManager m_FormManager = null;
        /// <summary>
        /// Leaderboard icon drawn before the rank on each row. If it is null the icon is skipped,
        /// but the rank is still drawn.
        /// </summary>
        Texture2D m_ScoreImage = null;
        public MyScoreListViewDrawAdapter(NorroNexControl Control)
            : base(Control)
        {
            if (Control == null)
            {
                throw new NullReferenceException();
            }
            m_FormManager = Control.Owner.FormManager;
            m_ScoreImage = m_FormManager.Content.Load<Texture2D>("Images/Leaderboard_50");
            TextLeft = m_FormManager.ScreenMode == ScreenMode.Landscape ? 125 : 90;
        }

        /// <summary>
        /// The base row drawing is not called here, unlike the other adapters.
        /// </summary>
        public override void DrawListItem(float CurrentItemTop, object item, bool bSelected)
        {
            // Only the name grows for a selected row, by 10%. Value and rank stay at 80% either
            // way.
            float scale = bSelected ? 1.1f : 1f;
            Score score = item as Score;
            if (score == null)
            {
                return;
            }

            //Draw Image Descriptor
            if (score.Image != null)
            {
                if (score.Image.Texture == null && !(score.Image.Datas == null))
                {
                    score.Image.CreateTexture(m_FormManager.GraphicsDevice);
                }

                if (score.Image.Texture != null)
                {
                    // With no texture the picture slot stays empty; no default image is drawn in
                    // its place.
                    SpriteBatch.Draw(score.Image.Texture, new Rectangle(15 + Rectangle.Left, (int)CurrentItemTop, 60, 60), Color.White);
                }
            }

            if (score.GameName != null)
            {
                string text = "";
                // The leaderboard name is appended only when it holds more than whitespace, e.g.
                // "Game - Weekly".
                if ((score.LeaderboardName != null) && (score.LeaderboardName.Trim() != ""))
                {
                    text = string.Format("{0} - {1}", score.GameName, score.LeaderboardName);
                }
                else
                {
                    text = score.GameName;
                }
                string GameName = text;
                if (m_FormManager.ScreenMode == ScreenMode.Landscape)
                {
                    // Only Landscape mode shortens the name: past 16 characters it keeps the first
                    // 16 and adds "...".
                    GameName = text.Length > 16 ? text.Substring(0, 16) + "..." : text;
                }

                // For example, "Space Racer - Weekly" has 20 characters and becomes "Space Racer -
                // We..." in Landscape mode.
                SpriteBatch.DrawString(Font, GameName,
                               new Vector2(TextLeft + Rectangle.Left, CurrentItemTop),
                               Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }

            //Draw Value
            if (score.Value != null)
            {
                string value = ((Object)(score.Value)).ToString();
                // Values longer than the limit are cut and given "...": 12 characters in Landscape
                // mode, 18 otherwise.
                int maxLength = m_FormManager.ScreenMode == ScreenMode.Landscape ? 12 : 18;
                if (value.Length > maxLength)
                {
                    // For example, a 15-character value in Landscape mode keeps its first 12
                    // characters and ends with the dots. In the other mode the same value fits
                    // under the limit of 18 and is shown whole.
                    value = value.Substring(0, maxLength) + "...";
                }

                // In Landscape mode the value sits at x 470 on the first line. Otherwise it goes
                // under the name at the text column, 50 pixels lower.
                SpriteBatch.DrawString(Font, value,
                               m_FormManager.ScreenMode == ScreenMode.Landscape
                                        ? new Vector2(470 + Rectangle.Left, CurrentItemTop + 5)
                                    : new Vector2(TextLeft + Rectangle.Left, CurrentItemTop + 50),
                               Color.White, 0f, Vector2.Zero,
                               0.8f, SpriteEffects.None, 0f);
            }

            if (m_ScoreImage != null)
            { 
                SpriteBatch.Draw(m_ScoreImage, m_FormManager.ScreenMode == ScreenMode.Landscape
                            ? new Rectangle(660 + Rectangle.Left, (int)CurrentItemTop + 10,40,40)
                            : new Rectangle(360 + Rectangle.Left, (int)CurrentItemTop + 50, 40, 40), Color.White);
            }

            // The rank is drawn for every score, including a rank of zero, whereas leaderboard
            // rows skip ranks below 1.
            SpriteBatch.DrawString(Font, score.Rank.ToString(),
                                m_FormManager.ScreenMode == ScreenMode.Landscape
                                        ? new Vector2(720 + Rectangle.Left, CurrentItemTop + 5)
                                        : new Vector2(410 + Rectangle.Left, CurrentItemTop + 50),
                                Color.White, 0f, Vector2.Zero,
                                0.8f, SpriteEffects.None, 0f);


        }
    }
}
