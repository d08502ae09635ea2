/*
 * Builds the icons once in the constructor, then for each row the list view asks for, it picks an
 * icon by the announcement's level and draws it beside the title. The constructor loads three
 * level icons from content and tries to turn the current profile's image into a texture.
 * DrawListItem only reads those fields and draws. The base row drawing runs first, so the icon and
 * text are laid over whatever it paints. The title position comes from the screen mode, which is
 * read once at construction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ElviRix.Controls;
using ElviRix.Features;

namespace ElviRix.Forms
{
    /// <summary>
    /// Draws one announcement row: a level icon or the user's picture, then the title.
    /// </summary>
    public class AnnouncementListViewDrawAdapter : NorroNexListViewDrawAdapter
    {
        /// <summary>
        /// Left edge of the title, measured from the list's rectangle. It is fixed at construction
        /// from the screen mode: 110 in Landscape, 90 otherwise.
        /// </summary>
        int TextLeft;
        NorroNexFormManager m_FormManager = null;
        Texture2D m_DefaultUserImage;
        /// <summary>
        /// Level icons indexed by level minus one. The array length of 3 sets the range of levels
        /// that get an icon.
        /// </summary>
        Texture2D[] m_LevelImage = new Texture2D[3];

        public AnnouncementListViewDrawAdapter(NorroNexControl Control)
            : base(Control)
        {
            if (Control == null)
            {
                throw new NullReferenceException();
            }
            m_FormManager = Control.Owner.FormManager;
            // The profile picture is the fallback icon; it stays null when there is no profile or
            // its texture cannot be built.
            if (m_FormManager != null && m_FormManager.CurrentSession.Profile != null)
            {
                GameProfile profile = m_FormManager.CurrentSession.Profile;
                if (profile.Image != null)
                {
                    if (profile.Image.Texture == null)
                    {
                        // The texture is built once here, so every row reuses the same profile
                        // texture instead of building one on each draw.
                        profile.Image.CreateTexture(m_FormManager.GraphicsDevice);
                    }
                    if (profile.Image.Texture != null)
                    {
                        m_DefaultUserImage = profile.Image.Texture;
                    }
                }
            }
            m_LevelImage[0] = m_FormManager.Content.Load<Texture2D>("Images/Level1_50");
            m_LevelImage[1] = m_FormManager.Content.Load<Texture2D>("Images/Level2_50");
            m_LevelImage[2] = m_FormManager.Content.Load<Texture2D>("Images/Level3_50");
            TextLeft = m_FormManager.ScreenMode == ScreenMode.Landscape ? 110 : 90;
        }

        public override void DrawListItem(float CurrentItemTop, object item, bool bSelected)
        {
            base.DrawListItem(CurrentItemTop, item, bSelected);
            // Selected rows draw the title 10% larger. The icon keeps its 60 by 60 size.
            float scale = bSelected ? 1.1f : 1f;

            AnnouncementItem score = item as AnnouncementItem;
            if (score == null)
            {
                // Items of any other type show only what the base drawing painted.
                return;
            }

            //Draw Image
            Texture2D texture2D;
            // Levels 1 to 3 map to icons 0 to 2; any other level falls back to the user picture.
            if (score.Level > 0 && score.Level <= m_LevelImage.Length)
            {
                texture2D = m_LevelImage[score.Level - 1];
            }
            else
            {
                texture2D = m_DefaultUserImage;
            }

            if (texture2D != null)
            {
                // The icon is scaled into a 60 by 60 box, 15 pixels from the list's left edge, at
                // the row's top.
                SpriteBatch.Draw(texture2D, new Rectangle(Rectangle.Left + 15, (int)CurrentItemTop, 60, 60), Color.White);
            }

            //Draw Title
            if (score.Title != null)
            {
                SpriteBatch.DrawString(Font, score.Title,
                               new Vector2(TextLeft + Rectangle.Left, CurrentItemTop),
                               Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }
        }
    }
}
