/*
 * Draws an animated busy indicator: five small squares that sweep from left to right along one
 * horizontal curve, over and over. Initialize builds the curve with nine keys that map steps 0 to
 * 8 to x offsets from -6 to 480. Update turns total game time into a position on that curve for
 * each square, and Draw paints the squares that fall inside the 0 to 480 range. LoadContent must
 * run before Draw to create the sprite batch and texture.
 */
using ElviRix.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ElviRix.Controls
{
    public class NorroNexProgressBar : NorroNexControl
    {
        #region Member fields
        private const int ElementCount = 5;
        private const int CurveCount = 9;

        private SpriteBatch spriteBatch;

        private Texture2D MaskTexture;

        private float m_Speed;

        /// <summary>
        /// X offsets of the squares from Rectangle.Left; Y stays 0, so the squares sit on
        /// Rectangle.Top.
        /// </summary>
        Vector2[] CurrentPos = new Vector2[ElementCount];
        Curve xCurve = new Curve();
        #endregion Member fields

        #region Constructor
        public NorroNexProgressBar(NorroNexForm form)
            : base(form)
        {
            Speed = 3;
            Color = Color.Orange;
        }
        #endregion Constructor

        #region Public properites
        /// <summary>
        /// 动画颜色
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// 移动速度(0~10)
        /// </summary>
        public float Speed
        {
            get { return m_Speed; }
            set
            {
                // Out-of-range values are clamped, not rejected.
                if (value < 0)
                {
                    m_Speed = 0;
                }
                else if (value > 10)
                {
                    m_Speed = 10;
                }
                else
                {
                    m_Speed = value;
                }
            }
        }

        #endregion Public properites

        #region Public methods
        public override void Initialize()
        {
            float[] y = { -6, 100, 170, 210, 240, 270, 310, 380, 480 };
            for (int i = 0; i < CurveCount; i++)
            {
                xCurve.Keys.Add(new CurveKey(i, y[i]));
            }
            // Smooth tangents make the squares ease between keys, and the key spacing, tighter in
            // the middle, slows them down there.
            xCurve.ComputeTangents(CurveTangent.Smooth);
            
            base.Initialize();
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Owner.FormManager.GraphicsDevice);
            MaskTexture = NorroNexGraphicsHelper.CreatePixelTexture(
                Owner.FormManager.GraphicsDevice, Color.White);
            base.LoadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // The position advances Speed keys per second and wraps at 9, so at Speed 3 a sweep
            // takes 3 s. At 2 s the centre square is at key 6, x 310, with the other squares half
            // a key and a whole key on either side.
            float mT = Speed * (float)gameTime.TotalGameTime.TotalSeconds % CurveCount;
            // Below key 0 the curve keeps the first key's value, -6, under its default constant
            // pre-loop, so trailing squares stay hidden until they enter.
            CurrentPos[0].X = xCurve.Evaluate(mT - 1);
            CurrentPos[1].X = xCurve.Evaluate(mT - 0.5f);
            CurrentPos[2].X = xCurve.Evaluate(mT);
            CurrentPos[3].X = xCurve.Evaluate(mT + 0.5f);
            CurrentPos[4].X = xCurve.Evaluate(mT + 1);
            
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            spriteBatch.Begin();
            Color col = Color.Orange;
            col.A = 128;
            for (int i = 0; i < ElementCount; i++)
            {
                // Only squares strictly between 0 and 480 are drawn, each 6 × 6 in the Color
                // property.
                if (CurrentPos[i].X > 0 && CurrentPos[i].X < 480)
                {
                    spriteBatch.Draw(MaskTexture, new Rectangle
                    ((int)(CurrentPos[i].X + Rectangle.Left), (int)(CurrentPos[i].Y + Rectangle.Top), 6, 6), Color);
                }
            }
            spriteBatch.End();
            base.Draw(gameTime);
        }
        #endregion Public methods

    }
}
