/*
 * Pause overlay form: showing it puts the manager into its form state, Initialize lays out a title
 * pivot and two stacked buttons placed by screen orientation, and the buttons close the form and
 * then either resume play or leave the game. The hardware Back button acts like the return button,
 * but only after Back has been seen released once while this form is active.
 */
using System;
using ElviRix.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using ElviRix.Font;
using Microsoft.Xna.Framework.Input;

namespace ElviRix.Forms
{
    /// <summary>
    /// Pause form
    /// </summary>
    public class NorroNexPauseForm : NorroNexAnimationForm
    {
        public NorroNexPauseForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title="Pause";
        }
        /// <summary>
        /// PauseGame runs before base.Show, so by the time the form is shown the manager is already
        /// in Form state, has saved the current touch gestures and has raised PauseGameEvent.
        /// </summary>
        public override void Show()
        {
            FormManager.PauseGame();
            base.Show();
        }
        private NorroNexPivot m_Pivot;
        private NorroNexButton m_ButtonReturn;
        private NorroNexButton m_ButtonMain;

        /// <summary>
        /// Pixel layout: landscape buttons start at (265, 175) and portrait buttons at (115, 240),
        /// and each button is 280 by 70.
        /// </summary>
        const Int32 OneLineLeft = 265;
        const Int32 BeginTop = 175;
        const Int32 ItemHeight = 70;
        const Int32 ItemWidth = 280;
        const Int32 PortraitLineLeft = 115;
        const Int32 PortraitBeginTop = 240;
        public override void Initialize()
        {
            m_Pivot = new NorroNexPivot(this);
            // Landscape puts the pivot strip at y 35 across 800 pixels with a left inset of 100;
            // portrait puts it at y 70 across 480 with an inset of 15.
            m_Pivot.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 35, 800, ItemHeight) : new Rectangle(0, ItemHeight, 480, ItemHeight);
            m_Pivot.LeftSpace = FormManager.ScreenMode == ScreenMode.Landscape ? 100 : 15;
            m_Pivot.AddPage(AppResources.PauseFormTitle);
            this.AddControl(m_Pivot);

            int left, btop;
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                left = OneLineLeft;
                btop = BeginTop;
            }
            else
            {
                left = PortraitLineLeft;
                btop = PortraitBeginTop;
            }
            m_ButtonReturn = new NorroNexButton(this);
            m_ButtonReturn.Text = AppResources.PauseReturn;
            m_ButtonReturn.Rectangle = new Rectangle(left, btop, ItemWidth, ItemHeight);
            m_ButtonReturn.Click += new EventHandler(m_ButtonReturn_Click);
            this.AddControl(m_ButtonReturn);
            m_ButtonMain = new NorroNexButton(this);
            m_ButtonMain.Text = AppResources.PauseMainMenu;
            // The second button sits one ItemHeight below the first, e.g. at (265, 245) in
            // landscape or (115, 310) in portrait.
            m_ButtonMain.Rectangle = new Rectangle(left, btop + ItemHeight, ItemWidth, ItemHeight);
            m_ButtonMain.Click += new EventHandler(m_ButtonMain_Click);
            this.AddControl(m_ButtonMain);
            base.Initialize();
        }

        public override void LoadContent()
        {
            var content = this.FormManager.Content;
            // The manager's AddForm calls LoadContent after Initialize, so both buttons already
            // exist when their images are assigned here.
            m_ButtonReturn.Image = content.Load<Texture2D>("Images/Continue_50");
            m_ButtonMain.Image = content.Load<Texture2D>("Images/NewGame_50");

            base.LoadContent();
        }
        public override void UnloadContent()
        {
            base.UnloadContent();
        }
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        void m_ButtonMain_Click(object sender, EventArgs e)
        {
            // LeaveGame keeps the manager in Form state, so no GameStateChanged fires; only
            // LeaveGameEvent is raised.
            this.Close();
            FormManager.LeaveGame();
        }

        void m_ButtonReturn_Click(object sender, EventArgs e)
        {

            this.Close();
            // ResumeGame sets Playing, which restores the touch gestures saved on pause and raises
            // ResumeGameEvent.
            FormManager.ResumeGame();
        }

        /// <summary>
        /// Latch that ignores Back until it is first seen released, so a Back press still held when
        /// the form becomes active does not close it at once.
        /// </summary>
        Boolean bInit = true;

        protected override void HardwareKeyPressed()
        {
            if (FormManager.GameState == NorroNexGameState.Form && FormManager.ActiveForm is NorroNexPauseForm)
            {
                if (bInit)
                {

                    var state = GamePad.GetState(PlayerIndex.One);
                    var buttons = state.Buttons;
                    if (buttons.Back == ButtonState.Released)
                    {
                        bInit = false;
                    }
                    return;
                }
                // Once the latch is cleared, a pressed Back takes the same path as the return
                // button.
                if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
                {
                    m_ButtonReturn_Click(this, EventArgs.Empty);
                }
            }
        }
    }
}
