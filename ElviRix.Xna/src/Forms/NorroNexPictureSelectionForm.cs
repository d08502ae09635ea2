/*
 * Lets the user pick a photo with the phone's photo chooser and crop a square region from it. The
 * result is handed back as a 100 by 100 JPEG, both as a texture and as bytes, through
 * PictureSelected. Initialize sizes the selection square from SelectionSize and opens the chooser;
 * its completion reads the photo bytes, rescales the photo to 480 pixels high and stores it as
 * OriginalTexture. Touch drags move SelectRect and pinch gestures resize it, both kept inside the
 * photo. The OK and Back buttons act as a two-step state machine keyed on their label texts:
 * Select crops, Confirm publishes and closes, Cancel drops the crop, Back closes.
 */
using System;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;
using System.IO;

namespace ElviRix.Forms
{
    /// <summary>
    /// The picture selection form
    /// </summary>
    public class NorroNexPictureSelectionForm : NorroNexForm
    {
        /// <summary>
        /// Smallest selection side: Initialize uses SelectionSize only above it, and a pinch never
        /// shrinks the square below it.
        /// </summary>
        private const int MinSelectSize = 50;

        #region Data members

        private SpriteBatch spriteBatch;
        /// <summary>
        /// The chosen photo rescaled to 480 pixels high. It is null until the photo chooser returns
        /// one, and it is drawn at the origin so its pixels match screen coordinates.
        /// </summary>
        private Texture2D OriginalTexture;
        private Texture2D m_BlackTexture;
        private Texture2D m_WhiteTexture;
        private Stream stream;

        private NorroNexButton m_ButtonOK;
        private NorroNexButton m_ButtonBack;
        private NorroNexLabel m_LabelOK;
        private NorroNexLabel m_LabelBack;
        private NorroNexLabel m_LabelTips;

        /// <summary>
        /// Selection square in both screen and OriginalTexture coordinates, since the photo is
        /// drawn unscaled at the origin; it starts as 100 by 100 at (10, 10).
        /// </summary>
        private Rectangle SelectRect = new Rectangle(10, 10, 100, 100);

        /// <summary>
        /// Offset of the finger from the square's top left corner, taken on press so that dragging
        /// keeps the grabbed point under the finger.
        /// </summary>
        private Vector2 BeginPos = Vector2.Zero;
        private bool m_bPressed = false;

        #endregion

        #region Get/Set methods

        /// <summary>
        /// Get/Set the picture texture
        /// </summary>
        public Texture2D ResultTexture { get; set; }

        /// <summary>
        /// Get/Set the picture bytes
        /// </summary>
        public byte[] ResultBytes { get; set; }

        /// <summary>
        /// Get/Set the picture selection size
        /// </summary>
        public float SelectionSize { get; set; }

        #endregion

        #region Event

        /// <summary>
        /// Holds the full chosen photo's bytes after task_Completed and the cropped JPEG's bytes
        /// after SelectPicture; Confirm publishes whichever was set last.
        /// </summary>
        private byte[] bytePicture;
        /// <summary>
        /// Cropped 100 by 100 picture; while it is non-null, Draw shows it as a preview instead of
        /// the photo and selection square.
        /// </summary>
        private Texture2D SelectionTexture;
        /// <summary>
        /// Picture changed event
        /// </summary>
        public event EventHandler<EventArgs> PictureSelected;

