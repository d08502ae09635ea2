/*
 * Shows a player's recent achievements and a list of their per-game achievements. The constructor
 * builds every control through CreateControls, placing each one according to the screen mode.
 * LoadContent then calls InitMyAchievements, which adds the pivot title and then either fills the
 * controls straight away or shows the progress bar and asks MyPlayer to fetch. When the fetch
 * completes, the handler detaches itself and calls UpdateUI. Clicking a list entry opens a
 * NorroNexAchievementsForm for that game's achievements.
 */
using System;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;

namespace ElviRix.Forms
{
    public class NorroNexMyAchievementsForm : NorroNexAnimationForm
    {

        /// <summary>
        /// Number of recent-achievement slots; the photo, label and coin arrays are parallel, so
        /// index i of each belongs to the same slot.
        /// </summary>
        private const int ElementsNumber = 4;
        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        private NorroNexLabel m_LabelRecent;
        private NorroNexPhotoControl[] m_PhotoList = new NorroNexPhotoControl[ElementsNumber];
        private NorroNexLabel[] m_LabelList = new NorroNexLabel[ElementsNumber];
        private NorroNexPhotoControl[] m_CoinList = new NorroNexPhotoControl[ElementsNumber];
        private NorroNexLabel m_LabelGames;
        private NorroNexLabel m_TipsLabel;
        private NorroNexProgressBar m_ProgressBar;
        private NorroNexListView<GameAchievement> m_ListView;

        protected internal NorroNexMyAchievementsForm(NorroNexFormManager manager) : base(manager)
        {
            m_Title = "MyAchievements";
            // Gesture types this form asks to receive; this class handles none of them itself.
            SupportGesture = GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.Flick;
            // Layout is fixed here from the screen mode at construction time, so rectangles do not
            // follow later orientation changes.
            CreateControls();
        }

        /// <summary>
        /// Must be assigned before LoadContent, because InitMyAchievements reads it there; if it is
        /// null the form keeps only its static controls.
        /// </summary>
        public Player MyPlayer { get; set; }

        private void CreateControls()
        {
            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);


            m_Pivot = new NorroNexPivot(this);
            // Landscape leaves 100 pixels on the left for the pivot; portrait leaves 15.
            m_Pivot.LeftSpace = (FormManager.ScreenMode == ScreenMode.Landscape) ? 100 : 15;
            AddControl(m_Pivot);


            m_ListView = new NorroNexListView<GameAchievement>(this);
            // Placeholder text shown until UpdateUI clears it.
            m_ListView.Text = Font.AppResources.Loading;
            m_ListView.Click += new EventHandler(m_ListView_Click);
            m_ListView.DrawAdapter = new GameAchievementListViewDrawAdapter(m_ListView);
            AddControl(m_ListView);

            m_LabelRecent = new NorroNexLabel(this);
            m_LabelRecent.Text = Font.AppResources.MyAchievementsRecent;
            AddControl(m_LabelRecent);

            m_LabelGames = new NorroNexLabel(this);
            m_LabelGames.Text = Font.AppResources.MyAchievementsAllGames;
            AddControl(m_LabelGames);

            m_TipsLabel = new NorroNexLabel(this);
            // Stays empty unless UpdateUI finds no recent achievements.
            m_TipsLabel.Text = "";
            m_TipsLabel.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(180, 110, 420, 140) : new Rectangle(60, 160, 360, 140);
            m_TipsLabel.Multiline = true;
            AddControl(m_TipsLabel);

            m_ProgressBar = new NorroNexProgressBar(this);
            m_ProgressBar.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(160, 170, 50, 50) : new Rectangle(0, 220, 50, 50);
            // Shown only while a fetch is pending.
            m_ProgressBar.Visible = false;
            AddControl(m_ProgressBar);
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_Pivot.Rectangle = new Rectangle(0, 35, 800, 70);
                m_ListView.Rectangle = new Rectangle(0, 290, 800, 190);
                m_LabelRecent.Rectangle = new Rectangle(15, 105, 370, 50);
                m_LabelGames.Rectangle = new Rectangle(15, 230, 370, 50);
            }
            else
            {
                m_Pivot.Rectangle = new Rectangle(0, 70, 480, 70);
                m_ListView.Rectangle = new Rectangle(0, 385, 480, 415);
                m_LabelRecent.Rectangle = new Rectangle(15, 155, 370, 50);
                m_LabelGames.Rectangle = new Rectangle(15, 335, 370, 50);
            }


