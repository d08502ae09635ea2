/*
 * Builds a screen for one game's profile: a photo, title, description, link, download and online
 * counts, and a Marketplace button. The constructor creates the controls and lays them out from
 * one of two fixed coordinate sets chosen by ScreenMode. Initialize calls InitGameProfile, which
 * either takes Game.Profile at once or subscribes to GameGetProfileCompleted and requests it. Both
 * paths only store the profile and raise bRefreshProfile; Update copies the profile into the
 * labels on its next pass. Game must therefore be set before Initialize, or the screen stays
 * empty.
 */
using System;
using ElviRix.Controls;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Features;
using Microsoft.Xna.Framework;

namespace ElviRix.Forms
{
    public class NorroNexGameProfileForm : NorroNexAnimationForm
    {
        private GameProfile Profile = null;

        /// <summary>
        /// Layout is fixed per screen mode: Landscape uses an 800-wide pivot, any other
        /// mode a 480-wide one, so every rectangle below depends on that branch.
        /// </summary>
        protected internal NorroNexGameProfileForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "GameProfile";
            SupportGesture = GestureType.Flick | GestureType.VerticalDrag | GestureType.HorizontalDrag;

            // Back
            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);

            // Pivot
            m_Pivot = new Controls.NorroNexPivot(this);
            // The wider left space in Landscape mode leaves room for the back button at x
            // 15..95.
            m_Pivot.LeftSpace = (this.FormManager.ScreenMode == ScreenMode.Landscape) ? 100 : 15;
            AddControl(m_Pivot);

            // Photo
            m_Photo = new NorroNexPhotoControl(this);
            m_Photo.BorderSize = Vector2.Zero;
            AddControl(m_Photo);

            // Marketplace
            m_ButtonMarketplace = new Controls.NorroNexButton(this);
            m_ButtonMarketplace.Text = ElviRix.Font.AppResources.GameProfileMarketplace;
            m_ButtonMarketplace.FontScale = 0.8f;
            m_ButtonMarketplace.Click += new EventHandler(m_ButtonMarketplace_Click);
            AddControl(m_ButtonMarketplace);

            // Download
            int LabelDownload_Left = 420;
            int labelOnlineUsers_XOffset = 170;
            m_LabelDownload = new Controls.NorroNexLabel(this);
            // Both counts start at "0" and are replaced when the profile is refreshed.
            m_LabelDownload.Text = "0";
            m_LabelDownload.FontScale = 0.8f;
            AddControl(m_LabelDownload);

            // Playing
            m_LabelOnline = new Controls.NorroNexLabel(this);
            m_LabelOnline.Text = "0";
            m_LabelOnline.FontScale = 0.8f;
            AddControl(m_LabelOnline);

            // Elvirix Feature
            m_LabelFeature = new Controls.NorroNexLabel(this);
            m_LabelFeature.Text = ElviRix.Font.AppResources.GameProfileElviRixFeature;
            // The feature label is created hidden.
            m_LabelFeature.Visible = false;
            AddControl(m_LabelFeature);

            // Title
            m_LabelTitle = new Controls.NorroNexLabel(this);
            // Title, description and URL stay empty until RefreshProfile fills them.
            m_LabelTitle.Text = "";
            AddControl(m_LabelTitle);

            // Description
            m_LabelDescription = new Controls.NorroNexLabel(this);
            m_LabelDescription.Text = "";
            m_LabelDescription.FontScale = 0.5f;
            m_LabelDescription.Multiline = true;
            AddControl(m_LabelDescription);

            // Url
            m_LabelUrl = new Controls.NorroNexLabel(this);
            m_LabelUrl.Text = "";
            m_LabelUrl.Underline = true;
            m_LabelUrl.FontScale = 0.5f;
            m_LabelUrl.FrontColor = Color.Orange;
            // A click opens the label's own text as a web address, so the label text is the link.
            m_LabelUrl.Click += new EventHandler(m_LabelUrl_Click);
            AddControl(m_LabelUrl);

