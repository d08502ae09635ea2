using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;
using ElviRix.Forms;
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
        const string Classic = "YOUR_LEADERBOARD_ID";
        readonly FormsGame m_Game;

        public FormsTests(FormsGame game)
        {
            m_Game = game;
            Environment.SetEnvironmentVariable("ELVIRIX_SERVER", game.Server.Server.Address);
            List<NorroNexForm> forms = Field<List<NorroNexForm>>(Manager, "m_Forms");
            m_Game.Invoke(() => forms.ForEach(f => f.Close()));
            m_Game.RunUntil(() => Manager.ActiveForm == null);
        }

        NorroNexFormManager Manager => m_Game.Manager;

        GameSession Session => m_Game.Manager.CurrentSession;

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
            m_Game.Invoke(open);
            m_Game.RunUntil(() => Manager.ActiveForm is T);
            return (T)Manager.ActiveForm;
        }

        void ShowForm(string name)
        {
            m_Game.Invoke(() => NorroNexFormFactory.Factory.ShowForm(name));
        }

        /// <summary>A new account, logged on as the session's current player.</summary>
        MyPlayer Register(string title)
        {
            MyPlayer player = new MyPlayer(Session);
            SessionTests.Register(player, title + Guid.NewGuid().ToString("N").Substring(0, 8));
            Assert.Same(player, Session.CurrentPlayer);
            return player;
        }

        static void Submit(GameSession session, string board, int score)
        {
            Leaderboard leaderboard = new Leaderboard(session, board);
            Assert.True(Await(h => { leaderboard.SubmitScoreCompleted += h; leaderboard.SubmitScore(score); }).Result.ReturnValue);
        }

        [Fact]
        public void Logon_form_logs_on_with_what_the_keyboard_typed_and_shows_why_when_it_cannot()
        {
            MyPlayer known = Register("kim");
            string account = known.AccountName;
            Await(h => { known.LogoffCompleted += h; known.Logoff(); });
            TextWriter output = Console.Out;
            StringWriter shown = new StringWriter();
            try
            {
                Console.SetOut(shown);
                NorroNexLogonForm form = Open<NorroNexLogonForm>(() => NorroNexFormFactory.Factory.ShowForm("Logon"));
                NorroNexTextBox accountBox = Field<NorroNexTextBox>(form, "m_TextAccount");
                NorroNexTextBox passwordBox = Field<NorroNexTextBox>(form, "m_TextPassword");
                Console.SetIn(new StringReader(account + "\nwrong\n"));
                Tap(accountBox);
                m_Game.RunUntil(() => accountBox.Text == account);
                Tap(passwordBox);
                m_Game.RunUntil(() => passwordBox.Text == "wrong");

                Tap(Field<NorroNexButton>(form, "m_ButtonOk"));
                m_Game.RunUntil(() => shown.ToString().Contains("Could not log on") && !Guide.IsVisible, 5);
                Assert.Same(form, Manager.ActiveForm);
                Assert.True(Session.CurrentPlayer.IsAnonymous);

                Console.SetIn(new StringReader("secret\n"));
                Tap(passwordBox);
                m_Game.RunUntil(() => passwordBox.Text == "secret");
                Tap(Field<NorroNexButton>(form, "m_ButtonOk"));
                m_Game.RunUntil(() => Manager.ActiveForm == null);
                Assert.Equal(account, Session.CurrentPlayer.AccountName);
                Assert.False(Session.CurrentPlayer.IsAnonymous);
            }
            finally
            {
                Console.SetIn(new StringReader(""));
                Console.SetOut(output);
            }
        }

        [Fact]
        public void Logon_form_creates_an_account_and_logs_on_with_it()
        {
            NorroNexLogonForm form = Open<NorroNexLogonForm>(() => NorroNexFormFactory.Factory.ShowLogon(LogonFormCategory.CreateNewAccount));
            string account = "new" + Guid.NewGuid().ToString("N").Substring(0, 8);
            m_Game.Invoke(() =>
            {
                Field<NorroNexTextBox>(form, "m_TextAccount").Text = account;
                Field<NorroNexTextBox>(form, "m_TextPassword").Text = "secret";
                Field<NorroNexTextBox>(form, "m_TextName").Text = "Nia";
            });
            Tap(Field<NorroNexButton>(form, "m_ButtonOk"));
            m_Game.RunUntil(() => Manager.ActiveForm == null);
            Assert.Equal(account, Session.CurrentPlayer.AccountName);
            Assert.Equal("Nia", Session.CurrentPlayer.Title);
        }

        [Fact]
        public void Logon_centre_logs_off_and_switches_account()
        {
            Register("lee");
            NorroNexLogonCenterForm centre = Open<NorroNexLogonCenterForm>(() => new NorroNexLogonCenterForm(Manager).Show());
            Assert.Equal(Session.CurrentPlayer.Title, Field<NorroNexLabel>(centre, "m_LabelTitle").Text);
            Tap(Field<NorroNexButton>(centre, "m_ButtonSwitchUser"));
            m_Game.RunUntil(() => Manager.ActiveForm is NorroNexLogonForm && centre.State == NorroNexFormState.Closed);

            centre = Open<NorroNexLogonCenterForm>(() => new NorroNexLogonCenterForm(Manager).Show());
            Tap(Field<NorroNexButton>(centre, "m_ButtonLogoff"));
            m_Game.RunUntil(() => centre.State == NorroNexFormState.Closed);
            Assert.True(Session.CurrentPlayer.IsAnonymous);
        }

        [Fact]
        public void Pause_form_pauses_the_game_and_its_return_resumes_it()
        {
            NorroNexPauseForm form = Open<NorroNexPauseForm>(() => NorroNexFormFactory.Factory.ShowForm("Pause"));
            Assert.Equal(NorroNexGameState.Form, Manager.GameState);
            Tap(Field<NorroNexButton>(form, "m_ButtonReturn"));
            m_Game.RunUntil(() => Manager.ActiveForm == null);
            Assert.Equal(NorroNexGameState.Playing, Manager.GameState);
        }

        [Fact]
        public void Leaderboard_selection_lists_the_games_boards_and_opens_the_chosen_ones_pages()
        {
            MyPlayer friend = Register("fay");
            Submit(Session, Classic, 300);
            MyPlayer me = Register("max");
            Submit(Session, Classic, 200);

            NorroNexLeaderboardSelectionForm selection = Open<NorroNexLeaderboardSelectionForm>(() => NorroNexFormFactory.Factory.ShowForm("Leaderboard"));
            NorroNexListView<LeaderboardProfile> boards = Field<NorroNexListView<LeaderboardProfile>>(selection, "m_ListView");
            Assert.Equal(new[] { "Classic", "Crazy" }, boards.Items.Select(p => p.Title));

            Choose(boards, p => p.ID == Classic);
            NorroNexLeaderboardForm form = (NorroNexLeaderboardForm)Manager.ActiveForm;
            NorroNexListView<Score> list = Field<NorroNexListView<Score>>(form, "m_ListView");
            NorroNexPivot pivot = Field<NorroNexPivot>(form, "m_Pivot");
            m_Game.RunUntil(() => list.Items.Count == 2);
            Assert.Equal(new[] { "300", "200" }, list.Items.Select(s => s.Value.ToString()));

            foreach (int page in new[] { 1, 2 })
            {
                m_Game.Invoke(() => pivot.FoucsIndex = page);
                m_Game.RunUntil(() => list.Items.Count == 2);
            }
            m_Game.Invoke(() => pivot.FoucsIndex = 4);
            m_Game.RunUntil(() => list.Items.Count == 1);
            Assert.Equal("200", list.Items.Single().Value.ToString());
        }

        [Fact]
        public void Leaderboard_offline_shows_the_scores_that_wait_to_be_sent()
        {
            GameSession online = Session;
            string server = Environment.GetEnvironmentVariable("ELVIRIX_SERVER");
            GameSession offline = NorroNexGameManager.CreateSession(FishSecretKey);
            Environment.SetEnvironmentVariable("ELVIRIX_SERVER", "http://127.0.0.1:" + FreePort());
            try
            {
                offline.ID = "offline-session";
                Leaderboard board = new Leaderboard(offline, Classic);
                Await(h => { board.SubmitScoreCompleted += h; board.SubmitScore(555); });
                offline.ID = "";
                Manager.CurrentSession = offline;
                Network.IsConnect = false;

                NorroNexLeaderboardForm form = Open<NorroNexLeaderboardForm>(() => NorroNexFormFactory.Factory.ShowForm("Leaderboard"));
                NorroNexListView<Score> list = Field<NorroNexListView<Score>>(form, "m_ListView");
                m_Game.RunUntil(() => list.Items.Count > 0);
                Assert.Contains(list.Items, s => 555.Equals(s.Value));
            }
            finally
            {
                // The queued score would go out with the next player's submit.
                Leaderboard local = new Leaderboard(offline, Classic);
                local.GetLocalScores();
                local.Scores.ForEach(ElviRix.Service.NorroNexServiceManager.LeaderboardService.RemoveCache);
                Environment.SetEnvironmentVariable("ELVIRIX_SERVER", server);
                Network.IsConnect = true;
                Manager.CurrentSession = online;
                typeof(NorroNexGameManager).GetField("m_CurrentSession", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, online);
            }
        }

        [Fact]
        public void Achievements_lists_the_games_achievements_and_their_profile_shows_one()
        {
            NorroNexAchievementsForm form = Open<NorroNexAchievementsForm>(() => NorroNexFormFactory.Factory.ShowForm("Achievements"));
            NorroNexListView<Achievement> list = Field<NorroNexListView<Achievement>>(form, "m_ListView");
            m_Game.RunUntil(() => list.Items.Count == 2);
            Assert.Equal(new[] { "First game", "Crazy game" }, list.Items.Select(a => a.Name));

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
            NorroNexMyScoreForm form = Open<NorroNexMyScoreForm>(() => new NorroNexMyScoreForm(Manager).Show());
            NorroNexListView<Score> list = Field<NorroNexListView<Score>>(form, "m_ListView");
            m_Game.RunUntil(() => list.Items.Count == 1);
            Assert.Equal("Classic", list.Items[0].LeaderboardName);
            Assert.Equal("42", list.Items[0].Value.ToString());
        }
    }
}
