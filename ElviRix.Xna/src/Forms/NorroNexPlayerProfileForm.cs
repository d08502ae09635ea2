/*
 * Shows one player's profile: photo, title, motto, home page, point, game and achievement counts,
 * follow status, and up to four game and four achievement thumbnails. The constructor builds every
 * control and lays it out for landscape or portrait mode. Player has to be set before Initialize,
 * which runs InitPlayer to start asynchronous profile, game, achievement and follow-status
 * requests for that player. The completion handlers only set the bRefreshPlayer and bIsyourself
 * flags, and Update polls bRefreshPlayer so that RefreshPlayer copies loaded data into the
 * controls during the update pass. Clicking the game or achievement areas opens detail forms for
 * the same player, and the friend button sends a follow request from the session's current player.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;
using Microsoft.Phone.Tasks;

namespace ElviRix.Forms
{
    /// <summary>
    /// NorroNex player profile form implementation class
    /// </summary>
    public class NorroNexPlayerProfileForm : NorroNexAnimationForm
    {
        /// <summary>
        /// ElementsNumber
        /// </summary>
        protected const int ElementsNumber = 4;

        /// <summary>
        /// Back button control.
        /// </summary>
        NorroNexButton m_BackButton;



        /// <summary>
        /// Pivot control.
        /// </summary>
        NorroNexPivot m_Pivot;
        /// <summary>
        /// The large player photo; it uses the DefaultImage loaded in LoadContent, and
        /// RefreshPlayer assigns Player.Photo once that photo is non-null.
        /// </summary>
        NorroNexPhotoControl m_Photo;

        NorroNexLabel m_LabelTitle;
        NorroNexLabel m_LabelDescription;
        NorroNexLabel m_LabelUrl;
        NorroNexLabel m_LabelMyGames;
        NorroNexLabel m_LabelMyAchievements;

        /// <summary>
        /// The add button and the friends label share one rectangle, and every place that changes
        /// them shows at most one of the two, chosen by follow state.
        /// </summary>
        NorroNexButton m_ButtonFriend;
        NorroNexLabel m_LabelFriend;
        /// <summary>
        /// The point, game and cup labels show "0" until a loaded Profile supplies the counts.
        /// </summary>
        NorroNexLabel m_LabelPoint;
        NorroNexLabel m_LabelGame;
        NorroNexLabel m_LabelCup;

        /// <summary>
        /// Set when the follow-status query fails with one of two specific error codes;
        /// RefreshPlayer then hides both friend controls.
        /// </summary>
        bool bIsyourself = false;
        /// <summary>
        /// Set by the asynchronous completion handlers and cleared by Update after RefreshPlayer
        /// runs, handing their results to the update pass.
        /// </summary>
        bool bRefreshPlayer = false;

        /// <summary>
        /// The thumbnail slots are created hidden; RefreshPlayer shows one per loaded item, up to
        /// ElementsNumber in each row.
        /// </summary>
        private NorroNexPhotoControl[] m_GamesPhotoList = new NorroNexPhotoControl[ElementsNumber];
        private NorroNexPhotoControl[] m_AchievementsPhotoList = new NorroNexPhotoControl[ElementsNumber];
        

        /// <summary>
        /// Protected internal constructor.
        /// </summary>
        /// <param name="manager"></param>
        internal protected NorroNexPlayerProfileForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "PlayerProfile";
            // The form asks for horizontal drag, vertical drag and flick gestures.
            this.SupportGesture = GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.Flick;
            {
                //BackButton
                m_BackButton = new NorroNexBackButton(this);
                m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
                this.AddControl(m_BackButton);

                // The pivot's left space is 100 in landscape and 15 otherwise.
                int xPivot = (int)FormManager.ScreenMode == (int)ScreenMode.Landscape ? 100 : 15;
                //NorroNexPivot
                m_Pivot = new NorroNexPivot(this);
                m_Pivot.LeftSpace = xPivot;

                this.AddControl(m_Pivot);

                m_Photo = new NorroNexPhotoControl(this);
                this.AddControl(m_Photo);

                m_LabelMyGames = new NorroNexLabel(this);
                m_LabelMyGames.Text = AppResources.PlayerProfileGames;
                // The games label and each game thumbnail route to the same handler,
                // m_LabelMyGames_Click.
                m_LabelMyGames.Click += new EventHandler(m_LabelMyGames_Click);
                this.AddControl(m_LabelMyGames);

                m_LabelMyAchievements = new NorroNexLabel(this);
                m_LabelMyAchievements.Text = AppResources.PlayerProfileAchievements;
                m_LabelMyAchievements.Click += new EventHandler(m_LabelMyAchievements_Click);
                this.AddControl(m_LabelMyAchievements);

                m_LabelTitle = new NorroNexLabel(this);
                m_LabelTitle.Text = "";
                this.AddControl(m_LabelTitle);

                m_LabelDescription = new NorroNexLabel(this);
                m_LabelDescription.Text = "";
                m_LabelDescription.Multiline = true;
                m_LabelDescription.FontScale = 0.5f;
                this.AddControl(m_LabelDescription);

                m_LabelUrl = new NorroNexLabel(this);
                m_LabelUrl.Text = "";
                m_LabelUrl.FontScale = 0.5f;
                m_LabelUrl.FrontColor = Color.Orange;
                // The home page label is clickable and opens its own text in the web browser.
                m_LabelUrl.Click += new EventHandler(m_LabelUrl_Click);
                this.AddControl(m_LabelUrl);

                m_ButtonFriend = new NorroNexButton(this);
                m_ButtonFriend.Text = AppResources.PlayerProfileAddFriends;
                m_ButtonFriend.FontScale = 0.8f;
                // Both friend controls start hidden; InitPlayer and RefreshPlayer decide which one
                // to show.
                m_ButtonFriend.Visible = false;
                m_ButtonFriend.Click += new EventHandler(m_ButtonFriend_Click);
                this.AddControl(m_ButtonFriend);

                m_LabelFriend = new NorroNexLabel(this);
                m_LabelFriend.Text = AppResources.PlayerProfileFriends;
                m_LabelFriend.FontScale = 0.8f;
                m_LabelFriend.Visible = false;
                this.AddControl(m_LabelFriend);

                m_LabelPoint = new NorroNexLabel(this);
                m_LabelPoint.Text = "0";
                m_LabelPoint.FontScale = 0.8f;
                this.AddControl(m_LabelPoint);

                m_LabelGame = new NorroNexLabel(this);
                m_LabelGame.Text = "0";
                m_LabelGame.FontScale = 0.8f;
                this.AddControl(m_LabelGame);

                m_LabelCup = new NorroNexLabel(this);
                m_LabelCup.Text = "0";
                m_LabelCup.FontScale = 0.8f;
                this.AddControl(m_LabelCup);

                // In landscape the three counters sit in one row starting at sx, with space pixels
                // between their left edges: x 385, 515 and 645. Portrait places them at x 90, 220
                // and 350 at y 390.
                int sx = 385;
                int space = 130;

                // There are two fixed layouts; the pivot is 800 pixels wide in landscape and 480
                // in portrait.
                if (FormManager.ScreenMode == ScreenMode.Landscape)
                {
                    m_Pivot.Rectangle = new Rectangle(0, 35, 800, 70);
                    m_Photo.Rectangle = new Rectangle(20, 125, 100, 100);
                    m_LabelMyGames.Rectangle = new Rectangle(55, 310, 370, 50);
                    m_LabelMyAchievements.Rectangle = new Rectangle(415, 310, 370, 50);
                    m_LabelTitle.Rectangle = new Rectangle(145, 125, 370, 50);
                    m_LabelDescription.Rectangle = new Rectangle(145, 175, 550, 50);
                    m_LabelUrl.Rectangle = new Rectangle(145, 205, 450, 50);
                    m_ButtonFriend.Rectangle = new Rectangle(145, 245, 220, 40);
                    m_LabelFriend.Rectangle = new Rectangle(145, 245, 220, 40);
                    m_LabelPoint.Rectangle = new Rectangle(sx, 245, 100, 40);
                    m_LabelGame.Rectangle = new Rectangle(sx + space, 245, 100, 40);
                    m_LabelCup.Rectangle = new Rectangle(sx + space * 2, 245, 100, 40);
                }
                else
                {
                    m_Pivot.Rectangle = new Rectangle(0, 70, 480, 70);
                    m_Photo.Rectangle = new Rectangle(20, 160, 100, 100);
                    m_LabelMyGames.Rectangle = new Rectangle(20, 445, 370, 50);
                    m_LabelMyAchievements.Rectangle = new Rectangle(20, 570, 370, 50);
                    m_LabelTitle.Rectangle = new Rectangle(145, 160, 370, 50);
                    m_LabelDescription.Rectangle = new Rectangle(145, 210, 240, 60);
                    m_LabelUrl.Rectangle = new Rectangle(145, 265, 450, 50);
                    m_ButtonFriend.Rectangle = new Rectangle(90, 320, 220, 40);
                    m_LabelFriend.Rectangle = new Rectangle(90, 320, 220, 40);
                    m_LabelPoint.Rectangle = new Rectangle(90, 390, 100, 40);
                    m_LabelGame.Rectangle = new Rectangle(90 + space, 390, 100, 40);
                    m_LabelCup.Rectangle = new Rectangle(90 + space * 2, 390, 100, 40);
                }

                // Game thumbnails are 60 by 60 and 90 pixels apart. In landscape they sit at x 55,
                // 145, 235 and 325 at y 375; in portrait at x 95 to 365 at y 505.
                for (int i = 0; i < ElementsNumber; i++)
                {
                    NorroNexPhotoControl photo = new NorroNexPhotoControl(this);
                    photo.BorderSize = Vector2.Zero;
                    photo.Visible = false;
                    photo.Rectangle = (int)FormManager.ScreenMode == (int)ScreenMode.Landscape ? new Rectangle(55 + (i * 90), 375, 60, 60) :
                        new Rectangle(95 + (i * 90), 505, 60, 60);
                    photo.Click += new EventHandler(m_LabelMyGames_Click);

                    m_GamesPhotoList[i] = photo;
                    this.AddControl(photo);
                }


                // Achievement thumbnails sit at x 415, 505, 595 and 685 beside the games row in
                // landscape. In portrait they use the same x values as the games but lower, at y
                // 630.
                for (int i = 0; i < ElementsNumber; i++)
                {
                    NorroNexPhotoControl photo = new NorroNexPhotoControl(this);
                    photo.BorderSize = Vector2.Zero;
                    photo.Visible = false;
                    photo.Rectangle = (int)FormManager.ScreenMode == (int)ScreenMode.Landscape ? new Rectangle(415 + (i * 90), 375, 60, 60) :
                        new Rectangle(95 + (i * 90), 630, 60, 60);
                    photo.Click += new EventHandler(m_LabelMyAchievements_Click);

                    m_AchievementsPhotoList[i] = photo;
                    this.AddControl(photo);
                }
            }

        }


        void m_LabelMyAchievements_Click(object sender, EventArgs e)
        {
            // Nothing happens while Player is unset; otherwise the new form receives the same
            // Player object.
            if (Player != null)
            {
                NorroNexMyAchievementsForm form = new NorroNexMyAchievementsForm(FormManager);
                form.MyPlayer = Player;
                form.Show();
            }
        }

        void m_LabelMyGames_Click(object sender, EventArgs e)
        {
            if (Player != null)
            {
                NorroNexMyGameForm form = new NorroNexMyGameForm(FormManager);
                form.MyPlayer = Player;
                form.Show();
            }
        }



        void m_LabelUrl_Click(object sender, EventArgs e)
        {
            // An empty or blank URL is ignored.
            if (m_LabelUrl.Text != null && m_LabelUrl.Text.Trim() != "")
            {
                // Any exception from building the Uri or starting the browser task is caught and
                // dropped, so a malformed home page string does nothing when clicked.
                try
                {
                    WebBrowserTask task = new WebBrowserTask();
                    task.Uri = new Uri(m_LabelUrl.Text);
                    task.Show();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Gets or sets the player shown in the form.
        /// </summary>
        public Player Player
        {
            get;
            set;
        }

        void m_ButtonFriend_Click(object sender, EventArgs e)
        {
            AddFriend();
        }

        /// <summary>
        /// Add Friend
        /// </summary>
        private void AddFriend()
        {
            // A follow is requested only when the current player is present, not anonymous and not
            // the shown player. Player must be non-null here because its ID is read.
            if (FormManager.CurrentSession.CurrentPlayer != null && !FormManager.CurrentSession.CurrentPlayer.IsAnonymous && FormManager.CurrentSession.CurrentPlayer.ID != Player.ID)
            {
                // The handler is subscribed on each click, before AddFollow starts the request.
                FormManager.CurrentSession.CurrentPlayer.AddFollowCompleted += new AsyncEventHandler(CurrentPlayer_AddFollowCompleted);
                FormManager.CurrentSession.CurrentPlayer.AddFollow(Player);
            }
        }

        /// <summary>
        /// CurrentPlayer_AddFollowCompleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CurrentPlayer_AddFollowCompleted(object sender, AsyncEventArgs e)
        {
            // A failed result changes nothing, and whichever friend control is visible stays as it
            // was.
            if (e.Result.ReturnValue)
            {
                if (e.Result.Tag != null)
                {
                    // The follow state is read from the player carried in the result's Tag, not
                    // from this.Player.
                    Player player = e.Result.Tag as Player;
                    FollowState result = player.FollowState;
                    // FollowPlayer and Friends show the friends label; every other state keeps the add
                    // button visible.
                    if (result == FollowState.FollowPlayer || result == FollowState.Friends)
                    {
                        m_LabelFriend.Visible = true;
                        m_ButtonFriend.Visible = false;
                    }
                    else
                    {
                        m_LabelFriend.Visible = false;
                        m_ButtonFriend.Visible = true;
                    }
                }
            }

        }

        /// <summary>
        /// Initialize PlayerProfile
        /// </summary>
        private void InitPlayer()
        {
            // Without a Player, the pivot gets an "Unknown Player" page and no requests are made.
            if (Player == null)
            {
                m_Pivot.AddPage("Unknown Player");
            }
            else
            {
                // Anonymous current players never see the add button or the friends label.
                if (FormManager.CurrentSession.CurrentPlayer.IsAnonymous)
                {
                    m_LabelFriend.Visible = false;
                    m_ButtonFriend.Visible = false;
                }
                else
                {
                    // None and FollowMe show the add button; any other state shows the friends
                    // label.
                    if (Player.FollowState == FollowState.None || Player.FollowState == FollowState.FollowMe)
                    {
                        m_LabelFriend.Visible = false;
                        m_ButtonFriend.Visible = true;
                    }
                    else
                    {
                        m_LabelFriend.Visible = true;
                        m_ButtonFriend.Visible = false;
                    }
                }

                // The title page is added only while the pivot has no pages, so running Initialize
                // again does not add a second one.
                if (m_Pivot.Items.Count <= 0)
                {
                    string strPage = AppResources.PlayerProfileFormTitle;
                    // With a non-blank title such as "Ace", the page heading is
                    // PlayerProfileFormTitle2 formatted with "Ace", and the title label shows the
                    // title as well. Otherwise the plain PlayerProfileFormTitle is used.
                    if (Player.Title != null && Player.Title.Trim() != "")
                    {
                        strPage = string.Format(AppResources.PlayerProfileFormTitle2, Player.Title.Trim());
                        m_LabelTitle.Text = Player.Title;
                    }
                    m_Pivot.AddPage(strPage);
                }

                // All loading is skipped when Profile is already present. Games and achievements
                // are fetched only when their lists are empty, and all three completions go to
                // Player_ProcessCompleted.
                if (Player.Profile == null)
                {

                    if (Player.RencentAchievements.Count <= 0)
                    {
                        Player.GetMyAchievementsCompleted += new AsyncEventHandler(Player_ProcessCompleted);
                        Player.GetMyAchievements();
                    }
                    if (Player.MyGames.Count <= 0)
                    {
                        Player.GetMyGamesCompleted += new AsyncEventHandler(Player_ProcessCompleted);
                        Player.GetMyGames();
                    }

                    Player.PlayerGetProfileCompleted += new AsyncEventHandler(Player_ProcessCompleted);
                    Player.GetProfile();
                }

                // The follow-status check runs for every known player, even when its profile was
                // already loaded.
                FormManager.CurrentSession.CurrentPlayer.ShowFollowCompleted += new AsyncEventHandler(CurrentPlayer_ShowFollowCompleted);
                FormManager.CurrentSession.CurrentPlayer.ShowFollow(Player);
            }
        }

        /// <summary>
        /// CurrentPlayer_ShowFollowCompleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void CurrentPlayer_ShowFollowCompleted(object sender, AsyncEventArgs e)
        {

            // A success triggers a refresh only when the Tag is the same object as this.Player,
            // compared by reference; results for other players are ignored.
            if (e.Result.ReturnValue)
            {
                if (e.Result.Tag != null)
                {
                    Player player = e.Result.Tag as Player;
                    if (player != null)
                    {
                        if (player == this.Player)
                        {
                            bIsyourself = false;
                            bRefreshPlayer = true;
                        }
                    }
                }
            }
            else
            {
                // Either of these two error codes sets bIsyourself. No refresh is requested here,
                // so the friend controls are hidden at the next refresh caused by another
                // completion.
                if (e.Result.ErrorCode == 5636 ||
                    e.Result.ErrorCode == 1023)
                {
                    bIsyourself = true;
                }
            }
        }

        /// <summary>
        /// Player_ProcessCompleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Player_ProcessCompleted(object sender, AsyncEventArgs e)
        {
            // Shared by the profile, games and achievements requests. Any successful one triggers
            // a full RefreshPlayer, and failures are ignored.
            if (e.Result.ReturnValue)
            {
                bRefreshPlayer = true;
            }
        }

        /// <summary>
        /// Refresh PlayerProfile
        /// </summary>
        private void RefreshPlayer()
        {
            // A null photo leaves m_Photo as it was.
            if (Player.Photo != null)
                m_Photo.Photo = Player.Photo;

            // The same visibility rule as InitPlayer applies, except that bIsyourself also hides
            // both friend controls.
            if (FormManager.CurrentSession.CurrentPlayer.IsAnonymous || bIsyourself)
            {
                m_LabelFriend.Visible = false;
                m_ButtonFriend.Visible = false;
            }
            else
            {
                if (Player.FollowState == FollowState.None || Player.FollowState == FollowState.FollowMe)
                {
                    m_LabelFriend.Visible = false;
                    m_ButtonFriend.Visible = true;
                }
                else
                {
                    m_LabelFriend.Visible = true;
                    m_ButtonFriend.Visible = false;
                }
            }

            if (Player.Profile != null)
            {
                m_LabelTitle.Text = Player.Profile.Title;
                // A null motto or home page is shown as empty text, so the URL click check sees a
                // blank string.
                m_LabelDescription.Text = (Player.Profile.Motto == null) ? "" : Player.Profile.Motto;
                m_LabelUrl.Text = (Player.Profile.HomePage == null) ? "" : Player.Profile.HomePage;
                m_LabelPoint.Text = Player.Profile.Points.ToString();
                m_LabelGame.Text = Player.Profile.MyGames.ToString();
                m_LabelCup.Text = Player.Profile.MyAchievements.ToString();
            }

            int index;

            // At most ElementsNumber items are copied into the fixed slots. With 6 games, slots 0
            // to 3 are filled and shown, and the loop breaks when index reaches 4.
            if (Player.MyGames.Count > 0)
            {
                index = 0;
                foreach (MyGame game in Player.MyGames)
                {
                    if (index >= ElementsNumber)
                    {
                        break;
                    }
                    m_GamesPhotoList[index].Photo = game.Image;
                    m_GamesPhotoList[index].Visible = true;
                    index++;
                }

            }
            if (Player.RencentAchievements.Count > 0)
            {
                index = 0;
                foreach (Achievement achievement in Player.RencentAchievements)
                {
                    if (index >= ElementsNumber)
                    {
                        break;
                    }
                    m_AchievementsPhotoList[index].Photo = achievement.Image;
                    m_AchievementsPhotoList[index].Visible = true;
                    index++;
                }
            }
        }

        /// <summary>
        /// Prepare player profile form, setting it to its default mode.
        /// </summary>
        public override void Initialize()
        {
            // InitPlayer runs before base.Initialize, so Player must already be set when the form
            // is initialized.
            InitPlayer();
            base.Initialize();
        }

        /// <summary>
        /// Load resource into form.
        /// </summary>
        public override void LoadContent()
        {
            // Textures come from the manager's shared ContentManager; the local variable is only a
            // short alias.
            ContentManager m_Content = FormManager.Content;
            m_ButtonFriend.Image = m_Content.Load<Texture2D>(@"Images/AddFriend_40");
            m_LabelFriend.Image = m_Content.Load<Texture2D>(@"Images/Friends_40");
            m_LabelPoint.Image = m_Content.Load<Texture2D>(@"Images/Coin_30");
            m_LabelGame.Image = m_Content.Load<Texture2D>(@"Images/Playing_40");
            m_LabelCup.Image = m_Content.Load<Texture2D>(@"Images/Cup_40");

            m_Photo.DefaultImage = m_Content.Load<Texture2D>(@"Images/DefaultUser_90");

            base.LoadContent();
        }

        /// <summary>
        /// Disables the form.
        /// </summary>
        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // Pending refresh work is applied here and the flag is then cleared, before the base
            // form updates its controls.
            if (bRefreshPlayer)
            {
                RefreshPlayer();
                bRefreshPlayer = false;
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }
}
