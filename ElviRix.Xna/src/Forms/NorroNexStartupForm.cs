/*
 * Shows a start menu with a player photo, a login button and up to six optional menu buttons, over
 * a background that can pan slowly across a picture larger than the screen. The constructor picks
 * layout values for the screen mode. Initialize builds the controls in fixed slots and opens a
 * session if there is none. LoadContent adds button icons and, when panning is on, sets up the
 * first pan. Each Update refreshes the login text and photo from the session and moves the pan,
 * and DrawBackground paints a translucent band and the background. Clicks go to the form factory,
 * the form manager, the store review task, or the Help/About/Options events.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Phone;
using Microsoft.Phone.Tasks;
using ElviRix.Controls;
using Microsoft.Xna.Framework.Media;
using ElviRix.Features;
using ElviRix.Font;
using ElviRix.Forms;

namespace ElviRix.Forms
{
    public class NorroNexStartupForm : NorroNexForm
    {
        /// <summary>
        /// Left x of the first landscape column. It is also subtracted from TopMaskHight to place
        /// the photo above the band.
        /// </summary>
        private const Int32 OneLineLeft = 50;

        private const Int32 TwoLineLeft = 400;

        /// <summary>
        /// Top of the first landscape grid row. The second row is at y=300 and the third at y=370.
        /// </summary>
        private const Int32 BeginTop = 230;

        private const Int32 ItemHeight = 70;

        private const Int32 ItemWidth = 370;

        /// <summary>
        /// Portrait layout: the slots below the login slot share this x and start at
        /// PortraitBeginTop, 80 pixels apart.
        /// </summary>
        private const Int32 PortraitLineLeft = 60;

        private const Int32 PortraitBeginTop = 310;

        /// <summary>
        /// Number of layout slots. The login button always takes one, so at most six flagged
        /// buttons get a place. Any further buttons are not created and their fields stay null.
        /// </summary>
        private const Int32 TotalButtonNumber = 7;

        private SpriteBatch spriteBatch;

        private SpriteFont MainFont;
        
        /// <summary>
        /// Filled by InitControls. Slot 0 is always the login button's place, and the other slots
        /// are handed out in order to whichever buttons are enabled.
        /// </summary>
        private Rectangle[] ButtonRectList = new Rectangle[TotalButtonNumber];

        /// <summary>
        /// Pixel texture built in LoadContent. DrawBackground stretches it into the
        /// half-transparent gray band.
        /// </summary>
        private Texture2D m_MaskTexture;

        /// <summary>
        /// Largest scroll offset, equal to the background size minus the screen size. The pan legs
        /// use it as the far edge and 1 as the near edge.
        /// </summary>
        private Vector2 BackgroundPosition;

        /// <summary>
        /// Created only when the pan is set up. Picks the next pan type.
        /// </summary>
        private Random random;

        /// <summary>
        /// Null unless LoadContent set up a pan. Its CurrentPosition, negated, is where the
        /// background is drawn.
        /// </summary>
        private FormAnimation m_Animation;

        /// <summary>
        /// Top of the translucent band and the base for the photo and login-slot tops.
        /// BelowMashHight is the band's height.
        /// </summary>
        private Int32 TopMaskHight;
        private Int32 BelowMashHight;
        private Int32 UserImageLeft;
        private Int32 UserImageTop;

        /// <summary>
        /// Default pan speed. It is copied to m_Animation when the animation is created and
        /// whenever AnimationSpeed is set.
        /// </summary>
        private float m_AnimationSpeed = 2;

        private NorroNexButton m_ButtonNewgame;

        private NorroNexButton m_ButtonContinue;

        private NorroNexButton m_ButtonNorroNex;

        private NorroNexButton m_ButtonLeaderboard;

        private NorroNexButton m_ButtonAchievements;

        private NorroNexButton m_ButtonHelp;

        private NorroNexButton m_ButtonExit;

        private NorroNexButton m_ButtonLogon;

        private NorroNexButton m_ButtonAbout;

        private NorroNexButton m_ButtonVote;
        
        private NorroNexButton m_ButtonOptions;

        private NorroNexPhotoControl m_Photo;

        private Texture2D m_DefaultUserImage;

        private Texture2D m_UnknownUserImage;

        /// <summary>
        /// The texture chosen for the photo control on each Update: the unknown image, the default
        /// image or the player's photo.
        /// </summary>
        private Texture2D m_UserImage;

        private Texture2D m_TextureUserBorder;

        /// <summary>
        /// Sets the default flags: eight buttons are enabled, counting login, but there are seven
        /// slots. Walking InitControls with these defaults, login, New game, Continue, NorroNex,
        /// Leaderboard, Help and Rate fill slots 0 to 6. No slot is left for Exit, so it is not
        /// created.
        /// </summary>
        public NorroNexStartupForm(NorroNexFormManager manager)
            : base(manager)
        {
            NewgameButton = true;
            ContinueButton = true;
            NorroNexButton = true;
            LeaderboardButton = true;
            AchievementsButton = false;
            HelpButton = true;
            ExitButton = true;
            RateButton = true;
            AboutButton = false;
            OptionsButton = false;
            BackgroundAnimation = false;
            // Landscape gives a band from y=140 to 500 and a photo top of 140-50=90. Portrait
            // gives a band from 200 to 800 and a photo top of 150.
            switch (FormManager.ScreenMode)
            {
                case ScreenMode.Landscape:
                    TopMaskHight = 140;
                    BelowMashHight = 360;
                    UserImageLeft = 20;
                    break;
                case ScreenMode.Portrait:
                    TopMaskHight = 200;
                    BelowMashHight = 600;
                    UserImageLeft = 15;
                    break;
            }
            UserImageTop = TopMaskHight - OneLineLeft;
            // With an interval of 0, a new pan leg starts on the first frame after the previous
            // one ends.
            m_AnimationIntervalSeconds = 0;
        }
        #region 属性

        /// <summary>
        /// These flags are read when InitControls decides which buttons to create, by LoadContent
        /// for icons, and by the On*ButtonClick methods. They must be set before Initialize to
        /// change the layout.
        /// </summary>
        public Boolean NewgameButton
        {
            get;
            set;
        }

        public Boolean ContinueButton
        {
            get;
            set;
        }

        public Boolean NorroNexButton
        {
            get;
            set;
        }

        public Boolean LeaderboardButton
        {
            get;
            set;
        }

        public Boolean AchievementsButton
        {
            get;
            set;
        }

        public Boolean HelpButton
        {
            get;
            set;
        }

        public Boolean ExitButton
        {
            get;
            set;
        }

        public Boolean AboutButton
        {
            get;
            set;
        }

        public Boolean RateButton
        {
            get;
            set;
        }

        public Boolean OptionsButton
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Creates the 100x100 photo, which acts like the login button, then fills the slot table,
        /// then creates the buttons in a fixed order. Each enabled button takes the next free slot,
        /// so turning a flag off moves the later buttons up instead of leaving a gap.
        /// </summary>
        private void InitControls()
        {
            m_Photo = new NorroNexPhotoControl(this);
            m_Photo.Rectangle = new Rectangle(UserImageLeft, UserImageTop, 100, 100);
            m_Photo.Click += this.m_ButtonLogon_Click;
            AddControl(m_Photo);
            // Slot counter shared by both layout branches. The portrait loop continues from where
            // the first slot left it.
            Int32 i = 0;
            //横屏的位置
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                // Landscape: the login slot sits at (180, band top+5). The rest form a two-column
                // grid at x=50 and x=400, with rows at y=230, 300 and 370.
                ButtonRectList[i++] = new Rectangle(180, TopMaskHight + 5, (int)ItemWidth, (int)ItemHeight);
                ButtonRectList[i++] = new Rectangle(OneLineLeft, (int)BeginTop, (int)ItemWidth, (int)ItemHeight);
                ButtonRectList[i++] = new Rectangle(OneLineLeft, 300, (int)ItemWidth, (int)ItemHeight);
                ButtonRectList[i++] = new Rectangle(TwoLineLeft, (int)BeginTop, (int)ItemWidth, (int)ItemHeight);
                ButtonRectList[i++] = new Rectangle(TwoLineLeft, 300, (int)ItemWidth, (int)ItemHeight);
                ButtonRectList[i++] = new Rectangle(OneLineLeft, (int)ItemWidth, (int)ItemWidth, (int)ItemHeight);
                ButtonRectList[i++] = new Rectangle(TwoLineLeft, (int)ItemWidth, (int)ItemWidth, (int)ItemHeight);
            }
            else
            {
                //竖屏的位置
                ButtonRectList[i++] = new Rectangle(140, TopMaskHight + 15, (int)ItemWidth, (int)ItemHeight);
                // Portrait: slots 1 to 6 are at x=60 with tops 310, 390, 470, 550, 630 and 710,
                // from 310+80*(i-1).
                for (; i < TotalButtonNumber; i++)
                {
                    ButtonRectList[i] = new Rectangle(PortraitLineLeft, PortraitBeginTop + 80 * (i - 1), (int)ItemWidth, (int)ItemHeight);
                }
            }
            // Next unused slot. The `index < TotalButtonNumber` checks keep it from running past
            // the table.
            Int32 index = 0;

            m_ButtonLogon = new NorroNexButton(this);
            // Placeholder text only. Update overwrites it on every frame from the session's
            // player.
            m_ButtonLogon.Text = "click to login";
            m_ButtonLogon.Rectangle = ButtonRectList[index++];
            m_ButtonLogon.Click += this.m_ButtonLogon_Click;
            AddControl(m_ButtonLogon);
            if (NewgameButton && index < TotalButtonNumber)
            {
                m_ButtonNewgame = new NorroNexButton(this);
                m_ButtonNewgame.Text = AppResources.StartupNewGame;
                m_ButtonNewgame.Rectangle = ButtonRectList[index++];
                m_ButtonNewgame.Click += this.m_ButtonNewgame_Click;
                AddControl(m_ButtonNewgame);
            }
            if (ContinueButton && index < TotalButtonNumber)
            {
                m_ButtonContinue = new NorroNexButton(this);
                m_ButtonContinue.Text = AppResources.StartupContinue;
                m_ButtonContinue.Rectangle = ButtonRectList[index++];
                m_ButtonContinue.Click += this.m_ButtonContinue_Click;
                AddControl(m_ButtonContinue);
            }
            if (NorroNexButton && index < TotalButtonNumber)
            {
                m_ButtonNorroNex = new NorroNexButton(this);
                m_ButtonNorroNex.Text = AppResources.StartupGameCenter;
                m_ButtonNorroNex.Rectangle = ButtonRectList[index++];
                m_ButtonNorroNex.Click += this.m_ButtonServicecenter_Click;
                AddControl(m_ButtonNorroNex);
            }
            if (LeaderboardButton && index < TotalButtonNumber)
            {
                m_ButtonLeaderboard = new NorroNexButton(this);
                m_ButtonLeaderboard.Text = AppResources.StartupLeaderboards;
                m_ButtonLeaderboard.Rectangle = ButtonRectList[index++];
                m_ButtonLeaderboard.Click += this.m_ButtonScoreboard_Click;
                AddControl(m_ButtonLeaderboard);
            }
            if (AchievementsButton && index < TotalButtonNumber)
            {
                m_ButtonAchievements = new NorroNexButton(this);
                m_ButtonAchievements.Text = AppResources.StartupAchievements;
                m_ButtonAchievements.Rectangle = ButtonRectList[index++];
                m_ButtonAchievements.Click += this.m_ButtonAchievements_Click;
                AddControl(m_ButtonAchievements);
            }
            if (HelpButton && index < TotalButtonNumber)
            {
                m_ButtonHelp = new NorroNexButton(this);
                m_ButtonHelp.Text = AppResources.StartupHelp;
                m_ButtonHelp.Rectangle = ButtonRectList[index++];
                m_ButtonHelp.Click += this.m_ButtonHelp_Click;
                AddControl(m_ButtonHelp);
            }
            if (AboutButton && index < TotalButtonNumber)
            {
                m_ButtonAbout = new NorroNexButton(this);
                m_ButtonAbout.Text = AppResources.StartupAbout;
                m_ButtonAbout.Rectangle = ButtonRectList[index++];
                m_ButtonAbout.Click += this.m_ButtonAbout_Click;
                AddControl(m_ButtonAbout);
            }
            if (RateButton && index < TotalButtonNumber)
            {
                m_ButtonVote = new NorroNexButton(this);
                m_ButtonVote.Text = AppResources.StartupRate;
                m_ButtonVote.Rectangle = ButtonRectList[index++];
                m_ButtonVote.Click += this.m_ButtonVote_Click;
                AddControl(m_ButtonVote);
            }
            if (OptionsButton && index < TotalButtonNumber)
            {
                m_ButtonOptions = new NorroNexButton(this);
                m_ButtonOptions.Text = AppResources.StartupOptions;
                m_ButtonOptions.Rectangle = ButtonRectList[index++];
                m_ButtonOptions.Click += this.m_ButtonOptions_Click;
                AddControl(m_ButtonOptions);
            }
            if (ExitButton && index < TotalButtonNumber)
            {
                m_ButtonExit = new NorroNexButton(this);
                m_ButtonExit.Text = AppResources.StartupExit;
                m_ButtonExit.Rectangle = ButtonRectList[index++];
                m_ButtonExit.Click += this.m_ButtonExit_Click;
                AddControl(m_ButtonExit);
            }
        }

        private void m_ButtonAchievements_Click(Object sender, EventArgs e)
        {
            NorroNexFormFactory.Factory.ShowAchievements();
        }

        /// <summary>
        /// Any exception from showing the store review page is swallowed, so a failed launch leaves
        /// the menu as it was.
        /// </summary>
        private void m_ButtonVote_Click(Object sender, EventArgs e)
        {
            try
            {
                MarketplaceReviewTask marketplaceReviewTask = new MarketplaceReviewTask();
                marketplaceReviewTask.Show();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing unless the session exists and is valid. An anonymous player gets the form
        /// registered as "Logon". A signed-in player gets a new logon-center form on each click.
        /// </summary>
        private void m_ButtonLogon_Click(Object sender, EventArgs e)
        {
            if (FormManager.CurrentSession != null && FormManager.CurrentSession.IsValid)
            {
                if (FormManager.CurrentSession.CurrentPlayer.IsAnonymous)
                {
                    NorroNexFormFactory.Factory.ShowForm("Logon");
                }
                else
                {

                    NorroNexLogonCenterForm lcForm = new NorroNexLogonCenterForm(
                        FormManager);
                    lcForm.LogonCenterStates =
                        LogonCenterStates.Normal;
                    lcForm.Show();
                }
            }
        }

        private void m_ButtonNewgame_Click(Object sender, EventArgs e)
        {
            FormManager.StartGame();
        }

        private void m_ButtonContinue_Click(Object sender, EventArgs e)
        {
            FormManager.ContinueGame();
        }

        private void m_ButtonServicecenter_Click(Object sender, EventArgs e)
        {
            NorroNexFormFactory.Factory.ShowForm("Lobby");
        }

        private void m_ButtonScoreboard_Click(Object sender, EventArgs e)
        {
            NorroNexFormFactory.Factory.ShowForm("Leaderboard");
        }

        /// <summary>
        /// Help, Options and About go through the protected On* methods, which check the button
        /// flags and subscribers before raising events.
        /// </summary>
        private void m_ButtonHelp_Click(Object sender, EventArgs e)
        {
            OnHelpButtonClick(e);
        }

        private void m_ButtonOptions_Click(Object sender, EventArgs e)
        {
            OnOptionsButtonClick(e);
        }

        private void m_ButtonAbout_Click(Object sender, EventArgs e)
        {
            OnAboutButtonClick(e);
        }

        /// <summary>
        /// Closes the whole game, not just this form.
        /// </summary>
        private void m_ButtonExit_Click(Object sender, EventArgs e)
        {
            FormManager.Game.Exit();
        }

        /// <summary>
        /// Exits only when Back is pressed while the manager is showing forms and this kind of form
        /// is active. Pressing Back while a game or another form is active does not exit here.
        /// </summary>
        protected override void HardwareKeyPressed()
        {
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
            {
                if (FormManager.GameState == NorroNexGameState.Form && FormManager.ActiveForm is NorroNexStartupForm)
                {
                    FormManager.Game.Exit();
                }
            }
        }
        /// <summary>
        /// Controls are built before base.Initialize runs. A session is opened here because Update
        /// reads FormManager.CurrentSession.CurrentPlayer directly on the first frame.
        /// </summary>
        public override void Initialize()
        {
            InitControls();
            CreateGameSession();
            base.Initialize();
        }

        /// <summary>
        /// Opens a session only when none exists. A session that exists but is invalid is kept.
        /// </summary>
        private void CreateGameSession()
        {
            if (FormManager.CurrentSession == null)
            {
                FormManager.OpenSession();
            }

        }

        /// <summary>
        /// Each icon load checks the button field for null as well as the flag, because an enabled
        /// button can lack a slot and never be created.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager Content = FormManager.Game.Content;
            spriteBatch = new SpriteBatch(FormManager.GraphicsDevice);
            ContentManager content = FormManager.Content;
            MainFont = FormManager.ElviRixFont.Font;
            if (NewgameButton && m_ButtonNewgame != null)
            {
                m_ButtonNewgame.Image = content.Load<Texture2D>("Images/NewGame_50");
            }
            if (ContinueButton && m_ButtonContinue != null)
            {
                m_ButtonContinue.Image = content.Load<Texture2D>("Images/Continue_50");
            }
            if (NorroNexButton && m_ButtonNorroNex != null)
            {
                m_ButtonNorroNex.Image = content.Load<Texture2D>("Images/Elvirix_50");
            }
            if (LeaderboardButton && m_ButtonLeaderboard != null)
            {
                m_ButtonLeaderboard.Image = content.Load<Texture2D>("Images/Leaderboard_50");
            }
            if (AchievementsButton && m_ButtonAchievements != null)
            {
                m_ButtonAchievements.Image = content.Load<Texture2D>("Images/Cup_50");
            }
            if (HelpButton && m_ButtonHelp != null)
            {
                m_ButtonHelp.Image = content.Load<Texture2D>("Images/Help_50");
            }
            if (ExitButton && m_ButtonExit != null)
            {
                m_ButtonExit.Image = content.Load<Texture2D>("Images/Exit_50");
            }
            if (AboutButton && m_ButtonAbout != null)
            {
                m_ButtonAbout.Image = content.Load<Texture2D>("Images/About_50");
            }
            if (RateButton && m_ButtonVote != null)
            {
                m_ButtonVote.Image = content.Load<Texture2D>("Images/Vote_50");
            }
            if (OptionsButton && m_ButtonOptions != null)
            {
                m_ButtonOptions.Image = content.Load<Texture2D>("Images/Options_50");
            }
            m_DefaultUserImage = content.Load<Texture2D>("Images/DefaultUser_90");
            m_UnknownUserImage = content.Load<Texture2D>("Images/UnkownUser_90");
            m_TextureUserBorder = NorroNexGraphicsHelper.CreatePixelTexture(FormManager.GraphicsDevice, Color.White);
            m_MaskTexture = NorroNexGraphicsHelper.CreatePixelTexture(FormManager.GraphicsDevice, Color.Black);
            // The pan is set up only if BackgroundAnimation was turned on after the constructor
            // and the background is larger than the screen in both directions. For example, a
            // 1000x600 background on an 800x480 screen gives a maximum offset of (200,120).
            if (BackgroundAnimation)
            {
                if (Background != null)
                {
                    if (Background.Width > ScreenWidth && Background.Height > ScreenHeight)
                    {
                        BackgroundPosition = new Vector2(Background.Width - ScreenWidth, Background.Height - ScreenHeight);
                        random = new Random();

                        m_Animation = new FormAnimation(
                            AnimationType.Horizontal, AnimationDirection.Right,
                            BackgroundPosition);
                        m_Animation.Speed = AnimationSpeed;
                        m_Animation.Initialize();
                    }
                }
            }
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Moves the pan only under the same size condition used in LoadContent, so m_Animation
        /// exists whenever UpdateBackgroundPosition runs.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (BackgroundAnimation && Background != null)
            {
                if (Background.Width > ScreenWidth && Background.Height > ScreenHeight)
                {
                    UpdateBackgroundPosition(gameTime);
                }
            }
            // Anonymous players get the localized login caption and the unknown-user image.
            // Otherwise the caption is the player's Title, or AccountName when Title is empty.
            if (FormManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                m_ButtonLogon.Text = ElviRix.Font.Strings.LoginButton;
                m_UserImage = m_UnknownUserImage;
            }
            else
            {


                m_ButtonLogon.Text = FormManager.CurrentSession.CurrentPlayer.Title != "" ? FormManager.CurrentSession.CurrentPlayer.Title : FormManager.CurrentSession.CurrentPlayer.AccountName;
                m_UserImage = m_DefaultUserImage;
                XImage xPhoto = FormManager.CurrentSession.CurrentPlayer.Photo;
                // The photo texture is built once from its raw data and then reused on later
                // frames. If it cannot be built, the default image stays.
                if (xPhoto != null && xPhoto.Datas != null)
                {
                    if (xPhoto.Texture == null)
                    {
                        xPhoto.CreateTexture(FormManager.GraphicsDevice);
                    }
                    if (xPhoto.Texture != null)
                    {
                        m_UserImage = FormManager.CurrentSession.CurrentPlayer.Photo.Texture;
                    }
                }
            }
            // Set on every frame, so a change of player or photo shows up without rebuilding
            // controls.
            m_Photo.DefaultImage = m_UserImage;

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        /// <summary>
        /// The band is drawn with Gray at half alpha: Gray's alpha 255 becomes 127. The band is a
        /// fixed 800 pixels wide, starts at TopMaskHight and is BelowMashHight tall.
        /// </summary>
        protected override void DrawBackground()
        {
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
            Color color = Color.Gray;
            color.A = Convert.ToByte(color.A / 2);
            spriteBatch.Draw(m_MaskTexture, new Rectangle(0, TopMaskHight, 800, BelowMashHight), color);
            if (BackgroundAnimation && Background != null
                && Background.Width > ScreenWidth && Background.Height > ScreenHeight)
            {
                // The negated offset slides the larger picture under the screen. An offset of
                // (200,120) shows its bottom-right part.
                spriteBatch.Draw(Background, -m_Animation.CurrentPosition, Color.White);
            }
            else
            {
                // When there is no pan, the background's source rectangle is stretched to fill the
                // viewport.
                spriteBatch.Draw(Background, FormManager.GraphicsDevice.Viewport.Bounds, BackgroundSourceRectangle, Color.White);
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Raised only when the matching flag is on and there are subscribers. About also has a
        /// built-in fallback.
        /// </summary>
        public event EventHandler HelpButtonClick;

        public event EventHandler AboutButtonClick;

        public event EventHandler OptionsButtonClick;

        /// <summary>
        /// Changes apply at once to a running pan, and are also used when LoadContent creates one.
        /// </summary>
        public float AnimationSpeed
        {
            get
            {
                return m_AnimationSpeed;
            }
            set
            {
                m_AnimationSpeed = value;
                if (m_Animation != null)
                {
                    m_Animation.Speed = m_AnimationSpeed;
                }
            }
        }


        /// <summary>
        /// Off by default. LoadContent, Update and DrawBackground each check it together with the
        /// background size.
        /// </summary>
        public Boolean BackgroundAnimation
        {
            get;
            set;
        }

        private Double m_AnimationIntervalSeconds;

        /// <summary>
        /// Pause between pan legs, kept between 0 and 100 seconds. For example, 150 becomes 100 and
        /// -5 becomes 0.
        /// </summary>
        public Double AnimationIntervalSeconds
        {
            get
            {
                return m_AnimationIntervalSeconds;
            }
            set
            {
                if (value > 100)
                {
                    m_AnimationIntervalSeconds = 100;
                }
                else if (value < 0)
                {
                    m_AnimationIntervalSeconds = 0;
                }
                else
                {
                    m_AnimationIntervalSeconds = value;
                }
            }
        }

        protected void OnHelpButtonClick(EventArgs e)
        {
            if (HelpButton)
            {
                if (HelpButtonClick != null)
                {
                    HelpButtonClick(this, e);
                }
            }
        }

        /// <summary>
        /// Raises AboutButtonClick only if the flag is on and someone subscribed. In every other
        /// case it opens a new NorroNexAboutForm.
        /// </summary>
        protected void OnAboutButtonClick(EventArgs e)
        {
            if (AboutButton && AboutButtonClick != null)
            {
                AboutButtonClick(this, e);
            }
            else
            {
                NorroNexAboutForm form =
                    new NorroNexAboutForm(FormManager);
                form.Show();
            }
        }

        protected void OnOptionsButtonClick(EventArgs e)
        {
            if (OptionsButton)
            {
                if (OptionsButtonClick != null)
                {
                    OptionsButtonClick(this, e);
                }
            }
        }

        /// <summary>
        /// Game time when the current pause between pan legs began. WaitState is true during that
        /// pause.
        /// </summary>
        private TimeSpan LastGameTime;

        private Boolean WaitState;

        /// <summary>
        /// During a pause, returns early until more than AnimationIntervalSeconds has passed.
        /// Otherwise it moves the pan. When m_Animation.Update reports the leg has finished, it
        /// starts a pause and sets up the next leg straight away. That leg does not move until the
        /// pause ends.
        /// </summary>
        private void UpdateBackgroundPosition(GameTime gameTime)
        {
            if (WaitState)
            {
                if ((gameTime.TotalGameTime - LastGameTime).TotalSeconds > AnimationIntervalSeconds)
                {
                    WaitState = false;
                }
                else
                {
                    return;
                }
            }
            if (!m_Animation.Update(gameTime))
            {
                if (!WaitState)
                {
                    WaitState = true;
                    LastGameTime = gameTime.TotalGameTime;
                }
                // Chooses a type from 0 to 2 that differs from the current one by stepping up with
                // wraparound. For example, if the current type is 2 and the draw is 2, it becomes
                // 3 and then wraps to 0.
                Int32 newType = random.Next(3);
                if (newType == (Int32)m_Animation.Type)
                {
                    newType += 1;
                    if (newType > 2)
                    {
                        newType = 0;
                    }
                }

                AnimationType type = (AnimationType)newType;
                AnimationDirection direction =
                    AnimationDirection.None;
                Vector2 EndPosition = Vector2.Zero;

                // Each axis moves toward whichever edge it is not at: down to the maximum offset
                // if at or above 1, otherwise up to 1. For example, at (200,5) with maximum
                // (200,120), a diagonal leg gets Up|Left and ends at (1,1).
                switch (type)
                {
                    case AnimationType.Vertical:
                        if (m_Animation.CurrentPosition.Y > 1)
                        {
                            direction = AnimationDirection.Up;
                            EndPosition = new Vector2(m_Animation.CurrentPosition.X, 1);
                        }
                        else
                        {
                            direction = AnimationDirection.Down;
                            EndPosition = new Vector2(m_Animation.CurrentPosition.X, BackgroundPosition.Y);
                        }
                        break;
                    case AnimationType.Horizontal:
                        if (m_Animation.CurrentPosition.X > 1)
                        {
                            direction = AnimationDirection.Left;
                            EndPosition = new Vector2(1, m_Animation.CurrentPosition.Y);
                        }
                        else
                        {
                            direction = AnimationDirection.Right;
                            EndPosition = new Vector2(BackgroundPosition.X, m_Animation.CurrentPosition.Y);
                        }
                        break;
                    case AnimationType.Diagonal:
                        direction |= m_Animation.CurrentPosition.Y > 1 ? AnimationDirection.Up : AnimationDirection.Down;
                        direction |= m_Animation.CurrentPosition.X > 1 ? AnimationDirection.Left : AnimationDirection.Right;
                        if ((direction & AnimationDirection.Right) > 0 && (direction & AnimationDirection.Up) > 0)
                        {
                            EndPosition = new Vector2(BackgroundPosition.X, 1);
                        }
                        else if ((direction & AnimationDirection.Right) > 0 && (direction & AnimationDirection.Down) > 0)
                        {
                            EndPosition = BackgroundPosition;
                        }
                        else if ((direction & AnimationDirection.Left) > 0 && (direction & AnimationDirection.Up) > 0)
                        {
                            EndPosition = new Vector2(1, 1);
                        }
                        else if ((direction & AnimationDirection.Left) > 0 && (direction & AnimationDirection.Down) > 0)
                        {
                            EndPosition = new Vector2(1, BackgroundPosition.Y);
                        }
                        break;
                }
                // Reset is passed the maximum offset, but the start and end points are then
                // overwritten. The new leg begins exactly where the last one stopped.
                m_Animation.Reset(type, direction, BackgroundPosition);
                m_Animation.BeginPosition = m_Animation.CurrentPosition;
                m_Animation.EndPosition = EndPosition;
                m_Animation.Initialize();
            }
        }

    }
}