        /// <summary>
        /// On Picture changed
        /// </summary>
        protected void OnPictureSelected()
        {
            if (PictureSelected != null)
            {
                PictureSelected(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Construct a picture selection form
        /// </summary>
        public NorroNexPictureSelectionForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "Picture Selection";
            // Only pinches come through the gesture queue; moving the square is handled from raw
            // touch input in ProcessTouchInput.
            SupportGesture = GestureType.Pinch | GestureType.PinchComplete;
            // With 90, Initialize makes the selection square 100 by 100 (90 + 10).
            SelectionSize = 90;

            m_ButtonOK = new NorroNexButton(this);
            m_ButtonOK.Text = "";
            m_ButtonOK.Click += new EventHandler(m_ButtonOK_Click);
            AddControl(m_ButtonOK);

            m_ButtonBack = new NorroNexButton(this);
            m_ButtonBack.Text = "";
            m_ButtonBack.Click += new EventHandler(m_ButtonBack_Click);
            AddControl(m_ButtonBack);

            m_LabelOK = new NorroNexLabel(this);
            // Label texts double as the form's state: both click handlers compare them against the
            // resource strings to choose an action.
            m_LabelOK.Text = AppResources.PictureSelectionSelectLabel;
            m_LabelOK.FontScale = 0.45F;
            AddControl(m_LabelOK);

            m_LabelBack = new NorroNexLabel(this);
            m_LabelBack.Text = AppResources.PictureSelectionBackLabel;
            m_LabelBack.FontScale = 0.45F;
            AddControl(m_LabelBack);

            m_LabelTips = new NorroNexLabel(this);
            m_LabelTips.Text = Strings.DisconnectPC;
            m_LabelTips.FontScale = 0.8F;
            m_LabelTips.Multiline = true;
            AddControl(m_LabelTips);

            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_ButtonOK.Rectangle = new Rectangle(730, 90, 60, 60);
                m_ButtonBack.Rectangle = new Rectangle(730, 330, 60, 60);

                m_LabelOK.Rectangle = new Rectangle(728, 150, 80, 50);
                m_LabelBack.Rectangle = new Rectangle(735, 390, 80, 50);

                m_LabelTips.Rectangle = new Rectangle(80, 210, 720, 100);
            }
            else
            {
                m_ButtonOK.Rectangle = new Rectangle(120, 700, 60, 60);
                m_ButtonBack.Rectangle = new Rectangle(330, 705, 60, 60);

                m_LabelOK.Rectangle = new Rectangle(120, 760, 80, 50);
                m_LabelBack.Rectangle = new Rectangle(330, 760, 80, 50);

                m_LabelTips.Rectangle = new Rectangle(50, 220, 370, 200);
            }
        }

        /// <summary>
        /// The Back label closes the form. The Cancel label returns to the select state and drops
        /// the crop, so Draw shows the photo and square again.
        /// </summary>
        void m_ButtonBack_Click(object sender, EventArgs e)
        {
            if (m_LabelBack.Text == AppResources.PictureSelectionBackLabel)
            {
                this.Close();
            }
            else if (m_LabelBack.Text == AppResources.PictureSelectionCancelLabel)
            {
                m_LabelOK.Text = AppResources.PictureSelectionSelectLabel;
                m_LabelBack.Text = AppResources.PictureSelectionBackLabel;

                m_LabelTips.Visible = false;

                SelectionTexture = null;
            }
        }

        /// <summary>
        /// Select crops the square and turns the buttons into Confirm and Cancel; Confirm publishes
        /// the crop and closes.
        /// </summary>
        void m_ButtonOK_Click(object sender, EventArgs e)
        {
            if (m_LabelOK.Text == AppResources.PictureSelectionSelectLabel)
            {
                SelectPicture();

                m_LabelOK.Text = AppResources.PictureSelectionConfirmLabel;
                m_LabelBack.Text = AppResources.PictureSelectionCancelLabel;
                
                m_LabelTips.Visible = true;
                m_LabelTips.Text = Strings.SelectPicture;
            }
            else if (m_LabelOK.Text == AppResources.PictureSelectionConfirmLabel)
            {
                // Results are set before the event is raised so that its handlers can read
                // ResultTexture and ResultBytes.
                this.ResultTexture = SelectionTexture;
                this.ResultBytes = bytePicture;
                OnPictureSelected();

                this.Close();
            }
        }
        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            // SelectionSize must be strictly between 50 and 400, and the square's side is
            // SelectionSize + 10, so 120 gives 130 by 130. Values outside the range, including 50
            // itself, keep the 100 by 100 default.
            if (SelectionSize > MinSelectSize && SelectionSize < 400)
            {
                SelectRect = new Rectangle(10, 10, (int)SelectionSize + 10, (int)SelectionSize + 10);
            }

            // The chooser is shown now, but its photo arrives later in task_Completed, which draws
            // with spriteBatch.
            ShowPhotoChooser();
            base.Initialize();
        }

