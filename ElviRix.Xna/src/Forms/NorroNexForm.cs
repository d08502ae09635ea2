using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using Microsoft.Phone.Shell;
using ElviRix.Controls;
using Microsoft.Phone.Tasks;

namespace ElviRix.Forms
{
    /// <summary>
    /// Carries a ScoreFormResult to event handlers. Result is fixed by the constructor, and only
    /// subclasses can change it afterwards.
    /// </summary>
    public class ScoreFormResultEventArgs : EventArgs
    {
        public ScoreFormResultEventArgs(ScoreFormResult result)
        {
            Result = result;
        }
        #region Various Attributes
        public ScoreFormResult Result { get; protected set; }
        #endregion
    }

    #region NorroNexFrom 基础类
    /// <summary>
    /// 窗体模型
    /// </summary>
    public abstract class NorroNexForm
    {
        #region Private Const Field
        /// <summary>
        /// These top offsets and heights place MaskRectangle, chosen by ScreenMode in the
        /// constructor. The mask's width always comes from the viewport.
        /// </summary>
        private const int Landscape_TopMaskHight = 95;
        private const int Landscape_BelowMashHight = 410;

        private const int Portrait_TopMaskHight = 130;
        private const int Portrait_BelowMashHight = 670;

        #endregion
        #region Private Fields
        /// <summary>
        /// Both are created in LoadContent and used by DrawBackground, so LoadContent has to run
        /// before a frame is drawn with a background set.
        /// </summary>
        private SpriteBatch m_spriteBatch;
        private Texture2D m_MaskTexture;
        /// <summary>
        /// BackgroundRectangle is the full-viewport destination. BackgroundSourceRectangle is
        /// recomputed on every Update by UpdateBackgroundRectangle.
        /// </summary>
        protected Rectangle BackgroundRectangle;
        protected Rectangle BackgroundSourceRectangle;
        /// <summary>
        /// Set once in the constructor from the ScreenMode at that moment, and never recomputed
        /// afterwards.
        /// </summary>
        private Rectangle MaskRectangle;

        protected string m_Title;

        private NorroNexFormManager m_FormManager;

        private NorroNexFormState m_state;

        /// <summary>
        /// Controls are initialized, loaded, updated, given input and drawn in the order they were
        /// added.
        /// </summary>
        private readonly List<NorroNexControl> m_Controls = new List<NorroNexControl>();
        #endregion

        #region Constructors
        /// <summary>
        /// State starts at Initialize and gestures start at None. For example, a landscape 800x480
        /// viewport gives a mask of (0, 95, 800, 410). BackgroundRectangle covers the whole
        /// viewport.
        /// </summary>
        protected internal NorroNexForm(NorroNexFormManager manager)
        {
            m_FormManager = manager;
            State = NorroNexFormState.Initialize;
            SupportGesture = GestureType.None;
            BackgroundRectangle = new Rectangle(0, 0, FormManager.GraphicsDevice.Viewport.Bounds.Width, FormManager.GraphicsDevice.Viewport.Bounds.Height);
            MaskRectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, Landscape_TopMaskHight, FormManager.GraphicsDevice.Viewport.Bounds.Width, Landscape_BelowMashHight)
                                                                            :new Rectangle(0, Portrait_TopMaskHight, FormManager.GraphicsDevice.Viewport.Bounds.Width, Portrait_BelowMashHight);
        }
        #endregion

        #region Virtual Method

        /// <summary>
        /// Controls are initialized first. SupportGesture is then copied into the process-wide
        /// TouchPanel, so a subclass must set SupportGesture before calling this.
        /// </summary>
        public virtual void Initialize()
        {
            foreach (var control in Controls)
            {
                control.Initialize();
            }

            TouchPanel.EnabledGestures = SupportGesture;
        }

        /// <summary>
        /// State becomes Active only after every control has loaded its content.
        /// </summary>
        public virtual void LoadContent()
        {
            m_spriteBatch = new SpriteBatch(FormManager.GraphicsDevice);
            m_MaskTexture = NorroNexGraphicsHelper.CreatePixelTexture(FormManager.GraphicsDevice, Color.Black);
            foreach (var control in Controls)
            {
                control.LoadContent();
            }
            State = NorroNexFormState.Active;
        }

        public virtual void UnloadContent()
        {
            foreach (var control in Controls)
            {
                control.UnloadContent();
            }
        }

