/*
 * Builds and sends the game requests of the NorroNex service and turns their XML replies into
 * model objects. Each public request method checks its arguments and fills a NorroNexTransport
 * with a command name and string parameters. It stores the object that should receive the results
 * as the transport's Sender, hooks the caller's handler to ProcessCompleted and calls
 * BeginRequest. The constructor registers one private parser per command name. Each parser gets
 * the transport back with the reply text, casts Sender to the type its request method stored, and
 * writes what it parsed into that object or into the result. Parsers catch parse and conversion
 * exceptions and report them through the returned AsyncProcessResult; all but the category parser
 * replace shared lists under a lock on the list itself.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ElviRix.Features;

namespace ElviRix.Service
{
    public class GameService : NorroNexService
    {
        /// <summary>
        /// The constructor is protected internal, so instances can come only from this assembly or
        /// from derived classes. It wires every command this class sends to its parser, and this
        /// happens before any request method can run on the instance.
        /// </summary>
        protected internal GameService()
        {
            // Each name here is the same string that a request method below assigns to
            // transport.Command, and that is what pairs a reply with the parser written for it.
            // Renaming one side without the other breaks that pairing. Method and command names do
            // not line up one-to-one: GetLeaderboardIdentity sends Game.GetLeaderboards and
            // GetGameCategories sends Game.GetCategory.
            this.RegisterCommand("Game.Search", new ParseResultCommand(this.ParseGameSearch));
            this.RegisterCommand("Game.GetList", new ParseResultCommand(this.ParseGameGetList));
            this.RegisterCommand("Game.GetProfile", new ParseResultCommand(this.ParseGameGetProfile));
            this.RegisterCommand("Game.GetLeaderboards", new ParseResultCommand(this.ParseGameGetLeaderboards));
            this.RegisterCommand("Game.GetAchievements", new ParseResultCommand(this.ParseGameGetAchievements));
            this.RegisterCommand("Game.GetOnlinePlayer", new ParseResultCommand(this.ParseGameGetOnlinePlayer));
            this.RegisterCommand("Game.GetCategory", new ParseResultCommand(this.ParseGameCategory));
            this.RegisterCommand("Game.GetGamesOnDevice", new ParseResultCommand(this.ParseGamesOnDevice));
        }

        /// <summary>
        /// Sends a keyword search; ParseGameSearch writes the games into search.GameList and the
        /// paging flag into search.CanNext. The checks run in order and throw before any transport
        /// is created, so a rejected call sends nothing.
        /// </summary>
        public void Search(GameSearch search, string keyword, AsyncEventHandler EventHandler)
        {
            //参数检查
            if (search == null)
            {
                // A null search throws NullReferenceException, not an ArgumentException type, so
                // callers that catch only argument exceptions will not catch it.
                throw new NullReferenceException("search can not be null");
            }
            if (search.Session == null)
            {
                throw new ArgumentException("search is invalid.");
            }
            if (keyword == null)
            {
                // Only null and the exact empty string are rejected. A keyword made only of spaces
                // passes, unlike the blank checks elsewhere in this class, which trim first.
                throw new ArgumentNullException("keyWord must not be null.");
            }
            if (keyword == string.Empty)
            {
                throw new ArgumentException("keyWord must not be and empty string.");
            }
            // Only negative values are rejected, so Offset 0 and Size 0 both pass and are sent as
            // the text 0.
            if (search.Offset < 0)
            {
                throw new ArgumentException("Offset must be greater than 0");
            }
            if (search.Size < 0)
            {
                throw new ArgumentException("Size must be greater than 0");
            }
            //转换参数
            NorroNexTransport transport = NorroNexTransport.Create(this);
            // The search object travels as Sender so that ParseGameSearch can cast it back and
            // fill its GameList and CanNext.
            transport.Sender = search;
            transport.Command = "Game.Search";
            // Tag carries the keyword to ParseGameSearch, which copies it into result.Tag so the
            // handler can tell which keyword a reply answers.
            transport.Tag = keyword;
            // Game_Session is sent straight from search.Session.ID without a blank check; only the
            // Session object itself must exist.
            transport.Parameters.Add("Game_Session", search.Session.ID);
            transport.Parameters.Add("Keyword", keyword);
            transport.Parameters.Add("Offset", search.Offset.ToString());
            transport.Parameters.Add("Size", search.Size.ToString());
            // The OS parameter is optional. A null or whitespace-only value from
            // NorroNexDeviceManager.GetOS leaves it out entirely rather than sending an empty
            // value.
            string os = NorroNexDeviceManager.GetOS();
            if (os != null && os.Trim() != "")
            {
                transport.Parameters.Add("OS", os);
            }
            // A null handler is allowed: the request is still sent, but no caller callback is
            // attached.
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            // Search does not touch IsSecureTransport or IsEncrypt, so it uses whatever
            // NorroNexTransport.Create left in them.
            transport.BeginRequest();
        }

        /// <summary>
        /// The GetList overloads form a chain of defaults. GetList(search) ends in the full
        /// overload with no handler, GameType.All, empty category, sort and tag, and
        /// PublishStatus.Published.
        /// </summary>
        public void GetList(GameSearch search)
        {
            GetList(search, null);
        }

        public void GetList(GameSearch search, AsyncEventHandler EventHandler)
        {
            GetList(search, "", "", "", EventHandler);
        }

        /// <summary>
        /// Empty strings for CategoryID, Sort and Tag are treated as absent by the full overload
        /// and are not sent.
        /// </summary>
        public void GetList(GameSearch search, string CategoryID, string Sort, string Tag, AsyncEventHandler EventHandler)
        {
            GetList(search, GameType.All, CategoryID, Sort, Tag, EventHandler);
        }

        public void GetList(GameSearch search, GameType type, string CategoryID, string Sort, string Tag, AsyncEventHandler EventHandler)
        {
            GetList(search, type, CategoryID, Sort, Tag, PublishStatus.Published, EventHandler);
        }

        /// <summary>
        /// Worked example: GetList(search) with Offset 0 and Size 20 sends Game_Session, Game_ID,
        /// PublishStatus=Published, Offset=0 and Size=20, plus OS when the device reports one. It
        /// sends no Type, Category, Sort or Tag. The games land in search.GameList through
        /// ParseGameGetList.
        /// </summary>
        public void GetList(GameSearch search, GameType type, string CategoryID, string Sort, string Tag, PublishStatus publish, AsyncEventHandler EventHandler)
        {
            //参数检查
            if (search == null || search.Session == null)
            {
                throw new NullReferenceException("Game Session can not be null");
            }
            // Unlike Search, this request also needs the session's GameID, and a whitespace-only
            // ID counts as missing.
            if (search.Session.GameID == null || search.Session.GameID.Trim() == "")
            {
                throw new NullReferenceException("Game ID can not be null");
            }
            if (search.Offset < 0)
            {
                throw new ArgumentException("Offset must be greater than 0");
            }
            if (search.Size < 0)
            {
                throw new ArgumentException("Size must be greater than 0");
            }
            //转换参数
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = search;
            transport.Command = "Game.GetList";
            transport.Parameters.Add("Game_Session", search.Session.ID);
            transport.Parameters.Add("Game_ID", search.Session.GameID);
            // GameType.All adds no Type parameter, and neither does any value not listed. Only App
            // and Game put a Type into the request.
            switch (type)
            {
                case GameType.All:
                    break;
                case GameType.App:
                    transport.Parameters.Add("Type", "App");
                    break;
                case GameType.Game:
                    transport.Parameters.Add("Type", "Game");
                    break;
                default:
                    break;
            }
            // Each optional filter is added only when it is non-blank after trimming, but the
            // untrimmed value is what gets sent: a category of " A1 " is sent as " A1 ".
            if (CategoryID != null && CategoryID.Trim() != "")
            {
                transport.Parameters.Add("Category", CategoryID);
            }
            if (Sort != null && Sort.Trim() != "")
            {
                transport.Parameters.Add("Sort", Sort);
            }
            if (Tag != null && Tag.Trim() != "")
            {
                transport.Parameters.Add("Tag", Tag);
            }
            // Unlike GameType.All, PublishStatus.All is sent explicitly as All. A value outside
            // these three cases adds no PublishStatus parameter.
            switch (publish)
            {
                case PublishStatus.Published:
                    transport.Parameters.Add("PublishStatus", "Published");
                    break;

                case PublishStatus.Unpublished:
                    transport.Parameters.Add("PublishStatus", "Unpublished");
                    break;

                case PublishStatus.All:
                    transport.Parameters.Add("PublishStatus", "All");
                    break;
            }
            transport.Parameters.Add("Offset", search.Offset.ToString());
            transport.Parameters.Add("Size", search.Size.ToString());
            string os = NorroNexDeviceManager.GetOS();
            if (os != null && os.Trim() != "")
            {
                transport.Parameters.Add("OS", os);
            }
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            // GetList, GetProfile, GetAchievements and GetOnlinePlayer turn both flags off;
            // GetLeaderboardIdentity is the only request that turns IsSecureTransport on.
            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        /// <summary>
        /// 游戏详情	返回该游戏详情。
        /// </summary>
        public void GetProfile(GameSession session, XGame game)
        {
            // Same request as the full overload, with no handler attached.
            GetProfile(session, game, null);
        }

        /// <summary>
        /// Requests the details of one game. The XGame is the Sender, so ParseGameGetProfile
        /// replaces that game's Profile and CurrentPlaying rather than writing into the session.
        /// </summary>
        public void GetProfile(GameSession session, XGame game, AsyncEventHandler EventHandler)
        {
            //参数检查
            if (session == null)
            {
                // The session is checked only for null; an empty session ID is sent as is, while
                // the game ID must be non-blank.
                throw new ArgumentNullException("session");
            }
            if (game == null)
            {
                throw new NullReferenceException("Game can not be null");
            }
            if (game.GameID == null || game.GameID.Trim() == "")
            {
                throw new NullReferenceException("Game ID can not be null");
            }
            //转换参数
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = game;
            transport.Command = "Game.GetProfile";
            transport.Parameters.Add("Game_ID", game.GameID);
            transport.Parameters.Add("Game_Session", session.ID);
            // AppVersion is taken from NorroNexGameManager.GameVersion and sent without a blank
            // check.
            transport.Parameters.Add("AppVersion", NorroNexGameManager.GameVersion);
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }
        /// <summary>
        /// 游戏排行榜	返回该游戏所有的排行榜标识。
        /// </summary>
        public void GetLeaderboardIdentity(GameSession session)
        {
            // Same request as the full overload, with no handler attached.
            GetLeaderboardIdentity(session, null);
        }

        /// <summary>
        /// Asks for the identities of all leaderboards of the session's game.
        /// ParseGameGetLeaderboards then rewrites session.LeaderboardProfiles and also hands the
        /// new list back in result.Tag.
        /// </summary>
        public void GetLeaderboardIdentity(GameSession session, AsyncEventHandler EventHandler)
        {
            //参数检查
            if (session == null)
            {
                throw new NullReferenceException("Game Session can not be null");
            }
            if (session.ID == null || session.ID.Trim() == "")
            {
                throw new NullReferenceException("Game Session ID can not be null");
            }
            //转换参数
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = session;
            transport.Command = "Game.GetLeaderboards";
            transport.Parameters.Add("Game_Session", session.ID);
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            // This is the only request in this class that sets IsSecureTransport to true;
            // encryption stays off as elsewhere.
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        public void GetAchievements(GameAchievement achievement)
        {
            // Passes no handler; the next overload then supplies an empty game ID and no player.
            GetAchievements(achievement, null);
        }

        public void GetAchievements(GameAchievement achievement, AsyncEventHandler EventHandler)
        {
            // With an empty game ID and a null player, the full overload sends no Game_ID and
            // falls back to the session's AnonymousID for Player_ID.
            GetAchievements(achievement, "", null, EventHandler);
        }

        /// <summary>
        /// Full form of GetAchievements. ParseGameGetAchievements writes the parsed page into
        /// achievement.Achievements and the paging flag into achievement.CanNext.
        /// </summary>
        public void GetAchievements(GameAchievement achievement, string GameId, Player player, AsyncEventHandler EventHandler)
        {
            //参数检查
            if (achievement == null || achievement.Session == null)
            {
                throw new NullReferenceException("Game Session can not be null");
            }
            if (achievement.Session.ID == null || achievement.Session.ID.Trim() == "")
            {
                throw new NullReferenceException("Game Session ID can not be null");
            }
            if (achievement.Offset < 0)
            {
                throw new ArgumentException("Offset must be greater than 0");
            }
            if (achievement.Size < 0)
            {
                throw new ArgumentException("Size must be greater than 0");
            }
            //转换参数
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = achievement;
            transport.Command = "Game.GetAchievements";
            transport.Parameters.Add("Game_Session", achievement.Session.ID);
            // A blank or null GameId leaves the Game_ID parameter out entirely rather than sending
            // an empty value.
            if (GameId != null && GameId.Trim() != "")
            {
                transport.Parameters.Add("Game_ID", GameId);
            }
            // Player_ID is sent in every case. A player with a non-blank ID is used first;
            // otherwise the session's AnonymousID is sent. For example, passing null for player
            // sends Player_ID = achievement.Session.AnonymousID.
            if (player != null && player.ID != null && player.ID.Trim() != "")
            {
                transport.Parameters.Add("Player_ID", player.ID);
            }
            else
            {
                transport.Parameters.Add("Player_ID", achievement.Session.AnonymousID);
            }
            transport.Parameters.Add("Offset", achievement.Offset.ToString());
            transport.Parameters.Add("Size", achievement.Size.ToString());
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }
        /// <summary>
        /// 正在玩的人	返回该游戏正在玩的用户。
        /// </summary>
        public void GetOnlinePlayer(GameSession session)
        {
            // Same request with no handler; the next overload then supplies the default paging.
            GetOnlinePlayer(session, null);
        }

        public void GetOnlinePlayer(GameSession session, AsyncEventHandler EventHandler)
        {
            // Default paging is offset 0 and page size 30.
            GetOnlinePlayer(session, 0, 30, EventHandler);
        }

        public void GetOnlinePlayer(GameSession session, int offset, int page_Size, AsyncEventHandler EventHandler)
        {
            //参数检查
            if (session == null)
            {
                throw new NullReferenceException("Game Session can not be null");
            }
            if (session.ID == null || session.ID.Trim() == "")
            {
                throw new NullReferenceException("Game Session ID can not be null");
            }
            // As in the other requests, only negative offset or size is rejected, so a page size
            // of 0 passes.
            if (offset < 0)
            {
                throw new ArgumentException("Offset must be greater than 0");
            }
            if (page_Size < 0)
            {
                throw new ArgumentException("Size must be greater than 0");
            }
            //转换参数
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = session;
            transport.Command = "Game.GetOnlinePlayer";
            transport.Parameters.Add("Game_Session", session.ID);
            // Unlike GetLeaderboardIdentity, this request sends AppVersion along with the session
            // and the paging values.
            transport.Parameters.Add("AppVersion", NorroNexGameManager.GameVersion);
            transport.Parameters.Add("Offset", offset.ToString());
            transport.Parameters.Add("Size", page_Size.ToString());
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        /// <summary>
        /// No argument checks run here. A null gameSearch or a null Session throws
        /// NullReferenceException on the Game_Session line, before BeginRequest. The reply fills
        /// the static GameSearch.GameCategories, not this gameSearch instance.
        /// </summary>
        public void GetGameCategories(GameSearch gameSearch, AsyncEventHandler eventHandler)
        {
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = gameSearch;
            transport.Command = "Game.GetCategory";
            transport.Parameters.Add("Game_Session", gameSearch.Session.ID);
            if (eventHandler != null)
            {
                transport.ProcessCompleted += eventHandler;
            }
            transport.BeginRequest();
        }

        /// <summary>
        /// Sends only the device's unique ID and no session. gameSearch serves solely as the Sender
        /// whose GameList ParseGamesOnDevice replaces. A null gameSearch is not rejected here, and
        /// the parser's Sender cast then yields a session error.
        /// </summary>
        public void GetGamesOnDevice(GameSearch gameSearch, AsyncEventHandler eventHandler)
        {
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = gameSearch;
            transport.Command = "Game.GetGamesOnDevice";
            transport.Parameters.Add("DeviceId", NorroNexDeviceManager.GetDeviceUniqueID());
            if (eventHandler != null)
            {
                transport.ProcessCompleted += eventHandler;
            }
            transport.BeginRequest();
        }

        #region 解析返回内容方法
        /// <summary>
        /// 解析游戏搜索
        /// </summary>
        private AsyncProcessResult ParseGameSearch(NorroNexTransport Transport, Object Target)
        {
            // Starts as a success result. Every failure path below replaces it with a fresh error
            // result from ErrorHandler.MakeErrorResult, so nothing set on the first object is
            // carried into an error.
            AsyncProcessResult result = new AsyncProcessResult();
            //处理返回内容
            String content = Target as String;
            // A reply that is not a string, including null, is reported as E_XML_EXCEPTION_ERROR
            // without any parsing.
            if (content == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }
            //检查发送者
            GameSearch search = Transport.Sender as GameSearch;
            // The Sender must still be the GameSearch that Search stored; anything else is
            // reported as a session error.
            if (search == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                return result;
            }
            try
            {
                XElement root = XElement.Parse(content);
                // A root element named Error marks a server-side failure. ErrorHandle fills this
                // result from it, and search is left untouched.
                if (root.Name == "Error")
                {
                    ErrorHandle(result, root);
                }
                else
                {
                    // CanNext is set before the game loop. If a later game fails to parse, CanNext
                    // already reflects the new reply while GameList still holds the old games.
                    // Convert.ToBoolean accepts True or False in any letter case; a missing
                    // IsHaveData attribute throws NullReferenceException and ends as
                    // E_EXCEPTION_ERROR.
                    search.CanNext = Convert.ToBoolean(root.Attribute("IsHaveData").Value);

                    // Games are first collected in a local list, so GameList is replaced only
                    // after every game has parsed.
                    List<MyGame> games = new List<MyGame>();
                    foreach (XElement gameElement in root.Element("Games").Elements("Game"))
                    {
                        MyGame game = new MyGame();
                        // Any attribute read through .Value without a null check is required here,
                        // because a missing one throws NullReferenceException and the whole reply
                        // becomes E_EXCEPTION_ERROR. MicroDescription and DeveloperId are the
                        // optional ones.
                        game.GameID = gameElement.Attribute("ID").Value;
                        var gameProfile = new GameProfile();
                        gameProfile.ID = game.GameID;
                        gameProfile.Name = gameElement.Attribute("Name").Value;
                        gameProfile.Description = gameElement.Attribute("Description").Value;

                        var summaryAttr = gameElement.Attribute("MicroDescription");
                        if (summaryAttr != null)
                        {
                            gameProfile.Summary = summaryAttr.Value;
                        }

                        gameProfile.ImageUrl = gameElement.Attribute("PhotoUrl").Value;
                        gameProfile.Developer = gameElement.Attribute("Developer").Value;
                        var developerAttr = gameElement.Attribute("DeveloperId");
                        if (developerAttr != null)
                        {
                            gameProfile.DeveloperId = developerAttr.Value;
                        }
                        gameProfile.MarketplaceId = gameElement.Attribute("MarketplaceId").Value;
                        // Price is read with the invariant culture, so "0.99" means 0.99 whatever
                        // the device culture. DownloadNumber and OnlineDeviceCount use the current
                        // culture, and non-numeric text raises FormatException, which is reported
                        // as E_FORMAT_EXCEPTION_ERROR.
                        gameProfile.Price = Convert.ToSingle(gameElement.Attribute("Price").Value, CultureInfo.InvariantCulture);
                        gameProfile.Category = gameElement.Attribute("Category").Value;
                        gameProfile.DownloadNumber = Convert.ToInt32(gameElement.Attribute("DownloadNumber").Value);
                        gameProfile.OnlineDeviceNumber = Convert.ToInt32(gameElement.Attribute("OnlineDeviceCount").Value);

                        #region 设置当前玩家的分数
                        // MyScore is optional, and so is its Score child; without both,
                        // HighestScore stays unset.
                        var scoreElem = gameElement.Element("MyScore");
                        if (scoreElem != null)
                        {
                            var scoreElem2 = scoreElem.Element("Score");
                            if (scoreElem2 != null)
                            {
                                Score score = new Score();
                                // PlayerID is read before the Type check, so it is required even
                                // for anonymous scores.
                                score.PlayerID = scoreElem2.Attribute("PlayerID").Value;
                                var dataTypeAttr = scoreElem2.Attribute("DataType");
                                if (dataTypeAttr != null)
                                {
                                    // DataType is parsed into LeaderboardType ignoring case. An
                                    // unknown name throws ArgumentException, which falls to the
                                    // general E_EXCEPTION_ERROR handler.
                                    score.Type = (LeaderboardType)Enum.Parse(typeof(LeaderboardType), dataTypeAttr.Value, true);
                                }
                                var leaderboardAttr = scoreElem2.Attribute("Leaderboard");
                                if (leaderboardAttr != null)
                                {
                                    score.LeaderboardName = leaderboardAttr.Value;
                                }
                                var leaderboardIdAttr = scoreElem2.Attribute("LeaderboardId");
                                if (leaderboardIdAttr != null)
                                {
                                    score.LeaderboardId = leaderboardIdAttr.Value;
                                }
                                // Type is required. Only the exact, case-sensitive text Anonymous
                                // takes the anonymous branch; any other value is treated as a
                                // named player, whose Account and Title must then be present.
                                var typeValue = scoreElem2.Attribute("Type").Value;
                                if (typeValue == "Anonymous")
                                {
                                    score.IsAnonymous = true;
                                    var anonymousAttr = scoreElem2.Attribute("Anonymous");
                                    if (anonymousAttr != null)
                                    {
                                        score.AnonymousID = anonymousAttr.Value;
                                    }
                                    var uidAttr = scoreElem2.Attribute("UID");
                                    if (uidAttr != null)
                                    {
                                        // For anonymous scores, the UID attribute, when present,
                                        // is stored as the Title.
                                        score.Title = uidAttr.Value;
                                    }
                                }
                                else
                                {
                                    score.IsAnonymous = false;
                                    score.PlayerID = scoreElem2.Attribute("PlayerID").Value;
                                    score.Account = scoreElem2.Attribute("Account").Value;
                                    score.Title = scoreElem2.Attribute("Title").Value;
                                }
                                score.IsMyScore = true;
                                // This value is provisional: the Rank child's Value attribute
                                // overwrites it a few lines below, so the final Value comes from
                                // Rank.
                                score.Value = scoreElem2.Attribute("Score").Value;
                                var timeAttr = scoreElem2.Attribute("LastTime");
                                if (timeAttr != null)
                                {
                                    // Convert.ToDateTime parses with the current culture.
                                    // SpecifyKind only relabels the result as UTC without shifting
                                    // it, so a parsed 10:30 stays 10:30.
                                    score.SubmissionTime = DateTime.SpecifyKind(Convert.ToDateTime(timeAttr.Value), DateTimeKind.Utc);
                                }
                                // Once a Score element exists, its Rank child is required; if it
                                // is missing, the attribute read throws NullReferenceException.
                                var scoreElem3 = scoreElem2.Element("Rank");
                                score.Value = scoreElem3.Attribute("Value").Value;
                                score.Rank = Convert.ToInt32(scoreElem3.Attribute("Rank").Value);
                                score.Beaten = Convert.ToInt32(scoreElem3.Attribute("Beaten").Value);
                                // BeatenRate is read with the invariant culture, so "0.75" is 0.75
                                // whatever the device's decimal separator.
                                score.BeatenRate = Convert.ToDouble(scoreElem3.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);

                                gameProfile.HighestScore = score;
                            }
                        }
                        #endregion

                        // LastAccess is optional, but its DateTime attribute is required when it
                        // exists. The time is stored on the MyGame, not on the profile.
                        var lastAccessElem = gameElement.Element("LastAccess");
                        if (lastAccessElem != null)
                        {
                            game.LastAccessTime = DateTime.SpecifyKind(Convert.ToDateTime(lastAccessElem.Attribute("DateTime").Value), DateTimeKind.Utc);
                        }

                        // This looks up Developer on the response root, not on the game element.
                        // When that element exists, its text overwrites Developer and its ID
                        // attribute fills Email, the same way on every game in the list.
                        var developerElement = root.Element("Developer");
                        if (developerElement != null)
                        {
                            gameProfile.Developer = developerElement.Value;
                            gameProfile.Email = developerElement.Attribute("ID").Value;
                        }

                        game.Profile = gameProfile;

                        games.Add(game);
                    }
                    // The swap runs under a lock on the GameList object itself. Code that locks
                    // the same list sees either the old games or the full new set, never a
                    // half-filled list.
                    lock (search.GameList)
                    {
                        search.GameList.Clear();
                        search.GameList.AddRange(games);
                    }
                    // Only this success path copies the keyword tag; both the Error-root path and
                    // the error results leave Tag unset.
                    result.Tag = Transport.Tag; 
                }
            }
            catch (XmlException ex)
            {
                // The catch order matters. XmlException and FormatException get their own codes;
                // everything else, including NullReferenceException from missing attributes and
                // ArgumentException from Enum.Parse, falls to the last handler. Each handler keeps
                // the message and the exception on the result.
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }
            catch (FormatException ex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }
            catch (Exception ex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }
            return result;
        }

        /// <summary>
        /// 解析游戏列表
        /// </summary>
        private AsyncProcessResult ParseGameGetList(NorroNexTransport Transport, Object Target)
        {
            // Follows the same flow as ParseGameSearch, but uses nested else branches instead of
            // early returns, so every path reaches the single return at the end.
            AsyncProcessResult result = new AsyncProcessResult();
            //处理返回内容
            String content = Target as String;
            if (content == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            }
            else
            {
                //检查发送者
                GameSearch search = Transport.Sender as GameSearch;
                if (search == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                }
                else
                {
                    try
                    {
                        XElement root = XElement.Parse(content);
                        if (root.Name == "Error")
                        {
                            ErrorHandle(result, root);
                        }
                        else
                        {
                            // Here too CanNext is updated before the loop, so a failure inside the
                            // loop leaves CanNext new and GameList old.
                            search.CanNext = Convert.ToBoolean(root.Attribute("IsHaveData").Value);

                            List<MyGame> games = new List<MyGame>();
                            foreach (XElement gameElement in root.Element("Games").Elements("Game"))
                            {
                                // Only the profile gets the game ID here. MyGame.GameID and
                                // LastAccessTime are left unset, unlike in ParseGameSearch.
                                MyGame game = new MyGame();
                                var gameProfile = new GameProfile();
                                gameProfile.ID = gameElement.Attribute("ID").Value;
                                gameProfile.Name = gameElement.Attribute("Name").Value;
                                gameProfile.Description = gameElement.Attribute("Description").Value;
                                // In this reply MicroDescription and PromotionIcon are required,
                                // whereas ParseGameSearch treats MicroDescription as optional and
                                // does not read PromotionIcon.
                                gameProfile.Summary = gameElement.Attribute("MicroDescription").Value;
                                gameProfile.ImageUrl = gameElement.Attribute("PhotoUrl").Value;
                                gameProfile.PromotionIcon = gameElement.Attribute("PromotionIcon").Value;
                                gameProfile.Developer = gameElement.Attribute("Developer").Value;
                                var developerAttrs = gameElement.Attribute("DeveloperId");
                                if (developerAttrs != null)
                                {
                                    gameProfile.DeveloperId = developerAttrs.Value;
                                }
                                gameProfile.MarketplaceId = gameElement.Attribute("MarketplaceId").Value;
                                gameProfile.Price = Convert.ToSingle(gameElement.Attribute("Price").Value, CultureInfo.InvariantCulture);
                                gameProfile.Category = gameElement.Attribute("Category").Value;
                                // This method has no FormatException handler, so a non-numeric
                                // count or price ends as the general E_EXCEPTION_ERROR rather than
                                // E_FORMAT_EXCEPTION_ERROR.
                                gameProfile.DownloadNumber = Convert.ToInt32(gameElement.Attribute("DownloadNumber").Value);
                                gameProfile.OnlineDeviceNumber = Convert.ToInt32(gameElement.Attribute("OnlineDeviceCount").Value);

                                #region 设置分数
                                // Here MyScore carries LeaderboardId and Score directly and has a
                                // required Rank child. No player or time data is read, and
                                // IsMyScore is not set.
                                var scoreElem = gameElement.Element("MyScore");
                                if (scoreElem != null)
                                {
                                    Score score = new Score();
                                    score.LeaderboardId = scoreElem.Attribute("LeaderboardId").Value;
                                    score.Value = scoreElem.Attribute("Score").Value;
                                    var scoreElem2 = scoreElem.Element("Rank");
                                    score.Rank = Convert.ToInt32(scoreElem2.Attribute("Rank").Value);
                                    score.Beaten = Convert.ToInt32(scoreElem2.Attribute("Beaten").Value);
                                    score.BeatenRate = Convert.ToDouble(scoreElem2.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);

                                    gameProfile.HighestScore = score;
                                }
                                #endregion

                                game.Profile = gameProfile;

                                games.Add(game);
                            }
                            // The list is replaced under its own lock, as in ParseGameSearch; this
                            // command sets no result.Tag.
                            lock (search.GameList)
                            {
                                search.GameList.Clear();
                                search.GameList.AddRange(games);
                            }
                        }
                    }
                    catch (XmlException ex)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                        result.ErrorMessage = ex.Message;
                        result.InnerException = ex;
                    }
                    catch (Exception ex)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                        result.ErrorMessage = ex.Message;
                        result.InnerException = ex;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 处理排行榜信息
        /// </summary>
        private AsyncProcessResult ParseGameGetLeaderboards(NorroNexTransport Transport, Object Target)
        {
            // Parses the leaderboard list for the GameSession that GetLeaderboardIdentity stored
            // as Sender.
            AsyncProcessResult result = new AsyncProcessResult();
            //处理返回内容
            String content = Target as String;
            if (content == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }
            //检查发送者
            GameSession session = Transport.Sender as GameSession;
            if (session == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                return result;
            }
            try
            {
                XElement root = XElement.Parse(content);
                if (root.Name == "Error")
                {
                    ErrorHandle(result, root);
                }
                else
                {
                    List<LeaderboardProfile> leaderboards = new List<LeaderboardProfile>();
                    // The Leaderboards element is required: if it is absent, Elements is called on
                    // null, throws NullReferenceException, and the result becomes
                    // E_EXCEPTION_ERROR.
                    XElement leaderboardsElement = root.Element("Leaderboards");

                    foreach (XElement leaderboardElement in leaderboardsElement.Elements("Leaderboard"))
                    {
                        string LeaderboardID = leaderboardElement.Attribute("ID").Value;
                        string LeaderboardName = leaderboardElement.Attribute("Title").Value;
                        // ID, Title, DataType and PhotoUrl must all be present. DataType is
                        // matched to a LeaderboardType name ignoring case, and an unknown name
                        // ends as E_EXCEPTION_ERROR.
                        LeaderboardType Type = (LeaderboardType)Enum.Parse(typeof(LeaderboardType), leaderboardElement.Attribute("DataType").Value, true);
                        string ImageUrl = leaderboardElement.Attribute("PhotoUrl").Value;

                        LeaderboardProfile profile = LeaderboardProfile.Create(LeaderboardID, LeaderboardName, Type, ImageUrl);
                        leaderboards.Add(profile);
                    }
                    // The callback gets the new list through result.Tag, while the session list is
                    // filled with the same profile objects.
                    result.Tag = leaderboards;
                    lock (session.LeaderboardProfiles)
                    {
                        session.LeaderboardProfiles.Clear();
                        session.LeaderboardProfiles.AddRange(leaderboards);
                    }
                }
            }
            catch (XmlException ex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }
            catch (Exception ex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }
            return result;
        }

        /// <summary>
        /// 解析游戏详情
        /// </summary>
        private AsyncProcessResult ParseGameGetProfile(NorroNexTransport Transport, Object Target)
        {
            // Fills in the full profile of one XGame, together with the friends currently playing
            // it.
            AsyncProcessResult result = new AsyncProcessResult();
            //处理返回内容
            String content = Target as String;
            if (content == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }
            //检查发送者
            XGame game = Transport.Sender as XGame;
            // A Sender that is not an XGame is reported as E_XML_EXCEPTION_ERROR, the same code
            // used for a missing reply, rather than the session error the other parsers use.
            if (game == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }
            try
            {
                XElement root = XElement.Parse(content);
                if (root.Name == "Error")
                {
                    ErrorHandle(result, root);
                }
                else
                {
                    var model = new GameProfile();
                    //解析内容
                    model.ID = root.Element("ID").Value;
                    model.Name = root.Element("Name").Value;
                    model.Description = root.Element("Description").Value;

                    var microDescription = root.Element("MicroDescription");
                    if (microDescription != null)
                    {
                        model.Summary = microDescription.Value;
                    }

                    var developerElement = root.Element("Developer");
                    // The Developer element is required, along with its ID and Email attributes.
                    model.Developer = developerElement.Value;
                    model.DeveloperId = developerElement.Attribute("ID").Value;
                    model.Email = developerElement.Attribute("Email").Value;

                    var priceElement = root.Element("Price");
                    // The price is the element text, read with the invariant culture; the currency
                    // is an attribute of the same element.
                    model.Price = Convert.ToSingle(priceElement.Value, CultureInfo.InvariantCulture);
                    model.Currency = priceElement.Attribute("Currency").Value;
                    model.ElviRixVersion = root.Element("Version").Value;
                    model.MarketPlaceVersion = root.Element("VersionName").Value;
                    model.Category = root.Element("Category").Value;
                    model.Released = root.Element("Released").Value;
                    model.SupportDevices = root.Element("SupportDevices").Value;
                    // GameRating is parsed by name ignoring case. An unknown name throws
                    // ArgumentException and ends as E_EXCEPTION_ERROR.
                    model.GameRating = (GameRating)Enum.Parse(typeof(GameRating), root.Element("GameRating").Value, true);
                    model.ElviRixFeature = root.Element("ElviRixFeature").Value;
                    model.URL = root.Element("URL").Value;
                    model.ImageUrl = root.Element("ImageURL").Value;
                    //PromotionIcon，推广图标
                    var xlPic = root.Element("PromotionIcon");
                    if (xlPic != null)
                    {
                        model.PromotionIcon = xlPic.Value;
                    }
                    // GameEvaluation is read leniently. float.TryParse uses the current culture
                    // and, on failure, leaves 0 without throwing, so a value of abc gives a rating
                    // of 0. The element itself must still exist.
                    float userRating = 0;
                    float.TryParse(root.Element("GameEvaluation").Value, out userRating);
                    model.UserRating = userRating;
                    model.Tag = root.Element("Tag").Value;
                    // These counts use Convert.ToInt32 with the current culture; non-numeric text
                    // throws FormatException, reported as E_FORMAT_EXCEPTION_ERROR.
                    model.DownloadNumber = Convert.ToInt32(root.Element("DownloadNumber").Value);
                    model.OnlineDeviceNumber = Convert.ToInt32(root.Element("OnlineDeviceCount").Value);
                    // This reply names the element MarketplaceID with a capital ID, while the list
                    // replies use a MarketplaceId attribute.
                    model.MarketplaceId = root.Element("MarketplaceID").Value;
                    #region 解析分数
                    var scoreElem = root.Element("MyScore");
                    if (scoreElem != null) // there is no element when player not play
                    {
                        var score = new Score();
                        // Unlike the list parsers, the score data sits on MyScore itself.
                        // Leaderboard, LeaderboardId and Score are required, LastTime is optional,
                        // and the Rank child is required.
                        score.LeaderboardName = scoreElem.Attribute("Leaderboard").Value;
                        score.LeaderboardId = scoreElem.Attribute("LeaderboardId").Value;
                        score.IsMyScore = true;
                        score.Value = scoreElem.Attribute("Score").Value;
                        var timeAttr = scoreElem.Attribute("LastTime");
                        if (timeAttr != null)
                        {
                            score.SubmissionTime = DateTime.SpecifyKind(Convert.ToDateTime(timeAttr.Value), DateTimeKind.Utc);
                        }
                        var rankElem = scoreElem.Element("Rank");
                        score.Rank = Convert.ToInt32(rankElem.Attribute("Rank").Value);
                        score.Beaten = Convert.ToInt32(rankElem.Attribute("Beaten").Value);
                        score.BeatenRate = Convert.ToDouble(rankElem.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);

                        model.HighestScore = score;
                    }
                    #endregion
                    // Achievements is required, with its Total and Earned attributes.
                    var achievementElem = root.Element("Achievements");
                    model.AchievementsCount = Convert.ToInt32(achievementElem.Attribute("Total").Value);
                    model.ObtainedAchievementsCount = Convert.ToInt32(achievementElem.Attribute("Earned").Value);
                    // Profile is assigned before the friends are parsed. A failure in the friends
                    // section therefore leaves the new Profile on the game while CurrentPlaying
                    // keeps its old players.
                    game.Profile = model;

                    // 解析当前在玩的好友
                    var currentPlaying = new List<Player>();
                    // Friends is optional. When it is absent the local list stays empty, and
                    // CurrentPlaying is still cleared below.
                    var friendElem = root.Element("Friends");
                    if (friendElem != null)
                    {
                        foreach (var player in friendElem.Elements("Player"))
                        {
                            // Player attributes in this reply use Id with a lowercase d.
                            // OnlineState and FollowStates are parsed by name ignoring case, and
                            // PhotoUrl is required.
                            var playerID = player.Attribute("Id").Value;
                            var playerTitle = player.Attribute("Title").Value;
                            var playerName = player.Attribute("Account").Value;
                            var pPlayer = new OnlinePlayer(playerID, playerName, playerTitle);
                            pPlayer.OnlineStates = (PlayerState)Enum.Parse(typeof(PlayerState), player.Attribute("OnlineState").Value, true);
                            pPlayer.FollowState = (FollowState)Enum.Parse(typeof(FollowState), player.Attribute("FollowStates").Value, true);
                            pPlayer.PhotoUrl = player.Attribute("PhotoUrl").Value;

                            var badgesElem = player.Element("Badges");
                            if (badgesElem != null)
                            {
                                foreach (XElement badgeElem in badgesElem.Elements("Badge"))
                                {
                                    // Each Badge child is turned into a Badge by
                                    // ParseBadgeElement, which throws NullReferenceException if
                                    // any of its three attributes is missing.
                                    Badge badge = ParseBadgeElement(badgeElem);
                                    pPlayer.Badges.Add(badge);
                                }
                            }

                            currentPlaying.Add(pPlayer);
                        }
                    }
                    // CurrentPlaying is replaced under its own lock, so a reader holding that lock
                    // never sees it half filled.
                    lock (game.CurrentPlaying)
                    {
                        game.CurrentPlaying.Clear();
                        game.CurrentPlaying.AddRange(currentPlaying);
                    }
                }
            }
            catch (XmlException ex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }
            catch (FormatException ex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }
            catch (Exception ex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }
            return result;
        }

        /// <summary>
        /// 处理成就信息
        /// </summary>
        private AsyncProcessResult ParseGameGetAchievements(NorroNexTransport Transport, Object Target)
        {
            // Parses one page of achievements into the GameAchievement that GetAchievements stored
            // as Sender.
            AsyncProcessResult result = new AsyncProcessResult();
            //处理返回内容
            String content = Target as String;
            if (content == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            }
            else
            {
                GameAchievement achievement = Transport.Sender as GameAchievement;
                if (achievement == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                }
                else
                {
                    try
                    {
                        XElement root = XElement.Parse(content);
                        if (root.Name == "Error")
                        {
                            ErrorHandle(result, root);
                        }
                        else
                        {
                            // The Achievements element is required. CanNext is read from its
                            // IsHaveData attribute before anything else, so it is updated even
                            // when a later achievement fails to parse.
                            achievement.CanNext = Convert.ToBoolean(root.Element("Achievements").Attribute("IsHaveData").Value);
                            // The game ID and name are root attributes and are copied onto every
                            // achievement.
                            String GameId = root.Attribute("ID").Value;
                            String GameName = root.Attribute("Name").Value;
                            // owner stays null unless an Owner element exists and has no Type
                            // attribute. An Owner with any Type value leaves Player null on every
                            // achievement.
                            Player owner = null;
                            XElement ownerElem = root.Element("Owner");
                            if (ownerElem != null)
                            {
                                var ownerType = ownerElem.Attribute("Type");
                                if (ownerType == null)
                                {
                                    String OwnerID = ownerElem.Attribute("ID").Value;
                                    String OwnerName = ownerElem.Attribute("AccountName").Value;
                                    String OwnerTitle = ownerElem.Attribute("Title").Value;
                                    // When the owner's ID equals the ID of the current session's
                                    // player (ordinal, case-sensitive string equality), the
                                    // existing CurrentPlayer object is reused, so the achievements
                                    // point at that same instance. Otherwise a new OnlinePlayer is
                                    // built from ID, AccountName and Title.
                                    if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.CurrentPlayer != null && NorroNexGameManager.CurrentSession.CurrentPlayer.ID == OwnerID)
                                    {
                                        owner = NorroNexGameManager.CurrentSession.CurrentPlayer;
                                    }
                                    else
                                    {
                                        owner = new OnlinePlayer(OwnerID, OwnerName, OwnerTitle);
                                    }
                                }
                            }

                            var achievements = new List<Features.Achievement>();
                            foreach (XElement achievementElem in root.Element("Achievements").Elements("Achievement"))
                            {
                                String AchievementID = achievementElem.Attribute("ID").Value;
                                String AchievementName = achievementElem.Attribute("Title").Value;
                                string Description = achievementElem.Attribute("Description").Value;
                                // Point must be an integer in the current culture; otherwise
                                // FormatException is reported as E_FORMAT_EXCEPTION_ERROR.
                                int Point = Convert.ToInt32(achievementElem.Attribute("Point").Value);
                                Features.Achievement achieve = new Features.Achievement(AchievementID, AchievementName, Description, Point);
                                achieve.Player = owner;
                                achieve.GameId = GameId;
                                achieve.GameName = GameName;
                                achieve.IsEarned = Convert.ToBoolean(achievementElem.Attribute("IsEarned").Value);
                                achieve.IsSecret = Convert.ToBoolean(achievementElem.Attribute("IsSecret").Value);
                                achieve.ImageUrl = achievementElem.Attribute("ImageUrl").Value;

                                // EarnedDateTime is read only for earned achievements, so unearned
                                // ones may omit it and leave Time unset.
                                if (achieve.IsEarned)
                                {
                                    DateTime earnedTime = DateTime.SpecifyKind(Convert.ToDateTime(achievementElem.Attribute("EarnedDateTime").Value), DateTimeKind.Utc);
                                    // A new DateTime built from the same ticks with Kind Utc has
                                    // the same value as earnedTime, so Time is labelled UTC
                                    // without any clock shift.
                                    achieve.Time = new DateTime(earnedTime.Ticks, DateTimeKind.Utc);
                                }
                                achievements.Add(achieve);
                            }

                            // achievement.Achievements is swapped under its own lock only after
                            // every entry has parsed.
                            lock (achievement.Achievements)
                            {
                                achievement.Achievements.Clear();
                                achievement.Achievements.AddRange(achievements);
                            }
                        }
                    }
                    catch (XmlException ex)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                        result.ErrorMessage = ex.Message;
                        result.InnerException = ex;
                    }
                    catch (FormatException ex)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                        result.ErrorMessage = ex.Message;
                        result.InnerException = ex;
                    }
                    catch (Exception ex)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                        result.ErrorMessage = ex.Message;
                        result.InnerException = ex;
                    }
                }
            }
            return result;
        }

        private AsyncProcessResult ParseGameGetOnlinePlayer(NorroNexTransport Transport, Object Target)
        {
            // Parses a page of players currently in the game into the OnlinePlayers list of the
            // GameSession that GetOnlinePlayer stored as Sender.
            AsyncProcessResult result = new AsyncProcessResult();
            //处理返回内容
            String content = Target as String;
            if (content == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            }
            else
            {

                //检查发送者
                GameSession session = Transport.Sender as GameSession;
                if (session == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                }
                else
                {
                    try
                    {
                        XElement root = XElement.Parse(content);
                        if (root.Name == "Error")
                        {
                            ErrorHandle(result, root);
                        }
                        else
                        {
                            List<OnlinePlayer> playerList = new List<OnlinePlayer>();
                            // The Players element is required, and each Player child must carry
                            // ID, Title and Account.
                            foreach (XElement playerElement in root.Element("Players").Elements("Player"))
                            {
                                string id = playerElement.Attribute("ID").Value;
                                string title = playerElement.Attribute("Title").Value;
                                string account = playerElement.Attribute("Account").Value;

                                // A separate PlayerProfile with the same ID and title is attached
                                // to each player; it later receives the follower count.
                                OnlinePlayer player = new OnlinePlayer(id, account, title);
                                var profile = new PlayerProfile(id);
                                profile.Title = title;
                                player.Profile = profile;
                                player.OnlineStates = (PlayerState)Enum.Parse(typeof(PlayerState), playerElement.Attribute("OnlineState").Value, true);
                                player.FollowState = (FollowState)Enum.Parse(typeof(FollowState), playerElement.Attribute("FollowStates").Value, true);
                                player.PhotoUrl = playerElement.Attribute("PhotoUrl").Value;

                                // FollowsCount is optional and, when present, becomes the
                                // profile's Followers.
                                var followsCountAttr = playerElement.Attribute("FollowsCount");
                                if (followsCountAttr != null)
                                {
                                    profile.Followers = Convert.ToInt32(followsCountAttr.Value);
                                }

                                // Level is optional, but once it is present all four attributes
                                // are required. UpgradeRate uses the invariant culture, so "0.5"
                                // reads as 0.5.
                                var levelElem = playerElement.Element("Level");
                                if (levelElem != null)
                                {
                                    var level = new PlayerLevel();
                                    level.Value = Convert.ToInt32(levelElem.Attribute("Value").Value);
                                    level.Exp = Convert.ToInt32(levelElem.Attribute("Exp").Value);
                                    level.Upgrade = Convert.ToInt32(levelElem.Attribute("Upgrade").Value);
                                    level.UpgradeRate = Convert.ToSingle(levelElem.Attribute("UpgradeRate").Value, CultureInfo.InvariantCulture);
                                    player.Level = level;
                                }

                                var badgesElem = playerElement.Element("Badges");
                                if (badgesElem != null)
                                {
                                    foreach (var badgeElem in badgesElem.Elements("Badge"))
                                    {
                                        var badge = ParseBadgeElement(badgeElem);
                                        player.Badges.Add(badge);
                                    }
                                }

                                // Rank is optional and becomes the player's HighestScore with
                                // Value, Rank, Beaten and BeatenRate; no leaderboard fields are
                                // filled here.
                                var rankElem = playerElement.Element("Rank");
                                if (rankElem != null)
                                {
                                    Score rank = new Score();
                                    rank.Value = rankElem.Attribute("Value").Value;
                                    rank.Rank = Convert.ToInt32(rankElem.Attribute("Rank").Value);
                                    rank.Beaten = Convert.ToInt32(rankElem.Attribute("Beaten").Value);
                                    rank.BeatenRate = Convert.ToDouble(rankElem.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);
                                    player.HighestScore = rank;
                                }

                                playerList.Add(player);
                            }

                            // The session list is swapped under its own lock only after every
                            // player has parsed.
                            lock (session.OnlinePlayers)
                            {
                                session.OnlinePlayers.Clear();
                                session.OnlinePlayers.AddRange(playerList);
                            }
                            // The IsHaveData flag is read after the swap. If it is missing or
                            // malformed, OnlinePlayers already holds the new page while the result
                            // reports an error. On success, the handler gets the flag as a bool in
                            // result.Tag.
                            result.Tag = Convert.ToBoolean(root.Element("Players").Attribute("IsHaveData").Value);
                        }
                    }
                    catch (XmlException ex)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                        result.ErrorMessage = ex.Message;
                        result.InnerException = ex;
                    }
                    catch (FormatException ex)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                        result.ErrorMessage = ex.Message;
                        result.InnerException = ex;
                    }
                    catch (Exception ex)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                        result.ErrorMessage = ex.Message;
                        result.InnerException = ex;
                    }
                }
            }
            return result;
        }

        //解析游戏类目
        private AsyncProcessResult ParseGameCategory(NorroNexTransport Transport, Object Target)
        {
            // This parser is laid out differently from the others. It checks the Sender before the
            // content, reads an Error reply itself rather than through ErrorHandle, and maps any
            // parse or conversion failure to E_XML_FORMAT_ERROR without a message.
            AsyncProcessResult result = new AsyncProcessResult();
            GameSearch search = Transport.Sender as GameSearch;
            if (search == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                return result;
            }

            String content = Target as String;
            // Unlike the other parsers, an empty reply string is stopped here as
            // E_XML_EXCEPTION_ERROR instead of being passed to XElement.Parse.
            if (string.IsNullOrEmpty(content))
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }

            XElement root = null;
            try
            {
                // Any exception thrown by XElement.Parse, not only XmlException, becomes
                // E_XML_FORMAT_ERROR, and the exception is not kept on the result.
                root = XElement.Parse(content);
            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                return result;
            }

            // The error reply is read field by field. The ErrorCode, ErrorMessage and Level
            // elements must be present, and ErrorCode must parse as an integer.
            if (root.Name == "Error")
            {
                result.ErrorCode = int.Parse(root.Element("ErrorCode").Value);
                result.ErrorMessage = root.Element("ErrorMessage").Value;
                result.Level = root.Element("Level").Value;
                return result;
            }

            try
            {
                // The GameCategory element is required, and only its Item children are read; the
                // query adds nothing beyond iterating them.
                var elements = from c in root.Element("GameCategory").Elements("Item") select c;
                var categorys = new List<GameCategory>();
                foreach (var item in elements)
                {
                    var category = new GameCategory();
                    // ID is parsed as a 64-bit integer, Name is taken from the Slug attribute, and
                    // Type is a GameCategoryType name matched ignoring case.
                    category.ID = Int64.Parse(item.Attribute("ID").Value);
                    category.Name = item.Attribute("Slug").Value;
                    category.Description = item.Attribute("Description").Value;
                    category.Type = (GameCategoryType)Enum.Parse(typeof(GameCategoryType), item.Attribute("Type").Value, true);
                    categorys.Add(category);
                }
                // The categories go into the static GameSearch.GameCategories, which is shared by
                // every GameSearch, and not into the Sender. That list is replaced only after all
                // items have parsed.
                GameSearch.GameCategories.Clear();
                GameSearch.GameCategories.AddRange(categorys);
            }
            catch (Exception)
            {
                // Any failure while reading the items leaves the static list as it was and reports
                // E_XML_FORMAT_ERROR.
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
            }
            return result;
        }

        //解析设备上已安装OXL游戏
        private AsyncProcessResult ParseGamesOnDevice(NorroNexTransport Transport, Object Target)
        {
            // Parses the games installed on this device, requested by GetGamesOnDevice, into the
            // GameList of the GameSearch stored as Sender.
            AsyncProcessResult result = new AsyncProcessResult();
            //处理返回内容
            String content = Target as String;
            if (content == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }
            //检查发送者
            GameSearch search = Transport.Sender as GameSearch;
            if (search == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                return result;
            }

            try
            {
                XElement root = XElement.Parse(content);
                if (root.Name == "Error")
                {
                    ErrorHandle(result, root);
                }
                else
                {
                    List<MyGame> games = new List<MyGame>();
                    // This reply uses Items with Item children whose values are child elements:
                    // Id, Name, Description, PhotoUrl and MarketplaceId, all required.
                    foreach (XElement gameElement in root.Element("Items").Elements("Item"))
                    {
                        MyGame game = new MyGame();
                        var gameProfile = new GameProfile();
                        gameProfile.ID = gameElement.Element("Id").Value;
                        gameProfile.Name = gameElement.Element("Name").Value;
                        gameProfile.Description = gameElement.Element("Description").Value;
                        gameProfile.ImageUrl = gameElement.Element("PhotoUrl").Value;
                        gameProfile.MarketplaceId = gameElement.Element("MarketplaceId").Value;

                        // Each item needs a LastAccess element with a LastActivityTime attribute.
                        // The time is parsed in the current culture and labelled UTC without any
                        // shift.
                        game.LastAccessTime = DateTime.SpecifyKind(Convert.ToDateTime(gameElement.Element("LastAccess").Attribute("LastActivityTime").Value), DateTimeKind.Utc);

                        game.Profile = gameProfile;
                        games.Add(game);
                    }
                    // GameList is replaced under its own lock only after every item has parsed, as
                    // in the other game-list parsers.
                    lock (search.GameList)
                    {
                        search.GameList.Clear();
                        search.GameList.AddRange(games);
                    }
                }
            }
            catch (XmlException ex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }
            catch (FormatException ex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }
            catch (Exception ex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }
            return result;
        }


        /// <summary>
        /// Builds a Badge from the Name, Icon and Description attributes, with Icon stored as
        /// ImageUrl. All three are required; a missing one throws NullReferenceException, which the
        /// calling parser reports as E_EXCEPTION_ERROR.
        /// </summary>
        private Badge ParseBadgeElement(XElement target)
        {
            return new Badge
            {
                Name = target.Attribute("Name").Value,
                ImageUrl = target.Attribute("Icon").Value,
                Description = target.Attribute("Description").Value
            };
        }

        #endregion
    }
}