            if (this.FormManager.ScreenMode == ScreenMode.Landscape)
            {
                // Landscape rows: photo and text at y 125, button and counters at y 245, feature
                // label at y 310, and the photo slots at y 375.
                m_Pivot.Rectangle = new Rectangle(0, 35, 800, 70);
                m_Photo.Rectangle = new Rectangle(20, 125, 100, 100);
                
                m_ButtonMarketplace.Rectangle = new Rectangle(145, 245, 220, 40);
                m_LabelDownload.Rectangle = new Rectangle(LabelDownload_Left, 245, 100, 40);
                m_LabelOnline.Rectangle = new Rectangle(LabelDownload_Left + labelOnlineUsers_XOffset, 245, 100, 40);
                
                m_LabelFeature.Rectangle = new Rectangle(55, 310, 370, 50);
                
                m_LabelTitle.Rectangle = new Rectangle(145, 125, 370, 50);
                m_LabelDescription.Rectangle = new Rectangle(145, 175, 550, 50);
                m_LabelUrl.Rectangle = new Rectangle(145, 205, 450, 50);
            }
            else
            {
                // Other modes shift every control down and place the counters in a row under the
                // Marketplace button, at y 390, instead of beside it.
                m_Pivot.Rectangle = new Rectangle(0, 70, 480, 70);
                m_Photo.Rectangle = new Rectangle(20, 160, 100, 100);
                
                m_ButtonMarketplace.Rectangle = new Rectangle(90, 320, 220, 40);
                m_LabelDownload.Rectangle = new Rectangle(90, 390, 100, 40);
                m_LabelOnline.Rectangle = new Rectangle(90 + labelOnlineUsers_XOffset, 390, 100, 40);
                
                m_LabelFeature.Rectangle = new Rectangle(20, 470, 370, 50);
                
                m_LabelTitle.Rectangle = new Rectangle(145, 160, 370, 50);
                m_LabelDescription.Rectangle = new Rectangle(145, 210, 240, 60);
                m_LabelUrl.Rectangle = new Rectangle(145, 265, 450, 50);
            }

            // Four hidden photo slots, 90 pixels apart; slot 3 starts at x 325 (55 + 3 * 90) in
            // Landscape mode and at x 365 otherwise.
            for (int i=0; i<4; i++)
            {
                NorroNexPhotoControl photo = new NorroNexPhotoControl(this);
                photo.BorderSize = Vector2.Zero;
                photo.Rectangle = (this.FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(55 + i * 90, 375, 60, 60) : new Rectangle(95 + i * 90, 535, 60, 60);
                photo.Visible = false;
                m_PhotoList[i] = photo;
                AddControl(photo);
            }
        }

        /// <summary>
        /// Does nothing for empty or whitespace text. If the Uri constructor rejects the string,
        /// for example one without a scheme, it throws inside the try and the exception is dropped,
        /// so the click has no visible effect.
        /// </summary>
        void m_LabelUrl_Click(object sender, EventArgs e)
        {
            if (m_LabelUrl.Text != null && m_LabelUrl.Text.Trim() != "")
            {
                try
                {
                    Microsoft.Phone.Tasks.WebBrowserTask task = new Microsoft.Phone.Tasks.WebBrowserTask();
                    task.Uri = new Uri(m_LabelUrl.Text);
                    task.Show();
                }
                catch (Exception) { }
            }
        }

        void m_ButtonMarketplace_Click(object sender, EventArgs e)
        {
            // Needs a loaded profile with a non-blank MarketplaceId, so the button does nothing
            // until the profile arrives. Any exception from building or showing the task is
            // swallowed.
            if (Profile != null && Profile.MarketplaceId != null && Profile.MarketplaceId.Trim() != "")
            {
                try
                {
                    Microsoft.Phone.Tasks.MarketplaceDetailTask task = new Microsoft.Phone.Tasks.MarketplaceDetailTask();
                    task.ContentType = Microsoft.Phone.Tasks.MarketplaceContentType.Applications;
                    task.ContentIdentifier = Profile.MarketplaceId;
                    task.Show();
                }
                catch (Exception) { }
            }
        }

        #region Game

        /// <summary>
        /// Must be assigned before Initialize; InitGameProfile returns without doing anything while
        /// it is null.
        /// </summary>
        public MyGame Game
        {
            get;
            set;
        }

        #endregion

