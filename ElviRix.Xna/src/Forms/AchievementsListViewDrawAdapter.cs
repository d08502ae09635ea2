/*
 * Renders each achievement in a list view as one row, using the SpriteBatch, Font and Rectangle it
 * inherits from the base adapter. The constructor loads three textures once and picks the text
 * column from the form manager's screen mode. DrawListItem then draws every element at
 * CurrentItemTop, and its x positions are offsets from Rectangle.Left. Landscape and portrait use
 * different coin and point positions and different description wrapping. An earned achievement's
 * own picture becomes a texture on its first draw and is reused on later draws.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace ElviRix.Forms
{
    using Controls;
    using Features;
    

    /// <summary>
    /// Draws one achievement row: an icon, the name, a shortened description, a coin icon and the
    /// points.
    /// </summary>
    public class AchievementsListViewDrawAdapter : NorroNexListViewDrawAdapter
    {

        /// <summary>
        /// X offset of the name and description from the list's left edge; the constructor sets it.
        /// </summary>
        int TextLeft = 0;

        /// <summary>
        /// Supplies the content loader, graphics device and screen mode for every draw.
        /// </summary>
        NorroNexFormManager m_FormManager;

        /// <summary>
        /// Drawn for any achievement not yet earned, even one that has its own image.
        /// </summary>
        Texture2D m_LockImage;
        /// <summary>
        /// Drawn for an earned achievement that has no image of its own.
        /// </summary>
        Texture2D m_UnlockImage;
        /// <summary>
        /// Drawn beside the points, even when the achievement has no points.
        /// </summary>
        Texture2D m_ImageCoin;

        public AchievementsListViewDrawAdapter(NorroNexControl Control)
            : base(Control)
        {
            // Fails early, because the next line reads Control.Owner.
            if (Control == null) { throw new NullReferenceException(); }
            m_FormManager = Control.Owner.FormManager;
            m_LockImage = m_FormManager.Content.Load<Texture2D>("Images/Lock_60");
            m_UnlockImage = m_FormManager.Content.Load<Texture2D>("Images/Unlock_60");
            m_ImageCoin = m_FormManager.Content.Load<Texture2D>("Images/Coin_30");
            // Text begins after the 60-pixel icon: at x 110 in landscape and x 90 in portrait.
            TextLeft = (m_FormManager.ScreenMode == ScreenMode.Landscape) ? 110 : 90;
        }

        /// <summary>
        /// CurrentItemTop is the row's y coordinate; each element below is placed by adding offsets
        /// to it.
        /// </summary>
        public override void DrawListItem(float CurrentItemTop, object item, bool bSelected)
        {
            // The base adapter draws first, so everything below is drawn after it.
            base.DrawListItem(CurrentItemTop, item, bSelected);
            float fScale = bSelected ? 0.8f : 0.8f;
            // Items must be Achievement; any other type makes _Achievement null and the next line
            // throws.
            Achievement _Achievement = item as Achievement;
            //如果此成就已经获得
            if (_Achievement.IsEarned)
            {
                //如果有成就的图片的话
                if (_Achievement.Image != null)
                {
                    //如果图片的Texture是null的话尝试创建
                    if ((_Achievement.Image.Texture == null) && (_Achievement.Image.Datas != null))
                    {
                        // A texture is built from Datas only while none exists; later draws reuse
                        // it.
                        _Achievement.Image.CreateTexture(m_FormManager.GraphicsDevice);
                    }
                    // If no texture could be made, the icon spot stays empty and no lock or unlock
                    // icon is drawn in its place.
                    if (_Achievement.Image.Texture != null)
                    {
                        // Icons sit 15 pixels in from the list's left edge, level with the row
                        // top.
                        SpriteBatch.Draw(_Achievement.Image.Texture, new Vector2(15 + Rectangle.Left, CurrentItemTop), Color.White);
                    }
                }
                //如果图片是null的话
                else
                {
                    SpriteBatch.Draw(m_UnlockImage, new Vector2(15 + Rectangle.Left, CurrentItemTop), Color.White);
                }
            }
            //否则
            else
            {
                SpriteBatch.Draw(m_LockImage, new Vector2(15 + Rectangle.Left, CurrentItemTop), Color.White);
            }
            if (_Achievement.Name != null)
            {
                // The name is drawn at fScale; the description and points use the smaller scale
                // 0.6.
                SpriteBatch.DrawString(Font, _Achievement.Name, new Vector2(TextLeft + Rectangle.Left, CurrentItemTop), Color.White, 0f, Vector2.Zero, fScale, SpriteEffects.None, 0);
            }

            //绘制描述信息
            if (_Achievement.Description != null)
            {
                if (m_FormManager.ScreenMode == ScreenMode.Landscape)
                {
                    string Des = "";
                    // Landscape shows one description line of at most 50 characters, with "..."
                    // added when the text is longer.
                    if (_Achievement.Description.Length > 50)
                    {
                        Des = _Achievement.Description.Substring(0, 50) + "...";
                    }
                    else
                    {
                        Des = _Achievement.Description;
                    }
                    // The single description line sits 30 pixels below the name.
                    SpriteBatch.DrawString(Font, Des, new Vector2(TextLeft + Rectangle.Left, CurrentItemTop + 30), Color.White, 0f, Vector2.Zero, 0.6f, SpriteEffects.None, 0);
                }
                //当为480x800的时候
                else
                {
                    //每行特定的字数
                    int RowLength = 30;
                    string Line1 = "";
                    string Line2 = "";
                    int length = _Achievement.Description.Length;
                    if (length <= RowLength)
                    {
                        Line1 = _Achievement.Description;
                    }
                    else if (length <= RowLength * 2)
                    {
                        Line1 = _Achievement.Description.Substring(0, RowLength);
                        Line2 = _Achievement.Description.Substring(RowLength);
                    }
                    else
                    {
                        Line1 = _Achievement.Description.Substring(0, RowLength);
                        // Text longer than 60 characters shows indices 30-59 of line 2 and then
                        // "..."; this needs length at least 60, which that branch ensures.
                        Line2 = _Achievement.Description.Substring(RowLength, RowLength) + "...";
                    }
                    //绘制第一行
                    SpriteBatch.DrawString(Font, Line1, new Vector2(TextLeft + Rectangle.Left, CurrentItemTop + 30), Color.White, 0f, Vector2.Zero, 0.6f, SpriteEffects.None, 0);
                    //绘制第二行
                    SpriteBatch.DrawString(Font, Line2, new Vector2(TextLeft + Rectangle.Left, CurrentItemTop + 60), Color.White, 0f, Vector2.Zero, 0.6f, SpriteEffects.None, 0);

                }
            }

            //绘制图标
            if (m_ImageCoin != null)
            {
                // Landscape puts the coin at x 700, 15 below the row top. Portrait puts it at x
                // 420, 10 below.
                SpriteBatch.Draw(m_ImageCoin, (m_FormManager.ScreenMode == ScreenMode.Landscape) ? new Vector2(700 + Rectangle.Left, CurrentItemTop + 15) : new Vector2(420 + Rectangle.Left, CurrentItemTop + 10), Color.White);
            }
            //绘制成就点
            if (_Achievement.Point > 0)
            {
                // Points of zero or less are not drawn and leave only the coin. Landscape draws
                // points at x 740, beside the coin; portrait draws them under it at row top plus
                // 50.
                SpriteBatch.DrawString(Font, _Achievement.Point.ToString(), (m_FormManager.ScreenMode == ScreenMode.Landscape) ? new Vector2(740 + Rectangle.Left, CurrentItemTop + 15) : new Vector2(420 + Rectangle.Left, CurrentItemTop+50), Color.White, 0f, Vector2.Zero, 0.6f, SpriteEffects.None, 0);
            }
        }
    }

}
