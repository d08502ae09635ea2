/*
 * Draws a touch button with an optional background, image and text laid out in a row, and turns a
 * touch press followed by a release inside its bounds into a Click event. UpdateInput records the
 * press in a flag that Draw also reads, and Draw shifts and enlarges the content while that flag
 * is set. A move outside the bounds clears the flag, so a later release raises nothing.
 * LoadContent must run before Draw, since it creates the sprite batch and takes the font.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Font;
using ElviRix.Forms;

namespace ElviRix.Controls
{
    /// <summary>
    /// Norronex 글자 포함된 버튼 컨트롤 입니다.
    /// </summary>
    public class NorroNexButton : NorroNexControl
    {
        SpriteBatch spriteBatch;
        SpriteFont MainFont;
        bool m_bPressed = false;

        public NorroNexButton(NorroNexForm form)
            : base(form)
        {

        }

        public Texture2D Image {get;set;}

        #region Method

        public override void Initialize()
        {
        }

        public override void LoadContent()
        {
            var content = Owner.FormManager.Content;

            spriteBatch = new SpriteBatch(Owner.FormManager.GraphicsDevice);
            MainFont = Owner.FormManager.ElviRixFont.Font;
        }

        public override void UnloadContent()
        {
        }

        public override void Update(GameTime gameTime)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            /// 이미지 그리기
            spriteBatch.Begin();
            int imageWidth = 0;

            /// 배경 그리기
            if (Background != null)
            {
                spriteBatch.Draw(Background, Rectangle, Color.White);
            }

            if (m_bPressed)
            {
                // The division is done on integers before conversion to float, so a 45-pixel-high
                // rectangle gives 4, not 4.5; the pressed text is raised by this amount.
                float VMultiply = Rectangle.Height / 10;
                float HMultiple = Rectangle.Width / 10;

                if (Image != null)
                {
                    // The pressed text starts 18 pixels past the image instead of 15, which
                    // matches the image being drawn 3 pixels wider.
                    imageWidth = Image.Width + 18;
                    int imageHeight = Image.Height;
                    // While pressed, the image is stretched 3 pixels in each direction and raised
                    // 3 pixels, so it looks pushed.
                    spriteBatch.Draw(Image, new Rectangle(Rectangle.Left, Rectangle.Top - 3, Image.Width + 3, Image.Height + 3), Color.White);
                }

                /// 버튼 글자 그리기
                if (Text != null)
                {
                    // The pressed text is scaled 0.2 above FontScale and moved up by a tenth of
                    // the button height.
                    spriteBatch.DrawString(MainFont, Text, new Vector2(Rectangle.Left + imageWidth, Rectangle.Top - VMultiply), Color.White, 0, Vector2.Zero, FontScale + 0.2f, 0, 0);
                }
            }
            else
            {
                if (Image != null)
                {
                    imageWidth = Image.Width + 15;
                    int imageHeight = Image.Height;
                    spriteBatch.Draw(Image, new Vector2(Rectangle.Left, Rectangle.Top), Color.White);
                }
                /// 버튼 글자 그리기
                if (Text != null)
                {
                    spriteBatch.DrawString(MainFont, Text, new Vector2(Rectangle.Left + imageWidth, Rectangle.Top), Color.White, 0, Vector2.Zero, FontScale, 0, 0);
                }
            }

            spriteBatch.End();
        }

        protected internal override void UpdateInput(TouchLocation location)
        {
            // A disabled or hidden button ignores every touch, so its pressed flag stays as it
            // was.
            if (!Enabled) return;
            if (!Visible) return;

            if (location.State == TouchLocationState.Pressed)
            {
                if (Rectangle.Contains((int)location.Position.X, (int)location.Position.Y) == true)
                {
                    m_bPressed = true;
                }
            }
            else if (location.State == TouchLocationState.Released)
            {
                if (Rectangle.Contains((int)location.Position.X, (int)location.Position.Y) == true)
                {
                    // A click needs both a press that started inside the bounds and a release
                    // inside them, with no move outside in between.
                    if (m_bPressed)
                    {
                        // OnClick runs before the flag is cleared, and subclasses may act there,
                        // as the back button does by closing its form.
                        OnClick();
                        m_bPressed = false;
                    }
                }
            }
            else if (location.State == TouchLocationState.Moved)
            {
                if (!Rectangle.Contains((int)location.Position.X, (int)location.Position.Y))
                {
                    if (m_bPressed)
                    {
                        m_bPressed = false;
                    }
                }
            }
        }

        #endregion

        #region Event
        public event EventHandler Click;

        protected virtual void OnClick()
        {
            if (Click != null)
            {
                // Click is raised with null event arguments, so handlers must not read them.
                Click(this, null);
            }
        }

        #endregion
    }
}