        #region GameProfile

        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        private NorroNexPhotoControl m_Photo;
        private NorroNexButton m_ButtonMarketplace;
        private NorroNexLabel m_LabelDownload;
        private NorroNexLabel m_LabelOnline;
        private NorroNexLabel m_LabelFeature;
        private NorroNexLabel m_LabelTitle;
        private NorroNexLabel m_LabelDescription;
        private NorroNexLabel m_LabelUrl;
        /// <summary>
        /// Holds the four photo slots that the constructor loop creates; the array size matches
        /// that loop's bound.
        /// </summary>
        private NorroNexPhotoControl[] m_PhotoList = new NorroNexPhotoControl[4];

        /// <summary>
        /// When Game already holds a profile, Profile is set and a refresh is flagged at once.
        /// Otherwise Profile stays unset until Game_GameGetProfileCompleted runs.
        /// </summary>
        private void InitGameProfile()
        {
            if (Game == null)
            {
                return;
            }
            if (Game.Profile == null)
            {
                // The handler is added on each call made while Profile is still null and removes
                // itself when the profile arrives.
                Game.GameGetProfileCompleted += new AsyncEventHandler(Game_GameGetProfileCompleted);
                Game.GetProfile();
            }
            else
            {
                Profile = Game.Profile;
                bRefreshProfile = true;
            }

            // The page is added only when the pivot is empty, so a second Initialize does not add
            // a second title page.
            if (m_Pivot.Items.Count <= 0)
            {
                string pageTitle = ElviRix.Font.AppResources.GameProfileFormTitle;
                if (Game.Name != null && Game.Name.Trim() != "")
                {
                    // A non-blank game name switches to the formatted title, with the name trimmed
                    // first.
                    pageTitle = string.Format(ElviRix.Font.AppResources.GameProfileFormTitle2, Game.Name.Trim());
                }
                m_Pivot.AddPage(pageTitle);
            }
        }

        void Game_GameGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            // Unsubscribing before checking the result removes the handler after a failure as well
            // as after a success. A new delegate for the same method and target compares equal, so
            // this removes the one added in InitGameProfile.
            Game.GameGetProfileCompleted -= new AsyncEventHandler(Game_GameGetProfileCompleted);
            // A failed request leaves Profile and the screen unchanged.
            if (!e.Result.ReturnValue)
            {
                return;
            }

            // Reads the profile from the event sender, not from the Game property.
            MyGame game = sender as MyGame;
            if (game != null && game.Profile != null)
            {
                Profile = game.Profile;
                bRefreshProfile = true;
            }
        }

        /// <summary>
        /// Set when a new profile is stored, by InitGameProfile or by the completion handler.
        /// Update clears it after filling the labels, so each stored profile is copied once.
        /// </summary>
        private bool bRefreshProfile = false;
        private void RefreshProfile()
        {
            if (Profile.Image != null)
            {
                m_Photo.Photo = Profile.Image;
            }

            if (Profile != null)
            {
                m_LabelTitle.Text = Profile.Name;
                // A null description or URL becomes an empty string. This keeps label text
                // non-null, and m_LabelUrl_Click then ignores a missing link.
                m_LabelDescription.Text = (Profile.Description == null) ? "" : Profile.Description;
                m_LabelUrl.Text = (Profile.URL == null) ? "" : Profile.URL;

                m_LabelDownload.Text = Profile.DownloadNumber.ToString();
                m_LabelOnline.Text = Profile.OnlineDeviceNumber.ToString();
            }
        }

        #endregion

        #region IForm

        public override void Initialize()
        {
            // The profile request and the pivot page come before base.Initialize.
            InitGameProfile();
            base.Initialize();
        }

        public override void LoadContent()
        {
            Microsoft.Xna.Framework.Content.ContentManager Content = FormManager.Content;

            // The Marketplace button reuses the Playing_40 texture that the online counter also
            // uses.
            m_ButtonMarketplace.Image = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Images/Playing_40");
            m_LabelDownload.Image = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Images/Download_40");
            m_LabelOnline.Image = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Images/Playing_40");
            
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Labels are written here on the update pass, not inside the completion handler.
            if (bRefreshProfile)
            {
                RefreshProfile();
                bRefreshProfile = false;
            }
            base.Update(gameTime);
        }

        public override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        #endregion
    }
}
