/*
 * Shows a photo inside a coloured frame and raises Click on touch. Update picks the texture to
 * draw: the Photo's texture, built from its Datas when first needed, or, with no Photo,
 * DefaultImage or the built-in image loaded in LoadContent. Draw fills the control rectangle with
 * BorderColor and lays that texture over it, inset by BorderSize. UpdateInput remembers in
 * m_bPressed a press that began inside the rectangle, and OnClick fires when that touch later
 * moves while still inside.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ElviRix.Forms;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;

namespace ElviRix.Controls
{
    public class NorroNexPhotoControl : NorroNexControl
    {
        SpriteBatch spriteBatch;
        public Vector2 BorderSize { get; set; }

        public XImage Photo { get; set; }

        public Color BorderColor { get; set; }

        public Texture2D DefaultImage { get; set; }

        SpriteFont MainFont;
        Texture2D m_DefaultImage;
        /// <summary>
        /// Texture drawn each frame. Only Update sets it, so it keeps its last value when Photo has
        /// neither Datas nor a Texture.
        /// </summary>
        Texture2D m_UserImage;

        Texture2D m_TextureUserBorder;


        public NorroNexPhotoControl(NorroNexForm form)
            : base(form)
        {
            this.BorderSize = new Vector2(5);
            this.BorderColor = Color.Orange;
        }

        public override void Initialize()
        {

        }

        public override void LoadContent()
        {
            ContentManager Content = Owner.FormManager.Content;
            spriteBatch = new SpriteBatch(Owner.FormManager.GraphicsDevice);
            MainFont = Owner.FormManager.ElviRixFont.Font;
            m_DefaultImage = Content.Load<Texture2D>("Images/NewGame_50");
            m_TextureUserBorder = NorroNexGraphicsHelper.CreatePixelTexture(Owner.FormManager.GraphicsDevice, Color.White);
        }

        public override void UnloadContent()
        {
        }

        public override void Update(GameTime gameTime)
        {
            if (Photo != null)
            {

                //Draw Image Descriptor
                if (Photo.Datas != null)
                {
                    // The texture is built once from Datas and kept on Photo, so later frames
                    // reuse it.
                    if (Photo.Texture == null)
                    {
                        Photo.CreateTexture(Owner.FormManager.GraphicsDevice);
                    }
                    m_UserImage = Photo.Texture;
                }
                else if (Photo.Texture != null)
                {
                    m_UserImage = Photo.Texture;
                }
            }
            else
            {
                // A DefaultImage assigned by the caller takes priority over the image loaded in
                // LoadContent.
                m_UserImage =  DefaultImage == null ? m_DefaultImage : DefaultImage;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();

            if (this.BorderSize != Vector2.Zero && m_TextureUserBorder != null)
            {
                // A one-pixel white texture is stretched over the whole rectangle and tinted, so
                // the border is the part the photo leaves uncovered.
                spriteBatch.Draw(m_TextureUserBorder, this.Rectangle, BorderColor);
            }

            if (m_UserImage != null)
            {
                // The photo is inset on every side: for a 100x100 rectangle and a BorderSize of 5,
                // it fills 90x90 starting 5 pixels in.
                spriteBatch.Draw(m_UserImage, new Rectangle(this.Rectangle.Left + (int)this.BorderSize.X, this.Rectangle.Top + (int)this.BorderSize.Y, this.Rectangle.Width - (int)this.BorderSize.X * 2, this.Rectangle.Height - (int)this.BorderSize.Y * 2), Color.White);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// True from a press inside the rectangle until a click fires or the touch is released
        /// outside.
        /// </summary>
        bool m_bPressed;

        public event EventHandler Click;

        protected internal override void UpdateInput(TouchLocation location)
        {
            if (Enabled && Visible)
            {
                if (location.State == TouchLocationState.Pressed)
                {
                    if (Rectangle.Contains((int)location.Position.X, (int)location.Position.Y))
                    {
                        m_bPressed = true;
                    }
                }
                else if (location.State == TouchLocationState.Moved)
                {
                    if (Rectangle.Contains((int)location.Position.X, (int)location.Position.Y)
                        && m_bPressed)
                    {
                        // The click fires on a move inside the rectangle while pressed, and
                        // clearing the flag makes one press give one click.
                        OnClick();
                        m_bPressed = false;
                    }
                }
                else if (location.State == TouchLocationState.Released)
                {
                    if (!Rectangle.Contains((int)location.Position.X, (int)location.Position.Y)
                         && m_bPressed)
                    {
                        m_bPressed = false;
                    }
                }
            }
        }

        protected void OnClick()
        {
            if (Click != null)
            {
                // Sent with null event arguments.
                Click(this, null);
            }
        }
    }
}
