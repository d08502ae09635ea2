/*
 * Keeps the single current game session in static state and carries it across the phone's
 * deactivate and activate cycle. CreateSession replaces the stored session and remembers its
 * secret key. Deactivated writes the key, the session fields, a non-anonymous player and the game
 * profile into PhoneApplicationService.Current.State under fixed key names. The Activated
 * overloads read those same keys back to rebuild the session, player and profile. The key names on
 * both sides must match, and the unboxing casts on reload only work if each value was stored with
 * the type the cast expects.
 */
using System;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using ElviRix.Features;

namespace ElviRix
{
    public class NorroNexGameManager
    {
        #region 存储字段
        /// <summary>
        /// Remembered separately from the session so that Deactivated can write it to the phone
        /// state and Activated can recreate a session from it.
        /// </summary>
        private static string m_SecretKey;
        /// <summary>
        /// Shared by every static member. It is replaced by CreateSession and read by
        /// CurrentSession, Deactivated and both Activated overloads.
        /// </summary>
        private static GameSession m_CurrentSession;
        private static LanguageSetting m_LanguageSetting = ElviRix.LanguageSetting.English;
        #endregion

        #region 公开属性
        /// <summary>
        /// Gets or sets LanguageSetting.
        /// </summary>
        public static LanguageSetting LanguageSetting
        {
            get { return NorroNexGameManager.m_LanguageSetting; }
            set { NorroNexGameManager.m_LanguageSetting = value; }
        }

