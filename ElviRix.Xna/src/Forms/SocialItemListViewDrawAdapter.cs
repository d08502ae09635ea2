/*
 * Draws a row for a social network provider: its logo in a 60 by 60 box and its name to the right.
 * The constructor fixes the name column and a vertical offset from the screen mode. DrawListItem
 * adds that offset to both logo and name, so they move together. The logo texture is built from
 * raw data on first draw and kept on the provider's image for later frames.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ElviRix.Controls;
using ElviRix.Features;

namespace ElviRix.Forms
{
    /// <summary>
    /// Draws one social-network row: logo and name.
    /// </summary>
    public class SocialItemListViewDrawAdapter : NorroNexListViewDrawAdapter
    {
        /// <summary>
        /// Name column, measured from the list's left edge: 110 in Landscape mode, 90 otherwise.
        /// </summary>
        private int textLeft;
        private NorroNexFormManager formManager = null;
        private int topOffset;

        public SocialItemListViewDrawAdapter(NorroNexControl control)
            : base(control)
        {
            if (Control == null)
            {
                throw new NullReferenceException();
            }
            this.formManager = control.Owner.FormManager;
            this.textLeft = this.formManager.ScreenMode == ScreenMode.Landscape ? 110 : 90;
            // In Portrait mode the whole row is moved 20 pixels down.
            this.topOffset = this.formManager.ScreenMode == ScreenMode.Landscape ? 0 : 20;
        }

        public override void DrawListItem(float CurrentItemTop, object item, bool bSelected)
        {
            base.DrawListItem(CurrentItemTop, item, bSelected);
            // Selected rows draw the name 10% larger. The logo size does not change.
            var scale = bSelected ? 1.1f : 1f;

            var provider = item as SNSProvider;
            if (provider == null)
            {
                // Items of any other type show only what the base drawing painted.
                return;
            }

            //Draw Icon
            if (provider.LogoImage != null)
            {
                // Without data or a built texture, the logo slot stays empty, and the name is
                // still drawn.
                if (provider.LogoImage.Texture == null && provider.LogoImage.Datas != null)
                {
                    provider.LogoImage.CreateTexture(this.formManager.GraphicsDevice);
                }

                if (provider.LogoImage.Texture != null)
                {
                    SpriteBatch.Draw(
                        provider.LogoImage.Texture, 
                        new Rectangle(Rectangle.Left + 15, (int)CurrentItemTop + this.topOffset, 60, 60), 
                        Color.White);
                }
            }

            //Draw Title
            var title = provider.Name;
            // An empty name is skipped as well as a null one.
            if (!string.IsNullOrEmpty(title))
            {
                SpriteBatch.DrawString(
                    Font, 
                    title,
                    new Vector2(this.textLeft + Rectangle.Left, CurrentItemTop + this.topOffset),
                    Color.White, 
                    0f, 
                    Vector2.Zero, 
                    scale, 
                    SpriteEffects.None, 
                    0f);
            }
        }
    }
}
