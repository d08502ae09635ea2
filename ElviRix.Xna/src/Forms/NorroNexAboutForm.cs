/*
 * Builds and runs the About page: a back button, a one-page pivot header, a photo, three labels, a
 * hidden buy button and a clickable logo. The constructor creates the controls and places them for
 * the current ScreenMode. Initialize fills the labels from the session's game profile, fetching
 * that profile asynchronously if it is not loaded yet, and LoadContent supplies the buy-button and
 * logo textures. The buy button appears only in trial mode when the profile has a non-blank
 * marketplace id. Clicks on the logo and the buy button launch phone tasks and ignore any
 * exception they raise.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using ElviRix.Controls;
using ElviRix.Features;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace ElviRix.Forms
{
    public class NorroNexAboutForm : NorroNexAnimationForm
    {
        private NorroNexButton m_BackButton;
        /// <summary>
        /// Header pivot holding a single page titled "About".
        /// </summary>
        private NorroNexPivot m_Piovt;
        private NorroNexPhotoControl m_Photo;
        private NorroNexLabel m_LabelTitle;
        private NorroNexLabel m_LabelVersion;
        private NorroNexLabel m_LabelAuthor;
        private NorroNexButton m_ButtonMarketplace;
        /// <summary>
        /// Logo image in the bottom corner; clicking it opens the browser.
        /// </summary>
        private NorroNexPhotoControl m_PhotoOXL;

        /// <summary>
        /// Creates every control, wires the click handlers and sets the rectangles; textures are
        /// assigned later in LoadContent.
        /// </summary>
        public NorroNexAboutForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "About";

            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            m_BackButton.Click += new EventHandler(m_BackButton_Click);
            AddControl(m_BackButton);

            m_Piovt = new NorroNexPivot(this);
            m_Piovt.AddPage("About");
            // The pivot text starts 100 pixels in on landscape screens so it clears the back
            // button beside it, and 15 pixels in on portrait screens, where the pivot sits below
            // the button.
            m_Piovt.LeftSpace = FormManager.ScreenMode == ScreenMode.Landscape ? 100 : 15;
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_Piovt.Rectangle = new Rectangle(0, 35, 800, 70);
            }
            else
            {
                m_Piovt.Rectangle = new Rectangle(0, 70, 480, 70);
            }
            AddControl(m_Piovt);

            m_Photo = new NorroNexPhotoControl(this);
            m_Photo.BorderSize = Vector2.Zero;
            m_Photo.BorderColor = Color.Orange;
            AddControl(m_Photo);

            m_PhotoOXL = new NorroNexPhotoControl(this);
            m_PhotoOXL.BorderSize = Vector2.Zero;
            m_PhotoOXL.BorderColor = Color.Orange;
            m_PhotoOXL.Click += new EventHandler(m_PhotoOXL_Click);
            AddControl(m_PhotoOXL);

            m_LabelTitle = new NorroNexLabel(this);
            // These texts are placeholders that UpdateProfile replaces once a profile is
            // available.
            m_LabelTitle.Text = "Game Name";
            m_LabelTitle.FontScale = 1.2f;
            AddControl(m_LabelTitle);

            m_LabelVersion = new NorroNexLabel(this);
            m_LabelVersion.Text = "Version: 1.0";
            m_LabelVersion.FontScale = .6f;
            AddControl(m_LabelVersion);

            m_LabelAuthor = new NorroNexLabel(this);
            m_LabelAuthor.Text = "Author: ElviRix";
            m_LabelAuthor.FontScale = .8f;
            AddControl(m_LabelAuthor);

            m_ButtonMarketplace = new NorroNexButton(this);
            m_ButtonMarketplace.Text = "Buy full version";
            // Stays hidden until UpdateProfile finds trial mode and a marketplace id.
            m_ButtonMarketplace.Visible = false;
            m_ButtonMarketplace.Click += new EventHandler(m_ButtonMarketplace_Click);
            AddControl(m_ButtonMarketplace);

            // Rectangles are absolute screen pixels. In landscape the labels stack at y 125, 175
            // and 225 beside the 100x100 photo at x 20; in portrait the same block moves down to
            // start at y 160.
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_Piovt.Rectangle = new Rectangle(0, 35, 800, 70);
                m_Photo.Rectangle = new Rectangle(20, 125, 100, 100);
                m_LabelTitle.Rectangle = new Rectangle(145, 125, 370, 50);
                m_LabelVersion.Rectangle = new Rectangle(145, 175, 370, 50);
                m_LabelAuthor.Rectangle = new Rectangle(145, 225, 370, 50);
                m_ButtonMarketplace.Rectangle = new Rectangle(420, 300, 420, 40);
                m_PhotoOXL.Rectangle = new Rectangle(600, 430, 190, 40);
            }
            else
            {
                m_Piovt.Rectangle = new Rectangle(0, 70, 480, 70);
                m_Photo.Rectangle = new Rectangle(20, 160, 100, 100);
                m_LabelTitle.Rectangle = new Rectangle(145, 160, 370, 50);
                m_LabelVersion.Rectangle = new Rectangle(145, 220, 370, 50);
                m_LabelAuthor.Rectangle = new Rectangle(145, 260, 370, 50);
                m_ButtonMarketplace.Rectangle = new Rectangle(90, 480, 420, 40);
                m_PhotoOXL.Rectangle = new Rectangle(280, 750, 190, 40);
            }
        }

        /// <summary>
        /// Opens the fixed URL in the phone browser. If the launcher throws, the exception is
        /// swallowed and the click has no effect.
        /// </summary>
        void m_PhotoOXL_Click(object sender, EventArgs e)
        {
            try
            {
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri("http://www.elvirix.example");
                webBrowserTask.Show();
            }
            catch (Exception)
            {

            }
        }

        void m_BackButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Fills the labels from the profile, or starts fetching it, before the base initialisation
        /// runs.
        /// </summary>
        public override void Initialize()
        {
            InitGameProfile();
            base.Initialize();
        }

        public override void LoadContent()
        {
            // Assets are loaded through the form manager's shared content manager, using names
            // relative to its root.
            var content = FormManager.Content;

            m_ButtonMarketplace.Image = content.Load<Texture2D>(@"Images/Marketplace_40");
            m_PhotoOXL.DefaultImage = content.Load<Texture2D>(@"Images/Logo_190_40");
            base.LoadContent();
        }

        /// <summary>
        /// With no content identifier set, the task opens the Marketplace page of the running app;
        /// any exception it throws is swallowed.
        /// </summary>
        void m_ButtonMarketplace_Click(object sender, EventArgs e)
        {
            try
            {
                MarketplaceDetailTask task = new MarketplaceDetailTask();
                task.Show();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// If the session has no profile yet, the completion handler is subscribed before
        /// GetProfile is called, so a completion that fires during the call is still caught. If the
        /// profile is already loaded, the labels are updated at once.
        /// </summary>
        void InitGameProfile()
        {
            if (((XGame)FormManager.CurrentSession).Profile == null)
            {
                // The handler removes itself when the profile arrives.
                FormManager.CurrentSession.GameGetProfileCompleted += new AsyncEventHandler(CurrentSession_GameGetProfileCompleted);
                ((XGame)FormManager.CurrentSession).GetProfile();
            }
            else
            {
                UpdateProfile(((XGame)FormManager.CurrentSession).Profile);
            }
        }

        /// <summary>
        /// The handler unsubscribes on every completion, whether or not it succeeded, so later
        /// completions no longer touch this form. The labels are updated only when the call
        /// succeeded and the sender is a session that now holds a profile.
        /// </summary>
        void CurrentSession_GameGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            FormManager.CurrentSession.GameGetProfileCompleted -= new AsyncEventHandler(CurrentSession_GameGetProfileCompleted);
            if (e.Result.ReturnValue)
            {
                GameSession session = sender as GameSession;
                if (session != null && ((XGame)session).Profile != null)
                {
                    UpdateProfile(((XGame)session).Profile);
                }
            }
        }

        /// <summary>
        /// A null profile is ignored, which leaves the placeholder texts in place.
        /// </summary>
        void UpdateProfile(GameProfile gameProfile)
        {
            if (gameProfile != null)
            {
                m_Photo.Photo = gameProfile.Image;
                m_LabelTitle.Text = gameProfile.Name;
                // For example, an ElviRixVersion of "2.1" produces the text "Version: 2.1".
                m_LabelVersion.Text = string.Format("Version: {0}", gameProfile.ElviRixVersion);
                m_LabelAuthor.Text = string.Format("Author: {0}", gameProfile.Developer);

                // The id is trimmed before its length is checked, so an id of "   " keeps the
                // button hidden; any non-blank id in trial mode shows it.
                if (Guide.IsTrialMode && gameProfile.MarketplaceId != null && gameProfile.MarketplaceId.Trim().Length > 0)
                {
                    m_ButtonMarketplace.Visible = true;
                }
                else
                {
                    m_ButtonMarketplace.Visible = false;
                }
            }
        }
    }
}
