// The game-server stand-in's session, account, score, achievement and time commands (see Server.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public partial class Server
    {
        void RegisterCommands()
        {
            m_Commands["Logon.CreateSession"] = CreateSession;
            m_Commands["Logon.QuerySession"] = call => new XElement("Session", GameSession(SessionOf(call)), SessionOwner(SessionOf(call)));
            m_Commands["Logon.CloseSession"] = CloseSession;
            m_Commands["Logon.CreateAccount"] = CreateAccount;
            m_Commands["Logon.Logon"] = call => LoggedOn(SessionOf(call), SignIn(call, SessionOf(call).Game));
            m_Commands["Logon.Logoff"] = Logoff;
            m_Commands["Leaderboard.SubmitScore"] = SubmitScore;
            m_Commands["Leaderboard.GetHighScores"] = GetHighScores;
            m_Commands["Leaderboard.GetFriendsScores"] = GetFriendsScores;
            m_Commands["Player.GetMyScores"] = GetMyScores;
            m_Commands["Achievements.Award"] = Award;
            m_Commands["Achievements.GetProfile"] = GetAchievementProfile;
            m_Commands["Game.GetAchievements"] = GetAchievements;
            m_Commands["Game.GetLeaderboards"] = call => new XElement("Game", new XElement("Leaderboards", SessionOf(call).Game.Boards.Select(Leaderboard)));
            m_Commands["Tools.UtcNow"] = call => new XElement("UtcNow", Stamp(DateTime.UtcNow));
            RegisterSocialCommands();
            RegisterGameCommands();
        }

        #region Sessions and accounts

        /// <summary>
        /// Opens a session for the game whose secret key is sent: for the stored account when
        /// Account and Password come with it, for the social sign-in a known Token names, else
        /// for the anonymous player.
        /// </summary>
        XElement CreateSession(Call call)
        {
            Game game = m_Games.FirstOrDefault(g => g.SecretKey != null && g.SecretKey == call["Secret_key"]) ?? throw new Refusal(1001, "No game has this secret key.");
            Session session = new Session { Game = game, Anonymous = call["Anonymous"] ?? "" };
            Account social;
            if (call["Account"] != null)
            {
                Played(session, SignIn(call, game));
            }
            else if (call["Token"] != null && m_SignIns.TryGetValue(call["Token"], out social))
            {
                Played(session, social);
            }
            m_Sessions.Add(session.ID, session);
            m_Devices[(call["Device_ID"] ?? "", game)] = DateTime.UtcNow;
            return new XElement("Session", SessionOwner(session), GameSession(session), GameProfile(game, session),
                new XElement("Leaderboards", game.Boards.Select(Leaderboard)), ValidList(session.Player));
        }

        /// <summary>Signs the player in on the session, as one who plays its game now.</summary>
        static void Played(Session session, Account account)
        {
            session.Player = account;
            account.Played[session.Game] = DateTime.UtcNow;
        }

        XElement CloseSession(Call call)
        {
            Session session = SessionOf(call);
            m_Sessions.Remove(session.ID);
            return new XElement("Session", new XElement("GameSession", new XAttribute("State", 2), new XAttribute("Timeout", 0), session.ID));
        }

        XElement CreateAccount(Call call)
        {
            Session session = SessionOf(call);
            string name = Decrypt(call["Account"], session.Game), password = Decrypt(call["Password"], session.Game);
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
            {
                throw new Refusal(1002, "The account name or password cannot be read.");
            }
            if (m_Accounts.Any(a => a.Name == name))
            {
                throw new Refusal(1003, "The account name is taken.");
            }
            Account account = new Account { Name = name, Password = password, Title = call["Title"] ?? name, PhotoUrl = Blank };
            m_Accounts.Add(account);
            return LoggedOn(session, account);
        }

        Account SignIn(Call call, Game game)
        {
            string name = Decrypt(call["Account"], game);
            Account account = m_Accounts.FirstOrDefault(a => a.Name == name);
            if (account == null || account.Password != Decrypt(call["Password"], game))
            {
                throw new Refusal(1002, "Wrong account name or password.");
            }
            return account;
        }

        XElement LoggedOn(Session session, Account account)
        {
            Played(session, account);
            return new XElement("Logon", new XElement("GameSession", session.ID), Owner(account), ValidList(account));
        }

        XElement Logoff(Call call)
        {
            Session session = SessionOf(call);
            session.Player = null;
            return new XElement("Logoff", new XElement("GameSession", new XAttribute("UID", Uid(session.Anonymous)), session.ID));
        }

        static XElement GameSession(Session session)
        {
            return new XElement("GameSession", new XAttribute("GameID", session.Game.ID), new XAttribute("State", 1),
                new XAttribute("Timeout", 1800), new XAttribute("IsSDSO", true), session.ID);
        }

        static XElement SessionOwner(Session session)
        {
            if (session.Player == null)
            {
                return new XElement("Owner", new XAttribute("Type", "Anonymous"), new XAttribute("UID", Uid(session.Anonymous)));
            }
            XElement owner = Owner(session.Player);
            owner.SetAttributeValue("Type", session.Player.Social ? "Social" : "Normal");
            return owner;
        }

        static XElement Leaderboard(Board board)
        {
            return new XElement("Leaderboard", new XAttribute("ID", board.ID), new XAttribute("Title", board.Title),
                new XAttribute("DataType", board.DataType), new XAttribute("PhotoUrl", ""));
        }

        #endregion

        #region Scores

        XElement SubmitScore(Call call)
        {
            Session session = SessionOf(call);
            Account player = TicketOf(call);
            Board board = BoardOf(session.Game, call["Leaderboard_ID"]);
            Entry entry = new Entry
            {
                Board = board, Who = player != null ? player.ID : call["Anonymous"], Text = call["Score"], Value = ValueOf(board, call["Score"]),
                Rating = call["UserRating"] ?? "0", Comment = call["Comment"] ?? "", Time = DateTime.UtcNow,
            };
            m_Entries.Add(entry);
            List<Entry> standings = Standings(board, DateTime.MinValue);
            int rank = 1 + standings.Count(e => e.Who != entry.Who && e.Value > entry.Value), best = standings.FindIndex(e => e.Who == entry.Who) + 1;
            XElement score = new XElement("Score", Identity(entry.Who), new XAttribute("Score", entry.Text), new XAttribute("UersRating", entry.Rating),
                new XAttribute("Comment", entry.Comment), Rank("BeatenNumber", rank, standings.Count));
            score.Element("Rank").SetAttributeValue("DateTime", Stamp(entry.Time));
            XElement mine = Rank("Beaten", best, standings.Count);
            mine.SetAttributeValue("Value", standings[best - 1].Text);
            return new XElement("Leaderboard", new XAttribute("ID", board.ID), new XAttribute("Title", board.Title), new XAttribute("DataType", board.DataType), score, mine);
        }

        XElement GetHighScores(Call call)
        {
            Session session = SessionOf(call);
            int range = call.Int("Time_Range", 0);
            Board board = BoardOf(session.Game, call["Leaderboard_ID"]);
            return Scores(board, Standings(board, range == 0 ? DateTime.MinValue : DateTime.UtcNow.AddDays(range == 1 ? -1 : -7)), session, call);
        }

        /// <summary>The scores of the player (Player_ID) and of the players who are their friends.</summary>
        XElement GetFriendsScores(Call call)
        {
            Session session = SessionOf(call);
            Account player = AccountOf(call["Player_ID"]) ?? throw new Refusal(1008, "Only a registered player has friends.");
            Board board = BoardOf(session.Game, call["Leaderboard_ID"]);
            List<Entry> standings = Standings(board, DateTime.MinValue).Where(e => AccountOf(e.Who) is Account a && (a == player || FollowState(player, a) == 3)).ToList();
            return Scores(board, standings, session, call);
        }

        /// <summary>
        /// A page of standings, best first unless Sort is 1, each row with its rank; with MyScore
        /// when the session's signed-in player has a score among them.
        /// </summary>
        XElement Scores(Board board, List<Entry> standings, Session session, Call call)
        {
            IEnumerable<XElement> rows = standings.Select((e, i) => new XElement("Score", Identity(e.Who), new XAttribute("IsMyself", e.Who == session.Who),
                new XAttribute("Rank", i + 1), new XAttribute("Score", e.Text), Rank("Beaten", i + 1, standings.Count)));
            XElement reply = new XElement("Leaderboard", new XAttribute("ID", board.ID), new XAttribute("Title", board.Title), new XAttribute("DataType", board.DataType),
                new XElement("Scores", call.Page(call["Sort"] == "1" ? rows.Reverse() : rows)));
            int mine = standings.FindIndex(e => e.Who == session.Who);
            if (session.Player != null && mine >= 0)
            {
                reply.Add(new XElement("MyScore", new XElement("Score", Identity(session.Who), new XAttribute("Score", standings[mine].Text),
                    new XAttribute("LastTime", Stamp(standings[mine].Time))), Rank("Beaten", mine + 1, standings.Count)));
            }
            return reply;
        }

        XElement GetMyScores(Call call)
        {
            Game game = GameOf(call);
            string who = call["Player_ID"];
            XElement scores = new XElement("Scores");
            foreach (Board board in game.Boards)
            {
                List<Entry> standings = Standings(board, DateTime.MinValue);
                int mine = standings.FindIndex(e => e.Who == who);
                if (mine >= 0)
                {
                    scores.Add(new XElement("Leaderboard", new XAttribute("Id", board.ID), new XAttribute("Name", board.Title), new XAttribute("Score", standings[mine].Text),
                        new XAttribute("Rank", mine + 1), Rank("Beaten", mine + 1, standings.Count)));
                }
            }
            return new XElement("MyScores", scores, new XElement("Achievements", game.Achievements.Select(a => AchievementOf(a, who))));
        }

        /// <summary>Each player's best score on the board since the given time, best first.</summary>
        List<Entry> Standings(Board board, DateTime since)
        {
            return m_Entries.Where(e => e.Board == board && e.Time >= since).GroupBy(e => e.Who)
                .Select(g => g.MaxBy(e => e.Value)).OrderByDescending(e => e.Value).ToList();
        }

        static double ValueOf(Board board, string text)
        {
            try
            {
                switch (board.DataType)
                {
                    case "Float":
                        return float.Parse(text);
                    case "DateTime":
                        return TimeSpan.Parse(text).TotalSeconds;
                    default:
                        return int.Parse(text);
                }
            }
            catch (Exception)
            {
                throw new Refusal(1007, "The score is not of the leaderboard's type " + board.DataType + ": " + text);
            }
        }

        /// <summary>Who a score row is: a registered player, or an anonymous one by its UID.</summary>
        object[] Identity(string who)
        {
            Account account = AccountOf(who);
            if (account == null)
            {
                return new object[] { new XAttribute("Type", "Anonymous"), new XAttribute("Anonymous", who), new XAttribute("UID", Uid(who)), new XAttribute("PhotoUrl", Blank) };
            }
            return new object[] { new XAttribute("Type", "Normal"), new XAttribute("PlayerID", account.ID), new XAttribute("Account", account.Name),
                new XAttribute("Title", account.Title), new XAttribute("PhotoUrl", account.PhotoUrl) };
        }

        #endregion

        #region Achievements

        XElement Award(Call call)
        {
            Session session = SessionOf(call);
            Account player = TicketOf(call);
            string who = player != null ? player.ID : call["Anonymous"];
            XElement achievement = AchievementIn(session.Game.Achievements, call["Achievement_ID"]);
            Earned earned = EarnedOf(achievement, who);
            if (earned == null)
            {
                earned = new Earned { Achievement = achievement, Who = who, Score = call["GameScore"] ?? "", Online = call["IsOnline"] ?? "True", Time = DateTime.UtcNow };
                m_Earned.Add(earned);
            }
            return new XElement("Awarded", AchievementOf(achievement, who), new XElement("Award", new XAttribute("EarnedOnline", earned.Online),
                new XAttribute("GameScore", earned.Score), new XAttribute("EarnedDateTime", Stamp(earned.Time))));
        }

        /// <summary>An achievement of the session's game, or of any game without a session, for the player Player_Id.</summary>
        XElement GetAchievementProfile(Call call)
        {
            XElement achievement = AchievementIn(call["Game_Session"] != null ? SessionOf(call).Game.Achievements : m_Games.SelectMany(g => g.Achievements), call["Achievement_ID"]);
            XElement game = achievement.Parent;
            string who = call["Player_Id"];
            Earned earned = EarnedOf(achievement, who);
            Account viewer = AccountOf(who);
            return new XElement("Achievement",
                new XElement("Profile", new XAttribute("ID", achievement.Attribute("ID").Value),
                    new XElement("Name", achievement.Attribute("Title").Value), new XElement("Description", achievement.Attribute("Description").Value),
                    new XElement("GameId", game.Attribute("ID").Value), new XElement("GameName", game.Attribute("Name").Value),
                    new XElement("HowtoEarn", achievement.Attribute("HowtoEarn").Value), new XElement("IsSecret", achievement.Attribute("IsSecret").Value),
                    new XElement("Image", ""), new XElement("Point", achievement.Attribute("Point").Value),
                    new XElement("AchievementStatistics", new XAttribute("Value", m_Earned.Count(e => e.Achievement == achievement)))),
                earned == null ? null : new XElement("Award", new XAttribute("EarnedOnline", earned.Online), new XAttribute("EarnedDateTime", Stamp(earned.Time))),
                new XElement("Friends", viewer == null ? null : m_Accounts.Where(a => FollowState(viewer, a) == 3 && EarnedOf(achievement, a.ID) != null).Select(a => Friend(viewer, a))));
        }

        XElement GetAchievements(Call call)
        {
            Game game = GameOf(call);
            string who = call["Player_ID"];
            Account owner = AccountOf(who);
            List<XElement> achievements = game.Achievements.ToList();
            return new XElement("Game", new XAttribute("ID", game.ID), new XAttribute("Name", game.Name),
                owner == null ? null : new XElement("Owner", new XAttribute("ID", owner.ID), new XAttribute("AccountName", owner.Name), new XAttribute("Title", owner.Title)),
                new XElement("Achievements", new XAttribute("IsHaveData", call.More(achievements.Count)), call.Page(achievements).Select(a => AchievementOf(a, who))));
        }

        static XElement AchievementIn(IEnumerable<XElement> achievements, string id)
        {
            return achievements.FirstOrDefault(a => a.Attribute("ID").Value == id) ?? throw new Refusal(1005, "No such achievement: " + id);
        }

        Earned EarnedOf(XElement achievement, string who)
        {
            return m_Earned.FirstOrDefault(e => e.Achievement == achievement && e.Who == who);
        }

        /// <summary>An achievement as the lists give it, earned or not by the player who.</summary>
        XElement AchievementOf(XElement achievement, string who)
        {
            Earned earned = EarnedOf(achievement, who);
            return new XElement("Achievement", achievement.Attributes().Where(a => a.Name != "HowtoEarn"), new XAttribute("ImageUrl", ""),
                new XAttribute("IsEarned", earned != null), earned == null ? null : new XAttribute("EarnedDateTime", Stamp(earned.Time)));
        }

        #endregion
    }
}