        /// <summary>
        /// Load content
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = FormManager.Content;
            
            m_ButtonOK.Image = content.Load<Texture2D>(@"Images/ButtonOk_50");
            m_ButtonBack.Image = content.Load<Texture2D>(@"Images/ButtonBack_50");

            // Both task_Completed and SelectPicture draw with this batch, in addition to Draw.
            spriteBatch = new SpriteBatch(FormManager.GraphicsDevice);

            m_BlackTexture = NorroNexGraphicsHelper.CreatePixelTexture(FormManager.GraphicsDevice, Color.Black);
            m_WhiteTexture = NorroNexGraphicsHelper.CreatePixelTexture(FormManager.GraphicsDevice, Color.White);

            base.LoadContent();
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="gameTime">Data</param>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            spriteBatch.Begin();
            // Two modes. After Select, the crop is shown 90 by 90 in a gray-tinted white frame 5
            // pixels wider on each side. Before it, the whole photo is shown dimmed, with the
            // selected region undimmed and outlined.
            if (SelectionTexture != null)
            {
                if (FormManager.ScreenMode == ScreenMode.Landscape)
                {
                    spriteBatch.Draw(m_WhiteTexture, new Rectangle(300, 100, 100, 100), Color.Gray);
                    spriteBatch.Draw(SelectionTexture, new Rectangle(305, 105, 90, 90), Color.White);
                }
                else
                {
                    spriteBatch.Draw(m_WhiteTexture, new Rectangle(190, 110, 100, 100), Color.Gray);
                    spriteBatch.Draw(SelectionTexture, new Rectangle(195, 115, 90, 90), Color.White);
                }
            }
            else if (OriginalTexture != null)
            {
                spriteBatch.Draw(OriginalTexture, Vector2.Zero, Color.White);
                Color color = Color.Gray;
                // Gray's alpha of 255 halved gives 127, so the black overlay darkens the photo
                // only partly.
                color.A = Convert.ToByte(color.A / 2);
                spriteBatch.Draw(m_BlackTexture,
                    new Rectangle(0, 0, OriginalTexture.Width, OriginalTexture.Height),
                    color);
                // Source and destination are both SelectRect, which redraws just the selected
                // region of the photo at full brightness over the overlay.
                spriteBatch.Draw(OriginalTexture, SelectRect, SelectRect, Color.White);

                NorroNexGraphicsHelper.DrawRectangle(spriteBatch, m_BlackTexture, SelectRect, Color.Black, 1);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Draw background (Inherited method)
        /// </summary>
        protected override void DrawBackground()
        {
        }

        /// <summary>
        /// If creating or showing the chooser throws, the exception is dropped and OriginalTexture
        /// stays null, so Draw shows only the controls and Select crops nothing.
        /// </summary>
        private void ShowPhotoChooser()
        {
            try
            {
                PhotoChooserTask photoChooserTask = new PhotoChooserTask();
                photoChooserTask.ShowCamera = true;
                photoChooserTask.Completed += new EventHandler<PhotoResult>(task_Completed);
                photoChooserTask.Show();
            }
            catch (Exception) { }
        }

        void task_Completed(object sender, PhotoResult e)
        {
            // A null ChosenPhoto, as when the user backs out of the chooser, closes this form.
            if (e.ChosenPhoto != null)
            {
                m_LabelTips.Visible = false;

                Stream outStream = e.ChosenPhoto;

                // The raw bytes are read first, then the stream is rewound so that
                // Texture2D.FromStream decodes it from the start.
                bytePicture = new byte[outStream.Length];
                outStream.Read(bytePicture, 0, (int)outStream.Length);
                outStream.Flush();
                outStream.Seek(0, SeekOrigin.Begin);

                Texture2D tempTexture = Texture2D.FromStream(FormManager.GraphicsDevice, e.ChosenPhoto);

                int width = 0, height = 0;
                // Scales the photo to 480 pixels high keeping its aspect ratio: a 1200 by 1600
                // photo gives ratio 1600 / 480 ≈ 3.33 and width 1200 / 3.33 = 360.
                float ratio = tempTexture.Height / 480.0F;
                width = (int)(tempTexture.Width / ratio);
                height = 480;

                RenderTarget2D tempRTG = new RenderTarget2D(FormManager.GraphicsDevice, width, height);

                outStream = new MemoryStream();
                FormManager.GraphicsDevice.SetRenderTarget(tempRTG);
                
                spriteBatch.Begin();
                spriteBatch.Draw(tempTexture, new Rectangle(0, 0, width, height), Color.White);
                spriteBatch.End();

                // The back buffer is restored before SaveAsJpeg, since XNA does not allow reading
                // a render target while it is still set.
                FormManager.GraphicsDevice.SetRenderTarget(null);
                
                // Saving to JPEG and loading it back turns the render target's content into an
                // ordinary texture of the scaled size.
                tempRTG.SaveAsJpeg(outStream, width, height);
                outStream.Seek(0, SeekOrigin.Begin);
                
                OriginalTexture = Texture2D.FromStream(FormManager.GraphicsDevice, outStream);
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Crops SelectRect out of the photo and scales it to a fixed 100 by 100 whatever the
        /// square's size, so a 200 by 200 selection is halved. With no photo loaded, nothing is
        /// done.
        /// </summary>
        private void SelectPicture()
        {
            if (OriginalTexture == null)
            {
                return;
            }

            RenderTarget2D tempRTG = new RenderTarget2D(FormManager.GraphicsDevice, 100, 100);

            stream = new MemoryStream();
            FormManager.GraphicsDevice.SetRenderTarget(tempRTG);

            spriteBatch.Begin();
            spriteBatch.Draw(OriginalTexture, new Rectangle(0, 0, 100, 100), SelectRect, Color.White);
            spriteBatch.End();

            FormManager.GraphicsDevice.SetRenderTarget(null);
            tempRTG.SaveAsJpeg(stream, 100, 100);
            // Rewound twice: once for FromStream to decode the JPEG, and again so the same bytes
            // are copied into bytePicture.
            stream.Seek(0, SeekOrigin.Begin);
            SelectionTexture = Texture2D.FromStream(FormManager.GraphicsDevice, stream);

            stream.Seek(0, SeekOrigin.Begin);
            bytePicture = new byte[stream.Length];
            stream.Read(bytePicture, 0, (int)stream.Length);
            stream.Flush();
            stream.Close();
        }

        /// <summary>
        /// Process touch input (Inherited method)
        /// </summary>
        /// <param name="location">Touch location</param>
        protected override void ProcessTouchInput(TouchLocation location)
        {
            // A press inside the square starts a drag and a release ends it. Each move while
            // dragging repositions the square and clamps it inside the photo.
            if (location.State == TouchLocationState.Pressed)
            {
                if (SelectRect.Contains((int)location.Position.X, (int)location.Position.Y))
                {
                    m_bPressed = true;

                    BeginPos = new Vector2(location.Position.X - SelectRect.Left,
                        location.Position.Y - SelectRect.Top);
                }
            }
            else if (location.State == TouchLocationState.Released)
            {
                m_bPressed = false;
                BeginPos = Vector2.Zero;
            }
            else if (location.State == TouchLocationState.Moved)
            {
                if (m_bPressed)
                {
                    // Position is finger minus grab offset: a square at (10, 10) pressed at (40,
                    // 30) gives offset (30, 20), and moving to (100, 90) puts the square at (70,
                    // 70).
                    SelectRect.X = (int)(location.Position.X - BeginPos.X);
                    SelectRect.Y = (int)(location.Position.Y - BeginPos.Y);

                    // Clamping keeps the whole square inside the photo; for example, X = 400 with
                    // width 100 on a 360-wide photo becomes X = 260.
                    if (SelectRect.Left < 0)
                    {
                        SelectRect.X = 0;
                    }

                    if (SelectRect.Right > OriginalTexture.Width)
                    {
                        SelectRect.X = OriginalTexture.Width - SelectRect.Width;
                    }

                    if (SelectRect.Top < 0)
                    {
                        SelectRect.Y = 0;
                    }

                    if (SelectRect.Bottom > OriginalTexture.Height)
                    {
                        SelectRect.Y = OriginalTexture.Height - SelectRect.Height;
                    }
                }
            }

            base.ProcessTouchInput(location);
        }

        /// <summary>
        /// Process gesture (Inherited method)
        /// </summary>
        protected override void ProcessGesture()
        {
            // Reads every queued gesture in one call; only Pinch changes anything.
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample gesture = TouchPanel.ReadGesture();
                switch (gesture.GestureType)
                {
                    case GestureType.Pinch:
                        // Chooses the axis along which both fingers moved more in total; the scale
                        // is measured along that axis only.
                        bool xMajor = Math.Abs(gesture.Delta.X) + Math.Abs(gesture.Delta2.X) > Math.Abs(gesture.Delta.Y) + Math.Abs(gesture.Delta2.Y);
                        Vector2 oldPoint1 = gesture.Position - gesture.Delta;
                        Vector2 newPoint1 = gesture.Position;
                        Vector2 oldPoint2 = gesture.Position2 - gesture.Delta2;
                        Vector2 newPoint2 = gesture.Position2;

                        float scale = 1;

                        // The first factor is finger 2's move measured from finger 1's old
                        // position, and the second is finger 1's move from finger 2's new
                        // position. Their product is the change in finger spacing: fingers at x
                        // 100 and 200 moving to 90 and 220 give 120 / 100 = 1.2 and -130 / -120 ≈
                        // 1.083. The product is 1.3, which equals the new spacing 130 over the old
                        // 100.
                        scale *= this.ComputeScale(oldPoint1, oldPoint2, newPoint2, xMajor);
                        scale *= this.ComputeScale(newPoint2, oldPoint1, newPoint1, xMajor);

                        // Growth is capped at a width of 480, the scaled picture's height, or at the
                        // picture's width if that is smaller. Height
                        // is always set to match width.
                        if (SelectRect.Width * scale <= Math.Min(480, OriginalTexture.Width))
                        {
                            SelectRect.Width = (int)(SelectRect.Width * scale);
                            SelectRect.Height = (int)(SelectRect.Height * scale);

                            // A pinch that would shrink the square below 50 sets it to exactly 50
                            // by 50.
                            if (SelectRect.Width < MinSelectSize || SelectRect.Height < MinSelectSize)
                            {
                                SelectRect.Width = MinSelectSize;
                                SelectRect.Height = MinSelectSize;
                            }

                            // Resizing keeps X and Y, so the square grows right and down; these
                            // checks pull it back inside the photo.
                            if (SelectRect.Left < 0)
                            {
                                SelectRect.X = 0;
                            }

                            if (SelectRect.Right > OriginalTexture.Width)
                            {
                                SelectRect.X = OriginalTexture.Width - SelectRect.Width;
                            }

                            if (SelectRect.Top < 0)
                            {
                                SelectRect.Y = 0;
                            }

                            if (SelectRect.Bottom > OriginalTexture.Height)
                            {
                                SelectRect.Y = OriginalTexture.Height - SelectRect.Height;
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Ratio of newPoint's distance to oldPoint's distance from refPoint along one axis. A
        /// finger moving away from the reference gives a ratio above 1, and one moving toward it
        /// gives a ratio below 1.
        /// </summary>
        private float ComputeScale(Vector2 refPoint, Vector2 oldPoint, Vector2 newPoint, bool xDominates)
        {
            float scale = 1;

            if (xDominates)
            {
                scale = (newPoint.X - refPoint.X) / (oldPoint.X - refPoint.X);
            }
            else
            {
                scale = (newPoint.Y - refPoint.Y) / (oldPoint.Y - refPoint.Y);
            }

            return scale;
        }
    }
}
