/*
 * Shows a single-line text field that is edited through the phone's on-screen keyboard instead of
 * by typing into the control. A tap opens the keyboard through Guide. A tap is a press and a
 * release inside the rectangle. The asynchronous callback stores the result in Text and raises
 * TextChanged. Draw never renders Text directly: it renders m_DrawingText, a prefix cut to fit
 * Width, which Update rebuilds whenever the Text setter has cleared it. LoadContent must run
 * before Draw, since it creates the control's own SpriteBatch, font reference and pixel texture.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.GamerServices;
using ElviRix.Forms;
using ElviRix.Font;
using System.Text;

namespace ElviRix.Controls
{
    public class NorroNexTextBox : NorroNexControl
    {
        public NorroNexTextBox(NorroNexForm form)
            : base(form)
        {
            this.IsPassword = false;
        }

        private SpriteBatch spriteBatch;
        private SpriteFont MainFont;
        private bool m_bPressed;

        public bool IsPassword
        {
            get;
            set;
        }

        /// <summary>
        /// Cached prefix of Text that fits Width. An empty value means Update must rebuild it.
        /// </summary>
        private string m_DrawingText = "";
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                // Clearing the cache here makes the next Update measure the new text again.
                m_DrawingText = "";
            }
        }

        #region Texture

        private Texture2D myTexture;

        #endregion

        #region IControl

        public override void Initialize()
        {
        }

        public override void LoadContent()
        {
            ContentManager Content = Owner.FormManager.Content;

            spriteBatch = new SpriteBatch(Owner.FormManager.GraphicsDevice);
            MainFont = Owner.FormManager.ElviRixFont.Font;

            // A single white pixel that Draw tints and stretches for both the background fill and
            // the border.
            myTexture = NorroNexGraphicsHelper.CreatePixelTexture(Owner.FormManager.GraphicsDevice, Color.White);
        }

        public override void UnloadContent()
        {
        }

        public override void Update(GameTime gameTime)
        {
            // The cache is rebuilt only after it has been cleared, so a non-empty cache is kept
            // across frames.
            if (m_DrawingText == null || m_DrawingText.Trim() == "")
            {
                if (Text.Length > 0)
                {
                    GetDrawingText(Text);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            if (m_DrawingText != null)
            {
                Color color = Color.Black;
                // Black has alpha 255, so halving it gives 127, a half-transparent dark fill
                // behind the text.
                color.A = Convert.ToByte(color.A / 2);
                spriteBatch.Draw(myTexture, this.Rectangle, color);
                if (IsPassword)
                {
                    // One asterisk per character of the fitted text, so the mask is as long as
                    // what would be drawn, not as long as the full Text.
                    StringBuilder password = new StringBuilder();
                    for (int i = 0; i < m_DrawingText.Length; i++)
                    {
                        password.Append("*");
                    }
                    spriteBatch.DrawString(MainFont, password.ToString(), new Vector2(this.Rectangle.Left, this.Rectangle.Top), Color.White);
                }
                else
                {
                    spriteBatch.DrawString(MainFont, m_DrawingText, new Vector2(this.Rectangle.Left, this.Rectangle.Top), Color.White);
                }

                NorroNexGraphicsHelper.DrawRectangle(spriteBatch, myTexture, this.Rectangle, Color.White, 1);
            }

            spriteBatch.End();
        }

        protected internal override void UpdateInput(TouchLocation location)
        {
            if (!this.Enabled || !this.Visible)
            {
                return;
            }

            // A tap counts only if it starts inside the rectangle and ends inside it without
            // moving out in between. Moving out cancels it.
            if (location.State == TouchLocationState.Pressed)
            {
                if (this.Rectangle.Contains((int)location.Position.X, (int)location.Position.Y))
                {
                    m_bPressed = true;
                }
            }
            else if (location.State == TouchLocationState.Released)
            {
                if (this.Rectangle.Contains((int)location.Position.X, (int)location.Position.Y) && m_bPressed)
                {
                    OnClick();
                    m_bPressed = false;
                }
            }
            else if (location.State == TouchLocationState.Moved)
            {
                if (!this.Rectangle.Contains((int)location.Position.X, (int)location.Position.Y) && m_bPressed)
                {
                    m_bPressed = false;
                }
            }
        }

        public string IMETitle
        {
            get;
            set;
        }

        public string IMEDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Empty or whitespace IME strings fall back to built-in defaults.
        /// </summary>
        protected void OnClick()
        {
            string title = "Here's your Keyboard";
            if (IMETitle != null && IMETitle.Trim() != "")
            {
                title = IMETitle;
            }
            string description = "Type something...";
            if (IMEDescription != null && IMEDescription.Trim() != "")
            {
                description = IMEDescription;
            }
            // Skipped while Guide is already visible, so a second tap cannot open another
            // keyboard. The current Text is the keyboard's starting value, and IsPassword makes
            // the keyboard mask input.
            if (!Guide.IsVisible)
            {
                Guide.BeginShowKeyboardInput(Microsoft.Xna.Framework.PlayerIndex.One, title, description, this.Text, new AsyncCallback(GetTypedChars), null, IsPassword);
            }
        }

        /// <summary>
        /// Callback function used to retrieve the input string from the guide.
        /// </summary>
        /// <param name="asynchronousResult">Asynchronous result of the operation.</param>
        private void GetTypedChars(IAsyncResult asynchronousResult)
        {
            String finalResult = Guide.EndShowKeyboardInput(asynchronousResult);

            // A null result leaves Text as it was and raises no event.
            if (finalResult != null)
            {
                GetDrawingText(finalResult);
                // Setting Text clears the cache that was just filled, so the fitted text is
                // measured again in the next Update.
                this.Text = finalResult;
                if (TextChanged != null)
                {
                    TextChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Estimates how many characters fit by dividing Width by the width of two spaces, then
        /// trims once more if that prefix is still too wide. Example: Width 200 and two spaces
        /// measuring 20 give 10 characters; if those 10 measure over 200, only the first 8 are
        /// kept. When the estimate is 0 or covers the whole text, the full text is kept even if it
        /// is wider than Width.
        /// </summary>
        private void GetDrawingText(string tempText)
        {
            Vector2 tempSize = MainFont.MeasureString(tempText);
            if (tempSize.X > this.Width)
            {
                Vector2 charSize = MainFont.MeasureString("  ");
                int tempCount = this.Width / (int)charSize.X;
                if (tempCount > 0 && tempCount < tempText.Length)
                {
                    m_DrawingText = tempText.Substring(0, tempCount);
                    tempSize = MainFont.MeasureString(m_DrawingText);
                    if (tempSize.X > this.Width)
                    {
                        m_DrawingText = m_DrawingText.Substring(0, tempCount - 2);
                    }
                }
                else
                {
                    m_DrawingText = tempText;
                }
            }
            else
            {
                m_DrawingText = tempText;
            }
        }

        #endregion


        #region Events

        public event EventHandler TextChanged;

        #endregion
    }
}
