/*
 * Queues short news items and shows them one at a time as a banner strip. RollingNews carries a
 * title, a description and an optional image, plus a BeginTime that only the board writes.
 * RollingNewsBoard keeps items in arrival order. Each Draw shows the head item until
 * ShowMilliseconds have passed since it was first seen, then drops it so the next item becomes
 * active. Init sets the layout and timing defaults, choosing the layout by the form manager's
 * ScreenMode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Font;
using System.Collections.Generic;

namespace ElviRix
{
    public class RollingNews
    {
        public RollingNews(string Title, string Description)
            : this(Title, Description, null, null)
        {
        }

        public RollingNews(string Title, string Description, XImage Image)
            : this(Title, Description, Image, null)
        {
        }

        public RollingNews(string Title, string Description, XImage Image, GameTime DurationTime)
        {
            this.Title = Title;
            this.Description = Description;
            this.Image = Image;
            this.DurationTime = DurationTime;
        }

        public string Title
        {
            get;
            protected set;
        }

        public string Description
        {
            get;
            protected set;
        }

        public XImage Image
        {
            get;
            protected set;
        }

        /// <summary>
        /// Game time, in milliseconds, at which the board first saw this item; 0 means it has not
        /// been shown yet.
        /// </summary>
        public double BeginTime
        {
            get;
            internal set;
        }

        public GameTime DurationTime
        {
            get;
            protected set;
        }
    }

    public class RollingNewsBoard
    {
        private List<RollingNews> m_NewsList = new List<RollingNews>();

        public RollingNewsBoard(NorroNexFormManager formManager)
        {
            if (formManager == null)
            {
                // A null manager is rejected before any of its members is read. A manager whose
                // font is null raises NotSupportedException.
                throw new NullReferenceException();
            }

            this.Font = formManager.ElviRixFont.Font;
            if (this.Font == null)
            {
                throw new NotSupportedException("Can not load MainFont for RollingNewsBoard");
            }

            // FormManager must be set before Init, which reads its ScreenMode.
            this.FormManager = formManager;

            Init();
        }

        public NorroNexFormManager FormManager
        {
            get;
            set;
        }

        /// <summary>
        /// New items wait behind every item already queued.
        /// </summary>
        public void AddNews(RollingNews news)
        {
            if (news == null)
            {
                throw new NullReferenceException();
            }

            m_NewsList.Add(news);
        }

        public bool IsAutoShow
        {
            get;
            set;
        }
        public void Show()
        {
        }

        public void Hide()
        {
        }

        public SpriteFont Font
        {
            get;
            protected set;
        }

        /// <summary>
        /// The head of the queue, or null when the queue is empty. Draw removes the head once its
        /// time is up.
        /// </summary>
        public RollingNews ActiveNews
        {
            get
            {
                if (m_NewsList.Count <= 0)
                {
                    return null;
                }
                return m_NewsList[0];
            }
        }

        public Rectangle Rectangle
        {
            get;
            set;
        }

        public Rectangle ImageRectangle
        {
            get;
            set;
        }

        public Vector2 TitlePosition
        {
            get;
            set;
        }

        public Vector2 DescriptionPosition
        {
            get;
            set;
        }

        public double ShowMilliseconds
        {
            get;
            set;
        }

        public Color BackgroundColor
        {
            get;
            set;
        }

        private Texture2D m_MaskTexture;
        private void Init()
        {
            // Default display time is 10000 ms per item.
            this.ShowMilliseconds = 10000;

            Color color = Color.Black;
            // Alpha 128 makes the banner about half transparent.
            color.A = 128;
            this.BackgroundColor = color;

            if (this.FormManager.ScreenMode == ScreenMode.Landscape)
            {
                // Landscape uses an 80-pixel strip from y 400 to 480, with the image at the left
                // and the title and description side by side. Other modes use a 100-pixel strip
                // from y 700, with the description below the title.
                this.Rectangle = new Rectangle(0, 400, 800, 80);
                this.ImageRectangle = new Rectangle(50, 410, 60, 60);
                this.TitlePosition = new Vector2(160, 415);
                this.DescriptionPosition = new Vector2(460, 430);
            }
            else
            {
                this.Rectangle = new Rectangle(0, 700, 480, 100);
                this.ImageRectangle = new Rectangle(15, 730, 60, 60);
                this.TitlePosition = new Vector2(90, 720);
                this.DescriptionPosition = new Vector2(90, 760);
            }
        }

        /// <summary>
        /// The caller must have begun spriteBatch; this method only queues draws and never calls
        /// Begin or End. Example with the default 10000 ms: an item first seen at 5000 ms of total
        /// game time is stamped on that call. It is drawn from the next call until 15000 ms and
        /// removed by the first call at or after 15000 ms.
        /// </summary>
        public void Draw(GraphicsDevice device, SpriteBatch spriteBatch, GameTime time)
        {
            // The mask texture is created on first use from the device passed in.
            if (m_MaskTexture == null)
            {
                m_MaskTexture = NorroNexGraphicsHelper.CreatePixelTexture(device, Color.Black);
            }

            if (ActiveNews != null)
            {
                // The call that stamps an item draws nothing for it. If game time is still 0, the
                // stamp stays 0 and the next call stamps again.
                if (ActiveNews.BeginTime <= 0)
                {
                    ActiveNews.BeginTime = time.TotalGameTime.TotalMilliseconds;
                }
                else
                {
                    double totalMilliseconds = time.TotalGameTime.TotalMilliseconds - ActiveNews.BeginTime;
                    if (totalMilliseconds < ShowMilliseconds)
                    {
                        spriteBatch.Draw(m_MaskTexture, this.Rectangle, this.BackgroundColor);
                        if (ActiveNews.Image != null)
                        {
                            // When the texture is missing, it is built from Datas on that call and
                            // drawn from the next call on.
                            if (ActiveNews.Image.Texture == null && ActiveNews.Image.Datas != null)
                            {
                                ActiveNews.Image.CreateTexture(device);
                            }
                            else if (ActiveNews.Image.Texture != null)
                            {
                                spriteBatch.Draw(ActiveNews.Image.Texture, this.ImageRectangle, Color.White);
                            }
                        }

                        spriteBatch.DrawString(this.Font, ActiveNews.Title, this.TitlePosition, Color.White);
                        // The description is drawn at 60% of the font size.
                        spriteBatch.DrawString(this.Font, ActiveNews.Description, this.DescriptionPosition, Color.White, 0, Vector2.Zero, 0.6f, SpriteEffects.None, 0);
                    }
                    else
                    {
                        // The call that removes an item draws nothing. The next item is stamped on
                        // the following call.
                        m_NewsList.RemoveAt(0);
                    }
                }
            }
        }
    }
}
