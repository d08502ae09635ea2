// The game-server stand-in's game, online-player, announcement and promotion commands (see Server.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public partial class Server
    {
        void RegisterGameCommands()
        {
            m_Commands["Game.Search"] = SearchGames;
            m_Commands["Game.GetList"] = ListGames;
            m_Commands["Game.GetProfile"] = GetGameProfile;
            m_Commands["Game.GetCategory"] = call => new XElement("Categories", new XElement("GameCategory", m_Data.Elements("Category").Select(c => new XElement("Item", c.Attributes()))));
            m_Commands["Game.GetGamesOnDevice"] = GamesOnDevice;
            m_Commands["Game.GetOnlinePlayer"] = OnlinePlayers;
            m_Commands["Announcement.GetList"] = Announcements;
            m_Commands["Promotion.CreatePromotion"] = Promote;
        }

        XElement SearchGames(Call call)
        {
            SessionOf(call);
            string keyword = call["Keyword"] ?? "";
            return GameList(call, m_Games.Where(g => g.Name.Contains(keyword, StringComparison.OrdinalIgnoreCase) || g["Description"].Contains(keyword, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>The games of a category (its ID), of a type (App or Game) and with a tag, as they are asked for.</summary>
        XElement ListGames(Call call)
        {
            SessionOf(call);
            IEnumerable<Game> games = m_Games.Where(g => (call["Category"] == null || g["Category"] == call["Category"])
                && (call["Type"] == null || (string)CategoryOf(g).Attribute("Type") == call["Type"]) && (call["Tag"] == null || g["Tag"].Contains(call["Tag"])));
            return GameList(call, games);
        }

        XElement GameList(Call call, IEnumerable<Game> games)
        {
            List<Game> list = games.ToList();
            return new XElement("Games", new XAttribute("IsHaveData", call.More(list.Count)), new XElement("Games", call.Page(list).Select(g => new XElement("Game",
                new XAttribute("ID", g.ID), new XAttribute("Name", g.Name), new XAttribute("Description", g["Description"]), new XAttribute("MicroDescription", g["Description"]),
                new XAttribute("PhotoUrl", Blank), new XAttribute("PromotionIcon", Blank), new XAttribute("Developer", g["Developer"]), new XAttribute("DeveloperId", g["DeveloperId"]),
                new XAttribute("MarketplaceId", g["MarketplaceId"]), new XAttribute("Price", g["Price"]), new XAttribute("Category", (string)CategoryOf(g).Attribute("Description")),
                new XAttribute("DownloadNumber", Downloads(g)), new XAttribute("OnlineDeviceCount", m_Sessions.Values.Count(s => s.Game == g))))));
        }

        XElement GetGameProfile(Call call)
        {
            Session session = SessionOf(call);
            Game game = m_Games.FirstOrDefault(g => g.ID == call["Game_ID"]) ?? throw new Refusal(1001, "No such game: " + call["Game_ID"]);
            return GameProfile(game, session);
        }

        /// <summary>
        /// A game's profile, with the average of the ratings given with its scores, what the
        /// session's player has earned in it and which of their friends play it.
        /// </summary>
        XElement GameProfile(Game game, Session session)
        {
            Account viewer = session.Player;
            List<float> ratings = Ratings(game, null).ToList();
            return new XElement("Game", new XElement("ID", game.ID), new XElement("Name", game.Name), new XElement("Description", game["Description"]),
                new XElement("Developer", new XAttribute("ID", game["DeveloperId"]), new XAttribute("Email", game["Email"]), game["Developer"]),
                new XElement("Price", new XAttribute("Currency", game["Currency"]), game["Price"]), new XElement("Version", game["Version"]),
                new XElement("VersionName", game["Version"]), new XElement("Category", (string)CategoryOf(game).Attribute("Description")),
                new XElement("Released", game["Released"]), new XElement("SupportDevices", game["SupportDevices"]), new XElement("GameRating", game["GameRating"]),
                new XElement("ElviRixFeature", ""), new XElement("URL", ""), new XElement("ImageURL", Blank),
                new XElement("GameEvaluation", ratings.Count > 0 ? ratings.Average().ToString() : ""), new XElement("Tag", game["Tag"]),
                new XElement("DownloadNumber", Downloads(game)), new XElement("OnlineDeviceCount", m_Sessions.Values.Count(s => s.Game == game)),
                new XElement("MarketplaceID", game["MarketplaceId"]),
                new XElement("Achievements", new XAttribute("Total", game.Achievements.Count()), new XAttribute("Earned", game.Achievements.Count(a => EarnedOf(a, session.Who) != null))),
                new XElement("Friends", viewer == null ? null : m_Accounts.Where(a => FollowState(viewer, a) == 3 && a.Played.ContainsKey(game)).Select(a => Friend(viewer, a))));
        }

        /// <summary>The ratings given with the scores of the game's leaderboards, by the player who or by everyone (null); 0 is none given.</summary>
        IEnumerable<float> Ratings(Game game, string who)
        {
            return m_Entries.Where(e => game.Boards.Contains(e.Board) && (who == null || e.Who == who)).Select(e => float.Parse(e.Rating)).Where(r => r > 0);
        }

        XElement CategoryOf(Game game)
        {
            return m_Data.Elements("Category").First(c => (string)c.Attribute("ID") == game["Category"]);
        }

        /// <summary>How many devices and players have opened the game.</summary>
        int Downloads(Game game)
        {
            return m_Devices.Keys.Count(d => d.Game == game) + m_Accounts.Count(a => a.Played.ContainsKey(game));
        }

        XElement GamesOnDevice(Call call)
        {
            string device = call["DeviceId"] ?? "";
            return new XElement("Games", new XElement("Items", m_Devices.Where(d => d.Key.Device == device).Select(d => new XElement("Item",
                new XElement("Id", d.Key.Game.ID), new XElement("Name", d.Key.Game.Name), new XElement("Description", d.Key.Game["Description"]),
                new XElement("PhotoUrl", Blank), new XElement("MarketplaceId", d.Key.Game["MarketplaceId"]), new XElement("LastAccess", new XAttribute("LastActivityTime", Stamp(d.Value)))))));
        }

        /// <summary>The registered players with a session of the session's game open.</summary>
        XElement OnlinePlayers(Call call)
        {
            Session session = SessionOf(call);
            List<Account> players = m_Sessions.Values.Where(s => s.Game == session.Game && s.Player != null).Select(s => s.Player).Distinct().ToList();
            return new XElement("Online", new XElement("Players", new XAttribute("IsHaveData", call.More(players.Count)), call.Page(players).Select(a => PlayerElement("Player", session.Player, a))));
        }

        /// <summary>The announcements of the session's game and those of games.xml for every game.</summary>
        XElement Announcements(Call call)
        {
            Game game = SessionOf(call).Game;
            return new XElement("Announcement", new XElement("Items", game.Data.Elements("Announcement").Concat(m_Data.Elements("Announcement")).Select(a => new XElement("Item",
                new XElement("ID", (string)a.Attribute("ID")), new XElement("Publisher", a.Parent == game.Data ? game.ID : ""), new XElement("PublisherName", a.Parent == game.Data ? game.Name : ""),
                new XElement("Title", (string)a.Attribute("Title")), new XElement("Text", (string)a.Attribute("Text")), new XElement("Type", (string)a.Attribute("Type")),
                new XElement("Level", (string)a.Attribute("Level"))))));
        }

        XElement Promote(Call call)
        {
            SessionOf(call);
            Game game = m_Games.FirstOrDefault(g => g.ID == call["PromotionGameId"]) ?? throw new Refusal(1001, "No such game: " + call["PromotionGameId"]);
            return new XElement("Promotion", new XAttribute("GameID", game.ID));
        }
    }
}
