/*
 * Shows a player's achievements in a list filtered by a three-page pivot. When content loads,
 * LoadAchievements asks a GameAchievement profile (the session's own if none was set) to fetch its
 * data, and shows a progress bar until the completion handler runs. That handler and every pivot
 * focus change rebuild the list through ChangeAchievements, which filters the items for the chosen
 * page and then sorts earned ones first. Tapping a row opens NorroNexAchievementsProfileForm for
 * the selected achievement.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;


namespace ElviRix.Forms
{
    using Controls;
    using Features;
    using Font;

    /// <summary>
    /// 展示成就的窗体。
    /// </summary>
    public class NorroNexAchievementsForm : NorroNexAnimationForm
    {
        #region Declare

        /// <summary>
        /// Rows are Achievement items, and ChangeAchievements rebuilds them from scratch rather
        /// than appending.
        /// </summary>
        private NorroNexListView<Achievement> m_ListView;
        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        private NorroNexProgressBar m_ProgressBar;

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="manager"></param>
        protected internal NorroNexAchievementsForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "Achievements";
            //设置支持的手势
            SupportGesture = GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.Flick;

            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);


            m_ListView = new NorroNexListView<Achievement>(this);
            // The list sits directly under the 70-pixel pivot: at y 35 + 70 = 105 in landscape,
            // and at y 70 + 70 = 140 in portrait.
            m_ListView.Rectangle = (FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(0, 105, 800, 370) : new Rectangle(0, 140, 480, 660);
            m_ListView.Click += new EventHandler(m_ListView_Click);
            m_ListView.DrawAdapter = new AchievementsListViewDrawAdapter(m_ListView);
            // Loading stays shown until the fetch completes, when the completion handler replaces
            // it with NoItems.
            m_ListView.Text = AppResources.Loading;
            AddControl(m_ListView);

            //初始化Pivot
            m_Pivot = new NorroNexPivot(this);
            m_Pivot.Rectangle = (FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(0, 35, 800, 70) : new Rectangle(0, 70, 480, 70);
            m_Pivot.LeftSpace = (FormManager.ScreenMode == ScreenMode.Landscape) ? 100 : 15;
            // The page order fixes the indices used in ChangeAchievements: 0 is all visible
            // achievements, 1 is obtained and 2 is not obtained.
            m_Pivot.AddPage(AppResources.AchievementsAchievements);
            m_Pivot.AddPage(AppResources.AchievementsObtained);
            m_Pivot.AddPage(AppResources.AchievementsNotObtained);
            m_Pivot.FoucsItemChanged += new EventHandler(m_Pivot_FoucsItemChanged);
            AddControl(m_Pivot);

            m_ProgressBar = new NorroNexProgressBar(this);
            m_ProgressBar.Rectangle = (FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(160, 170, 50, 50) : new Rectangle(0, 220, 50, 50);
            m_ProgressBar.Visible = false;
            AddControl(m_ProgressBar);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set this before the form loads to show a given profile. If it is still null at load, the
        /// current session's achievements are stored here and used.
        /// </summary>
        public GameAchievement Profile
        {
            get;
            set;
        }

        #endregion

        #region Methods
        private void m_ListView_Click(object sender, EventArgs e)
        {
            //如果点击了列表当不是透明元素的话
            if (m_ListView.SelectIndex >= 0)
            {
                NorroNexAchievementsProfileForm _Form = new NorroNexAchievementsProfileForm(FormManager);
                _Form.Profile = m_ListView.SelectItem;
                _Form.Show();
            }
        }

        private void LoadAchievements()
        {
            if (Profile == null)
            {
                Profile = FormManager.CurrentSession.Achievements;
            }
            m_ProgressBar.Visible = true;
            // The handler is attached before GetAchievements is called, so a completion raised
            // during that call is still caught.
            Profile.GetAchievementsCompleted += new AsyncEventHandler(CurrentSession_ProcessCompleted);
            Profile.GetAchievements();
        }

        #endregion

        #region Pivot Event Methods
        void m_Pivot_FoucsItemChanged(object sender, EventArgs e)
        {
            // Resets the form's animation, then rebuilds the list from Profile using the newly
            // focused pivot index as the filter page.
            ResetAnimation();
            ChangeAchievements(Profile, m_Pivot.FoucsIndex);
            m_ListView.ScrollToTop();
        }

        #endregion

        #region Session Event Methods
        void CurrentSession_ProcessCompleted(object sender, AsyncEventArgs e)
        {
            // NoItems replaces the Loading text whatever the result, and ChangeAchievements sets
            // it again.
            m_ProgressBar.Visible = false;
            m_ListView.Text = AppResources.NoItems;
            if (e.Result.ReturnValue)
            {
                GameAchievement _Achievement = sender as GameAchievement;
                if (_Achievement != null)
                {
                    // The list is filled with page 0's filter, whichever pivot page has focus at
                    // that moment.
                    ChangeAchievements(_Achievement, 0);
                }
            }
        }

        /// <summary>
        /// Pages takes the pivot index 0 to 2, and any other value clears the list and adds
        /// nothing. If achievement or its list is null or empty, the existing items stay in place.
        /// </summary>
        private void ChangeAchievements(GameAchievement achievement, int Pages)
        {
            m_ListView.Text = AppResources.NoItems;
            if ((achievement != null) && (achievement.Achievements != null) && (achievement.Achievements.Count > 0))
            {
                m_ListView.Items.Clear();
                m_ListView.ScrollToTop();
                foreach (Achievement item in achievement.Achievements)
                {
                    switch (Pages)
                    {
                        //Pivot选中成就
                        case 0:
                            //非秘密成就或者已经获得的秘密成就
                            if ((!item.IsSecret) || (item.IsEarned))
                            {
                                m_ListView.AddItem(item);
                            }
                            break;
                        //Pivot选中已完成的
                        case 1:
                            if (item.IsEarned) { m_ListView.AddItem(item); }
                            break;
                        //Pivot选中未完成的
                        case 2:
                            if (!(item.IsSecret || item.IsEarned)) { m_ListView.AddItem(item); }
                            break;
                    }

                }
                // Sorting after filtering puts earned items first. On pages 1 and 2 every item
                // shares the same IsEarned value, so the comparer returns 0 throughout.
                m_ListView.Items.Sort(CompareAchievementEarned);
            }
        }

        #region Compare
        /// <summary>
        /// Orders nulls before everything else, then earned before unearned. For example, x earned
        /// and y not gives -1, so x comes first; two items with the same status compare as 0.
        /// </summary>
        private static int CompareAchievementEarned(Achievement x, Achievement y)
        {
            if (x == null)
            {
                if (y == null) { return 0; } else { return -1; }
            }
            else if (y == null) { return 1; }
            else
            {
                if (x.IsEarned)
                {
                    if (y.IsEarned) { return 0; } else { return -1; }
                }
                else { if (y.IsEarned) { return 1; } else { return 0; } }
            }
        }

        #endregion
        #endregion

        #region Override Methods
        public override void Initialize()
        {
            base.Initialize();
        }
        public override void LoadContent()
        {
            // Starts a fetch each time content loads, before the base class loads its own content.
            LoadAchievements();
            base.LoadContent();
        }
        public override void UnloadContent()
        {
            base.UnloadContent();
        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }

        #endregion
    }
}
