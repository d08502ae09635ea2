/*
 * Sends the Logon.* requests of a game client and applies the XML replies to the GameSession or
 * MyPlayer that issued them. Each public request method checks its input, fills a
 * NorroNexTransport with a command name and named parameters, sets the sender, optionally attaches
 * the caller's completion handler and calls BeginRequest. The constructor registers each command
 * name with the parser that handles its reply. Session commands go through ParseLogonServiceXML
 * and account commands through ParseXMLLogonServicePlayer; each switches on Transport.Command and
 * passes result by reference to a per-command parser that changes the sender in place. Credentials
 * are AES-encrypted under a key built from the current UTC day and the session's secret key.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using ElviRix.Features;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Phone.Info;
using ElviRix.Utility;
using System.Security.Cryptography;

namespace ElviRix.Service
{
    /// <summary>
    /// This is the client side of the Logon.* commands. Each public method builds an
    /// NorroNexTransport, attaches the session or player as Sender, and starts the request. The
    /// matching parser registered in the constructor applies the server reply back onto that
    /// Sender.
    /// </summary>
    public class LogonService : NorroNexService
    {
        /// <summary>
        /// Maps each command name to the parser for its reply. The strings must match the Command
        /// values set by the request methods exactly, because both dispatchers switch on those same
        /// strings. Session commands share a dispatcher that expects a GameSession sender, and
        /// account commands share one that expects a MyPlayer sender.
        /// </summary>
        protected internal LogonService()
        {
            RegisterCommand("Logon.CreateSession", new ParseResultCommand(ParseLogonServiceXML));
            RegisterCommand("Logon.CloseSession", new ParseResultCommand(ParseLogonServiceXML));
            RegisterCommand("Logon.QuerySession", new ParseResultCommand(ParseLogonServiceXML));
            RegisterCommand("Logon.Logon", new ParseResultCommand(ParseXMLLogonServicePlayer));
            RegisterCommand("Logon.Logoff", new ParseResultCommand(ParseXMLLogonServicePlayer));
            RegisterCommand("Logon.CreateAccount", new ParseResultCommand(ParseXMLLogonServicePlayer));
            // UploadPhoto and RegisterNotificationUri have their own parsers because their replies
            // carry a URL or a result flag rather than session or player data.
            RegisterCommand("Logon.UploadPhoto", new ParseResultCommand(ParseXMLUploadPlayerPhoto));
            RegisterCommand("Logon.RegisterNotificationUri", new ParseResultCommand(ParseRegisterNotificationUri));
        }

        /// <summary>
        /// Same as the three-argument overload, with no completion handler.
        /// </summary>
        public void CreateGameSession(GameSession session, string SecretKey)
        {
            CreateGameSession(session, SecretKey, null);
        }

        /// <summary>
        /// Opens a session by sending device descriptors, the caller's credentials when a named
        /// player is attached, and the anonymous ID over the secure port. SecretKey must have at
        /// least eight characters whenever credentials are added, because the AES key uses
        /// SecretKey.Substring(0, 8). A shorter key throws ArgumentOutOfRangeException before the
        /// request is sent.
        /// </summary>
        public void CreateGameSession(GameSession session, string SecretKey, AsyncEventHandler EventHandler)
        {
            if (session == null)
            {
                throw new NullReferenceException("Game Session can not be null");
            }

            // Flags the session as busy as soon as the request starts being built.
            session.ProcessStates = AsyncProcessStates.Processing;
            NorroNexTransport transport = NorroNexTransport.Create(this, "Encryption");
            transport.Sender = session;
            transport.Command = "Logon.CreateSession";
            transport.Parameters.Add("Secret_key", SecretKey);            
            // Each device descriptor is optional. It is added only when the lookup returns a
            // non-null, non-blank string, so a missing value is left out of the request instead of
            // being sent empty. A whitespace-only value such as "  " counts as missing.
            string device_id = ElviRix.NorroNexDeviceManager.GetDeviceUniqueID();
                 if (device_id != null && device_id.Trim() != "")
                 {
                     transport.Parameters.Add("Device_ID", device_id);
                 }
                 string versionInfo = ElviRix.Utility.NorroNexVersion.GetVersion();
                 if (versionInfo != null && versionInfo.Trim() != "")
                 {
                     transport.Parameters.Add("Version", versionInfo);
                 }
                 string OSInfo = ElviRix.NorroNexDeviceManager.GetOS();
                 if (OSInfo != null && OSInfo.Trim()!="")
                 {
                     transport.Parameters.Add("OS", OSInfo);
                 }
                 string deviceName = ElviRix.NorroNexDeviceManager.GetDeviceName();
                 if (deviceName != null && deviceName.Trim() != "")
                 {
                     transport.Parameters.Add("DeviceName", deviceName);
                 }
                 string deviceFirmwareVersion = ElviRix.NorroNexDeviceManager.GetDeviceFirmwareVersion();
                 if (deviceFirmwareVersion != null && deviceFirmwareVersion.Trim() != "")
                 {
                     transport.Parameters.Add("DeviceFirmwareVersion", deviceFirmwareVersion);
                 }
                 string deviceHardwareVersion = ElviRix.NorroNexDeviceManager.GetDeviceHardwareVersion();
                 if (deviceHardwareVersion != null && deviceHardwareVersion.Trim() != "")
                 {
                     transport.Parameters.Add("DeviceHardwareVersion", deviceHardwareVersion);
                 }
                 string deviceManufacturer = ElviRix.NorroNexDeviceManager.GetDeviceManufacturer();
                 if (deviceManufacturer != null && deviceManufacturer.Trim() != "")
                 {
                     transport.Parameters.Add("DeviceManufacturer", deviceManufacturer);
                 }
                 string deviceTotalMemory = ElviRix.NorroNexDeviceManager.GetDeviceTotalMemory();
                 if (deviceTotalMemory != null && deviceTotalMemory.Trim() != "")
                 {
                     transport.Parameters.Add("DeviceTotalMemory", deviceTotalMemory);
                 }

            // Credentials are attached only for a non-anonymous player. A Normal player needs both
            // AccountName and Password; if either is empty, nothing is added and the session opens
            // without a login. A Social player sends its token instead, and any other type sends
            // neither.
            if (session.CurrentPlayer != null && session.CurrentPlayer.IsAnonymous == false)
            {
                if (session.CurrentPlayer.Type == PlayerType.Normal)
                {
                    if (!string.IsNullOrEmpty(session.CurrentPlayer.AccountName) && !string.IsNullOrEmpty(session.CurrentPlayer.Password))
                    {
                        // The AES key is the UTC date as eight digits followed by the first eight
                        // characters of SecretKey, sixteen characters in all. DateTime.UtcNow is
                        // read separately for Account and for Password, so both share one key only
                        // when the two reads fall on the same UTC day.
                        transport.Parameters.Add("Account", AesEncryption.EncryptAES(session.CurrentPlayer.AccountName, DateTime.UtcNow.ToString("yyyyMMdd") + SecretKey.Substring(0, 8)));
                        // Password is held in the form CryptManager stores it. It is decrypted to
                        // plain text here only so it can be re-encrypted with the day key.
                        string plainStr = ElviRix.CryptManager.Decrypt(session.CurrentPlayer.Password);
                        transport.Parameters.Add("Password", AesEncryption.EncryptAES(plainStr, DateTime.UtcNow.ToString("yyyyMMdd") + SecretKey.Substring(0, 8)));
                    }
                }
                else if (session.CurrentPlayer.Type == PlayerType.Social)
                {
                    if (!string.IsNullOrEmpty(session.CurrentPlayer.SocialLoginSucessToken))
                    {
                        transport.Parameters.Add("Token", session.CurrentPlayer.SocialLoginSucessToken);
                    }
                }
            }
            // Anonymous and IsSDSO are sent on every call, whatever the player type. Here IsSDSO
            // is the literal lowercase "true", whereas PlayerLogon sends the output of
            // bool.ToString.
            transport.Parameters.Add("Anonymous", session.AnonymousID);
            transport.Parameters.Add("IsSDSO", "true");

            transport.Parameters.Add("AppVersion", ElviRix.NorroNexGameManager.GameVersion);
            transport.Parameters.Add("OSVersion", ElviRix.NorroNexDeviceManager.GetOSVersion());
            // The handler is attached before BeginRequest is called.
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            // Uses API version 2 on port 443 over a secure transport, with IsEncrypt left false.
            // The Account and Password values are AES-encrypted in this method regardless of that
            // flag.
            transport.APIVersion = 2;
            transport.APIPort = 443;
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        public void CloseGameSession(GameSession session)
        {
            CloseGameSession(session, null);
        }

        /// <summary>
        /// Closes the session identified by session.ID. session.CurrentPlayer must not be null,
        /// because its PlayerTicket is read unconditionally, even for an anonymous player.
        /// APIVersion and APIPort are not set here, so the transport's own values apply.
        /// </summary>
        public void CloseGameSession(GameSession session, AsyncEventHandler EventHandler)
        {
            if (session == null)
            {
                throw new NullReferenceException("Game Session can not be null");
            }

            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = session;
            transport.Command = "Logon.CloseSession";
            transport.Parameters.Add("Game_Session", session.ID);
            transport.Parameters.Add("Player_Ticket", session.CurrentPlayer.PlayerTicket);
            transport.Parameters.Add("Anonymous", session.AnonymousID);

            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        public void QuerySession(GameSession session)
        {
            QuerySession(session, null);
        }

        /// <summary>
        /// Asks the server for the current session state. Game_Session and Anonymous are always
        /// sent. The ticket is added only for a non-anonymous player, and the social token only for
        /// a Social player that has one. CurrentPlayer must not be null, because its IsAnonymous
        /// and Type are read.
        /// </summary>
        public void QuerySession(GameSession session, AsyncEventHandler EventHandler)
        {
            if (session == null)
            {
                throw new NullReferenceException("Game Session can not be null");
            }

            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = session;
            transport.Command = "Logon.QuerySession";
            transport.Parameters.Add("Game_Session", session.ID);
            if (!session.CurrentPlayer.IsAnonymous)
            {
                transport.Parameters.Add("Player_Ticket", session.CurrentPlayer.PlayerTicket);
            }
            transport.Parameters.Add("Anonymous", session.AnonymousID);
            if (session.CurrentPlayer.Type == PlayerType.Social)
            {
                if (!string.IsNullOrEmpty(session.CurrentPlayer.SocialLoginSucessToken))
                {
                    transport.Parameters.Add("Token", session.CurrentPlayer.SocialLoginSucessToken);
                }
            }

            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        public void PlayerLogon(MyPlayer player)
        {
            PlayerLogon(player, null);
        }

        /// <summary>
        /// Logs on with isLoginSameDevice set to false, which is sent as IsSDSO "False".
        /// </summary>
        public void PlayerLogon(MyPlayer player, AsyncEventHandler EventHandler)
        {
            PlayerLogon(player, false, EventHandler);
        }

        /// <summary>
        /// Logs a named player into its current session. The player needs a session and a non-empty
        /// account name, and player.Password must be in the form CryptManager.Decrypt accepts.
        /// CurrentSession.SecretKey must have at least eight characters for the AES key. The reply
        /// is handled by ParseLogonAndCreateAccount, which accepts it only if the returned session
        /// ID equals CurrentSession.ID.
        /// </summary>
        public void PlayerLogon(MyPlayer player, bool isLoginSameDevice, AsyncEventHandler EventHandler)
        {
            if (player == null || player.CurrentSession == null)
            {
                throw new NullReferenceException("Current Session and Current Player can not be null");
            }
            if (string.IsNullOrEmpty(player.AccountName))
            {
                throw new NotSupportedException("player is invalid.");
            }

            NorroNexTransport transport = NorroNexTransport.Create(this, "Encryption");
            transport.Sender = player;
            transport.Command = "Logon.Logon";
            transport.Parameters.Add("Game_Session", player.CurrentSession.ID);
            transport.Parameters.Add("Account", AesEncryption.EncryptAES(player.AccountName, DateTime.UtcNow.ToString("yyyyMMdd") + player.CurrentSession.SecretKey.Substring(0, 8)));
            string plainStr = ElviRix.CryptManager.Decrypt(player.Password);
            transport.Parameters.Add("Password", AesEncryption.EncryptAES(plainStr, DateTime.UtcNow.ToString("yyyyMMdd") + player.CurrentSession.SecretKey.Substring(0, 8)));
            transport.Parameters.Add("Anonymous", player.CurrentSession.AnonymousID);
            // bool.ToString yields the capitalised "True" or "False".
            transport.Parameters.Add("IsSDSO", isLoginSameDevice.ToString());
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            transport.APIVersion = 2;
            transport.APIPort = 443;
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        public void PlayerLogoff(MyPlayer player)
        {
            PlayerLogoff(player, null);
        }

        /// <summary>
        /// Ends the player's login but keeps the session. ParseLogoff handles the reply and turns
        /// the player back into an anonymous one.
        /// </summary>
        public void PlayerLogoff(MyPlayer player, AsyncEventHandler EventHandler)
        {
            if (player == null || player.CurrentSession == null)
            {
                throw new NullReferenceException("Player can not be null");
            }

            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = player;
            transport.Command = "Logon.Logoff";
            transport.Parameters.Add("Game_Session", player.CurrentSession.ID);
            transport.Parameters.Add("Player_Ticket", player.PlayerTicket);
            transport.Parameters.Add("Anonymous", player.CurrentSession.AnonymousID);
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            transport.APIVersion = 2;
            transport.APIPort = 443;
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        public void CreateNewAccount(MyPlayer player, string AccountName, string Password, string TitleName)
        {
            CreateNewAccount(player, AccountName, Password, TitleName, null);
        }

        /// <summary>
        /// Registers a new account. AccountName and Password come from the arguments, not from
        /// player, and Password must already be in the form CryptManager.Decrypt accepts. Unlike
        /// PlayerLogon, this also sends the raw secret key as Secret_Key. The reply goes through
        /// the same parser as Logon.Logon, so on success the player's identity is replaced with the
        /// server's values and the player is marked Normal and Active.
        /// </summary>
        public void CreateNewAccount(MyPlayer player, string AccountName, string Password, string TitleName, AsyncEventHandler EventHandler)
        {
            if (player == null || player.CurrentSession == null)
            {
                throw new NullReferenceException("Player can not be null");
            }

            NorroNexTransport transport = NorroNexTransport.Create(this, "Encryption");
            transport.Sender = player;
            transport.Command = "Logon.CreateAccount";
            transport.Parameters.Add("Secret_Key", player.CurrentSession.SecretKey);
            transport.Parameters.Add("Game_Session", player.CurrentSession.ID);
            transport.Parameters.Add("Account", AesEncryption.EncryptAES(AccountName, DateTime.UtcNow.ToString("yyyyMMdd") + player.CurrentSession.SecretKey.Substring(0, 8)));
            string plainStr = ElviRix.CryptManager.Decrypt(Password);
            transport.Parameters.Add("Password", AesEncryption.EncryptAES(plainStr, DateTime.UtcNow.ToString("yyyyMMdd") + player.CurrentSession.SecretKey.Substring(0, 8)));
            transport.Parameters.Add("Title", TitleName);
            transport.Parameters.Add("Anonymous", player.CurrentSession.AnonymousID);
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            transport.APIVersion = 2;
            transport.APIPort = 443;
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        /// <summary>
        /// Asks for an upload location for the player's photo; this request carries no image data.
        /// ParseXMLUploadPlayerPhoto returns the upload URL in the result's Tag.
        /// </summary>
        public void UploadPlayerPhoto(MyPlayer player, AsyncEventHandler EventHandler)
        {
            if (player == null || player.CurrentSession == null)
            {
                throw new NullReferenceException("Player can not be null");
            }

            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = player;
            transport.Command = "Logon.UploadPhoto";
            transport.Parameters.Add("Game_Session", player.CurrentSession.ID);
            transport.Parameters.Add("Player_Ticket", player.PlayerTicket);

            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        ///
        /// 绑定手机通知设备
        public void RegisterNotificationUri(GameSession session, string secret_key, string ChannelUri, string DeviceID, AsyncEventHandler EventHandler)
        {
            // Sends the push channel URI with the device ID and secret key. session is used only
            // as the sender, and ParseRegisterNotificationUri rejects the reply unless it is a
            // GameSession. The parameter name here is lowercase secret_key, which differs in case
            // from the one used by CreateGameSession.
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = session;
            transport.Command = "Logon.RegisterNotificationUri";
            transport.Parameters.Add("secret_key", secret_key);
            transport.Parameters.Add("DeviceID", DeviceID);
            transport.Parameters.Add("URI", ChannelUri);
            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        /// <summary>
        /// Reads the reply with a forward-only XmlReader and keeps the UploadPhotoUrl attribute of
        /// the last Url element it sees. If the reply has no Url element, Tag ends up as the empty
        /// string. An Error element stops parsing at once and returns without setting Tag.
        /// </summary>
        private AsyncProcessResult ParseXMLUploadPlayerPhoto(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            // Target must be the reply body as a string. Anything else, including null, is
            // reported as E_XML_EXCEPTION_ERROR before parsing starts.
            string Text = Target as string;
            if (Text == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }
            // The sender must be a MyPlayer with a current session, even though neither is changed
            // here.
            MyPlayer player = Transport.Sender as MyPlayer;
            if (player == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_PLAYER_EXCEPTION_ERROR);
                return result;
            }
            GameSession session = player.CurrentSession;
            if (session == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                return result;
            }
            StringReader stread = new StringReader(Text);
            XmlReader reader = XmlReader.Create(stread);
            string url = "";
            try
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "Error")
                        {
                            NorroNexService.ErrorHandle(result, reader);
                            return result;
                        }
                        else if (reader.Name == "Url")
                        {
                            url = reader.GetAttribute("UploadPhotoUrl");
                            continue;
                        }
                    }

                }
            }
            catch (XmlException e)
            {
                // Malformed XML replaces result with a format error that carries the exception.
                // The URL found before the fault is still stored in Tag below.
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            result.Tag = url;
            return result;
        }

        /// <summary>
        /// Dispatcher for the account commands. It checks that the reply is text and that the
        /// sender is a MyPlayer with a session, then picks the parser by Transport.Command. The
        /// per-command parsers replace result through the ref parameter, so their return values are
        /// not used. An unknown command returns the fresh, unchanged result.
        /// </summary>
        private AsyncProcessResult ParseXMLLogonServicePlayer(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Text = Target as string;
            if (Text == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }
            MyPlayer player = Transport.Sender as MyPlayer;
            string Command = Transport.Command;
            if (player == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_PLAYER_EXCEPTION_ERROR);
                return result;
            }
            GameSession session = player.CurrentSession;
            if (session == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                return result;
            }
            switch (Command)
            {
                case "Logon.Logon":
                case "Logon.CreateAccount":
                    ParseLogonAndCreateAccount(ref result, player, Text);
                    break;
                case "Logon.Logoff":
                    ParseLogoff(ref result, player, Text);
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Dispatcher for the session commands. It has the same shape as ParseXMLLogonServicePlayer
        /// but expects a GameSession sender, and it reports a wrong sender as
        /// E_SESSION_EXCEPTION_ERROR.
        /// </summary>
        private AsyncProcessResult ParseLogonServiceXML(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Text = Target as string;
            if (Text == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }
            GameSession session = Transport.Sender as GameSession;
            string Command = Transport.Command;
            if (session == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_SESSION_EXCEPTION_ERROR);
                return result;
            }
            switch (Command)
            {
                case "Logon.CreateSession":
                    ParseCreateSession(ref result, session, Text);
                    break;
                case "Logon.CloseSession":
                    ParseCloseSession(ref result, session, Text);
                    break;
                case "Logon.QuerySession":
                    ParseQuerySession(ref result, session, Text);
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Copies a GameSession element into the session: its text is the session ID, and its
        /// attributes give GameID, State, Timeout and IsSDSO. A missing attribute throws
        /// NullReferenceException and a bad value throws from the parse or conversion. The callers'
        /// general catch turns either into E_EXCEPTION_ERROR, but fields assigned before the throw
        /// stay changed.
        /// </summary>
        private void ParseGameSessionElement(GameSession session, XElement gameSessionElement)
        {
            session.ID = gameSessionElement.Value;
            session.GameID = gameSessionElement.Attribute("GameID").Value;
            // State is matched to a FeatureStates member by name or number, ignoring case.
            session.States = (FeatureStates)Enum.Parse(typeof(FeatureStates), gameSessionElement.Attribute("State").Value, true);
            session.TimeOut = Convert.ToInt64(gameSessionElement.Attribute("Timeout").Value);
            // Convert.ToBoolean accepts "True" or "False" in any case. Other text, such as "1",
            // throws FormatException.
            session.IsLoginSameDevice = Convert.ToBoolean(gameSessionElement.Attribute("IsSDSO").Value);
        }

        /// <summary>
        /// Applies an Owner element to player. For any non-anonymous type it copies identity,
        /// ticket and photo URL from the attributes. For Anonymous it clears every identity field,
        /// the password and the profile, and uses the UID attribute as the display title. Type is
        /// parsed ignoring case and assigned at the end in both branches.
        /// </summary>
        private void ParseOwnerElementInSession(MyPlayer player, XElement ownerElement)
        {
            PlayerType type = (PlayerType)Enum.Parse(typeof(PlayerType), ownerElement.Attribute("Type").Value, true);
            if (type != PlayerType.Anonymous)
            {
                player.ID = ownerElement.Attribute("ID").Value;
                player.PlayerTicket = ownerElement.Attribute("PlayerTicket").Value;
                player.AccountName = ownerElement.Attribute("AccountName").Value;
                player.Title = ownerElement.Attribute("Title").Value;
                player.PhotoUrl = ownerElement.Attribute("PhotoUrl").Value;
            }
            else
            {
                player.Title = ownerElement.Attribute("UID").Value;
                player.ID = null;
                player.PlayerTicket = null;
                player.AccountName = null;
                player.Type = PlayerType.Anonymous;
                player.PhotoUrl = null;
                player.Password = null;
                player.Profile = null;
            }
            player.Type = type;
        }

        /// <summary>
        /// Builds a GameProfile from a Game element and returns null when the element is absent.
        /// Every child element read here is required except MyScore and its LastTime attribute. A
        /// missing one throws NullReferenceException, which the callers report as
        /// E_EXCEPTION_ERROR.
        /// </summary>
        private GameProfile ParseGameElement(XElement gameElement)
        {
            if (gameElement == null)
            {
                return null;
            }

            GameProfile gameProfile = new GameProfile();
            gameProfile.ID = gameElement.Element("ID").Value;
            gameProfile.Name = gameElement.Element("Name").Value;
            gameProfile.Description = gameElement.Element("Description").Value;
            XElement developerElement = gameElement.Element("Developer");
            gameProfile.Developer = developerElement.Value;
            gameProfile.DeveloperId = developerElement.Attribute("ID").Value;
            gameProfile.Email = developerElement.Attribute("Email").Value;
            XElement priceElement = gameElement.Element("Price");
            // Price is parsed with the invariant culture, so a decimal point is expected whatever
            // the device locale: "0.99" gives 0.99.
            gameProfile.Price = Convert.ToSingle(priceElement.Value, CultureInfo.InvariantCulture);
            gameProfile.Currency = priceElement.Attribute("Currency").Value;
            gameProfile.ElviRixVersion = gameElement.Element("Version").Value;
            gameProfile.MarketPlaceVersion = gameElement.Element("VersionName").Value;
            gameProfile.Category = gameElement.Element("Category").Value;
            gameProfile.Released = gameElement.Element("Released").Value;
            gameProfile.SupportDevices = gameElement.Element("SupportDevices").Value;
            gameProfile.GameRating = (GameRating)Enum.Parse(typeof(GameRating), gameElement.Element("GameRating").Value, true);
            gameProfile.ElviRixFeature = gameElement.Element("ElviRixFeature").Value;
            gameProfile.URL = gameElement.Element("URL").Value;
            gameProfile.ImageUrl = gameElement.Element("ImageURL").Value;
            float userRating = 0;
            // A GameEvaluation value that does not parse leaves UserRating at 0 instead of failing
            // the whole reply.
            float.TryParse(gameElement.Element("GameEvaluation").Value, out userRating);
            gameProfile.UserRating = userRating;
            gameProfile.DownloadNumber = Convert.ToInt32(gameElement.Element("DownloadNumber").Value);
            gameProfile.OnlineDeviceNumber = Convert.ToInt32(gameElement.Element("OnlineDeviceCount").Value);
            gameProfile.MarketplaceId = gameElement.Element("MarketplaceID").Value;
            // MyScore is optional. When present it becomes the player's best score, flagged as
            // their own, and its Rank child is then required.
            XElement scoreElement = gameElement.Element("MyScore");
            if (scoreElement != null)
            {
                Score bestScore = new Score();
                bestScore.LeaderboardName = scoreElement.Attribute("Leaderboard").Value;
                bestScore.LeaderboardId = scoreElement.Attribute("LeaderboardId").Value;
                bestScore.IsMyScore = true;
                bestScore.Value = scoreElement.Attribute("Score").Value;
                XAttribute timeElement = scoreElement.Attribute("LastTime");
                if (timeElement != null)
                {
                    // The parsed time is labelled UTC without conversion, so the server's text is
                    // taken to be in UTC already.
                    bestScore.SubmissionTime = DateTime.SpecifyKind(Convert.ToDateTime(timeElement.Value), DateTimeKind.Utc);
                }
                XElement rankElement = scoreElement.Element("Rank");
                bestScore.Rank = Convert.ToInt32(rankElement.Attribute("Rank").Value);
                bestScore.Beaten = Convert.ToInt32(rankElement.Attribute("Beaten").Value);
                // BeatenRate uses the invariant culture, like Price.
                bestScore.BeatenRate = Convert.ToDouble(rankElement.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);
                gameProfile.HighestScore = bestScore;
            }
            // Achievements must be present. Its Total and Earned attributes give the overall and
            // earned counts.
            XElement achievementsElement = gameElement.Element("Achievements");
            gameProfile.AchievementsCount = Convert.ToInt32(achievementsElement.Attribute("Total").Value);
            gameProfile.ObtainedAchievementsCount = Convert.ToInt32(achievementsElement.Attribute("Earned").Value);

            return gameProfile;
        }

        /// <summary>
        /// Turns each Leaderboard child into a LeaderboardProfile through
        /// LeaderboardProfile.Create, keeping the server's order. An element with no Leaderboard
        /// children yields an empty list. DataType is matched to LeaderboardType ignoring case.
        /// </summary>
        private List<LeaderboardProfile> ParseLeaderboardsElement(XElement leaderboardsElement)
        {
            List<LeaderboardProfile> boardList = new List<LeaderboardProfile>();
            foreach (var lb in leaderboardsElement.Elements("Leaderboard"))
            {
                string Id = lb.Attribute("ID").Value;
                string type = lb.Attribute("Title").Value;
                LeaderboardType datatype = (LeaderboardType)Enum.Parse(typeof(LeaderboardType), lb.Attribute("DataType").Value, true);
                string iconURL = lb.Attribute("PhotoUrl").Value;
                LeaderboardProfile profile = LeaderboardProfile.Create(Id, type, datatype, iconURL);
                boardList.Add(profile);
            }
            return boardList;
        }

        /// <summary>
        /// Handles the CreateSession reply. The Owner element is applied to session.CurrentPlayer
        /// first, then the GameSession element supplies the ID and state. Game and Leaderboards are
        /// optional. Owner, GameSession and session.CurrentPlayer are required; if any is missing,
        /// the resulting NullReferenceException is reported as E_EXCEPTION_ERROR.
        /// </summary>
        private AsyncProcessResult ParseCreateSession(ref AsyncProcessResult result, GameSession session, string text)
        {
            try
            {
                XElement root = XElement.Parse(text);
                // An Error root is passed to ErrorHandle together with result, and nothing on the
                // session is changed.
                if (root.Name == "Error")
                {
                    ErrorHandle(result, root);
                    return result;
                }
                var currentPlayerElement = root.Element("Owner");
                ParseOwnerElementInSession(session.CurrentPlayer, currentPlayerElement);
                var sessionElement = root.Element("GameSession");
                ParseGameSessionElement(session, sessionElement);
                // A reply without a Game element keeps the previous profile instead of clearing
                // it.
                var gameElement = root.Element("Game");
                if (gameElement != null)
                {
                    session.Profile = ParseGameElement(gameElement);
                }
                var leaderboardsElement = root.Element("Leaderboards");
                if (leaderboardsElement != null)
                {
                    var leaderList = ParseLeaderboardsElement(leaderboardsElement);
                    // The list is cleared and refilled under a lock on the list itself, so code
                    // that takes the same lock never sees it half filled. The new list is built
                    // before the lock is taken, which keeps the locked section short.
                    lock (session.LeaderboardProfiles)
                    {
                        session.LeaderboardProfiles.Clear();
                        session.LeaderboardProfiles.AddRange(leaderList);
                    }
                }
                // ValidList is passed on as found, so ParseProviders receives null when the reply
                // has none.
                var validListElement = root.Element("ValidList");
                SocialService.ParseProviders(session, session.CurrentPlayer, validListElement);
            }
            catch (XmlException)
            {
                // XmlException comes from XElement.Parse on malformed text. Any other exception,
                // such as a missing element or a bad conversion, becomes E_EXCEPTION_ERROR. In
                // both cases, changes already applied to the session are kept.
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
            }
            return result;
        }

        /// <summary>
        /// Handles the CloseSession reply, accepting it only when the returned session ID equals
        /// session.ID. It then clears the ID and records the state and timeout the server reports.
        /// A mismatched ID leaves the session untouched and returns GS_GAMESESSION_MG_INVALID.
        /// </summary>
        private AsyncProcessResult ParseCloseSession(ref AsyncProcessResult result, GameSession session, string text)
        {

            try
            {
                XElement root = XElement.Parse(text);

                if (root.Name == "Error")
                {
                    ErrorHandle(result, root);
                    return result;
                }
                XElement sessionElement = root.Element("GameSession");
                string session_id = sessionElement.Value;
                if (session.ID == session_id)
                {
                    // With the ID cleared, a later reply that carries a non-empty session ID no
                    // longer matches this session.
                    session.ID = String.Empty;
                    session.States = (FeatureStates)Enum.Parse(typeof(FeatureStates), sessionElement.Attribute("State").Value, true);
                    session.TimeOut = Convert.ToInt64(sessionElement.Attribute("Timeout").Value);
                }
                else
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_MG_INVALID);
                }
            }
            catch (XmlException)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
            }
            return result;
        }

        /// <summary>
        /// Handles the QuerySession reply. When the session ID matches, it reapplies the
        /// GameSession attributes, replaces the game profile if a Game element is present, and
        /// reapplies the Owner element to the current player. Unlike CreateSession, it does not
        /// read leaderboards or ValidList.
        /// </summary>
        private AsyncProcessResult ParseQuerySession(ref AsyncProcessResult result, GameSession session, string text)
        {
            try
            {
                XElement root = XElement.Parse(text);
                if (root.Name == "Error")
                {
                    ErrorHandle(result, root);
                    return result;
                }
                XElement sessionElement = root.Element("GameSession");
                string session_id = sessionElement.Value;
                if (session.ID == session_id)
                {
                    ParseGameSessionElement(session, sessionElement);
                    XElement gameElement = root.Element("Game");
                    if (gameElement != null)
                    {
                        session.Profile = ParseGameElement(gameElement);
                    }
                    XElement currentPlayerElement = root.Element("Owner");
                    ParseOwnerElementInSession(session.CurrentPlayer, currentPlayerElement);
                }
                else
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_MG_INVALID);
                }
            }
            catch (XmlException)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
            }
            return result;
        }

        /// <summary>
        /// Handles both Logon.Logon and Logon.CreateAccount replies, which share one format. When
        /// the session ID matches, it copies the Owner attributes onto player, optionally replaces
        /// Level and Badges, adds Medals, and passes ValidList on if present. It then marks the
        /// player Normal and Active. Identity is written before the optional sections, so an
        /// exception in Level or Badges leaves the new ID and ticket in place while result reports
        /// E_EXCEPTION_ERROR.
        /// </summary>
        private AsyncProcessResult ParseLogonAndCreateAccount(ref AsyncProcessResult result, MyPlayer player, string text)
        {
            try
            {
                XElement root = XElement.Parse(text);

                if (root.Name == "Error")
                {
                    ErrorHandle(result, root);
                    return result;
                }
                XElement sessionElement = root.Element("GameSession");
                string session_id = sessionElement.Value;
                if (player.CurrentSession.ID == session_id)
                {
                    // IsSDSO is read from the root element here, not from GameSession as in
                    // ParseGameSessionElement, and only when it is present.
                    var clusterAttr = root.Attribute("IsSDSO");
                    if (null != clusterAttr)
                        player.CurrentSession.IsLoginSameDevice = Convert.ToBoolean(clusterAttr.Value);

                    XElement playeElement = root.Element("Owner");
                    player.ID = playeElement.Attribute("ID").Value;
                    player.PlayerTicket = playeElement.Attribute("PlayerTicket").Value;
                    player.AccountName = playeElement.Attribute("AccountName").Value;
                    player.Title = playeElement.Attribute("Title").Value;
                    player.PhotoUrl = playeElement.Attribute("PhotoUrl").Value;
                    var levelElement = root.Element("Level");
                    if (levelElement != null)
                    {
                        PlayerLevel level = new PlayerLevel();
                        // The three integer fields must be plain integers, and UpgradeRate is
                        // parsed with the invariant culture. Any bad value fails the whole reply.
                        level.Value = Convert.ToInt32(levelElement.Attribute("Value").Value);
                        level.Exp = Convert.ToInt32(levelElement.Attribute("Exp").Value);
                        level.Upgrade = Convert.ToInt32(levelElement.Attribute("Upgrade").Value);
                        level.UpgradeRate = Convert.ToSingle(levelElement.Attribute("UpgradeRate").Value, CultureInfo.InvariantCulture);
                        player.Level = level;
                    }
                    var badgesElement = root.Element("Badges");
                    if (badgesElement != null)
                    {

                        // Badges are collected first and then replace the player's list in one
                        // step, so a parse error in any Badge leaves the old list intact.
                        List<Badge> badges = new List<Badge>();
                        foreach (var b in badgesElement.Elements("Badge"))
                        {
                            Badge badge = ParseBadgeElement(b);
                            badges.Add(badge);
                        }
                        player.Badges.Clear();
                        player.Badges.AddRange(badges);
                    }

                    var medalsElement = root.Element("Medals");
                    if (medalsElement != null)
                    {
                        // Each medal's DateTime is labelled UTC as written. The medals are added
                        // to m_Medals under a lock on that list; the list is not cleared first.
                        List<Medal> medals = new List<Medal>();
                        foreach (var m in medalsElement.Elements("Medal"))
                        {
                            Medal medal = new Medal();
                            medal.Name = m.Attribute("Name").Value;
                            medal.ImageUrl = m.Attribute("Icon").Value;
                            medal.Description = m.Attribute("Description").Value;
                            medal.Points = Convert.ToInt32(m.Attribute("Points").Value);
                            medal.ObtainedTime = DateTime.SpecifyKind(Convert.ToDateTime(m.Attribute("DateTime").Value), DateTimeKind.Utc);
                            medals.Add(medal);
                        }
                        lock (player.m_Medals)
                        {
                            player.m_Medals.AddRange(medals);
                        }
                    }
                    var validListElement = root.Element("ValidList");
                    if (null != validListElement)
                    {
                        SocialService.ParseProviders(player.CurrentSession, player, validListElement);
                    }
                    // These two assignments come last, so the player is marked as logged on only
                    // after every section above has parsed.
                    player.Type = PlayerType.Normal;
                    player.FeatureStates = FeatureStates.Active;
                }
                else
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_MG_INVALID);
                }
            }
            catch (XmlException)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
            }
            return result;
        }

        /// <summary>
        /// Handles the Logoff reply. When the session ID matches, the player becomes anonymous:
        /// identity and ticket are cleared, the display title comes from the UID attribute of the
        /// GameSession element, cached score, level and social lists are emptied, and a new random
        /// social token replaces the old one.
        /// </summary>
        private AsyncProcessResult ParseLogoff(ref AsyncProcessResult result, MyPlayer player, string text)
        {
            try
            {
                XElement root = XElement.Parse(text);
                if (root.Name == "Error")
                {
                    ErrorHandle(result, root);
                    return result;
                }
                XElement sessionElement = root.Element("GameSession");
                string session_id = sessionElement.Value;
                if (player.CurrentSession.ID == session_id)
                {
                    player.ID = null;
                    player.AccountName = null;
                    player.PlayerTicket = null;
                    player.Title = sessionElement.Attribute("UID").Value;
                    player.Profile = null;
                    player.Type = PlayerType.Anonymous;
                    // The "N" format gives a GUID as 32 hex digits without hyphens, and it
                    // replaces the previous token.
                    player.SocialLoginSucessToken = Guid.NewGuid().ToString("N");
                    player.WritableSNSContracts.Clear();
                    player.HighestScore = null;
                    player.Level = null;
                    player.MyGames.Clear();
                    player.MyFirends.Clear();
                    player.MyFollowers.Clear();
                    player.MyFollowings.Clear();
                }
                else
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_MG_INVALID);
                }
            }
            catch (XmlException)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
            }
            return result;
        }

        /// <summary>
        /// Checks a reply with a forward-only XmlReader, comparing its GameSession, Owner and
        /// CurrentPlayer elements with what the session and player already hold. Unlike the
        /// XElement parsers, it checks the game ID, the state range and the owner identity, and
        /// returns a specific error code for each mismatch. It stops at the first Error element or
        /// failed check, and writes some fields on the way.
        /// </summary>
        private static AsyncProcessResult LogonParseXML(ref AsyncProcessResult result, string Text, GameSession session, MyPlayer player, string Command)
        {
            StringReader stread = new StringReader(Text);
            XmlReader reader = XmlReader.Create(stread);
            try
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "Error")
                        {
                            NorroNexService.ErrorHandle(result, reader);
                            return result;
                        }
                        else if (reader.Name == "GameSession")
                        {
                            string gameId = reader.GetAttribute("GameID");
                            // A missing or blank GameID is rejected before anything else in the
                            // element is read.
                            if (gameId == null || gameId.Trim() == "")
                            {
                                result = ErrorHandler.MakeErrorResult((int)Errors.XG_GAMEID_NULL);
                                return result;
                            }
                            // CreateSession adopts the server's game ID. Every other command
                            // requires it to equal the ID already stored.
                            if (Command == "Logon.CreateSession")
                            {
                                session.GameID = gameId;
                            }
                            else
                            {
                                if (session.GameID != gameId)
                                {
                                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_GAMEID_INVALID);
                                    return result;
                                }
                            }

                            // State must be 0, 1 or 2; a missing State converts to 0. CloseSession
                            // then requires 2, and every other command requires 0 or 1. For
                            // example, State="2" on Logon.Logon passes the range check, is stored
                            // in session.States, and then fails with GS_GAMESESSION_STATE_INVALID.
                            int states = Convert.ToInt32(reader.GetAttribute("State"));
                            if (states >= 0 && states < 3)
                            {
                                session.States = (FeatureStates)states;
                            }
                            else
                            {
                                result = ErrorHandler.MakeErrorResult((int)Errors.XG_GAME_STATE_INVALID);
                                return result;
                            }
                            if (Command == "Logon.CloseSession")
                            {
                                if (states <= 1)
                                {
                                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_STATE_NOT_VAILD_WHENFINISHED);
                                    return result;
                                }
                            }
                            else
                            {
                                if (states > 1)
                                {
                                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_STATE_INVALID);
                                    return result;
                                }
                            }
                            // Only CreateSession takes the timeout, and a missing attribute
                            // converts to 0.
                            if (Command == "Logon.CreateSession")
                            {
                                session.TimeOut = Convert.ToInt64(reader.GetAttribute("Timeout"));
                            }

                            // Moves into the element's content, where the session ID is the first
                            // text node. If the next node is not text, for example in an empty
                            // element, the ID checks are skipped.
                            reader.Read();
                            if (reader.NodeType == XmlNodeType.Text)
                            {
                                string id = reader.Value;
                                if (id == null || id.Trim() == "")
                                {
                                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_ID);
                                    return result;
                                }
                                if (Command == "Logon.CreateSession")
                                {
                                    session.ID = id;
                                }
                                else
                                {
                                    // For other commands the trimmed ID must equal session.ID
                                    // exactly, so " abc " matches a stored "abc".
                                    if (id.Trim() != session.ID)
                                    {
                                        result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_MG_INVALID);
                                        return result;
                                    }
                                }
                            }
                            // On Logoff a non-anonymous current player is reset to anonymous using
                            // empty strings, not the nulls that ParseLogoff uses.
                            if (Command == "Logon.Logoff")
                            {
                                if (!session.CurrentPlayer.IsAnonymous)
                                {
                                    session.CurrentPlayer.ID = "";
                                    session.CurrentPlayer.AccountName = "";
                                    session.CurrentPlayer.PlayerTicket = "";
                                    session.CurrentPlayer.Title = "";
                                    session.CurrentPlayer.Profile = null;
                                    session.CurrentPlayer.Type = PlayerType.Anonymous;
                                    session.CurrentPlayer.SocialLoginSucessToken = Guid.NewGuid().ToString("N");
                                    session.CurrentPlayer.WritableSNSContracts.Clear();
                                }
                            }
                        }
                        else if (reader.Name == "Owner")
                        {
                            // An Owner with no Type is treated as Online.
                            string type = reader.GetAttribute("Type");
                            if (type == null)
                            {
                                type = "Online";
                            }
                            if (type == "Online")
                            {
                                string playerTicket = "";
                                string isCurrentPlayer = reader.GetAttribute("IsCurrentPlayer");
                                // An Owner with no IsCurrentPlayer, or with "1", describes the
                                // caller's own player. Any other value describes a separate
                                // session owner.
                                if (isCurrentPlayer == null || isCurrentPlayer.Trim() == "1")
                                {
                                    // For these three commands the reply must carry a non-blank
                                    // ticket. The ticket is stored on player before the account
                                    // name is checked.
                                    if (Command == "Logon.CreateSession"
                                        || Command == "Logon.Logon"
                                        || Command == "Logon.CreateAccount")
                                    {
                                        playerTicket = reader.GetAttribute("PlayerTicket");
                                        if (playerTicket == null || playerTicket.Trim() == "")
                                        {
                                            result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_OWNER_TICKET_NOT_EXIST);
                                            return result;
                                        }
                                        player.PlayerTicket = playerTicket;
                                    }
                                    string account = reader.GetAttribute("AccountName");
                                    // Account names are compared trimmed and ignoring case, so
                                    // "Player1 " in the reply matches a stored "player1". A
                                    // missing name on either side fails with
                                    // GS_GAMESESSION_OWNERACCOUNTNAME_INVALID.
                                    if (account != null && player.AccountName != null && player.AccountName.Trim().ToLower() == account.Trim().ToLower())
                                    {
                                        player.ID = reader.GetAttribute("ID");
                                        player.Title = reader.GetAttribute("Title");
                                        player.FeatureStates = FeatureStates.Active;
                                        player.PhotoUrl = reader.GetAttribute("PhotoUrl");
                                        // Only Logon and CreateAccount promote the player to
                                        // Normal; CreateSession leaves Type unchanged.
                                        if (Command == "Logon.Logon"
                                            || Command == "Logon.CreateAccount")
                                        {
                                            player.Type = PlayerType.Normal;
                                        }
                                    }
                                    else
                                    {
                                        result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_OWNERACCOUNTNAME_INVALID);
                                        return result;
                                    }
                                }
                                else
                                {
                                    // A separate owner is read from the ID and Account attributes
                                    // (not AccountName). CreateSession records it only when no
                                    // complete owner is stored yet. Other commands require both
                                    // values to match the stored owner exactly.
                                    string ownerid = reader.GetAttribute("ID");
                                    string ownerAccount = reader.GetAttribute("Account");
                                    if (Command == "Logon.CreateSession")
                                    {
                                        if (session.Owner == null || session.Owner.ID == null || session.Owner.AccountName == null || session.Owner.ID.Trim() == "" || session.Owner.AccountName.Trim() == "")
                                        {
                                            Player owner = new OnlinePlayer(ownerid, ownerAccount);
                                            owner.Title = reader.GetAttribute("Title");
                                            owner.PhotoUrl = reader.GetAttribute("PhotoUrl");

                                            session.Owner = owner;
                                        }
                                    }
                                    else
                                    {
                                        // Other commands cannot check the owner when none is
                                        // stored, so they fail here.
                                        if (session.Owner == null)
                                        {
                                            result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_OWNER_SOURCE_NULL);
                                            return result;
                                        }
                                        {
                                            if (session.Owner.ID != ownerid)
                                            {
                                                result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_OWNER_IDENTIFY_FAIL);
                                                return result;
                                            }
                                            if (session.Owner.AccountName != ownerAccount)
                                            {
                                                result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_OWNER_ACCOUNTNAME_FAIL);
                                                return result;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (type == "Anonymous")
                            {
                                // An anonymous Owner is invalid for Logon and CreateAccount. For
                                // any other command its ID must equal session.AnonymousID, and the
                                // current player's credentials are then set to empty strings.
                                if (Command == "Logon.Logon" || Command == "Logon.CreateAccount")
                                {
                                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_OWNER_INVALID);
                                    return result;
                                }
                                if (session.AnonymousID == reader.GetAttribute("ID"))
                                {
                                    session.CurrentPlayer.AccountName = "";
                                    session.CurrentPlayer.Password = "";
                                    session.CurrentPlayer.FeatureStates = FeatureStates.Active;
                                    session.CurrentPlayer.Type = PlayerType.Anonymous;
                                }
                                else
                                {
                                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_ANONYMOUSID_INVALID);
                                    return result;
                                }
                            }
                            else
                            {
                                // Any Type other than Online or Anonymous is rejected; the
                                // comparison is case-sensitive.
                                result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_PLAYERTYPE_INVALID);
                                return result;
                            }
                        }
                        else if (reader.Name == "CurrentPlayer")
                        {
                            // CurrentPlayer is checked only for Logon. The ticket must be
                            // non-blank and AccountName must match exactly, including case, unlike
                            // the trimmed, case-insensitive match used for Owner.
                            if (Command == "Logon.Logon")
                            {
                                string tiket = reader.GetAttribute("PlayerTicket");
                                if (tiket == null || tiket.Trim() == "")
                                {
                                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_OWNER_TICKET_CURRENTPLAYER_NOT_EXIST);
                                    return result;
                                }
                                if (player.AccountName == reader.GetAttribute("AccountName"))
                                {
                                    player.ID = reader.GetAttribute("ID");
                                    player.Title = reader.GetAttribute("Title");
                                    player.FeatureStates = FeatureStates.Active;
                                    player.PlayerTicket = tiket;
                                    player.Type = PlayerType.Normal;
                                    player.PhotoUrl = reader.GetAttribute("PhotoUrl");
                                }
                                else
                                {
                                    result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_OWNERACCOUNTNAME_INVALID);
                                    return result;
                                }
                            }
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                // Each catch replaces result with a code for the kind of exception and keeps its
                // message and the exception itself. FormatException comes from the Convert calls
                // on State or Timeout. Fields written before the failure stay written.
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (FormatException e)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (Exception e)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            return result;
        }

        /// <summary>
        /// Handles the RegisterNotificationUri reply. Parse failures return push-notification error
        /// codes instead of the general XML codes used by the other parsers. An Error root fills
        /// ErrorCode, ErrorMessage and Level from its child elements. Otherwise, success requires a
        /// Result element whose text is exactly "True".
        /// </summary>
        private AsyncProcessResult ParseRegisterNotificationUri(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Text = Target as string;
            if (Text == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }

            GameSession session = Transport.Sender as GameSession;
            // A sender that is not a GameSession is reported as XG_GAMEID_NULL.
            if (session == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.XG_GAMEID_NULL);
                return result;
            }
            XElement root = null;
            try { 
                root = XElement.Parse(Text);
            }catch (XmlException e){
                result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_UNREGISTER_PUSH_NOTIFICATION_XML_PARSE_INVALID);
                result.InnerException = e;
                return result;
            }catch (Exception e){
                result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_UNREGISTER_PUSH_NOTIFICATION_INVALID);
                result.InnerException = e;
                return result;
            }
            if (root.Name == "Error")
            {
                // ErrorCode, ErrorMessage and Level are read as required children of the Error
                // root, and ErrorCode must be a plain integer.
                result.ErrorCode = int.Parse(root.Element("ErrorCode").Value);
                result.ErrorMessage = root.Element("ErrorMessage").Value;
                result.Level = root.Element("Level").Value;
            }
            else
            {
                var resultElement = root.Element("Result");
                if (resultElement != null)
                {
                    // The comparison is case-sensitive, so "true" or "1" counts as failure.
                    if (resultElement.Value==null||resultElement.Value!="True")
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_UNREGISTER_PUSH_NOTIFICATION_INVALID);
                    }
                    else
                    {
                        // An ErrorCode of 0 marks success.
                        result.ErrorCode = 0;
                    }
                }
                else
                {
                     result = ErrorHandler.MakeErrorResult((int)Errors.GS_GAMESESSION_UNREGISTER_PUSH_NOTIFICATION_INVALID);
                }
                
            }

            return result;
        }


        /// <summary>
        /// Reads a Badge element's Name, Icon and Description attributes, all of them required. A
        /// missing one throws NullReferenceException, which ParseLogonAndCreateAccount reports as
        /// E_EXCEPTION_ERROR.
        /// </summary>
        private Badge ParseBadgeElement(XElement target)
        {
            Badge badge = new Badge();
            badge.Name = target.Attribute("Name").Value;
            badge.ImageUrl = target.Attribute("Icon").Value;
            badge.Description = target.Attribute("Description").Value;
            return badge;
        }
    }
}
