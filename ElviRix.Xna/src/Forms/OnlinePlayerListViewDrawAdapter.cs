/*
 * Draws one row for an OnlinePlayer item: the player's photo, or a default picture, in a 60 × 60
 * square at the left, the player's title beside it, and an icon for the online state. The
 * constructor loads all icons and the default image through the form manager's content manager, so
 * that content must be available when the adapter is created. DrawListItem then only looks the
 * images up, and items of any other type are skipped.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Controls;
using ElviRix.Features;

namespace ElviRix.Forms
{
    public class OnlinePlayerListViewDrawAdapter : NorroNexListViewDrawAdapter
    {
        private NorroNexFormManager m_FormManager;

        private Texture2D m_DefaultUserImage;

        /// <summary>
        /// Icons indexed by the integer value of OnlineStates, in the order the constructor loads
        /// them.
        /// </summary>
        private Texture2D[] m_StatesImage = new Texture2D[5];

        /// <summary>
        /// Text x offset from the row's left, 110 in Landscape mode and 90 otherwise, placing the
        /// text past the photo, which ends at 75.
        /// </summary>
        private int TextLeft;

        protected Texture2D[] StatesImage
        {
            get { return m_StatesImage; }
        }

        public OnlinePlayerListViewDrawAdapter(NorroNexControl Control)
            : base(Control)
        {
            if (Control == null)
                throw new NullReferenceException();
            m_FormManager = Control.Owner.FormManager;

            StatesImage[0] = m_FormManager.Content.Load<Texture2D>("Images/Online_40");
            StatesImage[1] = m_FormManager.Content.Load<Texture2D>("Images/Offline_40");
            StatesImage[2] = m_FormManager.Content.Load<Texture2D>("Images/Playing_40");
            StatesImage[3] = m_FormManager.Content.Load<Texture2D>("Images/Away_40");
            StatesImage[4] = m_FormManager.Content.Load<Texture2D>("Images/Busy_40");
            m_DefaultUserImage = m_FormManager.Content.Load<Texture2D>("Images/DefaultUser_90");
            TextLeft = m_FormManager.ScreenMode == ScreenMode.Landscape ? 110 : 90;
        }

        public override void DrawListItem(float CurrentItemTop, object item, bool bSelected)
        {
            base.DrawListItem(CurrentItemTop, item, bSelected);
            // A pressed row's title is drawn at 110% size.
            float scale = bSelected ? 1.1f : 1f;

            OnlinePlayer player = item as OnlinePlayer;
            if (player == null)
                return;
            if (player.Photo != null)
            {
                // The photo's texture is built from its data on first draw and reused afterward; a
                // photo with neither texture nor data draws nothing, not the default image.
                if (player.Photo.Texture == null && player.Photo.Datas != null)
                {
                    player.Photo.CreateTexture(m_FormManager.GraphicsDevice);
                }
                if (player.Photo.Texture != null)
                {
                    SpriteBatch.Draw(player.Photo.Texture,
                        new Rectangle(Rectangle.Left + 15, (int)CurrentItemTop, 60, 60), Color.White);
                }
            }
            else
            {
                SpriteBatch.Draw(m_DefaultUserImage,
                    new Rectangle(Rectangle.Left + 15, (int)CurrentItemTop, 60, 60), Color.White);
            }
            if (player.Title != null)
            {
                SpriteBatch.DrawString(Font,
                        player.Title,
                        new Vector2(TextLeft + Rectangle.Left, CurrentItemTop),
                        Color.White, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            }
            // The cast value must lie in 0 to 4 to index StatesImage.
            Texture2D img = StatesImage[(int)player.OnlineStates];
            if (img != null)
            {
                // The icon sits at the right of the row in Landscape mode and lower in the row
                // otherwise.
                SpriteBatch.Draw(img, m_FormManager.ScreenMode == ScreenMode.Landscape ?
                    new Vector2(Rectangle.Left + 700, CurrentItemTop + 10) :
                    new Vector2(Rectangle.Left + 400, CurrentItemTop + 50),
                        Color.White);
            }
        }
    }
}
