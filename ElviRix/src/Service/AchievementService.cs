/*
 * Sends achievement profile lookups and award submissions through NorroNexTransport, then parses
 * each XML reply back into the Achievement that sent it. The constructor pairs each command name
 * with a parser, and GetProfile and Award set those same strings as Transport.Command, so the
 * names must stay in step. Awards that fail with a network error go into an in-memory retry list,
 * which SaveCache writes to a file in isolated storage and LoadCache reads back. After any award
 * reply that is not a network error, ProcessResult drops that award and SubmitLocalAchievement
 * sends the next, so the list drains one award per round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElviRix.Features;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using System.IO.IsolatedStorage;

namespace ElviRix.Service
{
    public class AchievementService : NorroNexService
    {
        /// <summary>
        /// Awards still waiting to be sent, in the order they were added or loaded;
        /// SubmitLocalAchievement only ever sends index 0. Adds, removes and clears take a lock on
        /// the list itself.
        /// </summary>
        private List<Achievement> m_LocalAchievement = new List<Achievement>();
        /// <summary>
        /// File name in the application's isolated storage that SaveCache writes and LoadCache
        /// reads.
        /// </summary>
        private string m_filePath = "Achievement.cache";

        protected internal AchievementService()
            : base()
        {
            // Each command string is paired with the parser for its reply; GetProfile and Award
            // set these same strings as Transport.Command.
            RegisterCommand("Achievements.GetProfile", new ParseResultCommand(ParseProfileAchievements));
            RegisterCommand("Achievements.Award", new ParseResultCommand(ParseAwardAchievements));
        }

        /// <summary>
        /// With no handler passed, the result still reaches the achievement's own completion
        /// through the transport's EndRequest.
        /// </summary>
        public void GetProfile(Achievement achievement)
        {
            GetProfile(achievement, null);
        }

        public void GetProfile(Achievement achievement, AsyncEventHandler EventHandler)
        {
            #region argument checking
            if (achievement == null)
            {
                throw new NullReferenceException("Achievement can not be null");
            }
            // A blank or whitespace-only ID is rejected like a null one, because the reply's
            // Profile ID is later compared against it.
            if (achievement.ID == null || achievement.ID.Trim() == "")
            {
                throw new NullReferenceException("Achievement ID can not be null");
            }
            #endregion

            // The one-argument Create gives the plain REST transport, unlike Award, which asks for
            // the encrypting one.
            NorroNexTransport Transport = NorroNexTransport.Create(this);
            Transport.Sender = achievement;
            Transport.Command = "Achievements.GetProfile";

            Transport.Parameters.Add("Achievement_ID", achievement.ID);
            // Game_Session is optional here and is sent only for a non-blank session ID.
            if (achievement.Session != null && achievement.Session.ID != null && achievement.Session.ID.Trim() != "")
            {
                Transport.Parameters.Add("Game_Session", achievement.Session.ID);
            }
            // Player_Id comes from the first case that applies: the achievement's own non-blank
            // player ID, then the current session's player unless anonymous, then the session's
            // AnonymousID. With no current session and no player ID on the achievement, no
            // Player_Id is sent.
            if (achievement.Player != null && achievement.Player.ID != null && achievement.Player.ID.Trim() != "")
            {
                Transport.Parameters.Add("Player_Id", achievement.Player.ID);
            }
            else if (NorroNexGameManager.CurrentSession != null)
            {
                if (NorroNexGameManager.CurrentSession.CurrentPlayer != null && NorroNexGameManager.CurrentSession.CurrentPlayer.Type != PlayerType.Anonymous)
                {
                    Transport.Parameters.Add("Player_Id", NorroNexGameManager.CurrentSession.CurrentPlayer.ID);
                }
                else
                {
                    Transport.Parameters.Add("Player_Id", NorroNexGameManager.CurrentSession.AnonymousID);
                }
            }
            if (EventHandler != null)
            {
                Transport.ProcessCompleted += EventHandler;
            }
            // A profile lookup goes out neither over the secure channel nor encrypted.
            Transport.IsSecureTransport = false;
            Transport.IsEncrypt = false;
            Transport.BeginRequest();
        }

        public void Award(Achievement achievement, GameSession session)
        {
            Award(achievement, session, null);
        }

        public void Award(Achievement achievement, GameSession session, AsyncEventHandler EventHandler)
        {
            #region argument checking
            if (achievement == null)
            {
                throw new NullReferenceException("Achievement can not be null");
            }

            if (session == null)
            {
                throw new NullReferenceException("Game Session can not be null");
            }
            #endregion

            // Asking Create for Encryption yields a CryptographicTransport instead of the plain
            // REST one.
            NorroNexTransport Transport = NorroNexTransport.Create(this, "Encryption");
            Transport.Sender = achievement;
            Transport.Command = "Achievements.Award";

            Transport.Parameters.Add("Game_Session", session.ID);
            // Achievement_ID is filled from AchievementKey, not ID, so awards restored by
            // LoadCache, which carry only the key, can still be sent.
            Transport.Parameters.Add("Achievement_ID", achievement.AchievementKey);
            // A Player_Ticket goes only for a non-anonymous player, while the session's
            // AnonymousID is sent in every case.
            if (session.CurrentPlayer != null && !session.CurrentPlayer.IsAnonymous)
            {
                Transport.Parameters.Add("Player_Ticket", session.CurrentPlayer.PlayerTicket);
            }
            Transport.Parameters.Add("Anonymous", session.AnonymousID);
            // Leaderboard and score travel as a pair: if either one is blank, neither is sent.
            if (achievement.LeaderboardId != null && achievement.LeaderboardId.Trim() != "" &&
                achievement.Score != null && achievement.Score.Trim() != "")
            {
                Transport.Parameters.Add("LeaderboardID", achievement.LeaderboardId);
                Transport.Parameters.Add("GameScore", achievement.Score.ToString());
            }
            if (achievement.Comments != null && achievement.Comments.Trim() != "")
            {
                Transport.Parameters.Add("Comments", achievement.Comments);
            }
            if (achievement.Time != null)
            {
                Transport.Parameters.Add("Time", achievement.Time.ToString());
            }
            // bool.ToString gives True or False.
            Transport.Parameters.Add("IsOnline", achievement.IsOnline.ToString());

            if (EventHandler != null)
            {
                Transport.ProcessCompleted += EventHandler;
            }

            // Awards use the secure channel, unlike profile lookups.
            Transport.IsSecureTransport = true;
            Transport.IsEncrypt = false;
            Transport.BeginRequest();
        }

        /// <summary>
        /// Fills the sending Achievement from a profile reply whose root is either Error or an
        /// element with Profile, an optional Award, and Friends children. Profile and Friends must
        /// both be present, because a missing one causes a null dereference that ends in the
        /// general-error branch.
        /// </summary>
        private AsyncProcessResult ParseProfileAchievements(NorroNexTransport Transport, Object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            // Target is the reply body; anything that is not a string is reported as a missing
            // stream.
            string data = Target as string;
            if (data == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Service_StreamNotFound);
                return result;
            }

            // The transport's Sender is the Achievement that was handed to GetProfile, and the
            // reply is written back into that same object.
            Achievement Achivement = Transport.Sender as Achievement;
            if (Achivement == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Process_SenderNotAchievement);
                return result;
            }
            try
            {
                XElement element = XElement.Parse(data);
                // An Error root is passed to ErrorHandle with the fresh result, and that result is
                // returned.
                if (element.Name == "Error")
                {
                    ErrorHandle(result, element);
                    return result;
                }

                XElement Profile = element.Element("Profile");
                string Id = Profile.Attribute("ID").Value;
                // A reply for a different ID is rejected before any field is touched, so the
                // achievement keeps its old values.
                if (Id != Achivement.ID)
                {
                    result = ErrorHandler.MakeErrorResult(ErrorHandler.Achivement_MisMatch);
                    return result;
                }

                Achivement.Name = Profile.Element("Name").Value;
                Achivement.Description = Profile.Element("Description").Value;
                Achivement.GameId = Profile.Element("GameId").Value;
                Achivement.GameName = Profile.Element("GameName").Value;
                Achivement.HowTo = Profile.Element("HowtoEarn").Value;
                // Boolean.Parse accepts True or False in any case. Any other text throws
                // FormatException and ends in the parse-error branch, with the fields above
                // already overwritten.
                Achivement.IsSecret = Boolean.Parse(Profile.Element("IsSecret").Value);
                Achivement.ImageUrl = Profile.Element("Image").Value;
                Achivement.Point = Int32.Parse(Profile.Element("Point").Value);
                // Statistics are optional; without them ObtainedPlayerNumber keeps its previous
                // value.
                XElement stat = Profile.Element("AchievementStatistics");
                if (stat != null)
                {
                    Achivement.ObtainedPlayerNumber = Int32.Parse(stat.Attribute("Value").Value);
                }

                XElement award = element.Element("Award");
                // An Award child marks the achievement earned, but its absence does not reset
                // IsEarned to false.
                if (award != null)
                {
                    Achivement.IsEarned = true;
                    Achivement.IsOnline = Boolean.Parse(award.Attribute("EarnedOnline").Value);
                    DateTime time = DateTime.Parse(award.Attribute("EarnedDateTime").Value);
                    // Rebuilding from Ticks keeps the parsed clock reading and labels it UTC
                    // without shifting it, so a parsed 10:00 stays 10:00 with Kind set to Utc.
                    Achivement.Time = new DateTime(time.Ticks, DateTimeKind.Utc);
                }

                // Friends are gathered into a separate list first, so a failure part way through
                // leaves Achivement.Friends as it was.
                List<Player> newFriends = new List<Player>();
                XElement Friends = element.Element("Friends");
                foreach (var item in Friends.Elements("Player"))
                {
                    string PlayerId = item.Attribute("Id").Value;
                    string PlayerTitle = item.Attribute("Title").Value;
                    string PlayerAccount = item.Attribute("Account").Value;
                    OnlinePlayer onlinePlayer = new OnlinePlayer(PlayerId, PlayerAccount, PlayerTitle);
                    // Both enum names are parsed ignoring case; an unknown name throws
                    // ArgumentException, which falls to the general-error branch.
                    onlinePlayer.OnlineStates = (PlayerState)Enum.Parse(typeof(PlayerState), item.Attribute("OnlineState").Value, true);
                    onlinePlayer.FollowState = (FollowState)Enum.Parse(typeof(FollowState), item.Attribute("FollowStates").Value, true);
                    onlinePlayer.PhotoUrl = item.Attribute("PhotoUrl").Value;
                    newFriends.Add(onlinePlayer);
                }
                // The swap happens under a lock on the Friends list, so code that locks the same
                // list sees either the old set or the complete new one.
                lock (Achivement.Friends)
                {
                    Achivement.Friends.Clear();
                    Achivement.Friends.AddRange(newFriends);
                }
            }
            catch (System.Xml.XmlException XmlError)
            {
                // XML syntax errors, format errors and all other exceptions map to three separate
                // error codes, and each keeps the original message and exception.
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Process_XmlError);
                result.ErrorMessage = XmlError.Message;
                result.InnerException = XmlError;
                return result;
            }
            catch (FormatException err)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Process_ParseError);
                result.ErrorMessage = err.Message;
                result.InnerException = err;
                return result;
            }
            catch (Exception err)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Process_GeneralError);
                result.ErrorMessage = err.Message;
                result.InnerException = err;
                return result;
            }

            return result;
        }

        /// <summary>
        /// Reads an award reply with a forward-only XmlReader. Achievement and Award elements may
        /// come in any order, and each one found overwrites its matching fields, so a later
        /// duplicate wins; an Error element stops reading at once.
        /// </summary>
        private AsyncProcessResult ParseAwardAchievements(NorroNexTransport Transport, Object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string data = Target as string;
            if (data == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Service_StreamNotFound);
                return result;
            }

            Achievement Achivement = Transport.Sender as Achievement;
            if (Achivement == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Process_SenderNotAchievement);
                return result;
            }

            StringReader SR = new StringReader(data);
            XmlReader Reader = XmlReader.Create(SR);
            try
            {
                while (Reader.Read())
                {
                    if (Reader.NodeType == XmlNodeType.Element)
                    {
                        if (Reader.Name == "Error")
                        {
                            ErrorHandle(result, Reader);
                            return result;
                        }
                        if (Reader.Name == "Achievement")
                        {
                            string AchievementIDString = Reader.GetAttribute("ID");
                            string AchievementTitle = Reader.GetAttribute("Title");
                            string AchievementDescriptionString = Reader.GetAttribute("Description");
                            string AchievementIsSecretString = Reader.GetAttribute("IsSecret");
                            // The flag is true only when the attribute lowercases to exactly true,
                            // so TRUE gives true, while a missing value, yes, or a padded " true"
                            // give false. IsEarned and EarnedOnline below follow the same rule.
                            bool AchievementIsSecret = AchievementIsSecretString == null || AchievementIsSecretString.Trim() == "" || AchievementIsSecretString.ToLower() != "true" ? false : true;
                            string AchievementIsEarnedString = Reader.GetAttribute("IsEarned");
                            bool AchievementIsEarned = AchievementIsEarnedString == null || AchievementIsEarnedString.Trim() == "" || AchievementIsEarnedString.ToLower() != "true" ? false : true;
                            string AchievementImageUrl = Reader.GetAttribute("ImageUrl");
                            // Convert.ToInt32 turns a missing Point into 0; non-numeric text
                            // throws FormatException.
                            int AchievementPoint = Convert.ToInt32(Reader.GetAttribute("Point"));

                            // The server's ID overwrites whatever ID the achievement held before.
                            Achivement.ID = AchievementIDString;
                            Achivement.Name = AchievementTitle;
                            Achivement.Description = AchievementDescriptionString;
                            Achivement.IsSecret = AchievementIsSecret;
                            Achivement.IsEarned = AchievementIsEarned;
                            Achivement.Point = AchievementPoint;
                            Achivement.ImageUrl = AchievementImageUrl;
                        }
                        else if (Reader.Name == "Award")
                        {
                            string EarnedOnlineString = Reader.GetAttribute("EarnedOnline");
                            bool EarnedOnline = EarnedOnlineString == null || EarnedOnlineString.Trim() == "" || EarnedOnlineString.ToLower() != "true" ? false : true;
                            string Score = Reader.GetAttribute("GameScore");
                            string EarnedTimeString = Reader.GetAttribute("EarnedDateTime");

                            Achivement.IsOnline = EarnedOnline;
                            // Score is taken as sent and becomes null when the attribute is
                            // missing.
                            Achivement.Score = Score;
                            // A blank time leaves Time unchanged; otherwise the text is parsed
                            // under the current culture and labelled UTC without conversion.
                            if (EarnedTimeString != null && EarnedTimeString.Trim() != "")
                            {
                                Achivement.Time = DateTime.SpecifyKind(Convert.ToDateTime(EarnedTimeString), DateTimeKind.Utc);
                            }
                        }
                    }
                }
            }
            catch (System.Xml.XmlException XmlError)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Process_XmlError);
                result.ErrorMessage = XmlError.Message;
                result.InnerException = XmlError;
                return result;
            }
            catch (FormatException err)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Process_ParseError);
                result.ErrorMessage = err.Message;
                result.InnerException = err;
                return result;
            }
            catch (Exception err)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Process_GeneralError);
                result.ErrorMessage = err.Message;
                result.InnerException = err;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Holds an award for a later retry. Nothing is added while the game manager discards local
        /// scores, and an award already in the list, by the list's equality for Achievement, is not
        /// added twice, so repeated network failures of the same award do not pile up.
        /// </summary>
        public void AddCache(Achievement item)
        {
            if (!NorroNexGameManager.IsDiscardLocalScore && !m_LocalAchievement.Contains(item))
            {
                lock (m_LocalAchievement)
                {
                    m_LocalAchievement.Add(item);
                }
            }
        }

        /// <summary>
        /// Removes the entry also while local scores are discarded, as one loaded from the cache
        /// file can be in the list then.
        /// </summary>
        public void RemoveCache(Achievement item)
        {
            lock (m_LocalAchievement)
            {
                // Removing an award that is not in the list does nothing.
                m_LocalAchievement.Remove(item);
            }
        }

        /// <summary>
        /// Sends only the first cached award, and only when the current session is valid. The rest
        /// follow one by one, as ProcessResult removes each finished award and calls back in here.
        /// Exceptions thrown while starting the award are dropped, and the award stays cached.
        /// </summary>
        public void SubmitLocalAchievement()
        {
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid)
            {
                try
                {
                    if (m_LocalAchievement != null && m_LocalAchievement.Count > 0)
                    {
                        Achievement list = m_LocalAchievement[0];
                        Award(list, NorroNexGameManager.CurrentSession);
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Runs the base processing first, then, for award replies only, keeps the award in the
        /// retry list or drops it.
        /// </summary>
        public override void ProcessResult(NorroNexTransport transport, ref AsyncProcessResult result, string Target)
        {
            base.ProcessResult(transport, ref result, Target);
            if (transport.Command == "Achievements.Award")
            {
                // A network error keeps the award for retry. AddCache skips an award already
                // listed, so a retried first entry is not duplicated, and the chain pauses until
                // SubmitLocalAchievement is called again.
                if (ErrorHandler.IsNetworkError(result.ErrorCode))
                {
                    Achievement achievement = transport.Sender as Achievement;
                    if (achievement != null)
                    {
                        AddCache(achievement);
                    }
                }
                else
                {
                    // Any other outcome, success or a server-side error, removes the award so it
                    // is not retried, and then sends the next cached one.
                    Achievement achievement = transport.Sender as Achievement;
                    if (achievement != null)
                    {
                        RemoveCache(achievement);
                        SubmitLocalAchievement();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the retry list to isolated storage as Cache/Achievements/Achievement elements,
        /// with the key, optional Score, Leaderboard and Comments, and Time as attributes, the
        /// layout LoadCache reads back. Any exception is swallowed, so a failed save is not
        /// reported to the caller.
        /// </summary>
        public void SaveCache()
        {
            try
            {
                IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();
                // An empty list deletes the file instead of writing an empty one, so a later
                // LoadCache finds nothing.
                if (m_LocalAchievement.Count <= 0)
                {
                    file.DeleteFile(m_filePath);
                    return;
                }

                IsolatedStorageFileStream stream = null;
                // FileMode.Create truncates an existing file, so each save replaces the whole
                // cache.
                stream = file.OpenFile(m_filePath, FileMode.Create);
                if (stream != null)
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.OmitXmlDeclaration = true;
                    settings.NewLineOnAttributes = true;

                    XmlWriter writer = XmlWriter.Create(stream, settings);
                    writer.WriteStartElement("Cache");

                    writer.WriteStartElement("Achievements");
                    foreach (Achievement Achievement in m_LocalAchievement)
                    {
                        writer.WriteStartElement("Achievement");
                        writer.WriteAttributeString("AchievementKey", Achievement.AchievementKey);
                        // Null fields are left out as attributes, and LoadCache then reads them
                        // back as null.
                        if (Achievement.Score != null)
                        {
                            writer.WriteAttributeString("Score", Achievement.Score);
                        }
                        if (Achievement.LeaderboardId != null)
                        {
                            writer.WriteAttributeString("Leaderboard", Achievement.LeaderboardId);
                        }
                        if (Achievement.Comments != null)
                        {
                            writer.WriteAttributeString("Comments", Achievement.Comments);
                        }
                        // Time is written with ToString in the current culture's format, which
                        // Convert.ToDateTime in LoadCache parses under the same culture. IsOnline
                        // is not written, so restored awards carry only the fields listed here.
                        writer.WriteAttributeString("Time", Achievement.Time.ToString());
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                    writer.Flush();
                    writer.Close();
                    stream.Close();
                }
            }
            catch (Exception err)
            {
            }
        }

        /// <summary>
        /// Rebuilds the retry list from the file SaveCache writes, creating each award for the
        /// given session from its AchievementKey.
        /// </summary>
        public void LoadCache(GameSession session)
        {
            try
            {
                lock (m_LocalAchievement)
                {
                    // Clearing first means a missing or unreadable file leaves the list empty
                    // rather than keeping old entries.
                    m_LocalAchievement.Clear();
                }
                IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();
                if (file.FileExists(m_filePath))
                {
                    IsolatedStorageFileStream stream = null;
                    try
                    {
                        // If the file cannot be opened, stream stays null and loading ends quietly
                        // with an empty list.
                        stream = file.OpenFile(m_filePath, FileMode.Open);
                    }
                    catch (IsolatedStorageException exp) { }
                    if (stream != null)
                    {
                        XmlReaderSettings settings = new XmlReaderSettings();
                        settings.IgnoreComments = true;
                        settings.IgnoreProcessingInstructions = true;
                        settings.IgnoreWhitespace = true;
                        XmlReader reader = XmlReader.Create(stream, settings);
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "Achievement")
                            {
                                string achievementKey = reader.GetAttribute("AchievementKey");
                                // Elements without an AchievementKey are skipped.
                                if (achievementKey != null)
                                {
                                    Achievement achievement = new Achievement(session, achievementKey);

                                    try
                                    {
                                        // A missing Time converts to DateTime.MinValue; text that
                                        // will not parse is ignored, and Time keeps whatever the
                                        // constructor gave it.
                                        achievement.Time = DateTime.SpecifyKind(Convert.ToDateTime(reader.GetAttribute("Time")), DateTimeKind.Utc);
                                    }
                                    catch (FormatException err)
                                    {
                                    }

                                    achievement.Score = reader.GetAttribute("Score");
                                    achievement.LeaderboardId = reader.GetAttribute("Leaderboard");
                                    achievement.Comments = reader.GetAttribute("Comments");

                                    lock (m_LocalAchievement)
                                    {
                                        m_LocalAchievement.Add(achievement);
                                    }
                                }
                            }
                        }
                        reader.Close();
                        stream.Close();
                    }
                }
            }
            catch (Exception err)
            {
            }
        }
    }
}
