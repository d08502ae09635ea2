/*
 * Shows the signed-in player's photo, title and account name, and lets the player log off, replace
 * the photo or switch to another account. Each action starts an asynchronous call on the session's
 * current player and shows the progress bar. Its completion handler takes itself off, hides the
 * bar, and then updates or closes the form or reports the error. Changing the photo chains three
 * steps: the picture form returns bytes, the upload runs, and a profile read refreshes the labels
 * through UpdatePlayer. LogonCenterStates stays SelectionPicture from the moment the picture form
 * opens until the upload ends, or until that form closes with nothing uploading.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;
using ElviRix.Service;

namespace ElviRix.Forms
{
    /// <summary>
    /// The logged-on player's centre: photo, title and account, and buttons to log off, to change
    /// the photo (chosen in NorroNexPictureSelectionForm, then uploaded) and to switch account.
    /// </summary>
    public class NorroNexLogonCenterForm : NorroNexAnimationForm
    {
        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        private NorroNexPhotoControl m_Photo;
        private NorroNexLabel m_LabelTitle;
        private NorroNexLabel m_LabelAccount;
        private NorroNexButton m_ButtonLogoff;
        private NorroNexButton m_ButtonChangePhoto;
        private NorroNexButton m_ButtonSwitchUser;
        private NorroNexProgressBar m_ProgressBar;

        protected internal NorroNexLogonCenterForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "LogonCenter";
            // Unlike the logon and score forms, this form does not request vertical drags.
            SupportGesture = GestureType.HorizontalDrag | GestureType.Flick;
            bool landscape = FormManager.ScreenMode == ScreenMode.Landscape;

            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);

            m_Pivot = new NorroNexPivot(this);
            // Layout coordinates assume an 800-wide landscape screen or a 480-wide portrait
            // screen.
            m_Pivot.Rectangle = landscape ? new Rectangle(0, 35, 800, 70) : new Rectangle(0, 70, 480, 70);
            m_Pivot.LeftSpace = landscape ? 100 : 15;
            m_Pivot.AddPage(AppResources.LogonCenterFormTitle);
            AddControl(m_Pivot);

            m_Photo = new NorroNexPhotoControl(this);
            m_Photo.Rectangle = landscape ? new Rectangle(100, 125, 100, 100) : new Rectangle(30, 160, 100, 100);
            AddControl(m_Photo);

            m_LabelTitle = new NorroNexLabel(this);
            m_LabelTitle.Rectangle = landscape ? new Rectangle(220, 125, 500, 50) : new Rectangle(150, 160, 320, 50);
            AddControl(m_LabelTitle);

            m_LabelAccount = new NorroNexLabel(this);
            m_LabelAccount.FontScale = 0.5f;
            m_LabelAccount.Rectangle = landscape ? new Rectangle(220, 185, 500, 40) : new Rectangle(150, 220, 320, 40);
            AddControl(m_LabelAccount);

            // The row argument sets each button's position: 0, 1 and 2 give three slots in either
            // layout.
            m_ButtonLogoff = AddButton(AppResources.LogonCenterLogoff, 0);
            m_ButtonLogoff.Click += new EventHandler(m_ButtonLogoff_Click);
            m_ButtonChangePhoto = AddButton(AppResources.LogonCenterChangePhoto, 1);
            m_ButtonChangePhoto.Click += new EventHandler(m_ButtonChangePhoto_Click);
            m_ButtonSwitchUser = AddButton(AppResources.LogonCenterSwitchUser, 2);
            m_ButtonSwitchUser.Click += new EventHandler(m_ButtonSwitchUser_Click);

            // Besides showing that a call is pending, the bar's visibility is the flag form_Closed
            // uses to tell whether an upload is still running.
            m_ProgressBar = new NorroNexProgressBar(this);
            m_ProgressBar.Rectangle = landscape ? new Rectangle(160, 170, 50, 50) : new Rectangle(0, 220, 50, 50);
            m_ProgressBar.Visible = false;
            AddControl(m_ProgressBar);
        }

        private NorroNexButton AddButton(string text, int row)
        {
            NorroNexButton button = new NorroNexButton(this);
            button.Text = text;
            button.FontScale = 0.8f;
            // In landscape the buttons sit side by side at y 300 with a 220 step, so row 2 starts
            // at x 540. In portrait they stack at x 30 with a 90 step, so row 2 starts at y 500.
            button.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(100 + row * 220, 300, 210, 60) : new Rectangle(30, 320 + row * 90, 420, 60);
            AddControl(button);
            return button;
        }

        /// <summary>
        /// Which screen the centre shows: SelectionPicture while a new photo is chosen and sent.
        /// </summary>
        public LogonCenterStates LogonCenterStates { get; set; }

        private MyPlayer Player
        {
            // The value is read from the session on every use, so it always follows whichever
            // player the session currently holds.
            get { return FormManager.CurrentSession.CurrentPlayer; }
        }

        private void UpdatePlayer()
        {
            // Copies the player's current values into the controls. It runs on load and again
            // after a profile read.
            m_LabelTitle.Text = Player.Title;
            m_LabelAccount.Text = Player.AccountName;
            m_Photo.Photo = Player.Photo;
        }

        void m_ButtonLogoff_Click(object sender, EventArgs e)
        {
            m_ProgressBar.Visible = true;
            // The handler is attached before Logoff starts, so it is in place however soon the
            // call completes.
            Player.LogoffCompleted += new AsyncEventHandler(Player_LogoffCompleted);
            Player.Logoff();
        }

        void Player_LogoffCompleted(object sender, AsyncEventArgs e)
        {
            ((MyPlayer)sender).LogoffCompleted -= Player_LogoffCompleted;
            m_ProgressBar.Visible = false;
            // On success the form closes. On failure it stays open and shows the error.
            if (e.Result.ReturnValue)
            {
                Close();
            }
            else
            {
                ShowError(e.Result);
            }
        }

        void m_ButtonChangePhoto_Click(object sender, EventArgs e)
        {
            // Set before the picture form opens, so the state reads SelectionPicture for as long
            // as that form is up.
            LogonCenterStates = LogonCenterStates.SelectionPicture;
            NorroNexPictureSelectionForm form = new NorroNexPictureSelectionForm(FormManager);
            form.PictureSelected += new EventHandler<EventArgs>(form_PictureSelected);
            form.Closed += new EventHandler(form_Closed);
            form.Show();
        }

        void form_PictureSelected(object sender, EventArgs e)
        {
            byte[] bytes = ((NorroNexPictureSelectionForm)sender).ResultBytes;
            // With null bytes nothing is uploaded. The state then returns to Normal only through
            // form_Closed.
            if (bytes != null)
            {
                m_ProgressBar.Visible = true;
                Player.UploadPhotoCompleted += new AsyncEventHandler(Player_UploadPhotoCompleted);
                Player.UploadPhoto(bytes);
            }
        }

        void form_Closed(object sender, EventArgs e)
        {
            // A visible bar means the upload begun in form_PictureSelected has not ended yet. In
            // that case Player_UploadPhotoCompleted resets the state instead.
            if (!m_ProgressBar.Visible)
            {
                LogonCenterStates = LogonCenterStates.Normal;
            }
        }

        /// <summary>
        /// A sent photo is read back with the profile, which carries the new photo's address.
        /// </summary>
        void Player_UploadPhotoCompleted(object sender, AsyncEventArgs e)
        {
            Player.UploadPhotoCompleted -= Player_UploadPhotoCompleted;
            LogonCenterStates = LogonCenterStates.Normal;
            // On success the bar stays visible through the following profile read, and that
            // handler hides it.
            if (e.Result.ReturnValue)
            {
                Player.PlayerGetProfileCompleted += new AsyncEventHandler(Player_PlayerGetProfileCompleted);
                Player.GetProfile();
            }
            else
            {
                // The bar is hidden here only on failure, because the success path keeps it up
                // until the profile arrives.
                m_ProgressBar.Visible = false;
                ShowError(e.Result);
            }
        }

        void Player_PlayerGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            ((Player)sender).PlayerGetProfileCompleted -= Player_PlayerGetProfileCompleted;
            m_ProgressBar.Visible = false;
            UpdatePlayer();
        }

        void m_ButtonSwitchUser_Click(object sender, EventArgs e)
        {
            // This form closes first, and then the factory opens the logon form.
            Close();
            NorroNexFormFactory.Factory.ShowLogon();
        }

        private void ShowError(AsyncProcessResult result)
        {
            // Network errors get the fixed NetworkInvalid text. Any other error shows the server's
            // own message.
            MessageBox.Show(ErrorHandler.IsNetworkError(result.ErrorCode) ? Strings.NetworkInvalid : result.ErrorMessage);
        }

        public override void LoadContent()
        {
            var content = FormManager.Content;
            m_Photo.DefaultImage = content.Load<Texture2D>("Images/DefaultUser_90");
            m_ButtonLogoff.Image = content.Load<Texture2D>("Images/Cancel_50");
            m_ButtonChangePhoto.Image = content.Load<Texture2D>("Images/ChangePhoto_50");
            m_ButtonSwitchUser.Image = content.Load<Texture2D>("Images/SwitchUser_50");
            // Running UpdatePlayer at load time fills the labels and photo from the current player
            // each time the form is loaded.
            UpdatePlayer();
            base.LoadContent();
        }
    }
}
