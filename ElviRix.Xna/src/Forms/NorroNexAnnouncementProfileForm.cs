/*
 * Shows one announcement item under a one-page pivot header: a level icon, the item's title, its
 * publisher and its description, plus a back button. The caller assigns Profile after
 * construction. Initialize copies the item's text into the labels only when the form manager's
 * session exists and is valid, and LoadContent picks the icon from Profile.Level. The constructor
 * only builds and positions the controls for the current screen mode and enables flick and drag
 * gestures.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;
using Microsoft.Phone.Tasks;

namespace ElviRix.Forms
{
    public class NorroNexAnnouncementProfileForm : NorroNexAnimationForm
    {
        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        private NorroNexPhotoControl m_Photo;
        private NorroNexLabel m_LabelTitle;
        private NorroNexLabel m_LabelDescription;
        private NorroNexLabel m_LabelDescriptionTitle;
        private NorroNexLabel m_LabelPublisher;

        /// <summary>
        /// Only code in this assembly or in derived forms can create this form.
        /// </summary>
        protected internal NorroNexAnnouncementProfileForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "Announcement";
            // The three gesture types are OR-ed into one mask.
            SupportGesture = GestureType.Flick | GestureType.HorizontalDrag | GestureType.VerticalDrag;

            CreateControls();
        }

        private void CreateControls()
        {
            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);

            m_Pivot = new NorroNexPivot(this);
            m_Pivot.LeftSpace = FormManager.ScreenMode == ScreenMode.Landscape ? 100 : 15;
            // The page heading and the description caption come from AppResources rather than from
            // literal strings.
            m_Pivot.AddPage(AppResources.AnnouncementProfileFormTitle);
            AddControl(m_Pivot);

            m_Photo = new NorroNexPhotoControl(this);
            m_Photo.BorderSize = Vector2.Zero;
            AddControl(m_Photo);

            m_LabelTitle = new NorroNexLabel(this);
            // The title, description and publisher start empty; InitProfile fills them.
            m_LabelTitle.Text = "";
            // The title and description wrap across lines; the publisher and the caption stay on
            // one line.
            m_LabelTitle.Multiline = true;
            AddControl(m_LabelTitle);

            m_LabelDescriptionTitle = new NorroNexLabel(this);
            m_LabelDescriptionTitle.Text = AppResources.AnnouncementProfileDescription;
            AddControl(m_LabelDescriptionTitle);

            m_LabelDescription = new NorroNexLabel(this);
            m_LabelDescription.Text = "";
            m_LabelDescription.Multiline = true;
            m_LabelDescription.FontScale = .5f;
            AddControl(m_LabelDescription);

            m_LabelPublisher = new NorroNexLabel(this);
            m_LabelPublisher.Text = "";
            m_LabelPublisher.FontScale = .8f;
            AddControl(m_LabelPublisher);

            // In both layouts the publisher line sits between the title and the description
            // caption: at y 190 in landscape and at y 280 in portrait.
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_Pivot.Rectangle = new Rectangle(0, 35, 800, 70);
                m_Pivot.LeftSpace = 100;

                m_Photo.Rectangle = new Rectangle(25, 130, 100, 100);
                m_LabelTitle.Rectangle = new Rectangle(145, 130, 655, 100);
                m_LabelDescriptionTitle.Rectangle = new Rectangle(145, 245, 320, 50);
                m_LabelDescription.Rectangle = new Rectangle(145, 305, 600, 150);
                m_LabelPublisher.Rectangle = new Rectangle(145, 190, 320, 50);
            }
            else
            {
                m_Pivot.Rectangle = new Rectangle(0, 70, 480, 70);
                m_Pivot.LeftSpace = 15;

                m_Photo.Rectangle = new Rectangle(25, 165, 100, 100);
                m_LabelTitle.Rectangle = new Rectangle(135, 165, 320, 150);
                m_LabelDescriptionTitle.Rectangle = new Rectangle(135, 330, 320, 50);
                m_LabelDescription.Rectangle = new Rectangle(135, 380, 320, 150);
                m_LabelPublisher.Rectangle = new Rectangle(135, 280, 320, 50);
            }
        }

        /// <summary>
        /// The announcement to display. Initialize and LoadContent read it, so it must be set
        /// before they run; if it is null, the labels stay empty and no icon is loaded.
        /// </summary>
        public ElviRix.Features.AnnouncementItem Profile { get; set; }

        public override void Initialize()
        {
            InitProfile();
            base.Initialize();
        }

        /// <summary>
        /// All three conditions must hold. If the session is missing or invalid, the labels stay
        /// empty even when Profile is set.
        /// </summary>
        private void InitProfile()
        {
            if (FormManager.CurrentSession != null && FormManager.CurrentSession.IsValid && Profile != null)
            {
                m_LabelTitle.Text = Profile.Title;
                m_LabelPublisher.Text = Profile.PublisherName;
                m_LabelDescription.Text = Profile.Text;
            }
        }

        /// <summary>
        /// Levels 1 to 3 each choose their own icon; for example, Level 2 loads "Images/Level2_50".
        /// Any other level leaves DefaultImage unset.
        /// </summary>
        public override void LoadContent()
        {
            if (Profile != null)
            {
                switch (Profile.Level)
                {
                    case 1:
                        m_Photo.DefaultImage = FormManager.Content.Load<Texture2D>(@"Images/Level1_50");
                        break;

                    case 2:
                        m_Photo.DefaultImage = FormManager.Content.Load<Texture2D>(@"Images/Level2_50");
                        break;

                    case 3:
                        m_Photo.DefaultImage = FormManager.Content.Load<Texture2D>(@"Images/Level3_50");
                        break;
                }
            }

            // The base content is loaded after the icon has been chosen.
            base.LoadContent();
        }
    }
}
