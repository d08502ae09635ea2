/*
 * Talks to the server's social-network commands: listing available providers, finishing a social
 * login, and posting a status. Each public method fills a transport with a command, its parameters
 * and a Sender object. The constructor registers the matching parser, which later casts Sender
 * back to that object and writes the reply into it. ParseProviders rebuilds the provider and
 * linked-account lists for both the provider query and the login reply, swapping them into the
 * session and player under locks on those lists. A reply whose root is Error has its code, message
 * and level copied into the result instead of being applied.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ElviRix.Features;

namespace ElviRix.Service
{
    public class SocialService : NorroNexService
    {
        #region constructor
        internal SocialService()
        {
            // Each command name is tied to its parser, so the public methods must set Command to
            // exactly these strings for their replies to be routed back here.
            RegisterCommand("SNS.GetAvailableProviders", ParseXMLGetProviders);
            RegisterCommand("SNS.GetLoginResult", ParseXMLGetSocialLoginResult);
            RegisterCommand("SNS.UpdateStatus", ParseXMLSocialUpdateStatus);
        }

        #endregion

        #region GetSocialProviders
        /// <summary>
        /// Get social providers by game session asynchronously
        /// </summary>
        /// <param name="gameSession">game session which currently has</param>
        /// <param name="eventHandler">a method that will be called when obtained list</param>
        public void GetSocialProviders(GameSession gameSession, AsyncEventHandler eventHandler)
        {
            NorroNexTransport transport = NorroNexTransport.Create(this);

            transport.Sender = gameSession;
            transport.Command = "SNS.GetAvailableProviders";

            transport.Parameters.Add("Game_Session", gameSession.ID);
            // MemberId is sent only for players who are not anonymous, so the reply can
            // carry that member's linked accounts.
            if (gameSession.CurrentPlayer.Type != PlayerType.Anonymous)
            {
                transport.Parameters.Add("MemberId", gameSession.CurrentPlayer.ID);
            }
            // A null handler is allowed; the request is still sent, and the registered parser
            // still writes the reply into the session.
            if (eventHandler != null)
            {
                transport.ProcessCompleted += eventHandler;
            }
            transport.BeginRequest();

        }

        #endregion

        #region GetSocialLoginResult
        /// <summary>
        /// Get social login result by token asynchronously
        /// </summary>
        /// <param name="player">Represents the current player.</param>
        /// <param name="loginToken">token from login window</param>
        /// <param name="eventHandler">a method that will be called when error or valid token obtained</param>
        public void GetSocialLoginResult(MyPlayer player, string loginToken, AsyncEventHandler eventHandler)
        {
            if (player == null)
            {
                throw new ArgumentNullException("player");
            }
            // The session ID and AnonymousID are read from CurrentSession below, so a player
            // without a session is rejected before anything is sent.
            if (player.CurrentSession == null)
            {
                throw new ArgumentException("invalid player");
            }

            NorroNexTransport transport = NorroNexTransport.Create(this);

            transport.Sender = player;
            transport.Command = "SNS.GetLoginResult";

            transport.Parameters.Add("Game_Session", player.CurrentSession.ID);
            transport.Parameters.Add("Anonymous", player.CurrentSession.AnonymousID);
            // loginToken is sent as given; the token the reply returns is stored separately, in
            // SocialLoginSucessToken, by the parser.
            transport.Parameters.Add("Token", loginToken);
            if (eventHandler != null)
            {
                transport.ProcessCompleted += eventHandler;
            }
            transport.BeginRequest();
        }

        #endregion

        #region ParseResult
        /// <summary>
        /// Checks the sender before the payload, so a session without a current player fails with
        /// the owner error even when the XML is valid. A player is required because ParseProviders
        /// attaches contracts to it.
        /// </summary>
        AsyncProcessResult ParseXMLGetProviders(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();

            GameSession session = Transport.Sender as GameSession;
            if (session == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                return result;
            }
            if (session.CurrentPlayer == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_OWNER_SOURCE_NULL);
                return result;
            }

            string xml = Target as string;
            if (string.IsNullOrEmpty(xml))
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }

            XElement root = null;
            try
            {
                root = XElement.Parse(xml);

            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                return result;
            }
            // These three children are read outside any try block, so an Error reply must contain
            // all of them, with a numeric ErrorCode.
            if (root.Name == "Error")
            {
                result.ErrorCode = int.Parse(root.Element("ErrorCode").Value);
                result.ErrorMessage = root.Element("ErrorMessage").Value;
                result.Level = root.Element("Level").Value;
                return result;
            }
            try
            {
                // A missing ValidList passes null, which makes ParseProviders throw; that case and
                // any malformed Item both end as the social-list error below.
                ParseProviders(session, session.CurrentPlayer, root.Element("ValidList"));

            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.sr_GETPROVIDERS_SOCIALLIST_NULL);
            }
            return result;
        }

        /// <summary>
        /// Builds complete new provider and contract lists first and only then swaps them in, so an
        /// exception on any Item leaves both existing lists unchanged. Each Item needs ProviderId,
        /// Name, Logo, LoginUrl and Url. An Item that also has a MemberId child yields a contract
        /// for player, which then needs TokenExpireTimeUTC, ExtensionType and CreateTime. For
        /// example, three Items of which one has a MemberId give three providers and one contract.
        /// </summary>
        internal static void ParseProviders(GameSession session, MyPlayer player, XElement root)
        {
            IList<SNSProvider> Providers = new List<SNSProvider>();
            IList<SNSContract> Contracts = new List<SNSContract>();

            SNSProvider provider;
            SNSContract contract;
            XElement memberIdNode;

            foreach (XElement item in root.Elements("Item"))
            {
                #region create Providers
                provider = new SNSProvider();
                provider.ID = item.Element("ProviderId").Value;
                provider.Name = item.Element("Name").Value;
                
                provider.Logo = item.Element("Logo").Value;
                
                provider.LoginUrl =  item.Element("LoginUrl").Value;

                provider.Url = item.Element("Url").Value;

                
                Providers.Add(provider);
                #endregion
                 
                memberIdNode = item.Element("MemberId");
                if (memberIdNode != null && player != null)
                {
                    contract = new SNSContract(provider, player);
                    contract.MemberId = memberIdNode.Value;
                    // SpecifyKind only relabels the parsed value as UTC; it does not shift the
                    // clock time.
                    contract.TokenExpireTimeUTC = DateTime.SpecifyKind(
                        DateTime.Parse(item.Element("TokenExpireTimeUTC").Value), DateTimeKind.Utc);
                    // Matching ignores case, so an ExtensionType of "login" maps to
                    // SNSContractType.Login.
                    contract.Type = (SNSContractType)Enum.Parse(typeof(SNSContractType), item.Element("ExtensionType").Value, true);
                    contract.CreateTime = DateTime.SpecifyKind(
                        DateTime.Parse(item.Element("CreateTime").Value), DateTimeKind.Utc);
                    Contracts.Add(contract);
                }
            }

            // Either target may be null. Each list is cleared and refilled inside one lock, so
            // code locking the same list never sees it half replaced.
            if (session != null)
            {
                lock (session.WritableSNSProviders)
                {
                    session.WritableSNSProviders.Clear();
                    session.WritableSNSProviders.AddRange(Providers);
                }
            }

            if (player != null)
            {
                lock (player.WritableSNSContracts)
                {
                    player.WritableSNSContracts.Clear();
                    player.WritableSNSContracts.AddRange(Contracts);
                }
            }
        }


        /// <summary>
        /// Unlike the provider parser, this checks for an Error reply before checking the sender,
        /// so a server error is reported even when Sender is not a MyPlayer.
        /// </summary>
        AsyncProcessResult ParseXMLGetSocialLoginResult(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();

            string xml = Target as string;
            if (string.IsNullOrEmpty(xml))
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }

            XElement root = null;
            try
            {
                root = XElement.Parse(xml);
            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                return result;
            }

            if (root.Name == "Error")
            {
                result.ErrorCode = int.Parse(root.Element("ErrorCode").Value);
                result.ErrorMessage = root.Element("ErrorMessage").Value;
                result.Level = root.Element("Level").Value;
                return result;
            }

            MyPlayer player = Transport.Sender as MyPlayer;
            if (player == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.sr_SOCIALLOGINRESULT_GETPLAYER_SENDER_IVALID);
                return result;
            }
            // Fields are written to the player as each element is read, so an exception partway
            // through keeps the earlier updates but skips the later ones, including the Social
            // type. Every such exception becomes the result in the catch below.
            try
            {
                XElement xeSession = root.Element("GameSession");
                if (xeSession != null)
                {
                    // Needs player.CurrentSession to be set, and a GameSession element must carry
                    // both a State and a Timeout attribute.
                    player.CurrentSession.States = (FeatureStates)Enum.Parse(typeof(FeatureStates),
                        xeSession.Attribute("State").Value, true);
                    player.CurrentSession.TimeOut = long.Parse(xeSession.Attribute("Timeout").Value);
                }

                XElement owner = root.Element("Owner");
                if (owner != null)
                {
                    player.ID = owner.Attribute("ID").Value;
                    player.PlayerTicket = owner.Attribute("PlayerTicket").Value;
                    player.AccountName = owner.Attribute("AccountName").Value;
                    player.Title = owner.Attribute("Title").Value;
                    // The player's state is set to Active here rather than read from the reply.
                    player.FeatureStates = FeatureStates.Active;
                    player.PhotoUrl = owner.Attribute("PhotoUrl").Value;
                }

                XElement token = root.Element("Token");
                if (token != null)
                {
                    player.SocialLoginSucessToken = token.Value;
                }

                XElement level = root.Element("Level");
                if (level != null)
                {
                    PlayerLevel lvl = new PlayerLevel();
                    lvl.Value = Convert.ToInt32(level.Attribute("Value").Value);
                    lvl.Exp = Convert.ToInt32(level.Attribute("Exp").Value);
                    lvl.Upgrade = Convert.ToInt32(level.Attribute("Upgrade").Value);
                    // The invariant culture makes a value such as "0.75" parse the same under
                    // locales that use a comma as the decimal separator.
                    lvl.UpgradeRate = Convert.ToSingle(level.Attribute("UpgradeRate").Value, CultureInfo.InvariantCulture);
                    player.Level = lvl;
                }

                XElement xeBadges = root.Element("Badges");
                if (xeBadges != null)
                {
                    Badge badge;
                    // Badges are collected first and replace the player's list only once all have
                    // parsed, so a faulty Badge leaves the old badges in place.
                    List<Badge> badges = new List<Badge>();
                    foreach (XElement xeBadge in xeBadges.Elements("Badge"))
                    {
                        badge = ParseBadgeElement(xeBadge);
                        badges.Add(badge);
                    }
                    player.Badges.Clear();
                    player.Badges.AddRange(badges);
                }

                //providers which the player was currenly connected.
                ParseProviders(player.CurrentSession, player, root.Element("ValidList"));
                // The network signed in with is the one whose contract is of the Login kind.
                SNSContract login = player.WritableSNSContracts.FirstOrDefault(c => c.Type == SNSContractType.Login);
                // Runs after ParseProviders has replaced the contracts, so it reads this reply's
                // list; if there is no Login contract, the name becomes null.
                player.CurrentSession.SocialLoginProviderName = login != null ? login.Provider.Name : null;
                // Set last, so the player becomes Social only when every earlier step succeeded.
                player.Type = PlayerType.Social;
            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_MAX_ERROR);
            }
            return result;
        }


        /// <summary>
        /// Name, Icon and Description are required attributes; a missing one throws, and the login
        /// parser turns that into its error result.
        /// </summary>
        private Badge ParseBadgeElement(XElement target)
        {
            Badge result = new Badge()
            {
                Name = target.Attribute("Name").Value,
                ImageUrl = target.Attribute("Icon").Value,
                Description = target.Attribute("Description").Value
            };
            return result;
        }
        #endregion

        #region SocialUpdateStatus
        /// <summary>
        /// Update status to social network asynchronously
        /// </summary>
        /// <param name="status">status to be published</param>
        /// <param name="eventHandler">a method that will be called when publish result returned</param>
        public void SocialUpdateStatus(MyStatus status, AsyncEventHandler eventHandler)
        {
            if (status == null)
            {
                throw new ArgumentNullException("status");
            }
            // The contract, its player and its provider are required because their IDs become body
            // fields.
            if (status.Contract == null || status.Contract.Player == null || status.Contract.Provider == null)
            {
                throw new ArgumentException("invalid status");
            }

            NorroNexTransport transport = NorroNexTransport.Create(this, "Stream");

            transport.Sender = status;
            transport.APIVersion = 2;
            transport.APIPort = 443;
            transport.IsSecureTransport = true;
            transport.Command = "SNS.UpdateStatus";

            // UrlEncode asks the transport to URL-encode each value; with HttpUtility.UrlEncode,
            // as in StreamTransport, "hi there" goes out as "hi+there".
            transport.BodyParameters.Add(new StringParameter() { Name = "game_Session", Value = status.Contract.Player.CurrentSession.ID, UrlEncode = true });
            transport.BodyParameters.Add(new StringParameter() { Name = "memberId", Value = status.Contract.Player.ID, UrlEncode = true });
            transport.BodyParameters.Add(new StringParameter() { Name = "userProviderId", Value = status.Contract.Provider.ID, UrlEncode = true });
            transport.BodyParameters.Add(new StringParameter() { Name = "status", Value = status.Content, UrlEncode = true });

            // The picture is attached only when it has bytes, always under the file name
            // Share.png.
            if (status.Picture != null && status.Picture.Length > 0)
            {
                transport.BodyParameters.Add(new BinaryParameter() { Name = "pic", Value = status.Picture, FileName = "Share.png" });
            }
            if (eventHandler != null)
            {
                transport.ProcessCompleted += eventHandler;
            }
            transport.BeginRequest();
        }

        AsyncProcessResult ParseXMLSocialUpdateStatus(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();

            // Checks Sender first, so a missing MyStatus fails with the session error before the
            // payload is looked at.
            MyStatus status = Transport.Sender as MyStatus;
            if (status == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                return result;
            }

            string sTarget = Target as string;
            if (string.IsNullOrEmpty(sTarget))
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }
            sTarget = sTarget.Trim();

            XElement root = null;
            try
            {
                root = XElement.Parse(sTarget);
            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                return result;
            }

            if (root.Name == "Error")
            {
                result.ErrorCode = int.Parse(root.Element("ErrorCode").Value);
                result.ErrorMessage = root.Element("ErrorMessage").Value;
                result.Level = root.Element("Level").Value;

                // For these three server codes, the status's contract is treated as no longer
                // linked. Its MemberId is cleared and it is removed from the player's list under
                // the same lock ParseProviders uses, while the error fields are still returned.
                if (result.ErrorCode == 1029 ||
                    result.ErrorCode == 1025 ||
                    result.ErrorCode == 1024)
                {

                    //change player state
                    if (status.Contract != null && status.Contract.Player != null)
                    {
                        lock (status.Contract.Player.WritableSNSContracts)
                        {
                            status.Contract.MemberId = null;
                            if (status.Contract.Player.WritableSNSContracts.Contains(status.Contract))
                            {
                                status.Contract.Player.WritableSNSContracts.Remove(status.Contract);
                            }
                        }
                    }


                }

                return result;
            }

            try
            {
                if (status.Contract == null || status.Contract.Player == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.sr_ADDSTATUS_MYSTATUS_INVALID);
                    return result;
                }

                XElement xeStatus = root.Element("Status");
                // Status, Publisher and SNSProvider, with their ID attributes, are required; a
                // missing one throws and ends as the XML format error below.
                string memberId = xeStatus.Element("Publisher").Attribute("ID").Value;
                string providerId = xeStatus.Element("SNSProvider").Attribute("ID").Value;



                // The reply is accepted only if its publisher is this player and its provider
                // matches one of the player's contracts. For example, a publisher ID that differs
                // from player.ID fails even when the provider matches.
                SNSContract contract = status.Contract.Player.SNSContracts.FirstOrDefault(s => s.Provider.ID == providerId);
                if (status.Contract.Player.ID != memberId || contract == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.sr_ADDSTATUS_PLAYERID_INVALID);
                    return result;
                }

                NorroNexStatus xstatus = new NorroNexStatus();

                xstatus.Publisher = status.Contract.Player;
                xstatus.ID = xeStatus.Element("ID").Value;
                xstatus.Content = xeStatus.Element("Text").Value;
                xstatus.DateTime = DateTime.SpecifyKind(DateTime.Parse(xeStatus.Element("DateTime").Value), DateTimeKind.Utc);
                xstatus.PictureUrl = xeStatus.Element("PictureUrl").Value;

                // Location and each of its attributes are optional, and anything absent stays an
                // empty string. An XLocation is attached even when the reply has no Location
                // element.
                string longitude = string.Empty, latitude = string.Empty, comments = string.Empty, desc = string.Empty;
                XElement xeLocation = xeStatus.Element("Location");
                if (xeLocation != null)
                {
                    XAttribute xaLong = xeLocation.Attribute("Longitude");
                    if (xaLong != null)
                        longitude = xaLong.Value;

                    XAttribute xaLat = xeLocation.Attribute("Latitude");
                    if (xaLat != null)
                        latitude = xaLat.Value;

                    XAttribute xaComm = xeLocation.Attribute("Comments");
                    if (xaComm != null)
                        comments = xaComm.Value;

                    XAttribute xaDesc = xeLocation.Attribute("Description");
                    if (xaDesc != null)
                        desc = xaDesc.Value;
                }
                XLocation loc = new XLocation(longitude, latitude);
                loc.Comments = comments;
                loc.SiteName = desc;
                xstatus.Location = loc;

                // The status joins the timeline only after every field has parsed, so a failed
                // reply adds nothing.
                status.Contract.Player.Timeline.Statuses.Add(xstatus);

            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
            }
            return result;
        }


        #endregion

    }


}
