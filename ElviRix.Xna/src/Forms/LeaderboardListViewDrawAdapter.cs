/*
 * Lays out a leaderboard row from left to right: rank number, a 60 by 60 picture, the user name
 * and the score value. The value moves to a lower line outside the Landscape screen mode. The
 * constructor loads a default picture and fixes the picture and name columns from the screen mode.
 * DrawListItem builds each score's own picture texture on first draw and stores it on the score's
 * image, so later frames reuse it. Scores with no image get the default picture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ElviRix;
using ElviRix.Controls;
using ElviRix.Features;

namespace ElviRix.Forms
{
    /// <summary>
    /// Draws one leaderboard row: rank, user picture, score value and user name.
    /// </summary>
    public class LeaderboardListViewDrawAdapter : NorroNexListViewDrawAdapter
    {
        /// <summary>
        /// Column offsets from the list's left edge: names at 185 in Landscape or 145 otherwise,
        /// and pictures at 90 or 70.
        /// </summary>
        int TextLeft;
        int ImageLeft;
        NorroNexFormManager m_FormManager = null;
        Texture2D m_DefaultUserImage;

        public LeaderboardListViewDrawAdapter(NorroNexControl Control)
            : base(Control)
        {
            if (Control == null)
            {
                throw new NullReferenceException();
            }
            m_FormManager = Control.Owner.FormManager;
            m_DefaultUserImage = m_FormManager.Content.Load<Texture2D>("Images/DefaultUser_90");

            TextLeft = m_FormManager.ScreenMode == ScreenMode.Landscape ? 185 : 145;
            ImageLeft = m_FormManager.ScreenMode == ScreenMode.Landscape ? 90 : 70;
        }

        public override void DrawListItem(float CurrentItemTop, object item, bool bSelected)
        {
            base.DrawListItem(CurrentItemTop,item, bSelected);
            // Unlike the other row adapters here, a selected row shrinks its rank and name text to
            // 90%. The value always draws at 80%.
            float scale = bSelected ? 0.9f : 1f;
            // The item is cast without a null check, so every item in this list must be a Score.
            Score score = item as Score;
            //Draw Rank
            if (score.Rank > 0)
            {
                // A rank of zero or less draws no rank text.
                SpriteBatch.DrawString(Font, score.Rank.ToString(),
                               new Vector2(15 + Rectangle.Left, CurrentItemTop),
                               Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }

            //Draw Image
            if (score.Image != null)
            {
                // A texture is built only when raw data exists. An image with neither texture nor
                // data draws nothing, not even the default picture.
                if (score.Image.Texture == null && !(score.Image.Datas == null))
                {
                    score.Image.CreateTexture(m_FormManager.GraphicsDevice);
                }

                if (score.Image.Texture != null)
                {
                    SpriteBatch.Draw(score.Image.Texture,
                                    new Rectangle(ImageLeft + Rectangle.Left, (int)CurrentItemTop, 60, 60), Color.White);
                }
            }
            else
            {
                SpriteBatch.Draw(m_DefaultUserImage,
                                   new Rectangle(ImageLeft + Rectangle.Left, (int)CurrentItemTop, 60, 60), Color.White);
            }

            //Draw Value
            if (score.Value != null)
            {
                // In Landscape mode the value sits at x 550, 10 pixels below the row top.
                // Otherwise it drops 60 pixels to x 360, below the name.
                SpriteBatch.DrawString(Font, ((Object)(score.Value)).ToString(),
                               m_FormManager.ScreenMode == ScreenMode.Landscape
                                        ? new Vector2(550 + Rectangle.Left, CurrentItemTop + 10)
                                        : new Vector2(360 + Rectangle.Left, CurrentItemTop + 60),
                               Color.White, 0f, Vector2.Zero,
                               0.8f, SpriteEffects.None, 0f);
            }
            //Draw User Name
            string title = score.IsAnonymous ? "Anonymous" : score.Title;
            // Anonymous scores show the fixed text "Anonymous" in place of their title, so their
            // own title is not drawn.
            if (title != null)
            {
                SpriteBatch.DrawString(Font, title,
                               new Vector2(TextLeft + Rectangle.Left, CurrentItemTop),
                               Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }
        }
    }
}
