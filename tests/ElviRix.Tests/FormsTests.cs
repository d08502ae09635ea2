using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;
using ElviRix.Forms;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;
using static ElviRix.Tests.GameServerFixture;

namespace ElviRix.Tests
{
    /// <summary>
    /// Each form's job: the game opens it through NorroNexFormFactory (or as the form that opens
    /// it does), frames run until the SDK's answer from the game-server stand-in arrives, and the
    /// test reads what the form holds or what reached the server. Taps call the control's own
    /// click, as a finger on it does.
    /// </summary>
    [Collection("Forms")]
    public class FormsTests
    {
        /// <summary>
        /// Leaderboard ID that every score submit uses and that the selection test uses to pick its
        /// board. It is only passed around, never parsed.
        /// </summary>
        const string Classic = "YOUR_LEADERBOARD_ID";
        readonly FormsGame m_Game;

        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. ELVIRIX_SERVER
        /// is set back to the fixture's server because one test points it at a dead port. Closing
        /// the forms matters because Open returns as soon as a form of the wanted type is active,
        /// and a form left over from an earlier test could satisfy that at once.
        /// </summary>
        public FormsTests(FormsGame game)
        {
            m_Game = game;
            Environment.SetEnvironmentVariable("ELVIRIX_SERVER", game.Server.Server.Address);
            m_Game.CloseForms();
        }

        NorroNexFormManager Manager => m_Game.Manager;

        /// <summary>
        /// Read on every access, so it follows Manager.CurrentSession when a test swaps the
        /// session.
        /// </summary>
        GameSession Session => m_Game.Manager.CurrentSession;

