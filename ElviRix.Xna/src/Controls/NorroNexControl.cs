using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using ElviRix.Forms;

namespace ElviRix.Controls
{
    /// <summary>
    /// Control
    /// </summary>
    public abstract class NorroNexControl
    {

        string m_Text;

        protected Rectangle m_Rectangle;

        /// <summary>
        /// NorroNexControl Construct function.
        /// </summary>
        /// <param name="form"></param>
        public NorroNexControl(NorroNexForm form)
        {
            if (form == null)
            {
                throw new NullReferenceException("NorroNexForm object can not be null");
            }
            Owner = form;
            // New controls start visible and enabled at full font scale; forms then change these
            // per control.
            Visible = true;
            Enabled = true;
            FontScale = 1.0f;
        }


        /// <summary>
        /// Initialize
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Prepare norronex form, setting norronex form to it's default mode.
        /// </summary>
        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Disables the form.
        /// </summary>
        public virtual void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Group current norronex form.
        /// </summary>
        public virtual NorroNexForm Owner
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets or sets norronex form enabled option.
        /// </summary>
        public virtual bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets norronex form visible option.
        /// </summary>
        public virtual bool Visible
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets norronex form's text.
        /// </summary>
        public virtual string Text
        {
            get
            {
                // Text never returns null; a null stored value reads as an empty string.
                if (m_Text == null)
                {
                    m_Text = "";
                }
                return m_Text;
            }
            set
            {
                // Assigning null stores an empty string, so callers can compare Text with ""
                // without a null check.
                if (value == null)
                {
                    m_Text = "";
                }
                else
                {
                    m_Text = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets control's left posion.
        /// </summary>
        public virtual int Left
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets control's top poision.
        /// </summary>
        public virtual int Top
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets control's width.
        /// </summary>
        public virtual int Width
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets control's height.
        /// </summary>
        public virtual int Height
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets control's rectangle.
        /// </summary>
        public virtual Rectangle Rectangle
        {
            get
            {
                // Left, Top, Width and Height can be set on their own, so the cached rectangle is
                // rebuilt from them whenever they have drifted.
                if (m_Rectangle.Left != Left || m_Rectangle.Top != Top ||
                    m_Rectangle.Width != Width || m_Rectangle.Height != Height)
                {
                    m_Rectangle = new Rectangle(Left, Top, Width, Height);
                }
                return m_Rectangle;
            }
            set
            {
                // Setting Rectangle copies all four parts into the separate properties, which
                // keeps them and the cached rectangle the same.
                Left = value.Left;
                Top = value.Top;
                Width = value.Width;
                Height = value.Height;
                m_Rectangle = value;
            }
        }

        /// <summary>
        /// Gets or sets control's origin rectangle.
        /// </summary>
        public Rectangle OriginRectangle
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets control's current displayed font.
        /// </summary>
        public virtual SpriteFont Font
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets control's background.
        /// </summary>
        public virtual Texture2D Background
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets control's font scale.
        /// </summary>
        public virtual float FontScale
        {
            get;
            set;
        }

        /// <summary>
        /// Update input touchscreen lcoation.
        /// </summary>
        /// <param name="location"></param>
        protected internal virtual void UpdateInput(TouchLocation location)
        {
        }

        /// <summary>
        /// Gets Gesture input from touchscreen.s
        /// </summary>
        /// <param name="gs"></param>
        protected internal virtual void UpdateGesture(GestureSample gs)
        {
        }
    }
}
