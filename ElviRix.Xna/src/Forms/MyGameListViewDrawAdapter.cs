/*
 * Draws one MyGame entry of a list view. The base adapter draws first, then this adapter adds the
 * game's name, its picture, a favourite icon and the user rating. Positions are fixed pixel
 * offsets from the control's left edge, chosen by screen mode in the constructor and in
 * DrawListItem.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ElviRix.Controls;
using ElviRix.Features;

namespace ElviRix.Forms
{
    public class MyGameListViewDrawAdapter : NorroNexListViewDrawAdapter
    {
        int TextLeft = 125;
        NorroNexFormManager m_FormManager = null;
        Texture2D m_FavoriteImage = null;
        public MyGameListViewDrawAdapter(NorroNexControl Control)
            : base(Control)
        {
            if (Control == null)
            {
                // This check runs only after the base constructor has already received Control.
                throw new NullReferenceException();
            }
            m_FormManager = Control.Owner.FormManager;
            m_FavoriteImage = m_FormManager.Content.Load<Texture2D>("Images/Favorite_40");
            // Text starts right of the game picture: 125 pixels in the Landscape screen mode, 90
            // otherwise.
            TextLeft = m_FormManager.ScreenMode == ScreenMode.Landscape ? 125 : 90;
        }

        public override void DrawListItem(float CurrentItemTop, object item, bool bSelected)
        {
            base.DrawListItem(CurrentItemTop, item, bSelected);
            // A selected item has its name and rating text drawn 10 percent larger, while the
            // picture and icon keep their size.
            float scale = bSelected ? 1.1f : 1f;
            MyGame game = item as MyGame;
            if (game == null)
            {
                // Items of any other type get only the base drawing.
                return;
            }
            
            if (game.Name != null)
            {
                SpriteBatch.DrawString(Font, game.Name,
                               new Vector2(TextLeft + Rectangle.Left, CurrentItemTop),
                               Color.White, 0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
            }

            //Draw Image Descriptor
            if (game.Image != null)
            {
                if (game.Image.Texture == null && !(game.Image.Datas == null))
                {
                    // The texture is built from Datas on the first draw and stays on the image, so
                    // later frames reuse it.
                    game.Image.CreateTexture(m_FormManager.GraphicsDevice);
                }

                if (game.Image.Texture != null)
                {
                    // The picture sits 15 pixels in from the left edge, to the left of the
                    // TextLeft column.
                    SpriteBatch.Draw(game.Image.Texture, new Vector2(15 + Rectangle.Left, CurrentItemTop), Color.White);
                }

            }
            if (m_FavoriteImage != null)
            {
                // In Landscape mode the icon and rating sit on the item's first line at the right;
                // otherwise they drop about 50 pixels to a second line.
                SpriteBatch.Draw(m_FavoriteImage, m_FormManager.ScreenMode == ScreenMode.Landscape
                                        ? new Vector2(660 + Rectangle.Left, CurrentItemTop + 10)
                                        : new Vector2(360 + Rectangle.Left, CurrentItemTop + 50), Color.White);
            }
            // The rating is drawn for every MyGame item, whether or not the icon was drawn.
            SpriteBatch.DrawString(Font, game.UserRating.ToString(),
                                m_FormManager.ScreenMode == ScreenMode.Landscape
                                        ? new Vector2(720 + Rectangle.Left, CurrentItemTop)
                                        : new Vector2(415 + Rectangle.Left, CurrentItemTop + 45),
                                Color.White, 0f, Vector2.Zero,
                                scale, SpriteEffects.None, 0f);
        }
    }
}
