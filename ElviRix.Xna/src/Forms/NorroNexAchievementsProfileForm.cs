/*
 * Shows the details of one achievement: picture, name, description, how to obtain it, points,
 * score, and the time it was earned. The constructor creates the controls with empty texts and
 * places them for the screen mode. Initialize then requests the profile of the Achievement held in
 * Profile, and Profile_GetProfileCompleted fills the labels when the request reports back, or
 * shows its error message. Profile must be assigned before Initialize, or the form stays empty.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;
namespace ElviRix.Forms
{
    public class NorroNexAchievementsProfileForm : NorroNexAnimationForm
    {
        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        private NorroNexPhotoControl m_Photo;
        private NorroNexLabel m_LabelTitle;
        private NorroNexLabel m_LabelDescription;
        private NorroNexLabel m_LabelHowto;
        private NorroNexLabel m_LabelPoint;
        private NorroNexLabel m_LabelScore;
        private NorroNexLabel m_LabelDateTime;
        private NorroNexLabel m_LabelDescriptionTitle;
        private NorroNexLabel m_LabelHowtoTitle;

        /// <summary>
        /// Builds and places every control; nothing is filled in until the profile request
        /// completes.
        /// </summary>
        protected internal NorroNexAchievementsProfileForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "AchievementsProfile";
            // The form takes horizontal drags, vertical drags and flicks.
            this.SupportGesture = GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.Flick;
            m_BackButton = new NorroNexBackButton(this);
            // The back button occupies the 80 × 80 square near the top-left corner.
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);

            m_Pivot = new NorroNexPivot(this);
            m_Pivot.AddPage(AppResources.AchievementProfileFormTitle);
            AddControl(m_Pivot);

            m_Photo = new NorroNexPhotoControl(this);
            m_Photo.BorderSize = Vector2.Zero;
            AddControl(m_Photo);

            // These labels start with empty text, which Profile_GetProfileCompleted sets later;
            // only the two section headings get fixed text here.
            m_LabelTitle = new NorroNexLabel(this);
            m_LabelTitle.Text = "";
            AddControl(m_LabelTitle);
            m_LabelDescriptionTitle = new NorroNexLabel(this);
            m_LabelDescriptionTitle.Text = AppResources.AchievementProfileDescription;
            AddControl(m_LabelDescriptionTitle);
            m_LabelHowtoTitle = new NorroNexLabel(this);
            m_LabelHowtoTitle.Text = AppResources.AchievementProfileHowToObtain;
            AddControl(m_LabelHowtoTitle);
            m_LabelDescription = new NorroNexLabel(this);
            m_LabelDescription.Text = "";
            // Description and how-to text may run to several lines and are drawn at half font
            // size.
            m_LabelDescription.Multiline = true;
            m_LabelDescription.FontScale = 0.5f;
            AddControl(m_LabelDescription);

            m_LabelHowto = new NorroNexLabel(this);
            m_LabelHowto.Text = "";
            m_LabelHowto.Multiline = true;
            m_LabelHowto.FontScale = 0.5f;
            AddControl(m_LabelHowto);
            m_LabelPoint = new NorroNexLabel(this);
            m_LabelPoint.Text = "";
            m_LabelPoint.FontScale = 0.8f;
            AddControl(m_LabelPoint);

            m_LabelScore = new NorroNexLabel(this);
            m_LabelScore.Text = "";
            AddControl(m_LabelScore);
            m_LabelDateTime = new NorroNexLabel(this);
            m_LabelDateTime.Text = "";
            m_LabelDateTime.FontScale = 0.8f;
            AddControl(m_LabelDateTime);
            // Two fixed layouts. Landscape mode is laid out across an 800 px width, the other mode
            // stacks fields in a 480 px column.
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                // In Landscape mode the description and how-to sections stand side by side at x 25
                // and 415, and the points label sits at the right of the title row.
                m_Pivot.Rectangle = new Rectangle(0, 35, 800, 70);
                m_Pivot.LeftSpace = 100.0f;
                m_Photo.Rectangle = new Rectangle(25, 130, 100, 100);
                m_LabelTitle.Rectangle = new Rectangle(145, 130, 320, 50);
                m_LabelDescriptionTitle.Rectangle = new Rectangle(25, 245, 320, 50);
                m_LabelHowtoTitle.Rectangle = new Rectangle(415, 245, 320, 50);
                m_LabelDescription.Rectangle = new Rectangle(25, 305, 320, 150);
                m_LabelHowto.Rectangle = new Rectangle(415, 305, 320, 100);
                m_LabelPoint.Rectangle = new Rectangle(570, 145, 320, 50);
                m_LabelScore.Rectangle = new Rectangle(145, 180, 320, 50);
                m_LabelDateTime.Rectangle = new Rectangle(450, 190, 320, 50);
            }
            else
            {
                // Here the labels line up in one column from x 135, beside the photo, with
                // description, how-to, score and time stacked down to y 670.
                m_Pivot.Rectangle = new Rectangle(0, 70, 480, 70);
                m_Pivot.LeftSpace = 15.0f;
                m_Photo.Rectangle = new Rectangle(25, 165, 100, 100);
                m_LabelTitle.Rectangle = new Rectangle(135, 165, 320, 50);
                m_LabelDescriptionTitle.Rectangle = new Rectangle(135, 270, 320, 50);
                m_LabelHowtoTitle.Rectangle = new Rectangle(135, 460, 320, 50);
                m_LabelDescription.Rectangle = new Rectangle(135, 320, 320, 150);
                m_LabelHowto.Rectangle = new Rectangle(135, 510, 320, 100);
                m_LabelPoint.Rectangle = new Rectangle(215, 225, 320, 50);

                m_LabelScore.Rectangle = new Rectangle(135, 600, 320, 50);
                m_LabelDateTime.Rectangle = new Rectangle(135, 670, 320, 50);
            }
        }

        /// <summary>
        /// Read only by InitAchievement, so it must be set before Initialize.
        /// </summary>
        public Achievement Profile
        {
            get;
            set;
        }

        private void InitAchievement()
        {
            // With no Profile no request starts, and the labels stay empty.
            if (Profile != null)
            {
                Profile.GetProfileCompleted += new AsyncEventHandler(Profile_GetProfileCompleted);
                // An anonymous player requests the profile without player details; otherwise the
                // current player is passed as a Player.
                if (FormManager.CurrentSession.CurrentPlayer.IsAnonymous)
                {
                    Profile.GetProfile();
                }
                else
                {
                    Profile.GetProfile((Player)FormManager.CurrentSession.CurrentPlayer);
                }
            }
        }

        void Profile_GetProfileCompleted(object sender, AsyncEventArgs e)
        {
            if (e.Result.ReturnValue)
            {
                // The achievement is taken from the sender, not from Profile; a sender of any
                // other type leaves the form unchanged.
                Achievement item = sender as Achievement;
                if (item != null)
                {

                    m_Photo.Photo = item.Image;
                    m_LabelTitle.Text = item.Name;
                    m_LabelDescription.Text = item.Description;
                    m_LabelHowto.Text = item.HowTo;
                    // Points are shown as a number beside the coin image that LoadContent gives
                    // this label.
                    m_LabelPoint.Text = item.Point.ToString();
                    if (item.HowTo != null)
                    {
                        m_LabelHowto.Text = item.HowTo;
                    }
                    // The score label is shown only when the achievement carries a score, after
                    // the resource text prefix.
                    if (item.Score != null)
                    {
                        m_LabelScore.Text = AppResources.AchievementProfileScore + item.Score;
                        m_LabelScore.Visible = true;
                    }
                    else
                    {
                        m_LabelScore.Visible = false;
                    }
                    // The earned time is shown only for an earned achievement; otherwise the label
                    // is hidden.
                    if (item.IsEarned)
                    {
                        m_LabelDateTime.Text = item.Time.ToString();
                        m_LabelDateTime.Visible = true;
                    }
                    else
                    {
                        m_LabelDateTime.Visible = false;
                    }
                }
            }
            else
            {
                MessageBox.Show(e.Result.ErrorMessage);
            }
        }

        public override void Initialize()
        {
            // The request starts before the base initialization runs.
            InitAchievement();

            base.Initialize();
        }

        public override void LoadContent()
        {
            // The coin image is loaded through the form manager's content manager and attached to
            // the points label.
            m_LabelPoint.Image = FormManager.Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Images/Coin_30");

            base.LoadContent();
        }


    }
}
