/*
 * Draws a text label on a form, with an optional leading image and underline, and raises Click
 * when a touch is pressed and then released inside its rectangle. LoadContent must run before
 * Update and Draw, because it creates the sprite batch, picks the font and builds the one-pixel
 * line texture. Update splits Text into rows that fit the control's width and, in single-line
 * mode, computes a horizontal offset for center or right alignment. Draw then renders either every
 * row that fits the height or only the first row at that offset. UpdateInput keeps a pressed flag
 * across touch states to decide when Click fires.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;
using ElviRix.Font;
using ElviRix.Forms;

namespace ElviRix.Controls
{ 
    public class NorroNexLabel : NorroNexControl
    {
        /// <summary>
        /// Owned by this control and created in LoadContent; Draw begins and ends it each frame, so
        /// Draw cannot run before LoadContent.
        /// </summary>
        SpriteBatch spriteBatch;

        /// <summary>
        /// use control's own font
        /// </summary>
        SpriteFont MainFont;

        /// <summary>
        /// use for draw line
        /// </summary>
        Texture2D MaskTexure;

        /// <summary>
        /// align content for horizaltalAlgin centre or right
        /// </summary>
        int AlignWidth;

        /// <summary>
        /// Rows built by GetStringRows; Draw shows all of them in multiline mode but only the first
        /// one in single-line mode.
        /// </summary>
        List<string> m_MultiText = new List<string>();

        /// <summary>
        /// Set by the constructor and by the Width, Height and Rectangle setters so that Update
        /// rebuilds m_MultiText for the new size.
        /// </summary>
        bool m_MultiChanged;

        /// <summary>
        /// Pixel height of one drawn row, set in GetStringRows and used by Draw to stack rows and
        /// to stop at the control's height.
        /// </summary>
        float RowHight;

        public NorroNexLabel(NorroNexForm form)
            : base(form)
        {
            this.FrontColor = Color.White;
            this.TextAlign = HorizontalAlignment.Left;
            this.Multiline =false;
            this.m_MultiChanged = true;
            this.Underline = false;
        }


        public Color FrontColor
        {
            get; set;
        }

        public Texture2D Image
        {
            get;set;
        }

 
        public HorizontalAlignment TextAlign
        {
            get;
            set;
        }
 
        public bool Multiline
        {
            get;set;
        }

        public bool Underline
        {
            get;set;
        }


        public override int Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                this.m_MultiChanged = true;
                base.Height = value;
            }
        }

        public override int Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                this.m_MultiChanged = true;
                base.Width = value;
            }
        }

        public override Rectangle Rectangle
        {
            get
            {
                return base.Rectangle;
            }
            set
            {
                this.m_MultiChanged = true;
                base.Rectangle = value;
            }
        }

        public override void Initialize()
        {
           base.Initialize();
        }

       
        public override void LoadContent()
        {
            var content = Owner.FormManager.Content;


            this.spriteBatch = new SpriteBatch(Owner.FormManager.GraphicsDevice);
            //if font is null use global font 
            if (base.Font == null)
            {
                this.MainFont = Owner.FormManager.ElviRixFont.Font;
            }
            else
            {
                this.MainFont = base.Font;
            }

            // A single white pixel that DrawLine tints and stretches to draw the underline.
            this.MaskTexure =
                   NorroNexGraphicsHelper.CreatePixelTexture(Owner.FormManager.GraphicsDevice, Color.White);

        }

        /// <summary>
        /// align position for centre and right.
        /// GetStringRows method caculates the display string of each line
        /// </summary>
        /// <param name="gameTime"></param>
       public override void Update(GameTime gameTime)
       {
           // Draw reads m_MultiText, which stays empty until this has run at least once.
           if (m_MultiChanged)
           {
               GetStringRows();
               this.m_MultiChanged = true;
           }

           // Alignment applies only in single-line mode; multiline rows are always drawn at the
           // left edge.
           if (!Multiline)
               switch (this.TextAlign)
               {
                   case HorizontalAlignment.Left:
                       AlignWidth = 0;
                       break;
                   case HorizontalAlignment.Center:
                       AlignWidth = 0;
                       if (this.Text != null)
                       {
                           var size = this.MainFont.MeasureString(Text); 
                           // Half the free space, e.g. width 200 and text measuring 80 at
                           // FontScale 1.5 (120 px) gives 100 - 60 = 40; text wider than the
                           // control is clamped to 0 and overflows to the right.
                           AlignWidth = this.Rectangle.Width / 2 - (int)(size.X*FontScale / 2);
                       }
                       if (AlignWidth < 0)
                           AlignWidth = 0;
                       break;
                   case HorizontalAlignment.Right:
                       if (this.Text != null)
                       {
                           var size = this.MainFont.MeasureString(Text);
                           // All the free space, e.g. 200 - 120 = 80 for the same text, so the
                           // text ends at the right edge; if Text is null the previous offset is
                           // kept.
                           AlignWidth = this.Rectangle.Width - (int)(size.X * FontScale);
                           if (AlignWidth < 0)
                               AlignWidth = 0;
                       }
                       break;
               }
            base.Update(gameTime);
       }

        /// <summary>
        /// Walks Text one character at a time, closing a row at each "\r\n" pair or just before the
        /// character that would make the row wider than the control after scaling. E.g. "ab\r\ncd"
        /// gives the rows "ab" and "cd". An empty Text leaves the list empty.
        /// </summary>
        private void GetStringRows()
        {
            try
            {
                m_MultiText.Clear();
                var vSize = this.MainFont.MeasureString(Text);

                // Every row uses the scaled height of one line of the font.
                RowHight = this.MainFont.LineSpacing * FontScale;



                int rowStart = 0;
                int vLen = Text.Length;
                int rowEnd = 0;

                for (int i = 0; i < vLen; i++)
                {
                    rowEnd = i;

                    // The last character closes the final row with whatever remains from rowStart.
                    if (i == vLen - 1)
                    {
                        m_MultiText.Add(Text.Substring(rowStart));
                        continue;
                    }


                    if (rowEnd + 1 < Text.Length && Text.Substring(rowEnd, 2) == "\r\n")
                    {
                        //line space fill
                        m_MultiText.Add(Text.Substring(rowStart, rowEnd - rowStart));
                        // Skips both characters of the pair: i is advanced by one here and by one
                        // more by the loop, so the next row starts after "\n".
                        rowEnd = i + 2;
                        rowStart = rowEnd;
                        i = i + 1;
                    }
                    else if (MainFont.MeasureString(Text.Substring(rowStart, rowEnd - rowStart + 1)).X *FontScale >
                            Rectangle.Width)
                    {
                        // The row keeps characters up to but not including i, and character i
                        // becomes the first of the next row.
                        m_MultiText.Add(Text.Substring(rowStart, rowEnd - rowStart));
                        rowStart = rowEnd;
                    }

                }

            }
            catch (Exception)
            {
                // If measuring or slicing throws, the whole Text is kept as a single row.
                m_MultiText.Add(Text);
            }
        }


        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            if (Multiline)
            {
                int i = 0;
                foreach (var str in m_MultiText)
                {


                    // Rows are drawn top-down until one would cross the bottom; e.g. height 50 and
                    // row height 20 draws two rows, since a third would need 60. i only advances
                    // on drawn rows, so all later rows are skipped too.
                    if ((i + 1) * RowHight <= Rectangle.Height)
                    {
                        spriteBatch.DrawString(MainFont, str, new Vector2(this.Rectangle.Left,
                            this.Rectangle.Top + i * RowHight),
                            this.FrontColor, 0, Vector2.Zero,this.FontScale,
                            SpriteEffects.None, 0);
                        i++;
                    }
                }
            }
            else
            {
                var xOffset=0;
                //picture first
                if (Image != null)
                {
                    // The text is pushed right by the image width plus a 15 px gap; the image
                    // itself is drawn unscaled at the top-left corner.
                    xOffset = Image.Width+15;
                    spriteBatch.Draw(Image, new Vector2(this.Rectangle.Left, this.Rectangle.Top), Color.White);
                    //add the picture width
                }

                string vDrawText = null;
                if (m_MultiText.Count > 0)
                {
                    // Single-line mode draws only the first wrapped row, so text longer than the
                    // width is cut at the wrap point.
                    vDrawText = m_MultiText[0];

                    if (vDrawText == null && Text != null)
                        vDrawText = Text;
                }

                if (vDrawText != null)
                {
                    spriteBatch.DrawString(MainFont, vDrawText, new Vector2(this.Rectangle.Left + AlignWidth + xOffset,
                       this.Rectangle.Top),
                       this.FrontColor, 0, Vector2.Zero, this.FontScale,
                            SpriteEffects.None, 0);
                    if (Underline)
                    {
                        var vSize = MainFont.MeasureString(vDrawText);
                        // The underline sits 5 unscaled pixels above the font's line spacing, then
                        // scaled with FontScale, and spans the scaled width of the drawn text with
                        // a thickness of 1.
                        int fontUnderLinePoint = this.MainFont.LineSpacing - 5;
                        NorroNexGraphicsHelper.DrawLine(spriteBatch, MaskTexure,
                            new Vector2(this.Rectangle.Left + AlignWidth + xOffset,
                            this.Rectangle.Top + fontUnderLinePoint * FontScale),
                            new Vector2(this.Rectangle.Left + AlignWidth + xOffset + vSize.X * FontScale,
                            this.Rectangle.Top + fontUnderLinePoint * FontScale),
                             this.FrontColor, 1);
                    }
                   
                }
            }

            spriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Set by a press inside the rectangle and cleared when the touch moves outside or a
        /// release fires Click, so a click needs both press and release inside.
        /// </summary>
        bool m_bPressed;

        public event EventHandler Click;


        /// <summary>
        /// Touches are ignored while the control is disabled or hidden.
        /// </summary>
        protected internal override void UpdateInput(TouchLocation location)
        {
            if (Enabled && Visible)
            {
                switch (location.State)
                {
                    case TouchLocationState.Pressed:
                        if (Rectangle.Contains((int)location.Position.X, (int)location.Position.Y))
                        {
                            m_bPressed = true;
                        }
                        break;

                    case TouchLocationState.Released:
                        if (Rectangle.Contains((int)location.Position.X, (int)location.Position.Y) && m_bPressed)
                        {
                            OnClick();
                            m_bPressed = false;
                        }
                        break;

                    case TouchLocationState.Moved:
                        if (!Rectangle.Contains((int)location.Position.X, (int)location.Position.Y)
                            && m_bPressed)
                        {
                            m_bPressed = false;
                        }
                        break;
                }
            }
        }


        protected void OnClick()
        {
            if (Click != null)
            {
                // Raised with null event arguments rather than EventArgs.Empty.
                Click(this, null);
            }
        }

    }
}