        /// <summary>
        /// Type.GetField with NonPublic does not return private fields declared on base types. The
        /// loop therefore checks each level from the runtime type upward, and DeclaredOnly keeps
        /// each check to its own level. The first level that declares the name wins. If no level
        /// declares it, MissingFieldException names the runtime type. A field of another type makes
        /// the cast throw.
        /// </summary>
        static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>
        /// The lookup runs inside Invoke, so the click happens on the game's thread as a real touch
        /// would. The most-derived non-public OnClick with no arguments is called. If no type in
        /// the chain declares one, the tap does nothing and raises no error.
        /// </summary>
        void Tap(NorroNexControl control)
        {
            m_Game.Invoke(() =>
            {
                for (Type type = control.GetType(); type != null; type = type.BaseType)
                {
                    MethodInfo click = type.GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (click != null)
                    {
                        click.Invoke(control, null);
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// First throws if no item matches. The item and its index are set inside one Invoke so
        /// both change together before any frame runs. The tap then lets the list's click handling
        /// act on that selection, which in these tests opens the item's form.
        /// </summary>
        void Choose<T>(NorroNexListView<T> list, Func<T, bool> which)
        {
            m_Game.Invoke(() =>
            {
                list.SelectItem = list.Items.First(which);
                list.SelectIndex = list.Items.IndexOf(list.SelectItem);
            });
            Tap(list);
        }

        /// <summary>Runs the opening on the game's thread, then frames until the form is shown.</summary>
        T Open<T>(Action open) where T : NorroNexForm
        {
            // Passing an empty action lets a test wait for a form that an earlier tap opened.
            m_Game.Invoke(open);
            m_Game.RunUntil(() => Manager.ActiveForm is T);
            return (T)Manager.ActiveForm;
        }

        void ShowForm(string name)
        {
            m_Game.Invoke(() => NorroNexFormFactory.Factory.ShowForm(name));
        }

        /// <summary>
        /// Static, because each test runs on a new instance. The list collects every player
        /// Register has created in this run, so each later Register can retire them all.
        /// </summary>
        static readonly List<MyPlayer> s_Players = new List<MyPlayer>();

        /// <summary>
        /// A new account, logged on as the session's current player. The players of earlier tests
        /// leave: an answer that comes late for one of them no longer makes it current.
        /// </summary>
        MyPlayer Register(string title)
        {
            s_Players.ForEach(p => p.FeatureStates = FeatureStates.Start);
            MyPlayer player = new MyPlayer(Session);
            s_Players.Add(player);
            // Eight hex digits of a new GUID follow the title, so account names do not collide
            // across tests or runs. For example, the title "lee" becomes "lee" plus eight hex
            // characters.
            SessionTests.Register(player, title + Guid.NewGuid().ToString("N").Substring(0, 8));
            // Registration must make this very object the session's current player; the later
            // tests rely on that.
            Assert.Same(player, Session.CurrentPlayer);
            return player;
        }

        static void Submit(GameSession session, string board, int score)
        {
            Leaderboard leaderboard = new Leaderboard(session, board);
            // Await gives the call ten seconds and fails the test if no completion arrives.
            // ReturnValue must be true, so a refused score stops the test here.
            Assert.True(Await(h => { leaderboard.SubmitScoreCompleted += h; leaderboard.SubmitScore(score); }).Result.ReturnValue);
        }

        [Fact]
        public void Logon_form_logs_on_with_what_the_keyboard_typed_and_shows_why_when_it_cannot()
        {
            // Registering and then logging off leaves an account that exists while the session is
            // anonymous, which is the starting point the logon form needs.
            MyPlayer known = Register("kim");
            string account = known.AccountName;
            Await(h => { known.LogoffCompleted += h; known.Logoff(); });
            TextWriter output = Console.Out;
            // The failed logon is detected by its message, which the test captures through
            // Console.Out.
            StringWriter shown = new StringWriter();
            try
            {
                Console.SetOut(shown);
                NorroNexLogonForm form = Open<NorroNexLogonForm>(() => NorroNexFormFactory.Factory.ShowForm("Logon"));
                NorroNexTextBox accountBox = Field<NorroNexTextBox>(form, "m_TextAccount");
                NorroNexTextBox passwordBox = Field<NorroNexTextBox>(form, "m_TextPassword");
                // Two lines are queued. The account box's tap reads the first, and the password
                // box's tap reads the second, a wrong password.
                Console.SetIn(new StringReader(account + "\nwrong\n"));
                Tap(accountBox);
                // The box takes the read text during frames, not inside the tap, so the test waits
                // for it.
                m_Game.RunUntil(() => accountBox.Text == account);
                Tap(passwordBox);
                m_Game.RunUntil(() => passwordBox.Text == "wrong");

                Tap(Field<NorroNexButton>(form, "m_ButtonOk"));
                // Wait until the failure message has reached the console and the Guide is no
                // longer visible.
                m_Game.RunUntil(() => shown.ToString().Contains("Could not log on") && !Guide.IsVisible, 5);
                // A failed logon keeps the same form open and leaves the player anonymous.
                Assert.Same(form, Manager.ActiveForm);
                Assert.True(Session.CurrentPlayer.IsAnonymous);

                // A fresh reader holds only the right password. The account box keeps the text it
                // already has.
                Console.SetIn(new StringReader("secret\n"));
                Tap(passwordBox);
                m_Game.RunUntil(() => passwordBox.Text == "secret");
                Tap(Field<NorroNexButton>(form, "m_ButtonOk"));
                // A successful logon closes the form, so no form is active.
                m_Game.RunUntil(() => Manager.ActiveForm == null);
                Assert.Equal(account, Session.CurrentPlayer.AccountName);
                Assert.False(Session.CurrentPlayer.IsAnonymous);
            }
            finally
            {
                // An empty reader replaces any unread lines, so a later read in another test
                // cannot pick up this test's input.
                Console.SetIn(new StringReader(""));
                Console.SetOut(output);
            }
        }

        [Fact]
        public void Logon_form_creates_an_account_and_logs_on_with_it()
        {
            // Opening with CreateNewAccount must land on the new-account pivot page and show the
            // name box, which the plain logon page does not need.
            NorroNexLogonForm form = Open<NorroNexLogonForm>(() => NorroNexFormFactory.Factory.ShowLogon(LogonFormCategory.CreateNewAccount));
            Assert.Equal(AppResources.LogonNewAccount, Field<NorroNexPivot>(form, "m_Pivot").FoucsItem.Name);
            Assert.True(Field<NorroNexTextBox>(form, "m_TextName").Visible);
            string account = "new" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The texts are set directly on the game's thread rather than typed through
            // Console.In.
            m_Game.Invoke(() =>
            {
                Field<NorroNexTextBox>(form, "m_TextAccount").Text = account;
                Field<NorroNexTextBox>(form, "m_TextPassword").Text = "secret";
                Field<NorroNexTextBox>(form, "m_TextName").Text = "Nia";
            });
            Tap(Field<NorroNexButton>(form, "m_ButtonOk"));
            m_Game.RunUntil(() => Manager.ActiveForm == null);
            Assert.Equal(account, Session.CurrentPlayer.AccountName);
            // The name box supplies the new player's Title.
            Assert.Equal("Nia", Session.CurrentPlayer.Title);
        }

        [Fact]
        public void Logon_centre_logs_off_and_switches_account()
        {
            Register("lee");
            NorroNexLogonCenterForm centre = Open<NorroNexLogonCenterForm>(() => new NorroNexLogonCenterForm(Manager).Show());
            Assert.Equal(Session.CurrentPlayer.Title, Field<NorroNexLabel>(centre, "m_LabelTitle").Text);
            Tap(Field<NorroNexButton>(centre, "m_ButtonSwitchUser"));
            // Switch user must both close the centre and open the logon form.
            m_Game.RunUntil(() => Manager.ActiveForm is NorroNexLogonForm && centre.State == NorroNexFormState.Closed);

            // A new centre is built because the first one is closed.
            centre = Open<NorroNexLogonCenterForm>(() => new NorroNexLogonCenterForm(Manager).Show());
            Tap(Field<NorroNexButton>(centre, "m_ButtonLogoff"));
            m_Game.RunUntil(() => centre.State == NorroNexFormState.Closed);
            Assert.True(Session.CurrentPlayer.IsAnonymous);
        }

        [Fact]
        public void Pause_form_pauses_the_game_and_its_return_resumes_it()
        {
            NorroNexPauseForm form = Open<NorroNexPauseForm>(() => NorroNexFormFactory.Factory.ShowForm("Pause"));
            // While the pause form is shown the manager is in the Form state. Closing it through
            // Return puts the manager back to Playing.
            Assert.Equal(NorroNexGameState.Form, Manager.GameState);
            Tap(Field<NorroNexButton>(form, "m_ButtonReturn"));
            m_Game.RunUntil(() => Manager.ActiveForm == null);
            Assert.Equal(NorroNexGameState.Playing, Manager.GameState);
        }

        [Fact]
        public void Leaderboard_selection_lists_the_games_boards_and_opens_the_chosen_ones_pages()
        {
            // Friend scores 300 and me 200 on Classic. Me also scores 100 on a second board, so
            // the per-player page can show that only this board's score is listed.
            MyPlayer friend = Register("fay");
            Submit(Session, Classic, 300);
            MyPlayer me = Register("max");
            Submit(Session, Classic, 200);
            Submit(Session, "00000000-0000-0000-0000-000000000000", 100);
            Follow(me, friend);
            Follow(friend, me);
            // The form reads the current player's scores and friends, so me is made current before
            // it opens.
            Session.CurrentPlayer = me;

            NorroNexLeaderboardSelectionForm selection = Open<NorroNexLeaderboardSelectionForm>(() => NorroNexFormFactory.Factory.ShowForm("Leaderboard"));
            NorroNexListView<LeaderboardProfile> boards = Field<NorroNexListView<LeaderboardProfile>>(selection, "m_ListView");
            // Both of the game's boards are listed, in this order.
            Assert.Equal(new[] { "Classic", "Crazy" }, boards.Items.Select(p => p.Title));

            Choose(boards, p => p.ID == Classic);
            // Read right after the tap with no frames in between, so the chosen board's form must
            // already be active.
            NorroNexLeaderboardForm form = (NorroNexLeaderboardForm)Manager.ActiveForm;
            NorroNexListView<Score> list = Field<NorroNexListView<Score>>(form, "m_ListView");
            NorroNexPivot pivot = Field<NorroNexPivot>(form, "m_Pivot");
            // Global, daily, weekly and the friends' scores, the best first.
            foreach (int page in new[] { 0, 1, 2, 3 })
            {
                // Changing FoucsIndex loads that page's scores over the following frames. The test
                // waits until both players appear.
                m_Game.Invoke(() => pivot.FoucsIndex = page);
                m_Game.RunUntil(() => list.Items.Any(s => s.Account == me.AccountName) && list.Items.Any(s => s.Account == friend.AccountName));
                // Best first: friend's 300 must sit above me's 200, so friend's index is the
                // smaller one.
                Assert.True(list.Items.FindIndex(s => s.Account == friend.AccountName) < list.Items.FindIndex(s => s.Account == me.AccountName));
            }
            m_Game.Invoke(() => pivot.FoucsIndex = 4);
            m_Game.RunUntil(() => list.Items.Count > 0);
            // Page 4 lists a single entry. It must be me's 200 under me's title, not the 100 from
            // the other board.
            Assert.Equal(new[] { "200", me.Title }, new[] { list.Items.Single().Value.ToString(), list.Items.Single().Title });
        }

        [Fact]
        public void Leaderboards_with_the_server_refusing_connections_show_the_scores_that_wait_to_be_sent()
        {
            GameSession online = Session;
            string server = Environment.GetEnvironmentVariable("ELVIRIX_SERVER");
            // A second session with the same secret key, kept apart from the online one.
            GameSession offline = NorroNexGameManager.CreateSession(FishSecretKey);
            // FreePort returns a port whose listener has already stopped, so connections to it are
            // refused.
            Environment.SetEnvironmentVariable("ELVIRIX_SERVER", "http://127.0.0.1:" + FreePort());
            try
            {
                offline.ID = "offline-session";
                Leaderboard board = new Leaderboard(offline, Classic);
                // The result is not checked, because the send is expected to fail. The score stays
                // queued locally.
                Await(h => { board.SubmitScoreCompleted += h; board.SubmitScore(555); });
                offline.ID = "";
                // The form reads Manager.CurrentSession, so it shows the offline session's board.
                Manager.CurrentSession = offline;

                NorroNexLeaderboardForm form = Open<NorroNexLeaderboardForm>(() => NorroNexFormFactory.Factory.ShowForm("Leaderboard"));
                NorroNexListView<Score> list = Field<NorroNexListView<Score>>(form, "m_ListView");
                m_Game.RunUntil(() => list.Items.Count > 0);
                Assert.Contains(list.Items, s => 555.Equals(s.Value));
            }
            finally
            {
                // The queued score would go out with the next player's submit.
                Leaderboard local = new Leaderboard(offline, Classic);
                // Loads the locally held scores so each one can be taken out of the service's
                // cache.
                local.GetLocalScores();
                local.Scores.ForEach(ElviRix.Service.NorroNexServiceManager.LeaderboardService.RemoveCache);
                Environment.SetEnvironmentVariable("ELVIRIX_SERVER", server);
                // Set back to true so later tests do not run as if offline.
                Network.IsConnect = true;
                Manager.CurrentSession = online;
                // Besides the form manager's session, the static current session inside
                // NorroNexGameManager is put back to the online one through reflection.
                typeof(NorroNexGameManager).GetField("m_CurrentSession", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, online);
            }
        }

        [Fact]
        public void Achievements_lists_the_games_achievements_and_their_profile_shows_one()
        {
            NorroNexAchievementsForm form = Open<NorroNexAchievementsForm>(() => NorroNexFormFactory.Factory.ShowForm("Achievements"));
            NorroNexListView<Achievement> list = Field<NorroNexListView<Achievement>>(form, "m_ListView");
            m_Game.RunUntil(() => list.Items.Count == 2);
            // The game's two achievements, in this order.
            Assert.Equal(new[] { "First game", "Crazy game" }, list.Items.Select(a => a.Name));

            // Choosing an item opens its profile form, which fills in its labels over frames.
            Choose(list, a => a.ID == "CRAZY_GAME");
            NorroNexAchievementsProfileForm profile = (NorroNexAchievementsProfileForm)Manager.ActiveForm;
            NorroNexLabel howTo = Field<NorroNexLabel>(profile, "m_LabelHowto");
            m_Game.RunUntil(() => howTo.Text == "Finish a game in crazy mode.");
            Assert.Equal("20", Field<NorroNexLabel>(profile, "m_LabelPoint").Text);
        }

        [Fact]
        public void My_scores_lists_the_players_scores_in_this_game()
        {
            Register("ida");
            Submit(Session, Classic, 42);
            // The game's profile, which the manager asks for once the game's session opens.
            Await(h => { Session.GameGetProfileCompleted += h; Session.GetProfile(); });
            NorroNexMyScoreForm form = Open<NorroNexMyScoreForm>(() => new NorroNexMyScoreForm(Manager).Show());
            NorroNexListView<Score> list = Field<NorroNexListView<Score>>(form, "m_ListView");
            // The player has exactly one score, the 42 submitted above.
            m_Game.RunUntil(() => list.Items.Count == 1);
            Assert.Equal(new[] { "Fish", "Classic" }, new[] { list.Items[0].GameName, list.Items[0].LeaderboardName });
            Assert.Equal("42", list.Items[0].Value.ToString());
        }
        /// <summary>
        /// Leaves the session with an anonymous player. A non-anonymous player is logged off, and
        /// the log-off must succeed. An already anonymous player is left as is.
        /// </summary>
        void Anonymous()
        {
            MyPlayer player = Session.CurrentPlayer;
            if (!player.IsAnonymous)
            {
                Assert.True(Await(h => { player.LogoffCompleted += h; player.Logoff(); }).Result.ReturnValue);
            }
        }

        static void Follow(MyPlayer follower, Player followed)
        {
            // ReturnValue must be true, so a refused follow stops the test here.
            Assert.True(Await(h => { follower.AddFollowCompleted += h; follower.AddFollow(followed); }).Result.ReturnValue);
        }

        [Fact]
        public void Startup_offers_the_anonymous_player_to_log_on_and_its_button_opens_the_logon_form()
        {
            Anonymous();
            NorroNexStartupForm form = Open<NorroNexStartupForm>(() => NorroNexFormFactory.Factory.ShowForm("Startup"));
            NorroNexButton logon = Field<NorroNexButton>(form, "m_ButtonLogon");
            // The button's text is set during frames, so the test waits for the login text before
            // tapping.
            m_Game.RunUntil(() => logon.Text == Strings.LoginButton);
            Tap(logon);
            m_Game.RunUntil(() => Manager.ActiveForm is NorroNexLogonForm);
        }

        [Fact]
        public void Lobby_pages_show_the_lobby_the_players_centre_and_friends()
        {
            MyPlayer friend = Register("amy");
            MyPlayer me = Register("bob");
            Follow(me, friend);
            Follow(friend, me);
            Session.CurrentPlayer = me;

            NorroNexLobbyForm lobby = Open<NorroNexLobbyForm>(() => NorroNexFormFactory.Factory.ShowForm("Lobby"));
            Assert.True(Field<NorroNexButton>(lobby, "m_ButtonLeaderboards").Visible);
            Tap(Field<NorroNexButton>(lobby, "m_ButtonOnlinePlayer"));
            // The empty action only waits for the online-players form that the tap opened.
            NorroNexOnlinePlayerForm online = Open<NorroNexOnlinePlayerForm>(() => { });
            NorroNexListView<OnlinePlayer> players = Field<NorroNexListView<OnlinePlayer>>(online, "m_ListView");
            m_Game.RunUntil(() => players.Items.Count > 0);

            // "MyCenter" and "FirendsList" are factory names for further pages of the same
            // NorroNexLobbyForm type.
            NorroNexLobbyForm centre = Open<NorroNexLobbyForm>(() => NorroNexFormFactory.Factory.ShowForm("MyCenter"));
            NorroNexLabel followers = Field<NorroNexLabel>(centre, "m_LabelFollowersCount");
            // Friend follows me, so the centre's follower count reads 1.
            m_Game.RunUntil(() => followers.Text == "1" && followers.Visible);
            Assert.Equal(me.Title, Field<NorroNexButton>(centre, "m_ButtonTitle").Text);

            NorroNexLobbyForm friends = Open<NorroNexLobbyForm>(() => NorroNexFormFactory.Factory.ShowForm("FirendsList"));
            NorroNexListView<Player> list = Field<NorroNexListView<Player>>(friends, "m_FriendsListView");
            m_Game.RunUntil(() => list.Items.Count == 1);
            // The mutual follow makes friend the only entry in the friends list.
            Assert.Equal(friend.ID, list.Items[0].ID);
        }

        [Fact]
        public void Player_profile_follows_the_player_shown()
        {
            MyPlayer other = Register("cat");
            MyPlayer me = Register("dov");
            bool shownFollow = false;
            // The flag shows that the form's own follow-state request for the shown player has
            // completed, so the tap is not overtaken by a late answer.
            me.ShowFollowCompleted += (sender, e) => shownFollow = true;
            NorroNexPlayerProfileForm form = Open<NorroNexPlayerProfileForm>(() => new NorroNexPlayerProfileForm(Manager) { Player = new OnlinePlayer(other.ID, other.AccountName) }.Show());
            NorroNexButton follow = Field<NorroNexButton>(form, "m_ButtonFriend");
            // The form's own questions (profile, follow state) are answered before the tap.
            m_Game.RunUntil(() => shownFollow && form.Player.Profile != null && follow.Visible);
            Tap(follow);
            // After following, the button hides and the friend label shows.
            m_Game.RunUntil(() => Field<NorroNexLabel>(form, "m_LabelFriend").Visible && !follow.Visible);
            Player shown = form.Player;
            // Asks the server separately; the result's Tag carries the Player with its follow
            // state.
            AsyncEventArgs e = Await(h => { Session.CurrentPlayer.ShowFollowCompleted += h; Session.CurrentPlayer.ShowFollow(shown); });
            Assert.Equal(FollowState.FollowPlayer, ((Player)e.Result.Tag).FollowState);
        }

        [Fact]
        public void Announcements_list_the_games_and_everyones_and_the_profile_shows_one()
        {
            NorroNexAnnouncementForm form = Open<NorroNexAnnouncementForm>(() => NorroNexFormFactory.Factory.ShowForm("Announcement"));
            NorroNexListView<AnnouncementItem> list = Field<NorroNexListView<AnnouncementItem>>(form, "m_ListView");
            // The list holds two announcements: the game's own and one for everyone.
            m_Game.RunUntil(() => list.Items.Count == 2);
            Assert.Contains(list.Items, a => a.Title == "Welcome");

            Choose(list, a => a.Title == "Crazy mode");
            NorroNexAnnouncementProfileForm profile = (NorroNexAnnouncementProfileForm)Manager.ActiveForm;
            m_Game.RunUntil(() => Field<NorroNexLabel>(profile, "m_LabelDescription").Text == "The fish swim twice as fast in crazy mode.");
        }

        [Fact]
        public void My_games_list_the_played_games_and_the_game_profile_shows_the_chosen_one()
        {
            Register("eli");
            NorroNexMyGameForm form = Open<NorroNexMyGameForm>(() => new NorroNexMyGameForm(Manager).Show());
            NorroNexListView<MyGame> list = Field<NorroNexListView<MyGame>>(form, "m_ListView");
            m_Game.RunUntil(() => list.Items.Count == 1);
            Assert.Equal("Fish", list.Items[0].Name);

            // The predicate matches any item, so the only game in the list is chosen.
            Choose(list, g => true);
            NorroNexGameProfileForm profile = (NorroNexGameProfileForm)Manager.ActiveForm;
            NorroNexLabel title = Field<NorroNexLabel>(profile, "m_LabelTitle");
            m_Game.RunUntil(() => title.Text == "Fish");
        }

        [Fact]
        public void My_achievements_show_the_recent_ones_and_each_games_count()
        {
            MyPlayer me = Register("fox");
            Achievement achievement = new Achievement(Session, "FIRST_GAME");
            // Awarding FIRST_GAME gives the player one of the game's achievements before the form
            // opens.
            Assert.True(Await(h => { achievement.AwardCompleted += h; achievement.Award(); }).Result.ReturnValue);

            NorroNexMyAchievementsForm form = Open<NorroNexMyAchievementsForm>(() => new NorroNexMyAchievementsForm(Manager) { MyPlayer = me }.Show());
            NorroNexListView<GameAchievement> games = Field<NorroNexListView<GameAchievement>>(form, "m_ListView");
            m_Game.RunUntil(() => games.Items.Count == 1);
            // One game is listed, with 1 of its 2 achievements awarded.
            Assert.Equal(new[] { "Fish", "1", "2" }, new[] { games.Items[0].GameName, games.Items[0].AwardCount.ToString(), games.Items[0].TotalCount.ToString() });
            Assert.Equal("10", Field<NorroNexLabel[]>(form, "m_LabelList")[0].Text);

            // Choosing the game opens that game's achievements list, which must include the one
            // awarded.
            Choose(games, g => true);
            NorroNexAchievementsForm achievements = (NorroNexAchievementsForm)Manager.ActiveForm;
            NorroNexListView<Achievement> list = Field<NorroNexListView<Achievement>>(achievements, "m_ListView");
            m_Game.RunUntil(() => list.Items.Count > 0);
            Assert.Contains(list.Items, a => a.ID == "FIRST_GAME");
        }

        [Fact]
        public void Promoted_games_list_the_games_of_the_chosen_kind()
        {
            NorroNexPromoteGamesForm form = Open<NorroNexPromoteGamesForm>(() => NorroNexFormFactory.Factory.ShowForm("ElviRixGames"));
            NorroNexListView<MyGame> list = Field<NorroNexListView<MyGame>>(form, "m_ListView");
            // The first page has nothing to show, so the list displays its no-items text.
            m_Game.RunUntil(() => list.Text == AppResources.NoItems);
            m_Game.Invoke(() => Field<NorroNexPivot>(form, "m_Pivot").FoucsIndex = 1);
            m_Game.RunUntil(() => list.Items.Count == 2);
            // Both lists are sorted by name before the comparison, so the order the server returns
            // does not matter.
            Assert.Equal(new[] { "Fish", "Memory Cards" }, list.Items.Select(g => g.Name).OrderBy(n => n));
        }

        [Fact]
        public void About_shows_the_games_profile_and_offers_the_store_while_on_trial()
        {
            NorroNexAboutForm form = Open<NorroNexAboutForm>(() => new NorroNexAboutForm(Manager).Show());
            NorroNexLabel title = Field<NorroNexLabel>(form, "m_LabelTitle");
            m_Game.RunUntil(() => title.Text == "Fish");
            Assert.Equal("Author: Fish Studio", Field<NorroNexLabel>(form, "m_LabelAuthor").Text);
            // The marketplace button is visible while the game runs on trial.
            Assert.True(Field<NorroNexButton>(form, "m_ButtonMarketplace").Visible);
        }

        [Fact]
        public void Social_sign_in_goes_through_the_browser_and_the_manager_restores_its_form_after_deactivation()
        {
            Anonymous();
            TextWriter output = Console.Out;
            StringWriter shown = new StringWriter();
            // The SDK's browser opening is read back from the captured output.
            Console.SetOut(shown);
            try
            {
                NorroNexLogonForm logon = Open<NorroNexLogonForm>(() => NorroNexFormFactory.Factory.ShowLogon(LogonFormCategory.Social));
                NorroNexListView<SNSProvider> providers = Field<NorroNexListView<SNSProvider>>(logon, "m_ListView");
                m_Game.RunUntil(() => providers.Items.Count == 1);
                Choose(providers, p => p.Name == "Microblog");
                m_Game.RunUntil(() => Manager.ActiveForm.GetType().Name == "NorroNexSocialConnectForm" && shown.ToString().Contains("[Web browser]"));
                // Called as the phone does when the app leaves for the browser, so the manager
                // stores what it needs to restore.
                m_Game.Invoke(() => Manager.Deactivated());

                string address = shown.ToString().Split('\n').First(l => l.StartsWith("[Web browser]")).Substring("[Web browser] opens ".Length).Trim();
                using (System.Net.Http.HttpClient browser = new System.Net.Http.HttpClient())
                {
                    // Fetching the page stands in for the user signing in. The page must report
                    // success.
                    Assert.Contains("Success", browser.GetStringAsync(address).Result);
                }
                // Back from the browser, the app runs on from an activation, not a launch.
                m_Game.RunUntil(() => Microsoft.Phone.Shell.PhoneApplicationService.Current.StartupMode == Microsoft.Phone.Shell.StartupMode.Activate);
                // The phone ends the process; it comes back with no form.
                m_Game.CloseForms();

                // Called with a manager that has no forms, so the social connect form must come
                // back from what Deactivated stored.
                m_Game.Invoke(() => Manager.Activated(new Microsoft.Phone.Shell.ActivatedEventArgs(false)));
                // The connect form is matched by type name. The player's title must come from the
                // provider's sign-in.
                m_Game.RunUntil(() => Manager.ActiveForm != null && Manager.ActiveForm.GetType().Name == "NorroNexSocialConnectForm"
                    && Session.CurrentPlayer.Title == "Microblog player");
            }
            finally
            {
                Console.SetOut(output);
            }
        }

        /// <summary>The user at the phone's browser: signs in at the page shown, then goes back.</summary>
        sealed class Browser : TextReader
        {
            /// <summary>
            /// The captured console output, where the SDK writes each browser opening.
            /// </summary>
            readonly StringWriter m_Shown;

            public Browser(StringWriter shown)
            {
                m_Shown = shown;
            }

            /// <summary>
            /// Called when the SDK reads a line, that is, when it waits for the user at the
            /// browser. The reader takes the last opening, so each read follows the most recent
            /// one. With no opening written, Last throws InvalidOperationException. It then signs
            /// in by fetching the page and returns an empty line as the user's input.
            /// </summary>
            public override string ReadLine()
            {
                string address = m_Shown.ToString().Split('\n').Last(l => l.StartsWith("[Web browser] opens ")).Substring("[Web browser] opens ".Length).Trim();
                using (System.Net.Http.HttpClient browser = new System.Net.Http.HttpClient())
                {
                    Assert.Contains("Success", browser.GetStringAsync(address).Result);
                }
                return "";
            }
        }

        [Fact]
        public void Social_sign_in_completes_as_the_game_comes_back_from_the_browser()
        {
            Anonymous();
            PhoneApplicationService phone = PhoneApplicationService.Current;
            // The manager is wired to the phone service's events, so leaving for the browser and
            // coming back reach it as they would in the app.
            EventHandler<DeactivatedEventArgs> deactivated = (sender, e) => Manager.Deactivated();
            EventHandler<ActivatedEventArgs> activated = (sender, e) => Manager.Activated(e);
            phone.Deactivated += deactivated;
            phone.Activated += activated;
            TextWriter output = Console.Out;
            StringWriter shown = new StringWriter();
            Console.SetOut(shown);
            // A tapped social sign-in reads from Console.In, so Browser completes the sign-in at
            // that point.
            Console.SetIn(new Browser(shown));
            try
            {
                NorroNexLogonForm logon = Open<NorroNexLogonForm>(() => NorroNexFormFactory.Factory.ShowLogon(LogonFormCategory.Social));
                NorroNexListView<SNSProvider> providers = Field<NorroNexListView<SNSProvider>>(logon, "m_ListView");
                m_Game.RunUntil(() => providers.Items.Count == 1);
                Choose(providers, p => p.Name == "Microblog");
                // The active form is taken right after the choice: the social connect form.
                NorroNexForm connect = Manager.ActiveForm;
                // The OK button shows once the sign-in has completed.
                m_Game.RunUntil(() => Field<NorroNexButton>(connect, "m_ButtonOk").Visible);
                Assert.Equal("Microblog player", Field<NorroNexLabel>(connect, "m_LabelTitle").Text);
                Assert.Equal("Microblog player", Session.CurrentPlayer.Title);
            }
            finally
            {
                // Both handlers are removed so later tests do not forward phone events to this
                // manager.
                phone.Deactivated -= deactivated;
                phone.Activated -= activated;
                Console.SetIn(new StringReader(""));
                Console.SetOut(output);
            }
        }

        [Fact]
        public void Logon_centre_changes_the_photo_to_the_picture_chosen_and_cropped()
        {
            MyPlayer me = Register("gus");
            string blank = me.PhotoUrl;
            string picture = Path.Combine(Path.GetTempPath(), "photo-" + Guid.NewGuid().ToString("N") + ".png");
            m_Game.Invoke(() =>
            {
                // The texture is built on the game's thread because it needs the manager's
                // graphics device. It is a 120 by 160 solid colour picture, saved as a PNG under a
                // unique temp name.
                Microsoft.Xna.Framework.Graphics.Texture2D texture = new Microsoft.Xna.Framework.Graphics.Texture2D(Manager.GraphicsDevice, 120, 160);
                texture.SetData(Enumerable.Repeat(Microsoft.Xna.Framework.Color.Orange, 120 * 160).ToArray());
                using (FileStream file = File.Create(picture))
                {
                    texture.SaveAsPng(file, 120, 160);
                }
            });
            NorroNexLogonCenterForm centre = Open<NorroNexLogonCenterForm>(() => new NorroNexLogonCenterForm(Manager).Show());
            // The picture selection form reads the file path from Console.In.
            Console.SetIn(new StringReader(picture + "\n"));
            Tap(Field<NorroNexButton>(centre, "m_ButtonChangePhoto"));
            NorroNexPictureSelectionForm selection = Open<NorroNexPictureSelectionForm>(() => { });
            // While the picker is open, the centre waits in SelectionPicture.
            Assert.Equal(LogonCenterStates.SelectionPicture, centre.LogonCenterStates);
            NorroNexButton ok = Field<NorroNexButton>(selection, "m_ButtonOK");
            // The OK button is tapped twice. The test expects the centre back in Normal, with a
            // new photo URL, only after both taps.
            Tap(ok);
            Tap(ok);
            m_Game.RunUntil(() => Manager.ActiveForm == centre && centre.LogonCenterStates == LogonCenterStates.Normal && me.PhotoUrl != blank);
            using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
            {
                byte[] served = client.GetByteArrayAsync(me.PhotoUrl).Result;
                // FF D8 is the JPEG start-of-image marker, so the server serves the new photo as a
                // JPEG even though the file chosen was a PNG.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, served.Take(2));
            }
        }
    }
}
