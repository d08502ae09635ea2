using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ElviRix.Controls;
using ElviRix.Features;

namespace ElviRix.Forms
{
    /// <summary>
    /// Draws one game row of a player's achievements: picture, game name, cup icon and the count
    /// of achievements obtained out of the game's total.
    /// </summary>
    public class GameAchievementListViewDrawAdapter : NorroNexListViewDrawAdapter
    {
        int TextLeft = 125;
        NorroNexFormManager m_FormManager = null;
        Texture2D m_CupImage = null;
        public GameAchievementListViewDrawAdapter(NorroNexControl Control)
            : base(Control)
        {
            m_FormManager = Control.Owner.FormManager;
            m_CupImage = m_FormManager.Content.Load<Texture2D>("Images/Cup_40");
            TextLeft = m_FormManager.ScreenMode == ScreenMode.Landscape ? 125 : 90;
        }

        public override void DrawListItem(float CurrentItemTop, object item, bool bSelected)
        {
            base.DrawListItem(CurrentItemTop, item, bSelected);
            float scale = bSelected ? 1.1f : 1f;
            GameAchievement game = item as GameAchievement;
            if (game == null)
            {
                return;
            }

            if (game.GameName != null)
            {
                SpriteBatch.DrawString(Font, game.GameName,
                               new Vector2(TextLeft + Rectangle.Left, CurrentItemTop),
                               Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }

            if (game.Image != null)
            {
                // The texture is built from the downloaded data on first draw and reused.
                if (game.Image.Texture == null && !(game.Image.Datas == null))
                {
                    game.Image.CreateTexture(m_FormManager.GraphicsDevice);
                }

                if (game.Image.Texture != null)
                {
                    SpriteBatch.Draw(game.Image.Texture, new Rectangle(15 + Rectangle.Left, (int)CurrentItemTop, 60, 60), Color.White);
                }
            }

            // As in the games list, the icon and count sit at the right of the first line in
            // landscape and on a second line otherwise.
            if (m_CupImage != null)
            {
                SpriteBatch.Draw(m_CupImage, m_FormManager.ScreenMode == ScreenMode.Landscape
                                        ? new Vector2(660 + Rectangle.Left, CurrentItemTop + 10)
                                        : new Vector2(360 + Rectangle.Left, CurrentItemTop + 50), Color.White);
            }
            SpriteBatch.DrawString(Font, string.Format("{0}/{1}", game.AwardCount, game.TotalCount),
                                m_FormManager.ScreenMode == ScreenMode.Landscape
                                        ? new Vector2(710 + Rectangle.Left, CurrentItemTop + 5)
                                        : new Vector2(410 + Rectangle.Left, CurrentItemTop + 50),
                                Color.White, 0f, Vector2.Zero,
                                0.8f, SpriteEffects.None, 0f);
        }
    }
}