        /// <summary>
        /// 创建一个新的游戏会话
        /// </summary>
        /// <param name="SecretKey">Micorosft开发中心中产生的SecretKey</param>
        /// <returns>一个新的游戏会话</returns>
        public static GameSession CreateSession(string SecretKey)
        {
            // Null, empty and whitespace-only keys are all rejected. For example, "  " trims to ""
            // and throws.
            if (SecretKey == null || SecretKey.Trim() == "")
            {
                throw new NullReferenceException("SecretKey can not be null");
            }

            // Each call replaces any earlier session without touching it. The key is stored only
            // after the constructor returns, so a throwing constructor leaves the old key in
            // place.
            m_CurrentSession = new GameSession(SecretKey);
            m_SecretKey = SecretKey;

            return m_CurrentSession;
        }
        ///<summary>
        ///返回当前游戏会话
        ///</summary>
        ///<para>如果当前游戏会话不存在，则返回null</para>
        ///<return>当前游戏会话</return>
        public static GameSession CurrentSession
        {
            get
            {
                // Returns null until CreateSession or an Activated overload has created a session.
                return NorroNexGameManager.m_CurrentSession;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is discard local score
        /// </summary>
        [DefaultValue(false)]
        public static bool IsDiscardLocalScore
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the game version.
        /// </summary>
        /// <value>The game version.</value>
        public static string GameVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [auto download image].
        /// </summary>
        /// <value><c>true</c> if [auto download image]; otherwise, <c>false</c>.</value>
        [Obsolete(@"This property is obsolete, it has been not supported")]
        public static bool AutoDownloadImage
        {
            // Forwards directly to the static XImage.AutoDownload, so the value is shared with
            // every XImage.
            get { return XImage.AutoDownload; }
            set { XImage.AutoDownload = value; }
        }
        #endregion

        #region 公开方法
        [Obsolete(@"This method is obsoleted,please use another one,which takes a ActivatedEventArgs arguments.")]
        public static void Activated()
        {
            // A valid in-memory session is left untouched. Restoring happens only when there is no
            // session or the existing one is invalid.
            if (NorroNexGameManager.m_CurrentSession == null || !NorroNexGameManager.m_CurrentSession.IsValid)
            {
                // If Deactivated never saved a key, nothing is restored and the session stays as
                // it was.
                if (PhoneApplicationService.Current.State.ContainsKey("SecretKey"))
                {
                    NorroNexGameManager.m_SecretKey = (string)PhoneApplicationService.Current.State["SecretKey"];
                    GameSession session = null;
                    // An existing but invalid session is reused and its fields are overwritten
                    // from the saved state. A missing session is created from the saved key, and
                    // an empty saved key makes CreateSession throw out of this method.
                    if (m_CurrentSession != null)
                    {
                        session = NorroNexGameManager.m_CurrentSession;
                    }
                    else
                    {
                        session = NorroNexGameManager.CreateSession(NorroNexGameManager.m_SecretKey);
                        NorroNexGameManager.m_CurrentSession = session;
                    }

                    if (PhoneApplicationService.Current.State.ContainsKey("ID"))
                    {
                        session.ID = (string)PhoneApplicationService.Current.State["ID"];
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("AnonymousID"))
                    {
                        session.AnonymousID = (string)PhoneApplicationService.Current.State["AnonymousID"];
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("GameID"))
                    {
                        session.GameID = (string)PhoneApplicationService.Current.State["GameID"];
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("TimeOut"))
                    {
                        // The cast unboxes, so the stored object must be exactly a boxed long.
                        session.TimeOut = (long)PhoneApplicationService.Current.State["TimeOut"];
                    }

                    // Load Player
                    if (PhoneApplicationService.Current.State.ContainsKey("PlayerTicket"))
                    {
                        // A player is rebuilt only when a ticket was saved. Deactivated removes
                        // the ticket for anonymous or missing players, so those are not restored.
                        MyPlayer player = new MyPlayer(session);
                        player.PlayerTicket = (string)PhoneApplicationService.Current.State["PlayerTicket"];

                        if (PhoneApplicationService.Current.State.ContainsKey("PlayerID"))
                        {
                            player.ID = (string)PhoneApplicationService.Current.State["PlayerID"];
                        }
                        if (PhoneApplicationService.Current.State.ContainsKey("AccountName"))
                        {
                            player.AccountName = (string)PhoneApplicationService.Current.State["AccountName"];
                        }
                        if (PhoneApplicationService.Current.State.ContainsKey("Password"))
                        {
                            // The saved value is whatever Deactivated read from player.Password.
                            // It is passed back through SetCryptPassword rather than through a
                            // plain property.
                            player.SetCryptPassword((string)PhoneApplicationService.Current.State["Password"]);
                        }
                        if (PhoneApplicationService.Current.State.ContainsKey("Title"))
                        {
                            player.Title = (string)PhoneApplicationService.Current.State["Title"];
                        }
                        if (PhoneApplicationService.Current.State.ContainsKey("PhotoUrl"))
                        {
                            player.PhotoUrl = (string)PhoneApplicationService.Current.State["PhotoUrl"];
                        }
                        player.FeatureStates = FeatureStates.Active;
                        // At this point m_CurrentSession and session refer to the same object, so
                        // the player is attached to the session being restored.
                        m_CurrentSession.CurrentPlayer = player;
                    }

                    //Load LeaderboardIdentity
                    session.GetLeaderboardIdentity();
                }
            }
        }

        /// <summary>
        /// Raised at the end of Activated(ActivatedEventArgs) with the current session as sender.
        /// That sender can be null when nothing was restored.
        /// </summary>
        public static event EventHandler<ActivatedEventArgs> ActivatedCompleted;

        public static void Activated(ActivatedEventArgs e)
        {
            // When the application instance was preserved, the in-memory statics survived, so
            // nothing is read back from the phone state.
            if (!e.IsApplicationInstancePreserved)
            {
                if (NorroNexGameManager.m_CurrentSession == null || !NorroNexGameManager.m_CurrentSession.IsValid)
                {
                    // Same session and player restoration as the parameterless overload. This
                    // overload also restores the player type and the game profile.
                    if (PhoneApplicationService.Current.State.ContainsKey("SecretKey"))
                    {
                        NorroNexGameManager.m_SecretKey = (string)PhoneApplicationService.Current.State["SecretKey"];
                        GameSession session = null;
                        if (m_CurrentSession != null)
                        {
                            session = NorroNexGameManager.m_CurrentSession;
                        }
                        else
                        {
                            session = NorroNexGameManager.CreateSession(NorroNexGameManager.m_SecretKey);
                            NorroNexGameManager.m_CurrentSession = session;
                        }

                        if (PhoneApplicationService.Current.State.ContainsKey("ID"))
                        {
                            session.ID = (string)PhoneApplicationService.Current.State["ID"];
                        }
                        if (PhoneApplicationService.Current.State.ContainsKey("AnonymousID"))
                        {
                            session.AnonymousID = (string)PhoneApplicationService.Current.State["AnonymousID"];
                        }
                        if (PhoneApplicationService.Current.State.ContainsKey("GameID"))
                        {
                            session.GameID = (string)PhoneApplicationService.Current.State["GameID"];
                        }
                        if (PhoneApplicationService.Current.State.ContainsKey("TimeOut"))
                        {
                            session.TimeOut = (long)PhoneApplicationService.Current.State["TimeOut"];
                        }

                        // Load Player
                        if (PhoneApplicationService.Current.State.ContainsKey("PlayerTicket"))
                        {
                            MyPlayer player = new MyPlayer(session);
                            player.PlayerTicket = (string)PhoneApplicationService.Current.State["PlayerTicket"];

                            if (PhoneApplicationService.Current.State.ContainsKey("PlayerID"))
                            {
                                player.ID = (string)PhoneApplicationService.Current.State["PlayerID"];
                            }
                            if (PhoneApplicationService.Current.State.ContainsKey("AccountName"))
                            {
                                player.AccountName = (string)PhoneApplicationService.Current.State["AccountName"];
                            }
                            if (PhoneApplicationService.Current.State.ContainsKey("Password"))
                            {
                                player.SetCryptPassword((string)PhoneApplicationService.Current.State["Password"]);
                            }
                            if (PhoneApplicationService.Current.State.ContainsKey("Title"))
                            {
                                player.Title = (string)PhoneApplicationService.Current.State["Title"];
                            }
                            if (PhoneApplicationService.Current.State.ContainsKey("PhotoUrl"))
                            {
                                player.PhotoUrl = (string)PhoneApplicationService.Current.State["PhotoUrl"];
                            }
                            // Type is applied only when it was saved. Otherwise the player keeps
                            // the type MyPlayer gives it by default.
                            if (PhoneApplicationService.Current.State.ContainsKey("Type"))
                            {
                                PlayerType type = PlayerType.Anonymous;
                                try
                                {
                                    // Deactivated stores the enum name through ToString, and the
                                    // name is parsed back ignoring case.
                                    type = (PlayerType)Enum.Parse(typeof(PlayerType), PhoneApplicationService.Current.State["Type"].ToString(), true);
                                }
                                catch (Exception)
                                {
                                    // If the saved text is not a valid PlayerType name, the type
                                    // is inferred instead. A player with a non-empty account name
                                    // becomes Normal, otherwise Anonymous.
                                    type = string.IsNullOrEmpty(player.AccountName) ? PlayerType.Anonymous : PlayerType.Normal;
                                }

                                player.Type = type;
                            }

                            player.FeatureStates = FeatureStates.Active;
                            m_CurrentSession.CurrentPlayer = player;
                        }

                        // The profile is rebuilt only if a profile ID was saved. Each of its other
                        // fields is copied only when its own key is present.
                        if (PhoneApplicationService.Current.State.ContainsKey("ProfileID"))
                        {
                            GameProfile gameprofile = new GameProfile();
                            gameprofile.ID = (string)PhoneApplicationService.Current.State["ProfileID"];

                            if (PhoneApplicationService.Current.State.ContainsKey("Name"))
                            {
                                gameprofile.Name = (string)PhoneApplicationService.Current.State["Name"];
                            }

                            if (PhoneApplicationService.Current.State.ContainsKey("Description"))
                            {
                                gameprofile.Description = (string)PhoneApplicationService.Current.State["Description"];
                            }

                            if (PhoneApplicationService.Current.State.ContainsKey("Developer"))
                            {
                                gameprofile.Developer = (string)PhoneApplicationService.Current.State["Developer"];
                            }

                            if (PhoneApplicationService.Current.State.ContainsKey("DeveloperId"))
                            {
                                gameprofile.DeveloperId = (string)PhoneApplicationService.Current.State["DeveloperId"];
                            }

                            if (PhoneApplicationService.Current.State.ContainsKey("Email"))
                            {
                                gameprofile.Email = (string)PhoneApplicationService.Current.State["Email"];
                            }

                            if (PhoneApplicationService.Current.State.ContainsKey("URL"))
                            {
                                gameprofile.URL = (string)PhoneApplicationService.Current.State["URL"];
                            }

                            if (PhoneApplicationService.Current.State.ContainsKey("ImageUrl"))
                            {
                                gameprofile.ImageUrl = (string)PhoneApplicationService.Current.State["ImageUrl"];
                            }

                            if (PhoneApplicationService.Current.State.ContainsKey("DownloadNumber"))
                            {
                                // The count fields are unboxed as int, so the stored objects must
                                // be boxed ints.
                                gameprofile.DownloadNumber = (int)PhoneApplicationService.Current.State["DownloadNumber"];
                            }

                            if (PhoneApplicationService.Current.State.ContainsKey("OnlineDeviceNumber"))
                            {
                                gameprofile.OnlineDeviceNumber = (int)PhoneApplicationService.Current.State["OnlineDeviceNumber"];
                            }

                            if (PhoneApplicationService.Current.State.ContainsKey("MarketplaceId"))
                            {
                                gameprofile.MarketplaceId = (string)PhoneApplicationService.Current.State["MarketplaceId"];
                            }

                            if (PhoneApplicationService.Current.State.ContainsKey("AchievementsCount"))
                            {
                                gameprofile.AchievementsCount = (int)PhoneApplicationService.Current.State["AchievementsCount"];
                            }

                            if (PhoneApplicationService.Current.State.ContainsKey("ObtainedAchievementsCount"))
                            {
                                gameprofile.ObtainedAchievementsCount = (int)PhoneApplicationService.Current.State["ObtainedAchievementsCount"];
                            }

                            // The profile is attached to the session that was either reused or
                            // newly created above.
                            session.Profile = gameprofile;
                        }
                    }
                }
            }
            // Raised whether or not anything was restored, including when the instance was
            // preserved.
            if (ActivatedCompleted != null)
            {
                ActivatedCompleted(NorroNexGameManager.m_CurrentSession, e);
            }

            // Set on every activation, even when no session exists. Deactivated clears it again.
            NorroNexGameManager.IsActivated = true;
        }

        internal static bool IsActivated
        {
            get;
            private set;
        }

        /// <summary>
        /// Writes the current session to the phone state so that a later
        /// Activated(ActivatedEventArgs) can rebuild it after the process has been discarded.
        /// </summary>
        public static void Deactivated()
        {
            // Cleared before the session check, so it becomes false even when there is nothing to
            // save.
            NorroNexGameManager.IsActivated = false;

            GameSession session = NorroNexGameManager.CurrentSession;
            // A missing or invalid session writes nothing at all, and any earlier saved keys stay
            // in the state.
            if (session != null && session.IsValid)
            {
                PhoneApplicationService.Current.State["SecretKey"] = NorroNexGameManager.m_SecretKey;
                PhoneApplicationService.Current.State["ID"] = session.ID;
                PhoneApplicationService.Current.State["AnonymousID"] = session.AnonymousID;
                PhoneApplicationService.Current.State["GameID"] = session.GameID;
                PhoneApplicationService.Current.State["TimeOut"] = session.TimeOut;
                // Only a non-anonymous player is saved. Its type is written as the enum name that
                // Activated parses back.
                if (session.CurrentPlayer != null && !session.CurrentPlayer.IsAnonymous)
                {
                    MyPlayer player = session.CurrentPlayer;
                    PhoneApplicationService.Current.State["PlayerID"] = player.ID;
                    PhoneApplicationService.Current.State["AccountName"] = player.AccountName;
                    PhoneApplicationService.Current.State["PlayerTicket"] = player.PlayerTicket;
                    PhoneApplicationService.Current.State["Password"] = player.Password;
                    PhoneApplicationService.Current.State["PhotoUrl"] = player.PhotoUrl;
                    PhoneApplicationService.Current.State["Title"] = player.Title;
                    PhoneApplicationService.Current.State["Type"] = player.Type.ToString();
                }
                else
                {
                    // Removing these keys stops a later Activated from restoring an earlier
                    // signed-in player. With no PlayerTicket key, Activated skips player loading
                    // entirely.
                    foreach (string key in new[] { "PlayerID", "AccountName", "PlayerTicket", "Password", "PhotoUrl", "Title", "Type" })
                    {
                        PhoneApplicationService.Current.State.Remove(key);
                    }
                }

                // Profile keys are written only when a profile exists. The count fields are stored
                // as the values the profile returns, and Activated unboxes them as int.
                if(session.Profile!=null)
                {
                    GameProfile gameprofile = session.Profile;
                    PhoneApplicationService.Current.State["ProfileID"] = gameprofile.ID;
                    PhoneApplicationService.Current.State["Name"] = gameprofile.Name;
                    PhoneApplicationService.Current.State["Description"] = gameprofile.Description;
                    PhoneApplicationService.Current.State["Developer"] = gameprofile.Developer;
                    PhoneApplicationService.Current.State["DeveloperId"] = gameprofile.DeveloperId;
                    PhoneApplicationService.Current.State["Email"] = gameprofile.Email;
                    PhoneApplicationService.Current.State["URL"] = gameprofile.URL;
                    PhoneApplicationService.Current.State["ImageUrl"] = gameprofile.ImageUrl;
                    PhoneApplicationService.Current.State["DownloadNumber"] = gameprofile.DownloadNumber;
                    PhoneApplicationService.Current.State["OnlineDeviceNumber"] = gameprofile.OnlineDeviceNumber;
                    PhoneApplicationService.Current.State["MarketplaceId"] = gameprofile.MarketplaceId;
                    PhoneApplicationService.Current.State["AchievementsCount"] = gameprofile.AchievementsCount;
                    PhoneApplicationService.Current.State["ObtainedAchievementsCount"] = gameprofile.ObtainedAchievementsCount;
                }

                // Called after all state keys have been written.
                session.SaveCache();
            }
        }
        #endregion
    }
}
