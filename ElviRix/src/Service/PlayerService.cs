/*
 * Sends player requests to a remote service and writes the XML replies back onto the caller's own
 * objects. Each public request method checks its arguments, fills a NorroNexTransport with a
 * command name and string parameters, attaches the optional callback to ProcessCompleted and calls
 * BeginRequest. The constructor pairs each command name with a private parser, which receives the
 * same transport and the raw reply and updates whatever object was stored in transport.Sender. The
 * Sender type set by a request method must therefore match the cast in its parser. XML and
 * conversion failures inside the parsers' try blocks are reported through the returned
 * AsyncProcessResult.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using ElviRix.Features;

namespace ElviRix.Service
{
    /// <summary>
    /// Client for the "Player.*" commands. Each request method builds one NorroNexTransport and starts
    /// it. Its reply comes back through the parser registered under the same command name in the
    /// constructor.
    /// </summary>
    public class PlayerService : NorroNexService
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        protected internal PlayerService()
        {
            // The command strings registered here and the ones assigned to transport.Command in
            // the request methods must stay identical. Renaming only one side breaks the pairing
            // between a request and its parser.
            this.RegisterCommand("Player.Search", ParsePlayerSearch);
            this.RegisterCommand("Player.GetProfile", ParseXMLPlayerPorfile);
            this.RegisterCommand("Player.GetMyScores", ParseXMLPlayerGetMyScores);
            this.RegisterCommand("Player.GetFriends", ParseXMLPlayerGetMyFriends);
            this.RegisterCommand("Player.GetMyGames", ParseXMLPlayerGetMyGames);
            this.RegisterCommand("Player.GetLocation", ParseXMLPlayerLocation);
            // These three commands are registered with null instead of a parser method, so none of
            // this class's reply handling runs for them. Of the three, only Player.UploadLocation
            // has a request method in this class.
            this.RegisterCommand("Player.FavoriteGame", null);
            this.RegisterCommand("Player.RemoveFavorite", null);
            this.RegisterCommand("Player.UploadLocation", null);

        }
        /// <summary>
        /// Search players with specific information
        /// </summary>
        /// <param name="keyword">specific information</param>
        /// <param name="EventHandler">Async callback event handler</param>
        public void Search(PlayerSearch playerSearch, string keyword, AsyncEventHandler EventHandler)
        {
            // playerSearch also becomes the transport's Sender, so that ParsePlayerSearch can
            // write the result list and the paging flag back into it. A null value is rejected
            // before any transport is created.
            if (playerSearch == null)
            {
                throw new ArgumentNullException("playerSearch must not be null.");
            }

            // Sender and Command must both be set before BeginRequest, because the parser chosen
            // by Command casts Sender back to PlayerSearch.
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = playerSearch;
            transport.Command = "Player.Search";
            // The keyword is carried in Tag so that ParsePlayerSearch can copy it into result.Tag.
            // This lets the callback see which keyword the reply belongs to.
            transport.Tag = keyword;

            if (playerSearch.CurrentSession != null)
            {
                transport.Parameters.Add("Game_Session", playerSearch.CurrentSession.ID);
            }
            // Exactly one of these two branches adds Player_ID, because the else-if condition is
            // the exact negation of the if. A signed-in, non-anonymous player sends its own ID. A
            // missing or anonymous player sends the session's AnonymousID instead.
            if (playerSearch.CurrentSession.CurrentPlayer != null && !playerSearch.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                transport.Parameters.Add("Player_ID", playerSearch.CurrentSession.CurrentPlayer.ID);
            }
            else if (playerSearch.CurrentSession.CurrentPlayer == null || playerSearch.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                transport.Parameters.Add("Player_ID", playerSearch.CurrentSession.AnonymousID);
            }
            // A null or empty keyword leaves the Keyword parameter out entirely, instead of
            // sending an empty value.
            if (string.IsNullOrEmpty(keyword) == false)
            {
                transport.Parameters.Add("Keyword", keyword);
            }
            // The paging values are taken from playerSearch as they are. Unlike GetMyGames and
            // GetFriends, this method applies no range check to them.
            transport.Parameters.Add("Offset", playerSearch.Offset.ToString());
            transport.Parameters.Add("Size", playerSearch.Size.ToString());

            // The handler is optional. Without it the request still runs and the parser still
            // refills playerSearch, but no callback is attached to this transport.
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            // Search does not set IsSecureTransport or IsEncrypt, so both keep whatever
            // NorroNexTransport.Create gives them. Every other request method here sets both flags
            // explicitly.
            transport.BeginRequest();

        }

        /// <summary>
        /// Get the player profile
        /// </summary>
        /// <param name="Owner">My Profile</param>
        /// <param name="player">Player info</param>
        public void GetProfile(MyPlayer Owner, Player player)
        {
            // Overload without a callback; it forwards to the full overload with a null handler.
            this.GetProfile(Owner, player, null);
        }

        /// <summary>
        /// Get the player profile
        /// </summary>
        /// <param name="Owner">My Profile</param>
        /// <param name="player">Player info</param>
        /// <param name="EventHandler">Async callback event handler</param>
        public void GetProfile(MyPlayer Owner, Player player, AsyncEventHandler EventHandler)
        {
            // player becomes the Sender. ParseXMLPlayerPorfile later writes the profile, level,
            // badges, medals and games onto that same object.
            if (player == null)
            {
                throw new NullReferenceException("Player can not be null");
            }

            //build getPlayerProfile xml request
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = player;

            transport.Command = "Player.GetProfile";
            // Owner is optional. Without it the Player_Ticket key is omitted, and only Player_ID
            // names the profile to fetch.
            if (Owner != null)
            {
                transport.Parameters.Add("Player_Ticket", Owner.PlayerTicket);
            }
            transport.Parameters.Add("Player_ID", player.ID);
            // The OS string is sent only when it is non-null and not all whitespace. For example,
            // "  " is dropped while "abc" is sent unchanged.
            string os = NorroNexDeviceManager.GetOS();
            if (os != null && os.Trim() != "")
            {
                transport.Parameters.Add("OS", os);
            }
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            // Both flags are turned off for this request. UploadLocation and GetLocation set
            // IsSecureTransport to true instead.
            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;

            transport.BeginRequest();
        }

        /// <summary>
        /// Get specific player's score
        /// </summary>
        /// <param name="player">Player object</param>
        /// <param name="GameId">specific game id</param>
        public void GetMyScores(Player player, string GameId)
        {
            // Overload without a callback; it forwards with a null handler.
            this.GetMyScores(player, GameId, null);
        }

        /// <summary>
        /// Get specific player's score
        /// </summary>
        /// <param name="player">Player object</param>
        /// <param name="GameId">specific game id</param>
        /// <param name="EventHandler">Async callback event handler</param>
        public void GetMyScores(Player player, string GameId, AsyncEventHandler EventHandler)
        {
            // A null player throws before any transport is created, so no request goes out.
            if (player == null)
            {
                throw new NullReferenceException("Player can not be null");
            }
            // GameId must be non-empty. Both null and "" throw ArgumentException, before the
            // player's data is read.
            if (string.IsNullOrEmpty(GameId))
            {
                throw new ArgumentException("GameId is invalid.");
            }

            //build getPlayerScore xml request
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = player;

            transport.Command = "Player.GetMyScores";
            // The player is identified by both ID and AccountName. ParseXMLPlayerGetMyScores then
            // replaces this same player's MyScores and ObtainedAchievements.
            transport.Parameters.Add("Player_ID", player.ID);
            transport.Parameters.Add("Account", player.AccountName);
            transport.Parameters.Add("Game_ID", GameId);
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            // Both flags are off, as in GetProfile.
            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;

            transport.BeginRequest();
        }

        /// <summary>
        /// Get player's owned game list 
        /// </summary>
        /// <param name="player">Player object</param>
        /// <param name="offset">paging offset</param>
        /// <param name="page_Size">paging size</param>
        /// <param name="EventHandler">callback delegation</param>
        public void GetMyGames(Player player, int offset, int page_Size, AsyncEventHandler EventHandler)
        {
            if (player == null)
            {
                throw new NullReferenceException("Player can not be null");
            }
            // Only negative values are rejected. Zero passes both checks, so offset 0 with size 0
            // is a valid request here.
            if (offset < 0)
            {
                throw new ArgumentException("Offset must be greater than 0");
            }
            if (page_Size < 0)
            {
                throw new ArgumentException("Size must be greater than 0");
            }

            //build getPlayerGames xml request
            NorroNexTransport transport = NorroNexTransport.Create(this);
            // The Sender must be a Player, because ParseXMLPlayerGetMyGames casts it back and
            // replaces its MyGames list.
            transport.Sender = player;

            transport.Command = "Player.GetMyGames";
            transport.Parameters.Add("Player_ID", player.ID);
            transport.Parameters.Add("Offset", offset.ToString());
            transport.Parameters.Add("Size", page_Size.ToString());
            // The OS parameter follows the same rule as in GetProfile: it is omitted when the
            // string is null or only whitespace.
            string os = NorroNexDeviceManager.GetOS();
            if (os != null && os.Trim() != "")
            {
                transport.Parameters.Add("OS", os);
            }
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            // Both flags are off. BeginRequest comes last, after the handler is attached.
            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }


        /// <summary>
        /// Get specific player's friend list 
        /// </summary>
        /// <param name="player">Player object</param>
        /// <param name="followState">Follow state</param>
        /// <param name="offset">paging offset</param>
        /// <param name="page_Size">paging size</param>
        /// <param name="EventHandler">callback delegation</param>
        public void GetFriends(Player player, FollowState followState, int offset, int page_Size, AsyncEventHandler EventHandler)
        {
            if (player == null)
            {
                throw new NullReferenceException("Player can not be null");
            }
            // As in GetMyGames, negative offset or size throws while zero is accepted.
            if (offset < 0)
            {
                throw new ArgumentException("Offset must be greater than 0");
            }
            if (page_Size < 0)
            {
                throw new ArgumentException("Size must be greater than 0");
            }

            //build getFriends xml request
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = player;

            transport.Command = "Player.GetFriends";
            transport.Parameters.Add("Player_ID", player.ID);
            transport.Parameters.Add("Account", player.AccountName);
            // The enum is sent as its underlying integer, so a member whose value is 2 travels as
            // "2". The parser reads this same parameter back from the transport to decide which
            // list to refill. Because this key is always added here, requests from this method
            // always take the parser's filtered path.
            transport.Parameters.Add("Follow_States", ((int)followState).ToString());
            transport.Parameters.Add("Offset", offset.ToString());
            transport.Parameters.Add("Size", page_Size.ToString());
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            // Both flags are off for the friend list request.
            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;

            transport.BeginRequest();
        }

        /// <summary>
        /// UploadLocation
        /// </summary>
        /// <param name="player">player</param>
        /// <param name="location">location</param>
        public void UploadLocation(MyPlayer player, XLocation location)
        {
            // Overload without a callback; it forwards with a null handler.
            this.UploadLocation(player, location, null);
        }

        /// <summary>
        /// UploadLocation
        /// </summary>
        /// <param name="player">player</param>
        /// <param name="location">location</param>
        /// <param name="EventHandler">EventHandler</param>
        public void UploadLocation(MyPlayer player, XLocation location, AsyncEventHandler EventHandler)
        {
            // Only player is checked here. location must also be non-null, because its members are
            // read below without a guard.
            if (player == null)
            {
                throw new NullReferenceException("Player can not be null");
            }

            //build xml request
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = player;

            transport.Command = "Player.UploadLocation";
            // The uploader is identified by the player ticket rather than by the player ID.
            transport.Parameters.Add("Player_Ticket", player.PlayerTicket);
            // Longitude and Latitude are passed exactly as XLocation holds them, with no
            // formatting applied in this method.
            transport.Parameters.Add("Longitude", location.Longitude);
            transport.Parameters.Add("Latitude", location.Latitude);

            // SiteName and Comments are optional. A null or whitespace-only value leaves its key
            // out of the request.
            if (location.SiteName != null && location.SiteName.Trim() != "")
            {
                transport.Parameters.Add("Site_Name", location.SiteName);
            }
            if (location.Comments != null && location.Comments.Trim() != "")
            {
                transport.Parameters.Add("Comments", location.Comments);
            }
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            // This request and GetLocation are the only ones in the class that set
            // IsSecureTransport to true. Encryption stays off for both.
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        /// <summary>
        /// GetLocation
        /// </summary>
        /// <param name="player">player</param>
        public void GetLocation(MyPlayer player, string PlayerId)
        {
            // Overload without a callback; it forwards with a null handler.
            this.GetLocation(player, PlayerId, null);
        }

        /// <summary>
        /// GetLocation
        /// </summary>
        /// <param name="player">player</param>
        /// <param name="EventHandler">EventHandler</param>
        public void GetLocation(MyPlayer player, string PlayerId, AsyncEventHandler EventHandler)
        {
            // player supplies the ticket for the request, while PlayerId names whose location is
            // fetched. PlayerId is not validated here.
            if (player == null)
            {
                throw new NullReferenceException("Player can not be null");
            }

            //build xml request
            NorroNexTransport transport = NorroNexTransport.Create(this);
            // The parser stores the location it finds in this MyPlayer's MyLocation, even when
            // PlayerId names another player.
            transport.Sender = player;

            transport.Command = "Player.GetLocation";
            transport.Parameters.Add("Player_Ticket", player.PlayerTicket);
            transport.Parameters.Add("Player_ID", PlayerId);
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        #region service implement

        /// <summary>
        /// Parse the return result
        /// </summary>
        /// <param name="Transport">The data transport object</param>
        /// <param name="target">converted target</param>
        /// <returns>AsyncProcessResult</returns>  
        private AsyncProcessResult ParsePlayerSearch(NorroNexTransport Transport, object Target)
        {
            // Starts from a default result. Only the error paths below replace it.
            AsyncProcessResult result = new AsyncProcessResult();

            // Target must be the raw reply string. Any other value returns a ParseResult error
            // without touching playerSearch.
            string response = Target as string;
            if (response == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_ParseResult);
                return result;
            }

            // The Sender is the PlayerSearch given to Search. A different Sender type is reported
            // with the ParseResult code here, whereas the other parsers use the Sender code.
            PlayerSearch player_list = Transport.Sender as PlayerSearch;
            if (player_list == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_ParseResult);
                return result;
            }

            try
            {
                XElement root = XElement.Parse(response);

                // An Error root is handed to ErrorHandle, which fills the result. playerSearch is
                // left unchanged in that case.
                if (root.Name == "Error")
                {
                    // Process the error
                    ErrorHandle(result, root);
                }
                else
                {
                    // IsHaveData must be present and hold a boolean string such as "true" or
                    // "False". A missing attribute ends in the generic catch. A value like "yes"
                    // ends in the FormatException catch.
                    player_list.CanNext = Convert.ToBoolean(root.Attribute("IsHaveData").Value);

                    // The whole list is parsed before the lock is taken. If one Player element
                    // fails midway, the existing PlayerList is left untouched.
                    List<Player> target_list = new List<Player>();
                    var playerAry = root.Element("Players").Elements("Player"); ;
                    foreach (var item in playerAry)
                    {
                        Player playerYet = ParsePlayerElement(item);
                        target_list.Add(playerYet);
                    }
                    // Clear and AddRange run under a single lock on PlayerList, so other code that
                    // locks the same list never sees it half-replaced. Each reply replaces the
                    // previous page rather than appending to it.
                    lock (player_list.PlayerList)
                    {
                        player_list.PlayerList.Clear();
                        player_list.PlayerList.AddRange(target_list);
                    }
                    // Echoes the keyword stored by Search back to the callback through the result.
                    result.Tag = Transport.Tag;
                }

            }
            catch (XmlException e)
            {
                // XElement.Parse raises XmlException for malformed text, for example an unclosed
                // tag. The exception's message and the exception itself are kept on the result.
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_BadXmlString);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (FormatException e)
            {
                // Every FormatException is reported with this code. That includes those raised by
                // Convert.ToInt32 or Convert.ToDateTime inside ParsePlayerElement, not only by the
                // boolean conversion.
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_StringTransformToBoolean);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (Exception e)
            {
                // Any other exception lands here. Examples are a NullReferenceException from a
                // missing element or attribute, and an ArgumentException from Enum.Parse on an
                // unknown state name.
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_UnknowError);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }

            return result;
        }



        /// <summary>
        /// Parse player profile xml
        /// </summary>
        /// <param name="Transport">The data transport object</param>
        /// <param name="target">converted target</param>
        /// <returns>AsyncProcessResult</returns>
        private AsyncProcessResult ParseXMLPlayerPorfile(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();

            string response = Target as string;
            if (response == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_ParseResult);
                return result;
            }

            // The Sender is the Player passed to GetProfile. Any other type is reported with the
            // Sender error code before parsing begins.
            Player player = Transport.Sender as Player;
            if (player == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_Sender);
                return result;
            }

            try
            {
                XElement root = XElement.Parse(response);

                if (root.Name == "Error")
                {
                    // Process the error
                    ErrorHandle(result, root);
                }
                else
                {
                    // The Profile element is required. If it is absent, elem is null and the first
                    // attribute read fails into the generic catch.
                    XElement elem = root.Element("Profile");

                    /////////////////////////////Profile block///////////////////////////////
                    //get service return result
                    string id = elem.Attribute("ID").Value;
                    // Save player Profile
                    PlayerProfile profile = new PlayerProfile(id);
                    // State is matched to a PlayerState member by name, ignoring case. This value
                    // is written to player before the remaining fields are parsed, so a later
                    // failure leaves OnlineStates already updated.
                    player.OnlineStates = (PlayerState)Enum.Parse(typeof(PlayerState), elem.Attribute("State").Value, true);
                    // FollowStates is optional. When it is absent, player.FollowState keeps its
                    // earlier value.
                    XAttribute followingStates = elem.Attribute("FollowStates");
                    if (followingStates != null)
                    {
                        player.FollowState = (FollowState)Enum.Parse(typeof(FollowState), followingStates.Value, true);
                    }
                    profile.Title = elem.Element("Name").Value;                 
                    profile.Motto = elem.Element("Motto").Value;
                    profile.Region = elem.Element("Region").Value;
                    profile.Party = elem.Element("Party").Value;
                    profile.HomePage = elem.Element("HomePage").Value;
                    // The counts are parsed with Convert.ToInt32 and the current culture. A value
                    // such as "12a" raises FormatException, and a missing element raises
                    // NullReferenceException.
                    profile.Friends = Convert.ToInt32(elem.Element("Friends").Value);
                    profile.Following = Convert.ToInt32(elem.Element("Following").Value);
                    profile.Followers = Convert.ToInt32(elem.Element("Followers").Value);
                    profile.Listed = Convert.ToInt32(elem.Element("Listed").Value);
                    profile.Points = Convert.ToInt32(elem.Element("Points").Value);
                    profile.MyGames = Convert.ToInt32(elem.Element("MyGames").Value);
                    profile.FavoriteGames = Convert.ToInt32(elem.Element("FavoriteGames").Value);
                    profile.MyAchievements = Convert.ToInt32(elem.Element("MyAchievements").Value);
                    // The new profile replaces player.Profile only after every text and count
                    // field has parsed. A failure above therefore keeps the old Profile, although
                    // OnlineStates may already have changed.
                    player.Profile = profile;
                    player.Title = profile.Title;
                    player.PhotoUrl = elem.Element("PhotoUrl").Value;
                    // Save player Level
                    var levelYet = elem.Element("Level");
                    // Level is optional. When it is missing, player.Level keeps its previous value
                    // rather than being reset. UpgradeRate uses InvariantCulture, so "0.75" reads
                    // as 0.75 whatever the device culture is.
                    if (levelYet != null)
                    {
                        PlayerLevel plevel = new PlayerLevel();
                        plevel.Value = Convert.ToInt32(levelYet.Attribute("Value").Value);
                        plevel.Exp = Convert.ToInt32(levelYet.Attribute("Exp").Value);
                        plevel.Upgrade = Convert.ToInt32(levelYet.Attribute("Upgrade").Value);
                        plevel.UpgradeRate = Convert.ToSingle(levelYet.Attribute("UpgradeRate").Value, CultureInfo.InvariantCulture);
                        player.Level = plevel;
                    }
                    // Save player Badges
                    lock (player.Badges)
                    {
                        // Badges are cleared before the new ones are read. If the Badges element
                        // is missing, the list stays empty. If one badge fails to parse, the
                        // player ends up with no badges rather than the old ones.
                        player.Badges.Clear();
                    }
                    var badgesYet = elem.Element("Badges");
                    if (badgesYet != null)
                    {
                        var items = badgesYet.Elements("Badge");
                        List<Badge> target_list = new List<Badge>();
                        foreach (var item in items)
                        {
                            Badge pitem = ParseBadgeElement(item);
                            target_list.Add(pitem);
                        }
                        lock (player.Badges)
                        {
                            player.Badges.AddRange(target_list);
                        }
                    }
                    // Save player Medals
                    lock (player.m_Medals)
                    {
                        player.m_Medals.Clear();
                    }
                    // Medals and Games are read from the root element, whereas Badges and Level
                    // come from inside Profile.
                    var medalsArray = root.Element("Medals");
                    if (medalsArray != null)
                    {
                        var medals = medalsArray.Elements("Medal");
                        List<Medal> target_list = new List<Medal>();
                        foreach (var item in medals)
                        {
                            Medal objitem = new Medal();
                            objitem.Name = item.Attribute("Name").Value;
                            objitem.ImageUrl = item.Attribute("Icon").Value;
                            objitem.Description = item.Attribute("Description").Value;
                            objitem.Points = Convert.ToInt32(item.Attribute("Points").Value);
                            objitem.MemberId = item.Attribute("MemberId").Value;
                            // Convert.ToDateTime uses the current culture. SpecifyKind labels the
                            // result as UTC without shifting the clock, so a parsed 10:30 stays
                            // 10:30, now marked Utc. The next line copies the same ticks into a
                            // new Utc value.
                            DateTime time = DateTime.SpecifyKind(Convert.ToDateTime(item.Attribute("DateTime").Value), DateTimeKind.Utc);
                            objitem.ObtainedTime = new DateTime(time.Ticks, DateTimeKind.Utc);
                            objitem.SeriesName = item.Attribute("SeriesName").Value;
                            objitem.Level = Convert.ToInt32(item.Attribute("Level").Value);
                            target_list.Add(objitem);
                        }
                        lock (player.m_Medals)
                        {
                            player.m_Medals.AddRange(target_list);
                        }
                    }
                    // Save player own Games
                    lock (player.MyGames)
                    {
                        // The same clear-then-fill pattern as badges: a failure while parsing
                        // games leaves MyGames empty.
                        player.MyGames.Clear();
                    }
                    var gamesArray = root.Element("Games");
                    if (gamesArray != null)
                    {
                        var games = gamesArray.Elements("Game");
                        List<MyGame> list = new List<MyGame>();
                        foreach (var item in games)
                        {
                            MyGame gameItem = new MyGame();
                            GameProfile gameProfile = new GameProfile();
                            //cast node value
                            gameProfile.ID = item.Attribute("Id").Value;
                            gameProfile.Name = item.Attribute("Title").Value;
                            gameProfile.Developer = item.Attribute("Developer").Value;
                            // DeveloperId and MarketplaceId are optional in this reply. Id, Title,
                            // Developer and PhotoUrl are required, so a missing one fails the
                            // whole profile parse.
                            var devidAttr = item.Attribute("DeveloperId");
                            if (devidAttr != null)
                            {
                                gameProfile.DeveloperId = devidAttr.Value;
                            }
                            gameProfile.ImageUrl = item.Attribute("PhotoUrl").Value;
                            var marketidAttr = item.Attribute("MarketplaceId");
                            if (marketidAttr != null)
                            {
                                gameProfile.MarketplaceId = marketidAttr.Value;
                            }
                            // LastAccess is optional here. When it is absent, LastAccessTime keeps
                            // whatever value MyGame starts with.
                            XElement lastAccess = item.Element("LastAccess");
                            if (lastAccess != null)
                            {
                                gameItem.LastAccessTime = DateTime.SpecifyKind(Convert.ToDateTime(lastAccess.Attribute("DateTime").Value), DateTimeKind.Utc);
                            }
                            // Rank is optional. When present, all four of its attributes are
                            // required. BeatenRate is parsed with InvariantCulture, so "0.5" reads
                            // as one half.
                            XElement rankArray = item.Element("Rank");
                            if (rankArray != null)
                            {
                                Score rank = new Score();
                                rank.Value = rankArray.Attribute("Value").Value;
                                rank.Rank = Convert.ToInt32(rankArray.Attribute("Rank").Value);
                                rank.Beaten = Convert.ToInt32(rankArray.Attribute("Beaten").Value);
                                rank.BeatenRate = Convert.ToDouble(rankArray.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);
                                gameProfile.HighestScore = rank;
                            }
                            gameItem.Profile = gameProfile;
                            list.Add(gameItem);
                        }
                        // The lock covers only the append. The clear above took the lock
                        // separately.
                        lock (player.MyGames)
                        {
                            player.MyGames.AddRange(list);
                        }
                    }

                }

            }
            catch (XmlException e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_BadXmlString);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (FormatException e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_StringTransformToBoolean);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (Exception e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_UnknowError);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }

            return result;
        }

        /// <summary>
        /// GetLocation
        /// </summary>
        /// <param name="Transport">The data transport object</param>
        /// <param name="target">converted target</param>
        /// <returns>AsyncProcessResult</returns>
        private AsyncProcessResult ParseXMLPlayerLocation(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();

            string response = Target as string;
            if (response == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_ParseResult);
                return result;
            }

            // The Sender must be a MyPlayer, matching the parameter type of GetLocation. A plain
            // Player is rejected with the Sender code.
            MyPlayer player = Transport.Sender as MyPlayer;
            if (player == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_Sender);
                return result;
            }

            // This parser streams the reply with XmlReader instead of XElement. Malformed XML
            // surfaces during reader.Read inside the try, where it is caught as XmlException.
            StringReader s = new StringReader(response);
            XmlReader reader = XmlReader.Create(s);
            try
            {
                // Elements are visited in document order. An Error element stops the loop
                // immediately. Each Location element overwrites MyLocation, so if there are
                // several, the last one wins.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // This ErrorHandle overload takes the reader positioned on the Error
                        // element.
                        if (reader.Name == "Error")
                        {
                            // Process the error
                            NorroNexService.ErrorHandle(result, reader);
                            break;
                        }
                        if (reader.Name == "Location")
                        {
                            // The attributes are read as raw strings. GetAttribute returns null
                            // for a missing attribute, so a missing SiteName or Comments leaves
                            // that property null.
                            string LocaionLongitudeString = reader.GetAttribute("Longitude");
                            string LocaionLatitudeString = reader.GetAttribute("Latitude");
                            string SiteNameString = reader.GetAttribute("SiteName");
                            string CommentsString = reader.GetAttribute("Comments");
                            XLocation location = new XLocation(LocaionLongitudeString, LocaionLatitudeString);
                            location.SiteName = SiteNameString;
                            location.Comments = CommentsString;
                            // If the reply contains neither Location nor Error, MyLocation is left
                            // unchanged and the default result is returned.
                            player.MyLocation = location;
                        }
                    }
                }

            }
            catch (XmlException e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_BadXmlString);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (FormatException e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_StringTransformToBoolean);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (Exception e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_UnknowError);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }

            return result;
        }

        /// <summary>
        /// GetFriends
        /// </summary>
        /// <param name="Transport">The data transport object</param>
        /// <param name="target">converted target</param>
        /// <returns>AsyncProcessResult</returns>
        private AsyncProcessResult ParseXMLPlayerGetMyFriends(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();

            string response = Target as string;
            if (response == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_ParseResult);
                return result;
            }

            // The Sender is the Player passed to GetFriends, whose list properties are rewritten
            // below.
            Player player = Transport.Sender as Player;
            if (player == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_Sender);
                return result;
            }

            // Follow_States is read back from the request's own parameters, not from the reply.
            // TryGetValue leaves filterXmlValue null when the key is absent.
            string filterXmlValue;
            Transport.Parameters.TryGetValue("Follow_States", out filterXmlValue);
            FollowState? fstate = null;
            if (filterXmlValue != null)
            {
                // The string holds an integer written by GetFriends, so Convert.ToInt32 gets back
                // the sent value. An integer that matches no named member still casts, and then
                // none of the branches below clears or fills any list.
                fstate = (FollowState)Convert.ToInt32(filterXmlValue);
            }

            // Lists are cleared before the reply is parsed, so an Error reply or a parse failure
            // leaves the targeted list empty. Without a filter, friends, followers and followings
            // are cleared, and Strangers is left alone.
            if (!fstate.HasValue)
            {
                player.MyFirends.Clear();
                player.MyFollowers.Clear();
                player.MyFollowings.Clear();
            }
            else
            {
                // With a filter, only the matching list is cleared, under a lock on the player
                // object itself. For example, a FollowMe filter empties only MyFollowers.
                lock (player)
                {
                    if (fstate == FollowState.None)
                    {
                        player.Strangers.Clear();
                    }
                    if (fstate == FollowState.FollowPlayer)
                    {
                        player.MyFollowings.Clear();
                    }
                    if (fstate == FollowState.FollowMe)
                    {
                        player.MyFollowers.Clear();
                    }
                    if (fstate == FollowState.Friends)
                    {
                        player.MyFirends.Clear();
                    }
                }
            }
            try
            {
                XElement root = XElement.Parse(response);

                if (root.Name == "Error")
                {
                    // Process the error
                    ErrorHandle(result, root);
                }
                else
                {
                    // result.Tag carries the IsHaveData flag to the callback as a bool.
                    result.Tag = Convert.ToBoolean(root.Attribute("IsHaveData").Value);
                    // Save player friends
                    var friends = root.Element("Friends").Elements("Friend");
                    // Each Friend element is parsed and added one at a time. A failure partway
                    // through leaves the list holding the entries before it.
                    foreach (var item in friends)
                    {
                        Player playerYet = ParsePlayerElement(item);
                        // Unfiltered path: each parsed player is sorted into followings, followers
                        // or friends by its own FollowState. An entry whose state is None is not
                        // added anywhere.
                        if (!fstate.HasValue)
                        {
                            lock (player)
                            {
                                if (playerYet.FollowState == FollowState.FollowPlayer)
                                {
                                    player.MyFollowings.Add(playerYet);
                                }
                                else if (playerYet.FollowState == FollowState.FollowMe)
                                {
                                    player.MyFollowers.Add(playerYet);
                                }
                                else if (playerYet.FollowState == FollowState.Friends)
                                {
                                    player.MyFirends.Add(playerYet);
                                }
                            }                          
                        }
                        else
                        {
                            // Filtered path: a player is kept only when its FollowState equals the
                            // requested one. With a Friends filter, for example, a FollowMe entry
                            // in the reply is dropped. Only the None filter fills Strangers.
                            lock (player)
                            {
                                if (fstate == FollowState.None && playerYet.FollowState == FollowState.None)
                                {
                                    player.Strangers.Add(playerYet);
                                }
                                if (fstate == FollowState.FollowPlayer && playerYet.FollowState == FollowState.FollowPlayer)
                                {
                                    player.MyFollowings.Add(playerYet);
                                }
                                if (fstate == FollowState.FollowMe && playerYet.FollowState == FollowState.FollowMe)
                                {
                                    player.MyFollowers.Add(playerYet);
                                }
                                if (fstate == FollowState.Friends && playerYet.FollowState == FollowState.Friends)
                                {
                                    player.MyFirends.Add(playerYet);
                                }
                            }
                        }

                    }

                }
            }
            catch (XmlException e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_BadXmlString);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (FormatException e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_StringTransformToBoolean);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (Exception e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_UnknowError);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }

            return result;
        }

        /// <summary>
        /// GetMyScores
        /// </summary>
        /// <param name="Transport">The data transport object</param>
        /// <param name="target">converted target</param>
        /// <returns>AsyncProcessResult</returns>
        private AsyncProcessResult ParseXMLPlayerGetMyScores(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();

            string response = Target as string;
            if (response == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_ParseResult);
                return result;
            }

            // The Sender is the Player passed to GetMyScores.
            Player player = Transport.Sender as Player;
            string sendCmd = Transport.Command;
            if (player == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_Sender);
                return result;
            }

            try
            {
                XElement root = XElement.Parse(response);

                if (root.Name == "Error")
                {
                    // Process the error
                    ErrorHandle(result, root);
                }
                else
                {
                    //parse scores
                    var scoreArray = root.Element("Scores");
                    // The Scores and Achievements elements are required. If either is missing,
                    // NullReferenceException goes to the generic catch.
                    var scores = scoreArray.Elements("Leaderboard");
                    List<Score> ScoreList = new List<Score>();
                    foreach (var item in scores)
                    {
                        Score place = new Score();
                        //cast node value
                        place.LeaderboardId = item.Attribute("Id").Value;
                        place.LeaderboardName = item.Attribute("Name").Value;
                        place.Value = item.Attribute("Score").Value;
                        // place.Rank comes from the Leaderboard's own Rank attribute. Beaten and
                        // BeatenRate come from its child Rank element, which is also required.
                        place.Rank = Convert.ToInt32(item.Attribute("Rank").Value);
                        XElement rankArray = item.Element("Rank");
                        place.Beaten = Convert.ToInt32(rankArray.Attribute("Beaten").Value);
                        place.BeatenRate = Convert.ToDouble(rankArray.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);
                        ScoreList.Add(place);
                    }
                    // Scores are swapped in before achievements are parsed. A failure among the
                    // achievements therefore leaves the new scores alongside the old
                    // ObtainedAchievements.
                    lock (player.MyScores)
                    {
                        player.MyScores.Clear();
                        player.MyScores.AddRange(ScoreList);
                    }

                    //parse achievements
                    var achievementArray = root.Element("Achievements");
                    var achievements = achievementArray.Elements("Achievement");
                    List<Achievement> AchievementList = new List<Achievement>();
                    foreach (var item in achievements)
                    {
                        // Only earned achievements are kept. An unearned one is skipped before its
                        // other attributes are read, so it may lack them without causing an error.
                        bool IsEarned = Convert.ToBoolean(item.Attribute("IsEarned").Value);
                        if (IsEarned)
                        {
                            string Id = item.Attribute("ID").Value;
                            string Title = item.Attribute("Title").Value;
                            string Description = item.Attribute("Description").Value;
                            int Point = Convert.ToInt32(item.Attribute("Point").Value);
                            Achievement achievement = new Achievement(Id, Title, Description, Point);
                            achievement.IsEarned = IsEarned;
                            // EarnedDateTime is parsed with the current culture and labelled UTC
                            // without any clock shift.
                            achievement.Time = DateTime.SpecifyKind(Convert.ToDateTime(item.Attribute("EarnedDateTime").Value), DateTimeKind.Utc);
                            achievement.IsSecret = Convert.ToBoolean(item.Attribute("IsSecret").Value);
                            achievement.ImageUrl = item.Attribute("ImageUrl").Value;
                            AchievementList.Add(achievement);
                        }
                    }
                    // ObtainedAchievements is replaced as a whole under its own lock, holding only
                    // the achievements marked earned.
                    lock (player.ObtainedAchievements)
                    {
                        player.ObtainedAchievements.Clear();
                        player.ObtainedAchievements.AddRange(AchievementList);
                    }
                }

            }
            catch (XmlException e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_BadXmlString);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (FormatException e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_StringTransformToBoolean);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (Exception e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_UnknowError);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }

            return result;
        }

        /// <summary>
        /// GetMyGames
        /// </summary>
        /// <param name="Transport">The data transport object</param>
        /// <param name="target">converted target</param>
        /// <returns>AsyncProcessResult</returns>
        private AsyncProcessResult ParseXMLPlayerGetMyGames(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();

            string response = Target as string;
            if (response == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_ParseResult);
                return result;
            }

            // The Sender is the Player passed to GetMyGames.
            Player player = Transport.Sender as Player;
            string sendCmd = Transport.Command;
            if (player == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_Sender);
                return result;
            }

            try
            {
                XElement root = XElement.Parse(response);

                if (root.Name == "Error")
                {
                    // Process the error
                    ErrorHandle(result, root);
                }
                else
                {
                    //parse list return result
                    result.Tag = Convert.ToBoolean(root.Attribute("IsHaveData").Value);

                    //parse games
                    XElement items = root.Element("Games");
                    // The Games element is required. Its Game elements use ID and Name, whereas
                    // the Game elements in the profile reply use Id and Title.
                    var itemAry = items.Elements("Game");
                    List<MyGame> target_list = new List<MyGame>();

                    foreach (var item in itemAry)
                    {
                        MyGame gameItem = new MyGame();
                        GameProfile profile = new GameProfile();

                        //parse one game information
                        profile.ID = item.Attribute("ID").Value;
                        profile.Name = item.Attribute("Name").Value;
                        profile.Developer = item.Attribute("Developer").Value;
                        var devidAttr = item.Attribute("DeveloperId");
                        if (devidAttr != null)
                        {
                            profile.DeveloperId = devidAttr.Value;
                        }
                        // UserRating and MarketplaceId are required here, while the profile parser
                        // treats MarketplaceId as optional. A non-numeric UserRating raises
                        // FormatException.
                        profile.UserRating = Convert.ToInt32(item.Attribute("UserRating").Value);
                        profile.MarketplaceId = item.Attribute("MarketplaceId").Value;
                        profile.ImageUrl = item.Attribute("PhotoUrl").Value;
                        //parse rank block
                        XElement rankRoot = item.Element("Rank");
                        // Rank is optional, but when present all four of its attributes must be
                        // readable. BeatenRate is parsed with InvariantCulture.
                        if (rankRoot != null)
                        {
                            Score rank = new Score();
                            rank.Value = rankRoot.Attribute("Value").Value;
                            rank.Rank = Convert.ToInt32(rankRoot.Attribute("Rank").Value);
                            rank.Beaten = Convert.ToInt32(rankRoot.Attribute("Beaten").Value);
                            rank.BeatenRate = Convert.ToDouble(rankRoot.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);
                            profile.HighestScore = rank;
                        }

                        // LastAccess and Achievements are both required for every game. A missing
                        // one fails the whole reply. MyGames then keeps its previous contents,
                        // because the new list is only swapped in after the loop.
                        gameItem.LastAccessTime = DateTime.SpecifyKind(Convert.ToDateTime(item.Element("LastAccess").Attribute("DateTime").Value), DateTimeKind.Utc);
                        XElement achievements = item.Element("Achievements");
                        // Total and Earned become the two counts. For example, Total="20" and
                        // Earned="5" give AchievementsCount 20 and ObtainedAchievementsCount 5.
                        profile.AchievementsCount = Convert.ToInt32(achievements.Attribute("Total").Value);
                        profile.ObtainedAchievementsCount = Convert.ToInt32(achievements.Attribute("Earned").Value);
                        gameItem.Profile = profile;
                        target_list.Add(gameItem);
                    }

                    // Both this parser and ParseXMLPlayerPorfile replace player.MyGames. Whichever
                    // reply is parsed last decides its contents.
                    lock (player.MyGames)
                    {
                        player.MyGames.Clear();
                        player.MyGames.AddRange(target_list);
                    }
                }

            }
            catch (XmlException e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_BadXmlString);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (FormatException e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_StringTransformToBoolean);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (Exception e)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.AsyncProcessResult_Error_UnknowError);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }

            return result;
        }

        #endregion

        #region helper methods

        // Parser badge node
        private Badge ParseBadgeElement(XElement target)
        {
            // Name, Icon and Description are all required, and Icon is stored as ImageUrl. A
            // missing attribute throws NullReferenceException, which the calling parser reports
            // through its generic catch.
            Badge objitem = new Badge();
            objitem.Name = target.Attribute("Name").Value;
            objitem.ImageUrl = target.Attribute("Icon").Value;
            objitem.Description = target.Attribute("Description").Value;

            return objitem;
        }

        // Parser player node
        private Player ParsePlayerElement(XElement target)
        {
            //read out the node value (Id,Account,Title)
            string targetId = target.Attribute("ID").Value;
            // ID, Account, Title, OnlineState and PhotoUrl are required on every player element.
            // All other parts are read only when present.
            string targetAccount = target.Attribute("Account").Value;
            string targetTitle = target.Attribute("Title").Value;

            // Each element produces a new OnlinePlayer with a PlayerProfile that shares its ID and
            // Title. The profile is attached before the optional fields are read, so Followers set
            // below lands on targetPlayer.Profile.
            Player targetPlayer = new OnlinePlayer(targetId, targetAccount, targetTitle);
            PlayerProfile profile = new PlayerProfile(targetId);
            profile.Title = targetTitle;
            targetPlayer.Profile = profile;
            // This attribute is named OnlineState, whereas the profile reply uses State. It is
            // matched to PlayerState by name, ignoring case, and an unknown name throws
            // ArgumentException.
            targetPlayer.OnlineStates = (PlayerState)Enum.Parse(typeof(PlayerState), target.Attribute("OnlineState").Value, true);
            XAttribute followState = target.Attribute("FollowStates");
            if (followState != null)
            {
                targetPlayer.FollowState = (FollowState)Enum.Parse(typeof(FollowState), followState.Value, true);
            }
            targetPlayer.PhotoUrl= target.Attribute("PhotoUrl").Value;

            //read out followers count if it's possible
            XAttribute followersAttr = target.Attribute("FollowsCount");
            // FollowsCount fills only profile.Followers. The other counts keep the values
            // PlayerProfile starts with.
            if (followersAttr != null)
            {
                profile.Followers = Convert.ToInt32(followersAttr.Value);
            }
            //read out LastAccessGame if it's possible
            XElement lastAccessGame = target.Element("LastAccess");
            // LastAccess builds a MyGame that has only an ID, name, image and access time. Once
            // LastAccess is present, GameId, GameName, PhotoUrl and DateTime are all required.
            if (lastAccessGame != null)
            {
                MyGame game = new MyGame();
                GameProfile gameProfile = new GameProfile();
                game.LastAccessTime = DateTime.SpecifyKind(Convert.ToDateTime(lastAccessGame.Attribute("DateTime").Value), DateTimeKind.Utc);

                //read out last access game profile
                gameProfile.ID = lastAccessGame.Attribute("GameId").Value;
                gameProfile.Name = lastAccessGame.Attribute("GameName").Value;
                gameProfile.ImageUrl = lastAccessGame.Attribute("PhotoUrl").Value;

                game.Profile = gameProfile;
                targetPlayer.LastGame = game;
            }
            // Level is read as in the profile parser, with UpgradeRate parsed under
            // InvariantCulture.
            XElement playerLevelNode = target.Element("Level");
            if (playerLevelNode != null)
            {
                PlayerLevel level = new PlayerLevel();
                level.Value = Convert.ToInt32(playerLevelNode.Attribute("Value").Value);
                level.Exp = Convert.ToInt32(playerLevelNode.Attribute("Exp").Value);
                level.Upgrade = Convert.ToInt32(playerLevelNode.Attribute("Upgrade").Value);
                level.UpgradeRate = Convert.ToSingle(playerLevelNode.Attribute("UpgradeRate").Value, CultureInfo.InvariantCulture);

                targetPlayer.Level = level;
            }
            // All badges are parsed first and then added in one step. targetPlayer was created
            // within this call, and no lock is taken here.
            XElement badgesNode = target.Element("Badges");
            if (badgesNode != null)
            {
                var itemAry = badgesNode.Elements("Badge");
                List<Badge> target_list = new List<Badge>();
                foreach (var item in itemAry)
                {
                    Badge pitem = ParseBadgeElement(item);
                    target_list.Add(pitem);
                }

                targetPlayer.Badges.Clear();
                targetPlayer.Badges.AddRange(target_list);
            }

            return targetPlayer;
        }
        #endregion
    }
}
