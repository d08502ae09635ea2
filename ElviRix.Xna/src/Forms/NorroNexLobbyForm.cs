/*
 * Builds a three-page lobby screen that a pivot control switches between. The first page holds
 * navigation buttons, the second shows the player's profile with recent games, scores and
 * achievements, and the third lists friends. The constructor creates and positions every control
 * for landscape or portrait and registers each one in a per-page list. Page visibility is rebuilt
 * by hiding every listed control and then showing the focused page's list, and a pivot focus
 * change only sets a flag that the next Update acts on. Initialize starts asynchronous requests
 * for a signed-in player, and their completion handlers fill the labels, the friends list and up
 * to four image slots per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Utility;
using ElviRix.Font;
using ElviRix;

namespace ElviRix.Forms
{
    /// <summary>
    /// 大厅表单。
    /// </summary>
    public class NorroNexLobbyForm : NorroNexAnimationForm
    {
        /// <summary>
        /// Number of image slots per row on the personal page. The photo and rank-label arrays are
        /// allocated with four entries, and every loop and completion handler stops at this count,
        /// so changing it means resizing those arrays too.
        /// </summary>
        protected const int ElementsNumber = 4;
        NorroNexButton m_ButtonOnlinePlayer;
        NorroNexButton m_ButtonLeaderboards;
        NorroNexButton m_ButtonAchievements;
        NorroNexButton m_ButtonAnnouncements;
        NorroNexButton m_ButtonOXLGames;
        NorroNexPivot m_Pivot;
        NorroNexButton m_BackButton;
        NorroNexLabel m_LabelVersion;
        Rectangle ButtonOnlinePlayerRect;
        Rectangle ButtonLeaderboardsRect;
        Rectangle ButtonAchievementsRect;
        Rectangle ButtonAnnouncementsRect;
        Rectangle ButtonOXLGamesRect;
        NorroNexButton m_ButtonMyGame;
        NorroNexButton m_ButtonMyScore;
        NorroNexButton m_ButtonMyAchievements;
        NorroNexPhotoControl m_Photo;
        NorroNexButton m_ButtonTitle;
        NorroNexLabel m_LabelDescription;
        NorroNexLabel m_LabelUrl;
        NorroNexLabel m_LabelFollowing;
        NorroNexLabel m_LabelFollowers;
        NorroNexLabel m_LabelListed;
        NorroNexLabel m_LabelFollowingCount;
        NorroNexLabel m_LabelFollowersCount;
        NorroNexLabel m_LabelListedCount;
        NorroNexListView<Player> m_FriendsListView;
        Rectangle FriendsListViewRect;
        NorroNexLabel m_FirendsLabel;
        /// <summary>
        /// Per-page control lists. HideAllControls hides everything in all three lists, and
        /// RefreshControls shows only the focused page's list. Controls in no list, such as the
        /// back button and the pivot, stay visible on every page.
        /// </summary>
        List<NorroNexControl> m_LobbyPageControls = new List<NorroNexControl>();
        List<NorroNexControl> m_MyCenterPageControls = new List<NorroNexControl>();
        List<NorroNexControl> m_FriendsPageControls = new List<NorroNexControl>();
        /// <summary>
        /// Slot arrays for the personal page, filled by index 0 to 3 from the server responses.
        /// m_MyScoresLabelList[i] shows the rank for the image in m_MyScoresPhotoList[i].
        /// </summary>
        NorroNexPhotoControl[] m_MyGamesPhotoList = new NorroNexPhotoControl[4];
        NorroNexPhotoControl[] m_MyAchievementsPhotoList = new NorroNexPhotoControl[4];
        NorroNexPhotoControl[] m_MyScoresPhotoList = new NorroNexPhotoControl[4];
        NorroNexLabel[] m_MyScoresLabelList = new NorroNexLabel[4];

        Texture2D m_DefaultGameImage;
        Texture2D m_DefaultUserImage;
        Texture2D m_UnknownUserImage;
        /// <summary>
        /// Holds whichever image UpdatePlayerPhoto picked last (player photo, default or unknown
        /// user), which is then copied into m_Photo.DefaultImage.
        /// </summary>
        Texture2D m_UserImage;
        Texture2D m_TextureUserBorder;
        /// <summary>
        /// Set by the pivot focus event and cleared in Update after RefreshControls runs, so page
        /// switching happens on the update pass and not inside the event.
        /// </summary>
        bool bRefreshControls;

        internal protected NorroNexLobbyForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "Lobby";
            SupportGesture = GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.Flick;
            // All controls exist before Initialize or LoadContent run. LoadContent assigns icons
            // to the lobby buttons and depends on these instances.
            InitControls();
        }

        /// <summary>
        /// Index of the focused pivot page: 0 lobby, 1 personal centre, 2 friends, matching the
        /// AddPage order. The setter ignores out-of-range values, so with three pages, setting 3 or
        /// -1 leaves the focus unchanged.
        /// </summary>
        public int ActivePage
        {
            get
            {
                return m_Pivot.FoucsIndex;
            }
            set
            {
                if (value >= 0 && value < m_Pivot.Items.Count)
                {
                    m_Pivot.FoucsIndex = value;
                }
            }
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitControls()
        {
            //返回按钮
            m_BackButton = new NorroNexBackButton(this);
            // The back button is in no page list, so HideAllControls never hides it.
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);

            m_Pivot = new NorroNexPivot(this);
            // Landscape uses an 800-wide layout and portrait a 480-wide one. In landscape the
            // pivot row overlaps the back button's height, and the button spans x 15 to 95, so the
            // left space there is 100.
            m_Pivot.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 35, 800, 70) : new Rectangle(0, 70, 480, 70);
            m_Pivot.LeftSpace = FormManager.ScreenMode == ScreenMode.Landscape ? 100 : 15;
            // The order of these three pages fixes the indices that RefreshControls switches on.
            m_Pivot.AddPage(AppResources.LobbyLobby);
            m_Pivot.AddPage(AppResources.LobbyMyCenter);
            m_Pivot.AddPage(AppResources.LobbyFriends);
            // The handler only raises bRefreshControls; the actual show and hide work happens in
            // the next Update.
            m_Pivot.FoucsItemChanged += new EventHandler(m_Pivot_FoucsItemChanged);
            AddControl(m_Pivot);

            #region 布局

            // Landscape puts the lobby buttons in two columns (x 30 and 410) on rows y 150, 250
            // and 350, with the games button alone on the last row.
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                ButtonLeaderboardsRect = new Rectangle(30, 150, 370, 50);
                ButtonAchievementsRect = new Rectangle(410, 150, 370, 50);
                ButtonOnlinePlayerRect = new Rectangle(30, 250, 370, 50);
                ButtonAnnouncementsRect = new Rectangle(410, 250, 370, 50);
                ButtonOXLGamesRect = new Rectangle(30, 350, 370, 50);
            }
            else
            {
                // Portrait stacks the buttons in one column. With startY 180 and stepY 90 they sit
                // at y 180, 270, 360, 450 and 540.
                int startY = 180;
                int stepY = 90;
                ButtonLeaderboardsRect = new Rectangle(55, startY, 370, 50);
                ButtonAchievementsRect = new Rectangle(55, startY + stepY, 370, 50);
                ButtonOnlinePlayerRect = new Rectangle(55, startY + (stepY * 2), 370, 50);
                ButtonAnnouncementsRect = new Rectangle(55, startY + (stepY * 3), 370, 50);
                ButtonOXLGamesRect = new Rectangle(55, startY + (stepY * 4), 370, 50);
            }

            //排行榜
            m_ButtonLeaderboards = new NorroNexButton(this);
            m_ButtonLeaderboards.Text = AppResources.LobbyLeaderboards;
            m_ButtonLeaderboards.Rectangle = ButtonLeaderboardsRect;
            m_ButtonLeaderboards.Click += new EventHandler(m_ButtonLeaderboards_ClickEvent);
            // Each lobby button is both registered in m_LobbyPageControls, so it is toggled with
            // page 0, and added to the form.
            m_LobbyPageControls.Add(m_ButtonLeaderboards);
            AddControl(m_ButtonLeaderboards);

            //成就
            m_ButtonAchievements = new NorroNexButton(this);
            m_ButtonAchievements.Text = AppResources.LobbyAchievements;
            m_ButtonAchievements.Rectangle = ButtonAchievementsRect;
            m_ButtonAchievements.Click += new EventHandler(m_ButtonAchievements_ClickEvent);
            m_LobbyPageControls.Add(m_ButtonAchievements);
            AddControl(m_ButtonAchievements);

            //在线玩家
            m_ButtonOnlinePlayer = new NorroNexButton(this);
            m_ButtonOnlinePlayer.Text = AppResources.LobbyOnlinePlayers;
            m_ButtonOnlinePlayer.Rectangle = ButtonOnlinePlayerRect;
            m_ButtonOnlinePlayer.Click += new EventHandler(m_ButtonOnlinePlayer_ClickEvent);
            m_LobbyPageControls.Add(m_ButtonOnlinePlayer);
            AddControl(m_ButtonOnlinePlayer);

            //最新公告
            m_ButtonAnnouncements = new NorroNexButton(this);
            m_ButtonAnnouncements.Text = AppResources.LobbyAnnouncements;
            m_ButtonAnnouncements.Rectangle = ButtonAnnouncementsRect;
            m_ButtonAnnouncements.Click += new EventHandler(m_ButtonAnnouncements_Click);
            m_LobbyPageControls.Add(m_ButtonAnnouncements);
            AddControl(m_ButtonAnnouncements);

            //Open Live游戏
            m_ButtonOXLGames = new NorroNexButton(this);
            m_ButtonOXLGames.Text = AppResources.LobbyElviRixGames;
            m_ButtonOXLGames.Rectangle = ButtonOXLGamesRect;
            m_ButtonOXLGames.Click += new EventHandler(m_ButtonOXLGames_Click);
            m_LobbyPageControls.Add(m_ButtonOXLGames);
            AddControl(m_ButtonOXLGames);

            //版本
            m_LabelVersion = new NorroNexLabel(this);
            m_LabelVersion.Text = NorroNexVersion.GetVersion();
            // The version label sits at the bottom right in either orientation and is shown only
            // on the lobby page.
            m_LabelVersion.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(700, 440, 120, 40) : new Rectangle(380, 760, 120, 40);

            m_LabelVersion.FontScale = 0.5f;
            m_LobbyPageControls.Add(m_LabelVersion);
            AddControl(m_LabelVersion);

            #endregion

            // baseX and labelWidth place the three count and caption columns at x 60, 190 and 320
            // (60 + 130 * i), each 80 wide. In portrait they also place the slot images at 60 + 90
            // * i.
            int baseX = 60;
            int labelWidth = 80;

            m_Photo = new NorroNexPhotoControl(this);
            // The photo and the title button share one click handler, so tapping either leads to
            // the logon flow or the account form.
            m_Photo.Click += new EventHandler(m_ButtonTitle_Click);
            AddControl(m_Photo);

            m_ButtonTitle = new NorroNexButton(this);
            // Title and description start empty; RefreshControls fills them with a login prompt or
            // with the player's title and motto.
            m_ButtonTitle.Text = "";
            m_ButtonTitle.Click += new EventHandler(m_ButtonTitle_Click);
            AddControl(m_ButtonTitle);

            m_LabelDescription = new NorroNexLabel(this);
            m_LabelDescription.Text = "";
            m_LabelDescription.FontScale = 0.5f;
            m_LabelDescription.Multiline = true;
            AddControl(m_LabelDescription);

            m_LabelUrl = new NorroNexLabel(this);
            m_LabelUrl.Text = "";
            m_LabelUrl.FontScale = 0.5f;
            m_LabelUrl.Underline = true;
            m_LabelUrl.FrontColor = Color.Orange;
            m_LabelUrl.Click += new EventHandler(m_LabelUrl_Click);
            AddControl(m_LabelUrl);

            m_LabelFollowing = new NorroNexLabel(this);
            m_LabelFollowing.Text = AppResources.LobbyFollowing;
            m_LabelFollowing.FontScale = 0.5f;
            m_LabelFollowing.TextAlign = HorizontalAlignment.Center;
            AddControl(m_LabelFollowing);

            m_LabelFollowers = new NorroNexLabel(this);
            m_LabelFollowers.Text = AppResources.LobbyFollowers;
            m_LabelFollowers.FontScale = 0.5f;
            m_LabelFollowers.TextAlign = HorizontalAlignment.Center;
            AddControl(m_LabelFollowers);

            m_LabelListed = new NorroNexLabel(this);
            m_LabelListed.Text = AppResources.LobbyListed;
            m_LabelListed.FontScale = 0.5f;
            m_LabelListed.TextAlign = HorizontalAlignment.Center;
            AddControl(m_LabelListed);

            // Count labels read "0" until UpdateProfile writes the profile's following, followers
            // and listed values.
            m_LabelFollowingCount = new NorroNexLabel(this);
            m_LabelFollowingCount.Text = "0";
            m_LabelFollowingCount.FontScale = 0.8f;
            m_LabelFollowingCount.TextAlign = HorizontalAlignment.Center;
            AddControl(m_LabelFollowingCount);

            m_LabelFollowersCount = new NorroNexLabel(this);
            m_LabelFollowersCount.Text = "0";
            m_LabelFollowersCount.FontScale = 0.8f;
            m_LabelFollowersCount.TextAlign = HorizontalAlignment.Center;
            AddControl(m_LabelFollowersCount);

            m_LabelListedCount = new NorroNexLabel(this);
            m_LabelListedCount.Text = "0";
            m_LabelListedCount.FontScale = 0.8f;
            m_LabelListedCount.TextAlign = HorizontalAlignment.Center;
            AddControl(m_LabelListedCount);

            m_ButtonMyScore = new NorroNexButton(this);
            m_ButtonMyScore.Text = AppResources.LobbyMyScores;
            m_ButtonMyScore.Click += new EventHandler(m_ButtonMyScore_Click);
            AddControl(m_ButtonMyScore);

            m_ButtonMyGame = new NorroNexButton(this);
            m_ButtonMyGame.Text = AppResources.LobbyMyGames;
            m_ButtonMyGame.Click += new EventHandler(m_ButtonMyGame_Click);
            AddControl(m_ButtonMyGame);

            m_ButtonMyAchievements = new NorroNexButton(this);
            m_ButtonMyAchievements.Text = AppResources.LobbyMyAchievements;
            m_ButtonMyAchievements.Click += new EventHandler(m_ButtonMyAchievements_Click);
            AddControl(m_ButtonMyAchievements);

            #region 布局

            // Each count label sits just above its caption: y 255 over 295 in landscape, 290 over
            // 325 in portrait.
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_Photo.Rectangle = new Rectangle(20, 125, 100, 100);
                m_ButtonTitle.Rectangle = new Rectangle(145, 125, 260, 50);
                m_LabelDescription.Rectangle = new Rectangle(145, 175, 240, 60);
                m_LabelUrl.Rectangle = new Rectangle(145, 230, 240, 50);
                m_LabelFollowing.Rectangle = new Rectangle(60, 295, 80, 50);
                m_LabelFollowers.Rectangle = new Rectangle(baseX + 130, 295, labelWidth, 50);
                m_LabelListed.Rectangle = new Rectangle(baseX + 130 * 2, 295, labelWidth, 50);
                m_LabelFollowingCount.Rectangle = new Rectangle(60, 255, 80, 50);
                m_LabelFollowersCount.Rectangle = new Rectangle(baseX + 130, 255, labelWidth, 50);
                m_LabelListedCount.Rectangle = new Rectangle(baseX + 130 * 2, 255, labelWidth, 50);
                m_ButtonMyScore.Rectangle = new Rectangle(415, 125, 370, 50);
                m_ButtonMyGame.Rectangle = new Rectangle(55, 320, 370, 50);
                m_ButtonMyAchievements.Rectangle = new Rectangle(415, 320, 370, 50);
            }
            else
            {
                // Portrait stacks the personal page top to bottom: scores button at 370, score
                // images 425, rank labels 485, achievements button 540, achievement images 600,
                // games button 670, game images 720.
                m_Photo.Rectangle = new Rectangle(20, 160, 100, 100);
                m_ButtonTitle.Rectangle = new Rectangle(145, 160, 370, 50);
                m_LabelDescription.Rectangle = new Rectangle(145, 210, 240, 60);
                m_LabelUrl.Rectangle = new Rectangle(145, 265, 240, 50);
                m_LabelFollowing.Rectangle = new Rectangle(60, 325, 80, 50);
                m_LabelFollowers.Rectangle = new Rectangle(baseX + 130, 325, labelWidth, 50);
                m_LabelListed.Rectangle = new Rectangle(baseX + 130 * 2, 325, labelWidth, 50);
                m_LabelFollowingCount.Rectangle = new Rectangle(60, 290, 80, 50);
                m_LabelFollowersCount.Rectangle = new Rectangle(baseX + 130, 290, labelWidth, 50);
                m_LabelListedCount.Rectangle = new Rectangle(baseX + 130 * 2, 290, labelWidth, 50);
                m_ButtonMyScore.Rectangle = new Rectangle(20, 370, 370, 50);
                m_ButtonMyGame.Rectangle = new Rectangle(20, 670, 370, 50);
                m_ButtonMyAchievements.Rectangle = new Rectangle(20, 540, 370, 50);
            }

            #endregion

            // Only controls in this list are shown for page 1; the slot photos and rank labels
            // created below join it too.
            m_MyCenterPageControls.Add(m_Photo);
            m_MyCenterPageControls.Add(m_ButtonTitle);
            m_MyCenterPageControls.Add(m_LabelDescription);
            m_MyCenterPageControls.Add(m_LabelUrl);
            m_MyCenterPageControls.Add(m_LabelFollowing);
            m_MyCenterPageControls.Add(m_LabelFollowers);
            m_MyCenterPageControls.Add(m_LabelListed);
            m_MyCenterPageControls.Add(m_LabelFollowingCount);
            m_MyCenterPageControls.Add(m_LabelFollowersCount);
            m_MyCenterPageControls.Add(m_LabelListedCount);
            m_MyCenterPageControls.Add(m_ButtonMyScore);
            m_MyCenterPageControls.Add(m_ButtonMyGame);
            m_MyCenterPageControls.Add(m_ButtonMyAchievements);

            // Each slot starts hidden and borderless, and RefreshControls shows it only once a
            // completion handler has given it a Photo. In landscape slot i sits at x 55 + 90 * i,
            // so the game images fall at 55, 145, 235 and 325.
            for (int i = 0; i < ElementsNumber; i++)
            {
                NorroNexPhotoControl photo = new NorroNexPhotoControl(this);
                photo.BorderSize = Vector2.Zero;
                if (FormManager.ScreenMode == ScreenMode.Landscape)
                {
                    photo.Rectangle = new Rectangle(55 + i * 90, 390, 60, 60);
                }
                else
                {
                    photo.Rectangle = new Rectangle(baseX + i * 90, 720, 60, 60);
                }
                photo.Visible = false;
                m_MyGamesPhotoList[i] = photo;
                m_MyCenterPageControls.Add(photo);
                AddControl(photo);
            }
            // Achievement images form a landscape row at y 390 from x 415, beside the games row,
            // and a portrait row at y 600.
            for (int i = 0; i < ElementsNumber; i++)
            {
                NorroNexPhotoControl photo = new NorroNexPhotoControl(this);
                photo.BorderSize = Vector2.Zero;
                if (FormManager.ScreenMode == ScreenMode.Landscape)
                {
                    photo.Rectangle = new Rectangle(415 + i * 90, 390, 60, 60);
                }
                else
                {
                    photo.Rectangle = new Rectangle(baseX + i * 90, 600, 60, 60);
                }
                photo.Visible = false;
                m_MyAchievementsPhotoList[i] = photo;
                m_MyCenterPageControls.Add(photo);
                AddControl(photo);
            }
            // Score images sit at y 195 in landscape, under the scores button at (415, 125), and
            // at y 425 in portrait.
            for (int i = 0; i < ElementsNumber; i++)
            {
                NorroNexPhotoControl photo = new NorroNexPhotoControl(this);
                photo.BorderSize = Vector2.Zero;
                if (FormManager.ScreenMode == ScreenMode.Landscape)
                {
                    photo.Rectangle = new Rectangle(415 + i * 90, 195, 60, 60);
                }
                else
                {
                    photo.Rectangle = new Rectangle(baseX + i * 90, 425, 60, 60);
                }
                photo.Visible = false;
                m_MyScoresPhotoList[i] = photo;
                m_MyCenterPageControls.Add(photo);
                AddControl(photo);
            }
            // Rank labels are not hidden here, unlike the photos. RefreshControls shows them with
            // the rest of page 1 even while their text is still empty.
            for (int i = 0; i < ElementsNumber; i++)
            {
                NorroNexLabel label = new NorroNexLabel(this);
                label.Text = "";
                label.TextAlign = HorizontalAlignment.Center;
                if (FormManager.ScreenMode == ScreenMode.Landscape)
                {
                    label.Rectangle = new Rectangle(415 + i * 90, 255, 60, 60);
                }
                else
                {
                    label.Rectangle = new Rectangle(baseX + i * 90, 485, 60, 60);
                }
                m_MyScoresLabelList[i] = label;
                m_MyCenterPageControls.Add(label);
                AddControl(label);
            }

            // The list fills the whole area below the pivot in each orientation.
            FriendsListViewRect = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 105, 800, 370) : new Rectangle(0, 140, 480, 660);

            m_FriendsListView = new NorroNexListView<Player>(this);
            m_FriendsListView.Rectangle = FriendsListViewRect;
            m_FriendsListView.Click += new EventHandler(m_ListView_Click);
            m_FriendsListView.DrawAdapter = new OnlinePlayerListViewDrawAdapter(m_FriendsListView);
            // The Loading text stays until the friends request completes or InitPlayer finds an
            // anonymous player.
            m_FriendsListView.Text = AppResources.Loading;
            m_FriendsPageControls.Add(m_FriendsListView);
            AddControl(m_FriendsListView);

            m_FirendsLabel = new NorroNexLabel(this);
            m_FirendsLabel.Text = "";
            m_FirendsLabel.Multiline = true;
            // The message label overlays the top of the list; it holds the not-logged-in or
            // no-friends text and is empty otherwise.
            m_FirendsLabel.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(180, 110, 600, 70) : new Rectangle(80, 160, 320, 140);
            m_FriendsPageControls.Add(m_FirendsLabel);
            AddControl(m_FirendsLabel);
        }

        void m_ButtonOXLGames_Click(object sender, EventArgs e)
        {
            NorroNexPromoteGamesForm form = new NorroNexPromoteGamesForm(FormManager);
            form.Show();
        }

        void m_LabelUrl_Click(object sender, EventArgs e)
        {
            // A null, empty or whitespace-only URL makes the tap do nothing.
            if (m_LabelUrl.Text != null && m_LabelUrl.Text.Trim() != "")
            {
                // Any exception, such as text that is not a valid absolute URI, is swallowed, so a
                // bad home page value only makes the tap do nothing.
                try
                {
                    Microsoft.Phone.Tasks.WebBrowserTask task = new Microsoft.Phone.Tasks.WebBrowserTask();
                    task.Uri = new Uri(m_LabelUrl.Text);
                    task.Show();
                }
                catch (Exception) { }
            }
        }

        void m_ButtonTitle_Click(object sender, EventArgs e)
        {
            // Nothing happens without a valid session. Anonymous players are sent to the logon
            // form through the factory; signed-in players get a new logon centre form.
            if (FormManager.CurrentSession != null && FormManager.CurrentSession.IsValid)
            {
                if (FormManager.CurrentSession.CurrentPlayer.IsAnonymous)
                {
                    NorroNexFormFactory.Factory.ShowForm("Logon");
                }
                else
                {
                    NorroNexLogonCenterForm form = new NorroNexLogonCenterForm(FormManager);
                    form.Show();
                }
            }
        }

        void m_Pivot_FoucsItemChanged(object sender, EventArgs e)
        {
            bRefreshControls = true;
        }

        /// <summary>
        /// Hides every listed control, resets the form animation, then shows the focused page's
        /// controls. Page 1 reads CurrentSession.CurrentPlayer directly, so a session must exist
        /// when that page is focused.
        /// </summary>
        private void RefreshControls()
        {
            HideAllControls();
            ResetAnimation();

            switch (m_Pivot.FoucsIndex)
            {
                case 0: //大厅
                    foreach (var control in m_LobbyPageControls)
                    {
                        control.Visible = true;
                    }
                    break;
                case 1: //我的中心
                    // An anonymous player sees only the photo, the login button caption and the
                    // login prompt; counts, slot images and the other buttons stay hidden.
                    if (FormManager.CurrentSession.CurrentPlayer.IsAnonymous)
                    {
                        m_Photo.Visible = true;
                        m_ButtonTitle.Visible = true;
                        m_ButtonTitle.Text = Strings.LoginButton;
                        m_LabelDescription.Visible = true;
                        m_LabelDescription.Text = Strings.LobbyLogon;
                    }
                    else
                    {
                        string title = FormManager.CurrentSession.CurrentPlayer.Title;
                        // Titles longer than 13 characters are cut to 12 plus "...". A
                        // 20-character title shows as 15 characters, while a 13-character title is
                        // shown whole.
                        if (title.Length > 13) { title = title.Substring(0, 12) + "..."; }
                        m_ButtonTitle.Text = title;
                        // Without a loaded profile the description keeps its current text, and
                        // UpdateProfile fills it when the profile arrives.
                        if (FormManager.CurrentSession.CurrentPlayer.Profile != null)
                        {
                            m_LabelDescription.Text = FormManager.CurrentSession.CurrentPlayer.Profile.Motto;
                        }
                        foreach (var control in m_MyCenterPageControls)
                        {
                            // Photo controls are shown only once they have a Photo, so empty game,
                            // score and achievement slots stay hidden.
                            if (control is NorroNexPhotoControl)
                            {
                                NorroNexPhotoControl photo = (NorroNexPhotoControl)control;
                                photo.Visible = photo.Photo != null;
                            }
                            else
                            {
                                control.Visible = true;
                            }
                        }
                        // m_Photo is itself a photo control and may have no Photo, so the loop
                        // could hide it. It is forced visible because it draws from the
                        // DefaultImage set by UpdatePlayerPhoto.
                        m_Photo.Visible = true;
                    }

                    break;
                case 2: //好友
                    foreach (var control in m_FriendsPageControls)
                    {
                        control.Visible = true;
                    }
                    break;
                // Any other index leaves every listed control hidden.
                default:
                    break;
            }
        }

        private void HideAllControls()
        {
            foreach (var control in m_LobbyPageControls)
            {
                control.Visible = false;
            }
            foreach (var control in m_MyCenterPageControls)
            {
                control.Visible = false;
            }
            foreach (var control in m_FriendsPageControls)
            {
                control.Visible = false;
            }
        }

        /// <summary>
        /// Runs on every Update to choose the player image: the unknown-user texture for anonymous
        /// players, the player's own photo when it has data, otherwise the default user texture.
        /// Returns without changes when there is no session.
        /// </summary>
        private void UpdatePlayerPhoto()
        {
            if (FormManager.CurrentSession == null) return;
            if (FormManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                m_UserImage = m_UnknownUserImage;
            }
            else
            {
                XImage xImage = FormManager.CurrentSession.CurrentPlayer.Photo;
                if (xImage != null && xImage.Datas != null)
                {
                    // The texture is built once from the image data and cached on the XImage, so
                    // later frames reuse it.
                    if (xImage.Texture == null)
                    {
                        xImage.CreateTexture(FormManager.GraphicsDevice);
                    }
                    m_UserImage = xImage.Texture;
                }
                else
                {
                    m_UserImage = m_DefaultUserImage;
                }
            }
            m_Photo.DefaultImage = m_UserImage;
        }

        /// <summary>
        /// Starts loading data for a signed-in player; an anonymous player only gets the list
        /// cleared and the login message.
        /// </summary>
        private void InitPlayer()
        {
            MyPlayer player = FormManager.CurrentSession.CurrentPlayer;
            if (player.IsAnonymous)//还没有登录
            {
                // Clears the Loading text set in InitControls so only the message label shows.
                m_FriendsListView.Text = "";
                m_FirendsLabel.Text = Strings.LobbyFriends;
                m_FriendsListView.Items.Clear();
                return;
            }
            //更新资料信息
            if (player.Profile != null)
            {
                // A profile already present is applied at once; otherwise it is requested and
                // applied in player_PlayerGetProfileCompleted.
                UpdateProfile(player);
            }
            else
            {
                // Each handler is attached before its request starts, so the form is listening
                // before the request can complete.
                player.PlayerGetProfileCompleted += new AsyncEventHandler(player_PlayerGetProfileCompleted);
                player.GetProfile();
            }
            //玩家好友
            player.GetMyFriendsCompleted += new AsyncEventHandler(player_GetMyFriendsCompleted);
            // The requests are started one after another without waiting; their handlers can
            // finish in any order, and each writes only its own controls.
            player.GetMyFriends();

            //玩家游戏
            player.GetMyGamesCompleted += new AsyncEventHandler(player_GetMyGamesCompleted);
            player.GetMyGames();

            //获取我的成绩
            player.GetMyScoresCompleted += new AsyncEventHandler(player_GetMyScoresCompleted);
            player.GetMyScores();

            //获取我的近期成就
            player.GetMyAchievementsCompleted += new AsyncEventHandler(player_GetMyAchievementsCompleted);
            player.GetMyAchievements();



        }

        void player_PlayerGetProfileCompleted(object sender, AsyncEventArgs e)
        {
            // A failed request changes nothing, and the sender must be a MyPlayer for the profile
            // to be applied.
            if (e.Result.ReturnValue)
            {
                MyPlayer player = sender as MyPlayer;
                if (player != null)
                {
                    UpdateProfile(player);
                }
            }
        }

        /// <summary>
        /// Copies the motto, home page and three counts into the personal page labels. Requires
        /// player.Profile to be non-null, which both callers check.
        /// </summary>
        private void UpdateProfile(MyPlayer player)
        {
            m_LabelDescription.Text = player.Profile.Motto;
            m_LabelUrl.Text = player.Profile.HomePage;
            m_LabelFollowersCount.Text = player.Profile.Followers.ToString();
            m_LabelFollowingCount.Text = player.Profile.Following.ToString();
            m_LabelListedCount.Text = player.Profile.Listed.ToString();
        }

        /// <summary>
        /// Fills achievement slots in order from RencentAchievements. Slots past the returned count
        /// keep any Photo they already had, and visibility is left alone, so the images appear on
        /// the next RefreshControls.
        /// </summary>
        void player_GetMyAchievementsCompleted(object sender, AsyncEventArgs e)
        {
            if (e.Result.ReturnValue)
            {
                Player player = sender as Player;
                if (player != null)
                {
                    int i = 0;
                    foreach (var achievement in player.RencentAchievements)
                    {
                        // With six achievements, the first four fill slots 0 to 3, i stops at 4,
                        // and the last two are skipped while the loop runs to its end.
                        if (i < ElementsNumber)
                        {
                            m_MyAchievementsPhotoList[i].Photo = achievement.Image;
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same slot filling for scores, also writing each score's Rank into the label under its
        /// image.
        /// </summary>
        void player_GetMyScoresCompleted(object sender, AsyncEventArgs e)
        {
            if (e.Result.ReturnValue)
            {
                Player player = sender as Player;
                if (player != null)
                {
                    int i = 0;
                    foreach (var score in player.MyScores)
                    {
                        if (i < ElementsNumber)
                        {
                            m_MyScoresPhotoList[i].Photo = score.Image;
                            m_MyScoresLabelList[i].Text = score.Rank.ToString();
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same slot filling for games, taken from MyGames.
        /// </summary>
        void player_GetMyGamesCompleted(object sender, AsyncEventArgs e)
        {
            if (e.Result.ReturnValue)
            {
                Player player = sender as Player;
                if (player != null)
                {
                    int i = 0;
                    foreach (var game in player.MyGames)
                    {
                        if (i < ElementsNumber)
                        {
                            m_MyGamesPhotoList[i].Photo = game.Image;
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always empties the list and its Loading text first, even on failure, so a failed request
        /// leaves an empty list and the message label unchanged.
        /// </summary>
        void player_GetMyFriendsCompleted(object sender, AsyncEventArgs e)
        {
            m_FriendsListView.Items.Clear();
            m_FriendsListView.Text = "";
            if (e.Result.ReturnValue)
            {
                Player player = sender as Player;
                if (player != null)
                {
                    foreach (Player f in player.MyFirends)
                    {
                        m_FriendsListView.AddItem(f);
                    }
                    // The message label is emptied when at least one friend was added, otherwise
                    // it shows the no-friends text.
                    m_FirendsLabel.Text = m_FriendsListView.Items.Count > 0 ? "" : Strings.LobbyNoFriends;
                }
            }
        }

        void m_ButtonMyAchievements_Click(object sender, EventArgs e)
        {
            NorroNexMyAchievementsForm form = new NorroNexMyAchievementsForm(FormManager);
            form.MyPlayer = FormManager.CurrentSession.CurrentPlayer; ;
            form.Show();
        }

        /// <summary>
        /// The score and game forms are opened without being given a player, unlike the
        /// achievements form.
        /// </summary>
        void m_ButtonMyScore_Click(object sender, EventArgs e)
        {
            NorroNexForm form = new NorroNexMyScoreForm(FormManager);
            form.Show();
        }

        void m_ButtonMyGame_Click(object sender, EventArgs e)
        {
            NorroNexForm form = new NorroNexMyGameForm(FormManager);
            form.Show();
        }

        void m_ListView_Click(object sender, EventArgs e)
        {
            NorroNexPlayerProfileForm form = new NorroNexPlayerProfileForm(FormManager);
            // The profile form gets whichever friend the list reports as selected.
            form.Player = m_FriendsListView.SelectItem;
            form.Show();
        }

        /// <summary>
        /// The four lobby buttons open forms by name through the form factory instead of
        /// constructing them.
        /// </summary>
        void m_ButtonLeaderboards_ClickEvent(object sender, EventArgs e)
        {
            NorroNexFormFactory.Factory.ShowForm("Leaderboard");

        }

        void m_ButtonAchievements_ClickEvent(object sender, EventArgs e)
        {
            NorroNexFormFactory.Factory.ShowForm("Achievements");
        }

        void m_ButtonOnlinePlayer_ClickEvent(object sender, EventArgs e)
        {
            NorroNexFormFactory.Factory.ShowForm("OnlinePlayer");
        }

        void m_ButtonAnnouncements_Click(object sender, EventArgs e)
        {
            NorroNexFormFactory.Factory.ShowForm("Announcement");
        }

        /// <summary>
        /// Starts the player requests, runs the base initialization, then applies visibility for
        /// the focused page, so the first frame does not wait for a pivot change.
        /// </summary>
        public override void Initialize()
        {
            InitPlayer();
            base.Initialize();
            RefreshControls();
        }

        /// <summary>
        /// 登陆失败消息回调
        /// </summary>
        private void MessageBoxCallback(DialogResult result)
        {
            // Only OK leads to the logon form; any other result does nothing.
            if (result == DialogResult.OK)
            {
                NorroNexFormFactory.Factory.ShowForm("Logon");
            }

        }

        /// <summary>
        /// Loads the user textures that UpdatePlayerPhoto needs and the icons for the lobby
        /// buttons, which the constructor has already created.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager cm = FormManager.Content;

            m_DefaultGameImage = cm.Load<Texture2D>("Images/NewGame_50");
            m_DefaultUserImage = cm.Load<Texture2D>("Images/DefaultUser_90");
            m_UnknownUserImage = cm.Load<Texture2D>("Images/UnkownUser_90");
            m_TextureUserBorder = NorroNexGraphicsHelper.CreatePixelTexture(FormManager.GraphicsDevice, Color.White);
            m_ButtonOnlinePlayer.Image = cm.Load<Texture2D>("Images/OnlinePlayer_50");
            m_ButtonLeaderboards.Image = cm.Load<Texture2D>("Images/Leaderboard_50");
            m_ButtonAchievements.Image = cm.Load<Texture2D>("Images/Cup_50");
            m_ButtonAnnouncements.Image = cm.Load<Texture2D>("Images/Announcement_50");
            m_ButtonOXLGames.Image = cm.Load<Texture2D>("Images/Elvirix_50");
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Each frame applies any pending page change, picks the player photo, then lets the base
        /// form update its controls.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Because the flag is cleared only here, several focus changes between two updates
            // cause a single refresh.
            if (bRefreshControls)
            {
                RefreshControls();
                bRefreshControls = false;
            }
            UpdatePlayerPhoto();
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