        /// <summary>
        /// Each frame runs in this order: control logic, the Back button, raw touches, queued
        /// gestures, and finally the background source rectangle. Draw uses the rectangle computed
        /// by the most recent Update.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            foreach (var control in Controls)
            {
                control.Update(gameTime);
            }
            HardwareKeyPressed();
            // The snapshot is taken once per frame, and every touch location in it is passed to
            // ProcessTouchInput.
            TouchCollection touchCollection = TouchPanel.GetState();
            foreach (var location in touchCollection)
            {
                ProcessTouchInput(location);
            }
            ProcessGesture();
            UpdateBackgroundRectangle();
        }

        /// <summary>
        /// 处理硬件按键
        /// </summary>
        protected virtual void HardwareKeyPressed()
        {
            // This is polled on every Update, so Close is called on each frame the Back button
            // reads as pressed while the manager is in the Form state.
            GamePadState state = GamePad.GetState(PlayerIndex.One);
            if (state.Buttons.Back == ButtonState.Pressed && FormManager.GameState == NorroNexGameState.Form)
            {
                Close();
            }
        }

        public virtual void Draw(GameTime gameTime)
        {
            // The screen is cleared to black, then the background is drawn, then the visible
            // controls in list order.
            FormManager.GraphicsDevice.Clear(Color.Black);
            if (Background != null)
            {
                DrawBackground();
            }
            foreach (var control in Controls)
            {
                if (control.Visible)
                {
                    control.Draw(gameTime);
                }
            }
        }

        protected virtual void DrawBackground()
        {
            // A tinted mask is drawn over MaskRectangle, then the background texture through the
            // source rectangle chosen in UpdateBackgroundRectangle.
            m_spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            if (Background != null)
            {
                Color blackColor = Color.Gray;
                // Color.Gray has alpha 255, so the mask alpha becomes 255/2 = 127.
                blackColor.A = Convert.ToByte(blackColor.A / 2);
                m_spriteBatch.Draw(m_MaskTexture, MaskRectangle, blackColor);
                m_spriteBatch.Draw(Background, BackgroundRectangle, BackgroundSourceRectangle, Color.Gray);
            }
            m_spriteBatch.End();
        }


        #endregion
        #region Various Attributes

        public string Title => m_Title;

        public NorroNexFormManager FormManager => m_FormManager;

        /// <summary>
        /// The property is virtual so that NorroNexAnimationForm can act when the state changes to
        /// Animating. The protected internal setter lets the manager's assembly change the state as
        /// well.
        /// </summary>
        public virtual NorroNexFormState State
        {
            get => m_state;
            protected internal set => m_state = value;
        }

        protected List<NorroNexControl> Controls => m_Controls;

        #endregion

        #region Virtual Methods
        /// <summary>
        /// There is no duplicate check. A control added twice is updated, drawn and given input
        /// twice per frame.
        /// </summary>
        public virtual void AddControl(NorroNexControl control)
        {
            m_Controls.Add(control);
        }

        #endregion

        #region Attributes
        public virtual bool IsSupportAnimation => false;

        public GestureType SupportGesture { get; set; }

        /// <summary>
        /// The texture is stored on the manager rather than on the form, so setting it from one
        /// form changes the background seen by every form sharing that manager.
        /// </summary>
        public Texture2D Background
        {
            get => FormManager.Background;
            set => FormManager.Background = value;
        }

        public float ScreenWidth => FormManager.GraphicsDevice.Viewport.Bounds.Width;

        public float ScreenHeight => FormManager.GraphicsDevice.Viewport.Bounds.Height;

        internal bool IsManuallyDeactivated { get; set; }
        #endregion

        #region Life Event

        /// <summary>
        /// 在窗口添加至窗口管理器时 发生
        /// </summary>
        public event EventHandler Load;

        /// <summary>
        /// 在窗口显示时 发生
        /// </summary>
        public event EventHandler Shown;

        /// <summary>
        /// 在窗口关闭后 发生
        /// </summary>
        public event EventHandler Closed;

        /// <summary>
        /// 在窗口关闭前 发生
        /// </summary>
        public event EventHandler<CancelEventArgs> Closing;


        /// <summary>
        /// These are internal so the manager can raise the lifecycle events. The null-conditional
        /// call makes them no-ops when nothing is subscribed.
        /// </summary>
        internal virtual void OnLoad()
        {
            Load?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void OnShown()
        {
            Shown?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void OnClosed()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Handlers cancel closing by setting e.Cancel on the shared CancelEventArgs.
        /// </summary>
        protected virtual void OnClosing(CancelEventArgs e)
        {
            Closing?.Invoke(this, e);
        }

        #endregion

        #region 外观状态
        /// <summary>
        /// Show does no loading itself. It only passes the form to FormManager.AddForm.
        /// </summary>
        public virtual void Show()
        {
            FormManager.AddForm(this);
            
        }

        /// <summary>
        /// Close only moves the state to Closeing, and only if no Closing handler cancels. It does
        /// not raise Closed or unload content itself.
        /// </summary>
        public virtual void Close()
        {
            CancelEventArgs e = new CancelEventArgs();
            OnClosing(e);
            if (!e.Cancel)
            {
                State = NorroNexFormState.Closeing;
            }
        }

        /// <summary>
        /// Empty hooks that subclasses can override. The base class does nothing here.
        /// </summary>
        public virtual void Deactivated()
        {
            
        }

        public virtual void Activated(ActivatedEventArgs e)
        {
            
        }
        #endregion


        #region Private helper methods
        /// <summary>
        /// Sets which part of the background texture is drawn into the full-screen
        /// BackgroundRectangle. Stretch uses the whole texture. Extension and Clip crop or extend
        /// the source so it matches the screen's aspect ratio.
        /// </summary>
        private void UpdateBackgroundRectangle()
        {

            // Stretch maps the whole texture onto the screen and ignores the aspect ratio.
            if (Background != null && FormManager.BackgroundStyle == BackgroundStyle.Stretch)
            {
                BackgroundSourceRectangle = Background.Bounds;
                return;
            }

            // Any other style not matched below leaves the previous source rectangle unchanged.
            if (Background != null)
            {
                float screenAspectRatio = (float)BackgroundRectangle.Width / (float)BackgroundRectangle.Height;
                float backgroundAspectRatio = (float)Background.Bounds.Width / (float)Background.Bounds.Height;
                // For a screen wider than the texture, take 800x480 (ratio 1.667) with a 400x400
                // texture. Extension gives a source width of 400*1.667=666, starting at
                // x=(400-666)/2=-133, which extends past both sides. Clip gives a height of
                // 400/1.667=240 at y=80, a centred crop.
                if (screenAspectRatio > backgroundAspectRatio)
                {
                    if (FormManager.BackgroundStyle == BackgroundStyle.Extension)
                    {
                        float extendWidth = Background.Bounds.Height * screenAspectRatio;
                        float begin = (Background.Bounds.Width - extendWidth) / 2;
                        BackgroundSourceRectangle = new Rectangle((int)begin, 0, (int)extendWidth, Background.Bounds.Height);
                    }

                    if (FormManager.BackgroundStyle == BackgroundStyle.Clip)
                    {
                        float extendHeigt = Background.Bounds.Width / screenAspectRatio;
                        float begin = (Background.Bounds.Height - extendHeigt) / 2;
                        BackgroundSourceRectangle = new Rectangle(0, (int)begin, Background.Bounds.Width, (int)extendHeigt);
                    }
                }
                else if (screenAspectRatio < backgroundAspectRatio)
                {
                    // For a screen narrower than the texture, take 480x800 (ratio 0.6) with a
                    // 400x400 texture. Extension gives a height of 400/0.6 = 666 starting at y =
                    // -133, extending past the top and bottom.
                    if (FormManager.BackgroundStyle == BackgroundStyle.Extension)
                    {
                        float extendHeigt = Background.Bounds.Width / screenAspectRatio;
                        float begin = (Background.Bounds.Height - extendHeigt) / 2;
                        BackgroundSourceRectangle = new Rectangle(0, (int)begin, Background.Bounds.Width, (int)extendHeigt);
                    }

                    // Clip gives a width of 400*0.6 = 240 at x = 80, a centred crop.
                    if (FormManager.BackgroundStyle == BackgroundStyle.Clip)
                    {
                        float extendWidth = Background.Bounds.Height * screenAspectRatio;
                        float begin = (Background.Bounds.Width - extendWidth) / 2;
                        BackgroundSourceRectangle = new Rectangle((int)begin, 0, (int)extendWidth, Background.Bounds.Height);
                    }
                }
                else
                {
                    // When the ratios match exactly, every style uses the whole texture.
                    BackgroundSourceRectangle = Background.Bounds;
                }
            }
        }

        /// <summary>
        /// Every visible control receives every touch location. Nothing stops a touch from reaching
        /// later controls once one control has handled it.
        /// </summary>
        protected virtual void ProcessTouchInput(TouchLocation location)
        {
            foreach (var control in Controls)
            {
                if (control.Visible)
                {
                    control.UpdateInput(location);
                }
            }
        }

        /// <summary>
        /// The gesture queue is drained completely each frame. Unlike raw touches, each gesture
        /// goes to every control, visible or not.
        /// </summary>
        protected virtual void ProcessGesture()
        {
            while (TouchPanel.IsGestureAvailable)
            {
                GestureSample gesture = TouchPanel.ReadGesture();

                foreach (var control in Controls)
                {
                    control.UpdateGesture(gesture);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// 有动画的窗体 模型
    /// </summary>
    public abstract class NorroNexAnimationForm : NorroNexForm
    {
        #region Constructors
        /// <summary>
        /// Adds a horizontal slide-in to the base form. Controls are shifted by the animation's
        /// current X offset while State is Animating.
        /// </summary>
        protected internal NorroNexAnimationForm(NorroNexFormManager manager) : base(manager)
        {
        }
        #endregion

        #region Attributes
        /// <summary>
        /// Initialize always assigns Animation if it is null, so this is true after Initialize has
        /// run.
        /// </summary>
        public override bool IsSupportAnimation => Animation != null;

        public virtual FormAnimation Animation { get; protected set; }
        #endregion

        #region Virtual Methods

        /// <summary>
        /// The animation advances only while State is Animating. While Animation.Update returns
        /// true, each visible control except back buttons and pivots gets Left =
        /// OriginRectangle.Left + CurrentPosition.X, so an origin of 20 with an offset of 300 gives
        /// Left 320. When Update returns false, visible controls return to OriginRectangle and the
        /// form becomes Active.
        /// </summary>
        private void UpdateAnimation(GameTime gameTime)
        {
            if (Animation != null)
            {
                if (State == NorroNexFormState.Animating)
                {
                    if (Animation.Update(gameTime))
                    {
                        foreach (NorroNexControl control in Controls)
                        {
                            if (control.Visible && !(control is NorroNexBackButton) && !(control is NorroNexPivot))
                            {
                                control.Left = control.OriginRectangle.Left + (int)Animation.CurrentPosition.X;
                            }
                        }
                    }
                    else
                    {
                        foreach (NorroNexControl control in Controls)
                        {
                            if (control.Visible)
                            {
                                control.Rectangle = control.OriginRectangle;
                            }
                        }
                        State = NorroNexFormState.Active;
                    }
                }
            }
        }

        public override NorroNexFormState State
        {
            get => base.State;
            protected internal set
            {
                // Entering Animating snapshots every control's current Rectangle as its home
                // position. This happens before any offset is applied, so the end of the animation
                // can restore the layout exactly.
                if (value == NorroNexFormState.Animating)
                    foreach (NorroNexControl control in Controls)
                    {
                        control.OriginRectangle = control.Rectangle;
                    }
                base.State = value;
            }
        }

        /// <summary>
        /// This is ignored while already animating. Restarting mid-slide would snapshot the shifted
        /// positions as the new origins. Animation must be non-null here, which Initialize ensures.
        /// </summary>
        public void ResetAnimation()
        {
            if (State != NorroNexFormState.Animating)
            {
                Animation.Reset(AnimationType.Horizontal, AnimationDirection.Left, new Vector2(610, 0));
                Animation.EnableDecelerate = true;
                Animation.Initialize();
                State = NorroNexFormState.Animating;
            }
        }

        /// <summary>
        /// A default animation is created only if none was assigned, but it is re-initialized on
        /// every call.
        /// </summary>
        public override void Initialize()
        {
            if (Animation == null)
            {
                Animation = new FormAnimation(AnimationType.Horizontal, AnimationDirection.Left, new Vector2(610, 0));
            }
            Animation.EnableDecelerate = true;
            Animation.Initialize();
            base.Initialize();
        }

        public override void LoadContent()
        {
            // The base call sets State to Active, and the next line immediately switches it to
            // Animating. The slide therefore starts from the control positions present after
            // loading.
            base.LoadContent();
            State = NorroNexFormState.Animating;
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // The animation runs before the base Update, so controls update and receive input at
            // this frame's shifted positions.
            UpdateAnimation(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
        #endregion
    }

    #endregion

}
