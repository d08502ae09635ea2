// The game-server stand-in's player, friend, message, status, notification, task, social-network
// and photo commands (see Server.cs).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
    public partial class Server
    {
        void RegisterSocialCommands()
        {
            m_Commands["Player.Search"] = SearchPlayers;
            m_Commands["Player.GetProfile"] = GetPlayerProfile;
            m_Commands["Player.GetMyGames"] = GetMyGames;
            m_Commands["Player.GetFriends"] = GetFriends;
            m_Commands["Player.UploadLocation"] = UploadLocation;
            m_Commands["Player.GetLocation"] = GetLocation;
            m_Commands["Social.AddFollow"] = call => Follow(call, (me, other) =>
            {
                if (me.Follows.Add(other))
                {
                    Notify(other, FollowState(me, other) == 3 ? "NewFriend" : "NewFollower", me.Title + " follows you.", me.ID);
                }
            });
            m_Commands["Social.RemoveFollow"] = call => Follow(call, (me, other) => me.Follows.Remove(other));
            m_Commands["Social.ShowFollow"] = call => Follow(call, (me, other) => { });
            m_Commands["Social.GetMessageThreads"] = GetMessageThreads;
            m_Commands["Social.GetMessages"] = GetMessages;
            m_Commands["Social.SendMessage"] = SendMessage;
            m_Commands["Social.HomeTimeline"] = HomeTimeline;
            m_Commands["Social.UpdateStatus"] = call => new XElement("Post", StatusElement("Status", Post(call)));
            m_Commands["Social.Comment"] = Comment;
            m_Commands["Social.Repost"] = Repost;
            m_Commands["Social.GetComments"] = call => new XElement("Status", new XElement("Status", Listed(call, "Comments", "Comment", StatusOf(call["Status_Id"]).Comments)));
            m_Commands["Social.GetReposts"] = call => new XElement("Status", Listed(call, "Reposts", "Repost", StatusOf(call["Status_Id"]).Reposts));
            m_Commands["Social.DeleteStatus"] = DeleteStatus;
            m_Commands["Social.DeleteComment"] = DeleteComment;
            m_Commands["Notify.List"] = ListNotifications;
            m_Commands["Notify.Reset"] = ResetNotification;
            m_Commands["Logon.RegisterNotificationUri"] = RegisterNotificationUri;
            m_Commands["Task.GetActivatedList"] = call => Tasks(call, false);
            m_Commands["Task.GetFinalizedList"] = call => Tasks(call, true);
            m_Commands["SNS.GetAvailableProviders"] = call => new XElement("Providers", ValidList(SessionOf(call).Player));
            m_Commands["SNS.GetLoginResult"] = SocialLoginResult;
            m_Commands["SNS.UpdateStatus"] = SocialUpdateStatus;
            m_Commands["Logon.UploadPhoto"] = UploadPhoto;
        }

        #region Players and friends

        XElement SearchPlayers(Call call)
        {
            string keyword = call["Keyword"] ?? "";
            Account viewer = AccountOf(call["Player_ID"]);
            List<Account> found = m_Accounts.Where(a => a.Name.Contains(keyword, StringComparison.OrdinalIgnoreCase) || a.Title.Contains(keyword, StringComparison.OrdinalIgnoreCase)).ToList();
            return new XElement("Search", new XAttribute("IsHaveData", call.More(found.Count)), new XElement("Players", call.Page(found).Select(a => PlayerElement("Player", viewer, a))));
        }

        /// <summary>The profile of Player_ID as the player with the ticket, if any, sees it.</summary>
        XElement GetPlayerProfile(Call call)
        {
            Account viewer = TicketOf(call), account = PlayerOf(call["Player_ID"]);
            List<Earned> earned = m_Earned.Where(e => e.Who == account.ID).ToList();
            return new XElement("Player",
                new XElement("Profile", new XAttribute("ID", account.ID), new XAttribute("State", IsOnline(account) ? "Online" : "Offline"),
                    new XAttribute("FollowStates", FollowState(viewer, account)), new XElement("Name", account.Title),
                    new XElement("Motto", ""), new XElement("Region", ""), new XElement("Party", ""), new XElement("HomePage", ""),
                    new XElement("Friends", m_Accounts.Count(a => FollowState(account, a) == 3)), new XElement("Following", account.Follows.Count),
                    new XElement("Followers", m_Accounts.Count(a => a.Follows.Contains(account))), new XElement("Listed", 0),
                    new XElement("Points", earned.Sum(e => (int)e.Achievement.Attribute("Point"))), new XElement("MyGames", account.Played.Count),
                    new XElement("FavoriteGames", 0), new XElement("MyAchievements", earned.Count), new XElement("PhotoUrl", account.PhotoUrl)),
                new XElement("Games", account.Played.Select(p => new XElement("Game", new XAttribute("Id", p.Key.ID), new XAttribute("Title", p.Key.Name),
                    new XAttribute("Developer", p.Key["Developer"]), new XAttribute("PhotoUrl", Blank), new XAttribute("MarketplaceId", p.Key["MarketplaceId"]),
                    new XElement("LastAccess", new XAttribute("DateTime", Stamp(p.Value)))))));
        }

        XElement GetMyGames(Call call)
        {
            Account account = PlayerOf(call["Player_ID"]);
            List<KeyValuePair<Game, DateTime>> played = account.Played.OrderByDescending(p => p.Value).ToList();
            return new XElement("MyGames", new XAttribute("IsHaveData", call.More(played.Count)), new XElement("Games", call.Page(played).Select(p => new XElement("Game",
                new XAttribute("ID", p.Key.ID), new XAttribute("Name", p.Key.Name), new XAttribute("Developer", p.Key["Developer"]), new XAttribute("DeveloperId", p.Key["DeveloperId"]),
                new XAttribute("UserRating", (int)Math.Round(Ratings(p.Key, account.ID).DefaultIfEmpty().Average())), new XAttribute("MarketplaceId", p.Key["MarketplaceId"]),
                new XAttribute("PhotoUrl", Blank),
                new XElement("LastAccess", new XAttribute("DateTime", Stamp(p.Value))), new XElement("Achievements", new XAttribute("Total", p.Key.Achievements.Count()),
                    new XAttribute("Earned", p.Key.Achievements.Count(a => EarnedOf(a, account.ID) != null)))))));
        }

        /// <summary>The players whose relation to Player_ID is Follow_States: 1 followed, 2 following them, 3 both.</summary>
        XElement GetFriends(Call call)
        {
            Account player = PlayerOf(call["Player_ID"]);
            int state = call.Int("Follow_States", 3);
            List<Account> friends = m_Accounts.Where(a => a != player && FollowState(player, a) == state).ToList();
            return new XElement("Friends", new XAttribute("IsHaveData", call.More(friends.Count)), new XElement("Friends", call.Page(friends).Select(a => PlayerElement("Friend", player, a))));
        }

        XElement UploadLocation(Call call)
        {
            Signed(call).Location = new XElement("Location", new XAttribute("Longitude", call["Longitude"]), new XAttribute("Latitude", call["Latitude"]),
                new XAttribute("SiteName", call["Site_Name"] ?? ""), new XAttribute("Comments", call["Comments"] ?? ""));
            return new XElement("Location", new XElement("Result", true));
        }

        XElement GetLocation(Call call)
        {
            Signed(call);
            return new XElement("Player", PlayerOf(call["Player_ID"]).Location);
        }

        /// <summary>Follows, unfollows or only looks, then answers the relation of the player with the ticket to Player_ID.</summary>
        XElement Follow(Call call, Action<Account, Account> change)
        {
            Account me = Signed(call), other = PlayerOf(call["Player_ID"]);
            if (other == me)
            {
                throw new Refusal(1023, "A player cannot follow themselves.");
            }
            change(me, other);
            return new XElement("Follow", new XAttribute("FollowStates", FollowState(me, other)));
        }

        #endregion

        #region Messages

        XElement GetMessageThreads(Call call)
        {
            Account me = Signed(call);
            List<IGrouping<Account, Letter>> threads = m_Letters.Where(l => l.From == me || l.To == me).GroupBy(l => l.From == me ? l.To : l.From)
                .OrderByDescending(g => g.Last().Time).ToList();
            return new XElement("Threads", new XAttribute("IsHaveData", call.More(threads.Count)), new XElement("MessageThreads", call.Page(threads).Select(g => new XElement("MessageThread",
                new XAttribute("PlayerId", g.Key.ID), new XAttribute("Account", g.Key.Name), new XAttribute("Title", g.Key.Title), new XAttribute("PhotoUrl", g.Key.PhotoUrl),
                new XAttribute("MessageCount", g.Count()), new XAttribute("LastMessage", g.Last().Text), new XAttribute("LastTime", Stamp(g.Last().Time)),
                new XAttribute("UnreadCount", g.Count(l => l.To == me && !l.Read))))));
        }

        /// <summary>The messages between the player with the ticket and Player_Id, oldest first; those received are read now.</summary>
        XElement GetMessages(Call call)
        {
            Account me = Signed(call), other = PlayerOf(call["Player_Id"]);
            List<Letter> letters = m_Letters.Where(l => (l.From == me && l.To == other) || (l.From == other && l.To == me)).ToList();
            XElement reply = new XElement("Conversation", new XAttribute("IsHaveData", call.More(letters.Count)), new XElement("Messages", call.Page(letters).Select(l => new XElement("Message",
                new XAttribute("Text", l.Text), new XAttribute("DateTime", Stamp(l.Time)), new XAttribute("Type", l.From == me ? "Send" : "Receive"), new XAttribute("IsRead", l.Read)))));
            letters.Where(l => l.To == me).ToList().ForEach(l => l.Read = true);
            return reply;
        }

        XElement SendMessage(Call call)
        {
            Account me = Signed(call), to = PlayerOf(call["To"]);
            m_Letters.Add(new Letter { From = me, To = to, Text = call["Message"] ?? "" });
            Notify(to, "NewMessage", "A message from " + me.Title + ".", me.ID);
            return new XElement("Message", new XElement("Result", true));
        }

        #endregion

        #region Statuses

        Status StatusOf(string id)
        {
            return m_Statuses.FirstOrDefault(s => s.ID == id && !s.Deleted) ?? throw new Refusal(1010, "No such status: " + id);
        }

        /// <summary>
        /// The statuses of Player_ID and of the players they follow, or everyone's without it,
        /// newest first; all of them are players' own (category 0).
        /// </summary>
        XElement HomeTimeline(Call call)
        {
            SessionOf(call);
            Account player = AccountOf(call["Player_ID"]);
            int category = call.Int("Category", 4);
            List<Status> statuses = m_Statuses.Where(s => !s.Deleted && (category == 0 || category == 4)
                && (player == null || s.Publisher == player || player.Follows.Contains(s.Publisher))).Reverse().ToList();
            return new XElement("Timeline", Listed(call, "Statuses", "Status", statuses));
        }

        /// <summary>A new status of the session's player (Social.UpdateStatus and SNS.UpdateStatus), with its picture if one is sent.</summary>
        Status Post(Call call)
        {
            Session session = SessionOf(call);
            Account me = session.Player;
            if (me == null || me.ID != call["memberId"])
            {
                throw new Refusal(1009, "Only the session's registered player can post.");
            }
            string provider = call["userProviderId"];
            if (provider != null && provider != Guid.Empty.ToString() && !me.Contracts.Keys.Any(p => (string)p.Attribute("ID") == provider))
            {
                throw new Refusal(1024, "The player is not linked to this social network.");
            }
            Status status = new Status { ID = NextId(), Publisher = me, GameID = call["Game_ID"] ?? session.Game.ID, Text = call["status"] ?? "", Provider = provider };
            byte[] picture;
            if (call.Files.TryGetValue("pic", out picture))
            {
                status.Image = Keep(picture);
            }
            m_Statuses.Add(status);
            return status;
        }

        XElement Comment(Call call)
        {
            Account me = Signed(call);
            Status status = StatusOf(call["Status_Id"]);
            Status comment = new Status { ID = NextId(), Publisher = me, GameID = call["Game_ID"], Text = call["Text"] ?? "" };
            status.Comments.Add(comment);
            Notify(status.Publisher, "NewComment", me.Title + " commented on your status.", status.ID);
            return new XElement("Comment", new XElement("Status", new XElement("ID", status.ID), new XElement("Comments", StatusElement("Comment", comment))));
        }

        /// <summary>A new status of the player with the ticket that passes on Status_Id, or the status it passed on (Origin_Id).</summary>
        XElement Repost(Call call)
        {
            Account me = Signed(call);
            Status status = StatusOf(call["Status_Id"]);
            Status repost = new Status { ID = NextId(), Publisher = me, GameID = call["Game_ID"], Text = call["Text"] ?? "", Origin = status.Origin ?? status };
            status.Reposts.Add(repost);
            m_Statuses.Add(repost);
            Notify(status.Publisher, "NewRt", me.Title + " passed on your status.", status.ID);
            return new XElement("Repost", StatusElement("Status", repost));
        }

        XElement DeleteStatus(Call call)
        {
            Status status = StatusOf(call["Status_Id"]);
            if (status.Publisher != Signed(call))
            {
                throw new Refusal(1012, "Only its publisher can delete a status.");
            }
            status.Deleted = true;
            return new XElement("Delete", new XElement("Result", true));
        }

        XElement DeleteComment(Call call)
        {
            Account me = Signed(call);
            Status status = m_Statuses.FirstOrDefault(s => s.Comments.Any(c => c.ID == call["Comment_Id"])) ?? throw new Refusal(1010, "No such comment: " + call["Comment_Id"]);
            Status comment = status.Comments.First(c => c.ID == call["Comment_Id"]);
            if (comment.Publisher != me && status.Publisher != me)
            {
                throw new Refusal(1012, "Only its publisher or the status's can delete a comment.");
            }
            status.Comments.Remove(comment);
            return new XElement("Delete", new XElement("Result", true));
        }

        XElement Listed(Call call, string list, string item, List<Status> statuses)
        {
            return new XElement(list, new XAttribute("IsHaveData", call.More(statuses.Count)), call.Page(statuses).Select(s => StatusElement(item, s)));
        }

        /// <summary>A status with its source (the game it was posted from), its publisher, and the status it passes on (or that one's deletion).</summary>
        XElement StatusElement(string name, Status status)
        {
            Account publisher = status.Publisher;
            return new XElement(name, new XElement("ID", status.ID), new XElement("Type", "Normal"), new XElement("Text", status.Text),
                new XElement("DateTime", Stamp(status.Time)), new XElement("Sources", m_Games.Where(g => g.ID == status.GameID).Select(g => g.Name).FirstOrDefault() ?? ""),
                new XElement("Gameid", status.GameID ?? ""),
                new XElement("Image", status.Image), new XElement("CommentCount", status.Comments.Count), new XElement("RtCount", status.Reposts.Count),
                new XElement("Publisher", new XElement("ID", publisher.ID), new XElement("Account", publisher.Name), new XElement("Title", publisher.Title),
                    new XElement("OnlineState", IsOnline(publisher) ? 0 : 1), new XElement("PhotoUrl", publisher.PhotoUrl)),
                status.Origin == null ? null : status.Origin.Deleted ? new XElement("Origin", new XElement("IsDeleted", true)) : StatusElement("Origin", status.Origin));
        }

        #endregion

        #region Notifications and tasks

        void Notify(Account to, string name, string title, string data)
        {
            m_Notes.Add(new Note { ID = NextId(), To = to, Name = name, Title = title, Data = data });
        }

        XElement ListNotifications(Call call)
        {
            Account me = Signed(call);
            return new XElement("Notify", new XElement("Items", m_Notes.Where(n => n.To == me && n.State != "Close").Select(n => new XElement("Item",
                new XElement("Identity", new XAttribute("Name", n.Name), new XAttribute("MemberId", me.ID), n.ID), new XElement("Title", n.Title),
                new XElement("ClientUri", ""), new XElement("Status", n.State), new XElement("Data", n.Data), new XElement("Tag", "")))));
        }

        XElement ResetNotification(Call call)
        {
            Account me = Signed(call);
            Note note = m_Notes.FirstOrDefault(n => n.To == me && n.ID == call["NotificationId"]) ?? throw new Refusal(1013, "No such notification.");
            note.State = "Close";
            return new XElement("Notify", new XElement("Result", true));
        }

        XElement RegisterNotificationUri(Call call)
        {
            if (!m_Games.Any(g => g.SecretKey != null && g.SecretKey == call["secret_key"]) || string.IsNullOrEmpty(call["URI"]))
            {
                throw new Refusal(1001, "No game has this secret key, or no URI was sent.");
            }
            return new XElement("Register", new XElement("Result", "True"));
        }

        /// <summary>
        /// The tasks of the games the player has played (games.xml): each is accomplished once the
        /// player earns the achievement it names.
        /// </summary>
        XElement Tasks(Call call, bool finalized)
        {
            Account me = Signed(call);
            List<XElement> tasks = me.Played.Keys.SelectMany(g => g.Data.Elements("Task")
                .Where(t => (EarnedOf(g.Achievements.First(a => (string)a.Attribute("ID") == (string)t.Attribute("Achievement")), me.ID) != null) == finalized)).ToList();
            return new XElement("Tasks", new XAttribute("IsHaveData", call.More(tasks.Count)), new XElement("Tasks", call.Page(tasks).Select(t => new XElement("Task",
                t.Attributes("Name"), t.Attributes("Title"), t.Attributes("Description"), new XAttribute("Icon", ""), new XAttribute("MemberId", me.ID),
                new XAttribute("Status", finalized ? "Accomplished" : "Activated"), new XAttribute("CreateTimeUtc", Stamp(me.Created)),
                new XAttribute("ProgressString", finalized ? "1/1" : "0/1"), new XAttribute("ClientUri", "")))));
        }

        #endregion

        #region Social networks and photos

        /// <summary>The social networks of games.xml, with the contracts of the account linked to them.</summary>
        XElement ValidList(Account account)
        {
            return new XElement("ValidList", m_Data.Elements("Provider").Select(p => new XElement("Item",
                new XElement("ProviderId", (string)p.Attribute("ID")), new XElement("Name", (string)p.Attribute("Name")),
                new XElement("Logo", Blank), new XElement("LoginUrl", Address + "/sns/" + (string)p.Attribute("ID")),
                new XElement("Url", (string)p.Attribute("Url")), account != null && account.Contracts.ContainsKey(p) ? account.Contracts[p] : null)));
        }

        /// <summary>
        /// A social network's sign-in page, opened in the phone's browser: with MemberId it links
        /// the network to that player; with Token it signs a new player in through the network,
        /// whom SNS.GetLoginResult then gives the game.
        /// </summary>
        string SignInPage(string providerId, NameValueCollection query)
        {
            XElement provider = m_Data.Elements("Provider").FirstOrDefault(p => (string)p.Attribute("ID") == providerId);
            Account account = AccountOf(query["MemberId"]);
            if (provider == null || (account == null && query["Token"] == null))
            {
                return null;
            }
            string outcome = account != null ? "Binding:Success" : "Login:Success";
            if (account == null)
            {
                string name = (string)provider.Attribute("Name");
                account = new Account { Name = name + "-" + (m_Accounts.Count + 1), Title = name + " player", PhotoUrl = Blank, Social = true };
                m_Accounts.Add(account);
                m_SignIns[query["Token"]] = account;
            }
            account.Contracts[provider] = new[] { new XElement("MemberId", account.ID), new XElement("TokenExpireTimeUTC", Stamp(DateTime.UtcNow.AddDays(30))),
                new XElement("ExtensionType", account.Social ? "Login" : "Connect"), new XElement("CreateTime", Stamp(DateTime.UtcNow)) };
            return "<html><body onload=\"window.external.notify('" + outcome + "')\">" + outcome + "</body></html>";
        }

        XElement SocialLoginResult(Call call)
        {
            Session session = SessionOf(call);
            Account account;
            if (call["Token"] == null || !m_SignIns.TryGetValue(call["Token"], out account))
            {
                throw new Refusal(1020, "No one has signed in with this token.");
            }
            Played(session, account);
            return new XElement("Login", new XElement("GameSession", new XAttribute("State", 1), new XAttribute("Timeout", 1800)),
                Owner(account), new XElement("Token", call["Token"]), ValidList(account));
        }

        XElement SocialUpdateStatus(Call call)
        {
            Status status = Post(call);
            return new XElement("SNS", new XElement("Status", new XElement("ID", status.ID), new XElement("Text", status.Text),
                new XElement("DateTime", Stamp(status.Time)), new XElement("PictureUrl", status.Image),
                new XElement("Publisher", new XAttribute("ID", status.Publisher.ID)), new XElement("SNSProvider", new XAttribute("ID", status.Provider))));
        }

        XElement UploadPhoto(Call call)
        {
            SessionOf(call);
            string key = Guid.NewGuid().ToString("N");
            m_Uploads[key] = Signed(call);
            return new XElement("Upload", new XElement("Url", new XAttribute("UploadPhotoUrl", Address + "/upload/" + key)));
        }

        /// <summary>The photo posted to an upload address becomes its player's photo.</summary>
        string Upload(string key, byte[] photo)
        {
            Account account;
            if (!m_Uploads.Remove(key, out account))
            {
                return null;
            }
            account.PhotoUrl = Keep(photo);
            return "Success";
        }

        /// <summary>Keeps a picture and gives the address it is served at.</summary>
        string Keep(byte[] picture)
        {
            string id = NextId();
            m_Files[id] = picture;
            return Address + "/files/" + id;
        }

        #endregion
    }
}