            // Slot photos step 170 pixels in landscape and 90 in portrait; for example, slot 2
            // sits at x 440 in landscape and x 250 in portrait.
            for (int i = 0; i < ElementsNumber; i++)
            {
                NorroNexPhotoControl t = new NorroNexPhotoControl(this);
                t.BorderSize = Vector2.Zero;
                t.Rectangle = (FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(100 + i * 170, 150, 60, 60) : new Rectangle(70 + i * 90, 215, 60, 60);
                // Hidden until UpdateUI fills this slot, so slots beyond the number of recent
                // achievements stay invisible.
                t.Visible = false;
                m_PhotoList[i] = t;
                AddControl(t);
            }

            for (int i = 0; i < ElementsNumber; i++)
            {
                NorroNexPhotoControl t = new NorroNexPhotoControl(this);
                t.BorderSize = Vector2.Zero;
                // Landscape puts the coin right of the slot's point label (slot 0: photo at 100,
                // label at 170, coin at 230); portrait puts it under the photo.
                t.Rectangle = (FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(230 + i * 170, 150, 20, 20) : new Rectangle(110 + i * 90, 275, 20, 20);
                t.Visible = false;
                m_CoinList[i] = t;
                AddControl(t);
            }


            for (int i = 0; i < ElementsNumber; i++)
            {
                NorroNexLabel t = new NorroNexLabel(this);
                // Point labels are not hidden; unused slots simply keep empty text.
                t.Text = "";
                t.TextAlign = HorizontalAlignment.Center;
                t.Rectangle = (FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(170 + i * 170, 160, 60, 40) : new Rectangle(70 + i * 90, 285, 60, 40);
                m_LabelList[i] = t;
                AddControl(t);
            }
        }

        private void m_ListView_Click(object sender, EventArgs e)
        {
            // Clicks that select no item are ignored.
            if (m_ListView.SelectItem != null)
            {
                new NorroNexAchievementsForm(FormManager) { Profile = m_ListView.SelectItem }.Show();
            }
        }


        private void InitMyAchievements()
        {
            if (MyPlayer == null)
            {
                return;
            }
            string s = Font.AppResources.MyAchievementsFormTitle;
            // A blank or whitespace-only player title falls back to the plain form title.
            if (MyPlayer.Title != null && MyPlayer.Title.Trim() != "")
            {
                s = String.Format(Font.AppResources.MyAchievementsFormTitle2, MyPlayer.Title);
            }
            m_Pivot.AddPage(s);
            // An empty recent list is taken to mean nothing is loaded yet; the handler is attached
            // before the request starts, so a completion raised during the call is still caught.
            if (MyPlayer.RencentAchievements.Count <= 0)
            {
                m_ProgressBar.Visible = true;
                MyPlayer.GetMyAchievementsCompleted += new AsyncEventHandler(MyPlayer_GetMyAchievementsCompleted);
                MyPlayer.GetMyAchievements();
            }
            else
            {
                UpdateUI();
            }
        }

        private void MyPlayer_GetMyAchievementsCompleted(object sender, AsyncEventArgs e)
        {
            // Detaches first, because UpdateUI appends items to the list view each time it runs,
            // and a later completion would otherwise add the same games again.
            MyPlayer.GetMyAchievementsCompleted -= MyPlayer_GetMyAchievementsCompleted;
            m_ProgressBar.Visible = false;
            UpdateUI();
        }

        private void UpdateUI()
        {
            if (MyPlayer.RencentAchievements.Count > 0)
            {
                int i = 0;
                foreach (Achievement item in MyPlayer.RencentAchievements)
                {
                    // Only the first four achievements are shown; with six recent ones, slots 0 to
                    // 3 are filled and the last two are skipped.
                    if (i < ElementsNumber)
                    {
                        m_PhotoList[i].Photo = item.Image;
                        m_LabelList[i].Text = item.Point.ToString();
                        m_CoinList[i].Visible = true;
                        m_PhotoList[i].Visible = true;
                        i++;
                    }
                }
                m_TipsLabel.Text = "";
                m_LabelRecent.Visible = true;
            }
            else
            {
                // Shows a tip in place of the recent row when there is nothing to display.
                m_TipsLabel.Text = Strings.MyAhievements;
                m_LabelRecent.Visible = false;
            }
            // Clears the loading placeholder whether or not any games follow.
            m_ListView.Text = "";
            if (MyPlayer.GameAchievement.Count > 0)
            {
                foreach (var t in MyPlayer.GameAchievement)
                {
                    m_ListView.AddItem(t);
                }
                // The all-games heading is shown only when at least one game entry is added.
                m_LabelGames.Visible = true;
            }
            else
            {
                m_LabelGames.Visible = false;
            }
        }



        public override void Initialize()
        {
            base.Initialize();
        }

        public override void LoadContent()
        {
            var content = FormManager.Content;
            // Runs before the coin texture loads; this is fine because the coins only use the
            // texture as their default image, which is assigned just below.
            InitMyAchievements();
            ContentManager c = FormManager.Content;
            var coin = c.Load<Texture2D>("Images/Coin_20");
            foreach (var item in m_CoinList)
            {
                // Every coin slot gets the texture, including hidden ones, so a slot shows the
                // coin as soon as UpdateUI makes it visible.
                item.DefaultImage = coin;
            }
            base.LoadContent();
        }


        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Adds no per-frame logic; the form's state changes only in LoadContent, the fetch
            // completion handler and list clicks.
            base.Update(gameTime);
        }

        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

    }
}
