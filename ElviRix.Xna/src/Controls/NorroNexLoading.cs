/*
 * Draws a loading spinner by turning Image through a full circle and then holding it briefly
 * before it starts again. Each Update adds Speed radians to an angle until the angle passes a full
 * turn. It then holds the image at 2π while a pause timer collects frame time up to Interval,
 * after which the angle and the timer restart. Draw rotates Image about its own centre by that
 * angle, using the SpriteBatch that LoadContent must create first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ElviRix.Forms;

namespace ElviRix.Controls
{
    public class NorroNexLoading : NorroNexControl
    {
        SpriteBatch spriteBatch;
        /// <summary>
        /// Image for display
        /// </summary>
        public Texture2D Image;
        /// <summary>
        /// Running angle in radians. It grows by Speed on every Update, including during the pause,
        /// while rotation holds the angle that is actually drawn.
        /// </summary>
        float lastRotation = 0;
        float rotation = 0;

        public TimeSpan Interval = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Radians added per Update call. At 0.209, the 31st call gives about 6.48, the first value
        /// past 2π (about 6.283), and that starts the pause.
        /// </summary>
        public float Speed = 0.209f;

        /// <summary>
        /// rotate time
        /// </summary>
        TimeSpan elapsedTime = new TimeSpan(); 
        
        /// <summary>
        /// scale for display
        /// </summary>
        public float ImageScale = 1;

        public NorroNexLoading(NorroNexForm form)
            : base(form)
        { }

        public override void LoadContent()
        {
            var Content = this.Owner.FormManager.Content;
            this.spriteBatch = new SpriteBatch(this.Owner.FormManager.GraphicsDevice);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            lastRotation += Speed;
            if (lastRotation <= MathHelper.TwoPi)
            {
                rotation = lastRotation;
            }
            if (lastRotation > MathHelper.TwoPi && elapsedTime < Interval)
			{
                rotation = MathHelper.TwoPi;
				elapsedTime += gameTime.ElapsedGameTime;

			}
            // Once the pause reaches Interval, angle and timer both restart from zero.
            if (elapsedTime >= Interval)
            {
                lastRotation = 0;
                elapsedTime = TimeSpan.Zero;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            if (Image == null)
                return;
			
            spriteBatch.Begin();

            // The origin is the image centre and the position is the control's top-left corner, so
            // the spinner is centred on that corner and scaled by ImageScale.
            spriteBatch.Draw(Image, new Vector2(Rectangle.Left, Rectangle.Top), null, Color.White, rotation, new Vector2(Image.Width / 2, Image.Height / 2), ImageScale, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
