/*
 * Sends leaderboard requests (fetching high scores, fetching friends' scores, submitting a score)
 * and turns the XML replies into Score objects stored on the requesting Leaderboard. Each request
 * is a NorroNexTransport whose Sender is the Leaderboard and whose Command names the parser
 * registered in the constructor, so a reply can find both its parser and its target. Submits whose
 * outcome is a network error are queued in m_LocalLeaderboard through ProcessResult. Any other
 * outcome removes the score from that queue and sends the next queued one. LoadCache fills the
 * queue from isolated storage, and SaveCache writes it back or deletes the file when the queue is
 * empty.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;

using ElviRix.Features;

namespace ElviRix.Service
{
	/// <summary>
	/// 排行榜功能服务类
	/// </summary>
	public class LeaderboardService : NorroNexService
	{
		#region Fields

        /// <summary>
        /// Queue of scores waiting to be resent, guarded by locking the list itself. Order matters
        /// because SubmitLocalScore always sends element 0 first. Duplicates are kept out by
        /// AddCache, using Score's own equality.
        /// </summary>
        private List<Score> m_LocalLeaderboard = new List<Score>();
        /// <summary>
        /// Path inside the application's isolated user store; SaveCache and LoadCache must use the
        /// same name for the queue to survive a restart.
        /// </summary>
        private string m_filePath = "Leaderboard.cache";

		#endregion

		#region Ctor

		/// <summary>
		/// Initializes a new instance of the <see cref="LeaderboardService"/> class.
		/// </summary>
		protected internal LeaderboardService()
		{
            // Both fetch commands share one parser, which branches on Transport.Command, so a new
            // fetch command needs a registration here and a case in ParseXMLGetPlayerScores.
            RegisterCommand("Leaderboard.GetHighScores", new ParseResultCommand(ParseXMLGetPlayerScores));
            RegisterCommand("Leaderboard.GetFriendsScores", new ParseResultCommand(ParseXMLGetPlayerScores));
            // The submit parser is separate because its reply holds a single Score element rather
            // than a Scores list.
            RegisterCommand("Leaderboard.SubmitScore", new ParseResultCommand(ParseXMLSubmitScore));
		}

        /// <summary>
        /// Base check used by every fetch path; it throws on a null leaderboard, a missing Session,
        /// or a negative Offset or Size, in that order. Zero passes for both Offset and Size, e.g.
        /// Offset 0 and Size 0 are accepted. Key is not checked here.
        /// </summary>
        private void Valiate(Leaderboard leaderboard)
        {
            if (leaderboard == null) 
            {
                throw new ArgumentNullException("leaderboard");
            }

            if (leaderboard.Session == null) 
            {
                throw new ArgumentException("leaderboard is invalid");
            }

            if (leaderboard.Offset < 0)
            {
                throw new ArgumentException("Offset must be greater than 0");
            }

            if (leaderboard.Size < 0)
            {
                throw new ArgumentException("Size must be greater than 0");
            }
        }

        /// <summary>
        /// Adds the requirement of a non-empty Key on top of Valiate's checks; null and "" are both
        /// rejected.
        /// </summary>
        private void ValidateProfile(Leaderboard leaderboard)
        {
            Valiate(leaderboard);
            if (string.IsNullOrEmpty(leaderboard.Key))
            {
                throw new ArgumentException("leaderboard is invalid, Profile is null");
            }
        }

        /// <summary>
        /// Needed by the current-player friends query, which reads CurrentPlayer.ID right after
        /// this check.
        /// </summary>
        private void ValidateProfileAndPlayer(Leaderboard leaderboard)
        {
            ValidateProfile(leaderboard);
            if (leaderboard.Session.CurrentPlayer == null)
            {
                throw new ArgumentException("Gamesession is invalid, CurrentPlayer is null");
            }
        }
		#endregion

		#region Methods

        /// <summary>
        /// Every GetHighScores overload ends in the four-argument one with ScoreTimeRange.All and
        /// no sort unless given. This one passes no handler, so no ProcessCompleted subscription is
        /// made.
        /// </summary>
        public void GetHighScores(Leaderboard sender)
        {
            GetHighScores(sender, ScoreTimeRange.All, null);
        }

        public void GetHighScores(Leaderboard sender, AsyncEventHandler EventHandler)
        {
            GetHighScores(sender, ScoreTimeRange.All, null, EventHandler);
        }

        public void GetHighScores(Leaderboard sender, ScoreTimeRange TimeRange, AsyncEventHandler EventHandler)
        {
            GetHighScores(sender, TimeRange, null, EventHandler);
        }

		/// <summary>
		/// Builds and starts a high-score fetch. Only Valiate runs, so Key may be empty here. Enum
		/// values are sent as their integer text, e.g. a TimeRange whose value is 2 is sent as "2".
		/// </summary>
		public void GetHighScores(Leaderboard leaderboard, ScoreTimeRange TimeRange, SortType? sort, AsyncEventHandler EventHandler)
		{
			Valiate(leaderboard);

			// The transport is bound to this service, and Sender lets ParseXMLGetPlayerScores
			// recover the Leaderboard from Transport.Sender when the reply arrives.
			var transport = NorroNexTransport.Create(this);
			transport.Sender = leaderboard;
			transport.Command = "Leaderboard.GetHighScores";
            transport.Parameters.Add("Game_Session", leaderboard.Session.ID);
			transport.Parameters.Add("Leaderboard_ID", leaderboard.Key);
            // When sort is null the Sort parameter is left out entirely rather than sent with a
            // default value.
            if (sort.HasValue)
            {
                transport.Parameters.Add("Sort", ((int)sort.Value).ToString());
            }
            transport.Parameters.Add("Offset", leaderboard.Offset.ToString());
			transport.Parameters.Add("Size", leaderboard.Size.ToString());
			transport.Parameters.Add("Time_Range", ((int)TimeRange).ToString());

			// Subscribing before BeginRequest matters if completion can be raised during that
			// call; a null handler simply leaves the event unsubscribed.
			if (EventHandler != null)
			{
				transport.ProcessCompleted += EventHandler;
			}

			// Fetches go out neither secure nor encrypted, unlike SubmitScore, which uses the
			// "Encryption" transport and IsSecureTransport = true.
			transport.IsSecureTransport = false;
			transport.IsEncrypt = false;
			transport.BeginRequest();
		}

        /// <summary>
        /// Defaults to SortType.Asc, whereas GetHighScores omits Sort when none is given.
        /// </summary>
        public void GetFriendsScores(Leaderboard sender, AsyncEventHandler EventHandler)
        {
            GetFriendsScores(sender, SortType.Asc, EventHandler);
        }

		/// <summary>
		/// Friends query keyed on the session's current player: Player_ID comes from
		/// CurrentPlayer.ID, and Leaderboard_ID comes from Key.
		/// </summary>
		public void GetFriendsScores(Leaderboard leaderboard, SortType sort, AsyncEventHandler EventHandler)
		{

            ValidateProfileAndPlayer(leaderboard);
            MyPlayer player = leaderboard.Session.CurrentPlayer;
			var transport = NorroNexTransport.Create(this);
			transport.Sender = leaderboard;
			transport.Command = "Leaderboard.GetFriendsScores";
			transport.Parameters.Add("Game_Session", leaderboard.Session.ID);
            transport.Parameters.Add("Leaderboard_ID", leaderboard.Key);
            transport.Parameters.Add("Player_ID", player.ID);
            transport.Parameters.Add("Sort", ((int)sort).ToString());
			transport.Parameters.Add("Offset", leaderboard.Offset.ToString());
		    transport.Parameters.Add("Size", leaderboard.Size.ToString());

			if (EventHandler != null)
			{
				transport.ProcessCompleted += EventHandler;
			}

            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;
			transport.BeginRequest();
		}

        public void GetFriendsScores(Leaderboard sender, string Account, AsyncEventHandler EventHandler)
        {
            GetFriendsScores(sender, Account, SortType.Asc, EventHandler);
        }

        /// <summary>
        /// Friends query keyed on an account string. Leaderboard_ID here comes from Profile.ID, not
        /// Key, so Profile must be set in addition to the ValidateProfile checks.
        /// ParseXMLGetPlayerScores still accepts the reply only when its ID equals leaderboard.Key.
        /// </summary>
        public void GetFriendsScores(Leaderboard leaderboard, string Account, SortType sort, AsyncEventHandler EventHandler)
        {

            ValidateProfile(leaderboard);
            if (leaderboard.Profile == null)
            {
                throw new ArgumentException("leaderboard is invalid, Profile is null");
            }
            var transport = NorroNexTransport.Create(this);
            transport.Sender = leaderboard;
            transport.Command = "Leaderboard.GetFriendsScores";
            transport.Parameters.Add("Game_Session", leaderboard.Session.ID);
            transport.Parameters.Add("Leaderboard_ID", leaderboard.Profile.ID);
            transport.Parameters.Add("Account", Account);
            transport.Parameters.Add("Sort", ((int)sort).ToString());
            transport.Parameters.Add("Offset", leaderboard.Offset.ToString());
            transport.Parameters.Add("Size", leaderboard.Size.ToString());

            if (EventHandler != null)
            {
                transport.ProcessCompleted += EventHandler;
            }

            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

		/// <summary>
		/// Sends one score. The Player_Ticket goes only with a non-anonymous current player, while
		/// Anonymous is always sent. Leaderboard_ID prefers Profile.ID and falls back to Key.
		/// </summary>
		public void SubmitScore(Leaderboard sender, GameSession session, Score scores, AsyncEventHandler EventHandler)
		{
			// Null arguments are reported as NullReferenceException rather than
			// ArgumentNullException; a session without a CurrentPlayer sends no ticket.
			if (sender == null || session == null || scores == null)
			{
				throw new NullReferenceException();
			}

            // The "Encryption" variant of the transport is used only for submits;
            // IsSecureTransport is set to true further down.
            var transport = NorroNexTransport.Create(this, "Encryption");
			transport.Sender = sender;
			transport.Command = "Leaderboard.SubmitScore";
			transport.Parameters.Add("Game_Session", session.ID);
            if (session.CurrentPlayer != null && !session.CurrentPlayer.IsAnonymous)
            {
                transport.Parameters.Add("Player_Ticket", session.CurrentPlayer.PlayerTicket);
            }
            transport.Parameters.Add("Anonymous", session.AnonymousID);
            if (sender.Profile != null)
            {
                transport.Parameters.Add("Leaderboard_ID", sender.Profile.ID);
            }
            else
            {
                transport.Parameters.Add("Leaderboard_ID", sender.Key);
            }
			// Value is converted with ToString, so an int, float or TimeSpan is sent in its
			// default text form; float and UserRating text follow the current culture.
			transport.Parameters.Add("Score", scores.Value.ToString());
			transport.Parameters.Add("UserRating", scores.UserRating.ToString());
            // A Comment that is null or only whitespace is not sent; any other comment is sent
            // untrimmed.
            if (scores.Comments != null && scores.Comments.Trim() != "")
            {
                transport.Parameters.Add("Comment", scores.Comments);
            }

			if (EventHandler != null)
			{
				transport.ProcessCompleted += EventHandler;
			}
            // The Tag carries this exact Score to ProcessResult, which uses it to queue the score
            // on a network error or remove it from the queue otherwise.
            transport.Tag = scores;
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
			transport.BeginRequest();
		}

		#endregion

		#region Parse Result Method

		/// <summary>
		/// Parses a submit reply. A non-string body gives E_XML_EXCEPTION_ERROR, a Sender that is
		/// not a Leaderboard gives SS_LEADERBOARD_INSTANCE_NULL, and a root whose ID differs from
		/// Key gives SS_LEADERBOARD_ID_INVALID. A missing required attribute throws
		/// NullReferenceException, which the last catch maps to E_EXCEPTION_ERROR. On success the
		/// stored score becomes result.Tag.
		/// </summary>
		private AsyncProcessResult ParseXMLSubmitScore(NorroNexTransport Transport, object Target)
		{
            AsyncProcessResult result = new AsyncProcessResult();
			string xml = Target as string;
			if (xml == null)
			{
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
				return result;
			}
            Leaderboard leaderboard = Transport.Sender as Leaderboard;
			if (leaderboard == null)
			{
                result = ErrorHandler.MakeErrorResult((int)Errors.SS_LEADERBOARD_INSTANCE_NULL);
				return result;
			}
			try
			{
				var root = XElement.Parse(xml);
				// A root element named Error means the server refused the request; ErrorHandle
				// fills the fresh result in place, and it is returned as is.
				if (root.Name == "Error")
				{
					ErrorHandle(result, root);
					return result;
				}
				// ID is required: a root without it throws here and ends up as E_EXCEPTION_ERROR.
				var id = root.Attribute("ID").Value;
                if (leaderboard.Key == id)
                {
                    var score = new Score();

                    score.LeaderboardId = root.Attribute("ID").Value; 
                    var title = root.Attribute("Title");
                    if (title != null)
                    {
                        score.LeaderboardName = root.Attribute("Title").Value;
                    }
                    // DataType is optional; when absent, score.Type stays whatever a new Score
                    // holds. Parsing ignores case, so "float" matches Float, and an unknown name
                    // throws ArgumentException, which lands in the generic catch.
                    XAttribute leaderboardType = root.Attribute("DataType");
                    if (leaderboardType != null)
                    {
                        score.Type = (LeaderboardType)Enum.Parse(typeof(LeaderboardType), root.Attribute("DataType").Value, true);
                    }
                    // Score is a required child; its Type attribute chooses between the anonymous
                    // fields (Anonymous, UID) and the player fields (PlayerID, Account, Title).
                    var my = root.Element("Score");
                    var MyType = my.Attribute("Type").Value;
                    if (MyType == "Anonymous")
                    {
                        score.IsAnonymous = true;
                        score.AnonymousID = my.Attribute("Anonymous").Value;
                        score.Title = my.Attribute("UID").Value;
                    }
                    else
                    {
                        score.IsAnonymous = false;
                        score.PlayerID = my.Attribute("PlayerID").Value;
                        score.Account = my.Attribute("Account").Value;
                        score.Title = my.Attribute("Title").Value;
                    }
                    var myScore = my.Attribute("Score").Value;
                    // The score text is read according to the leaderboard type. Int uses
                    // Convert.ToInt32, so "12.5" throws FormatException and yields
                    // E_FORMAT_EXCEPTION_ERROR. DateTime boards hold a TimeSpan, so "00:01:30"
                    // becomes 90 seconds. A type outside the three cases leaves Value unset.
                    switch (score.Type)
                    {
                        case LeaderboardType.Int:
                            score.Value = Convert.ToInt32(myScore);
                            break;
                        case LeaderboardType.Float:
                            score.Value = Convert.ToSingle(myScore);
                            break;
                        case LeaderboardType.DateTime:
                            score.Value = TimeSpan.Parse(myScore);
                            break;
                    }
                    // UersRating and Comment are required and are read as written here; the rating
                    // is parsed with the current culture, unlike BeatenRate below.
                    score.UserRating = Convert.ToSingle(my.Attribute("UersRating").Value);
                    score.Comments = my.Attribute("Comment").Value;
                    var PhotoUrl = my.Attribute("PhotoUrl");
                    if (PhotoUrl != null)
                    {
                        score.ImageUrl = PhotoUrl.Value;
                    }

                    // The Rank child of Score is required and holds the rank, the count of beaten
                    // entries in BeatenNumber, and the rate.
                    var scoreRank = my.Element("Rank");
                    score.Rank = Convert.ToInt32(scoreRank.Attribute("Rank").Value);
                    score.Beaten = Convert.ToInt32(scoreRank.Attribute("BeatenNumber").Value);
                    // The invariant culture makes "0.75" parse the same on every device, whatever
                    // its decimal separator.
                    score.BeatenRate = Convert.ToDouble(scoreRank.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);
                    var dateTime = scoreRank.Attribute("DateTime");
                    if (dateTime != null)
                    {
                        // SpecifyKind labels the parsed clock value as UTC without shifting it;
                        // the text itself is parsed with the current culture.
                        score.SubmissionTime = DateTime.SpecifyKind(Convert.ToDateTime(dateTime.Value), DateTimeKind.Utc);
                    }

                    // An optional root-level Rank describes the player's standing on the board. It
                    // becomes leaderboard.MyScore, copying identity fields from score but taking
                    // Value, Rank, Beaten and BeatenRate from its own attributes. When it is
                    // absent, the previous MyScore is left untouched.
                    var MyRank = root.Element("Rank");
                    if (MyRank != null)
                    {
                        Score MyScore = new Score();
                        MyScore.LeaderboardId = score.LeaderboardId;
                        MyScore.LeaderboardName = score.LeaderboardName;
                        MyScore.Type = score.Type;
                        MyScore.IsAnonymous = score.IsAnonymous;
                        MyScore.AnonymousID = score.AnonymousID;
                        MyScore.Title = score.Title;
                        MyScore.PlayerID = score.PlayerID;
                        MyScore.Account = score.Account;
                        string value = MyRank.Attribute("Value").Value;
                        switch (score.Type)
                        {
                            case LeaderboardType.Int:
                                MyScore.Value = Convert.ToInt32(value);
                                break;
                            case LeaderboardType.Float:
                                MyScore.Value = Convert.ToSingle(value);
                                break;
                            case LeaderboardType.DateTime:
                                MyScore.Value = TimeSpan.Parse(value);
                                break;
                        }
                        MyScore.Rank = Convert.ToInt32(MyRank.Attribute("Rank").Value);
                        MyScore.Beaten = Convert.ToInt32(MyRank.Attribute("Beaten").Value);
                        MyScore.BeatenRate = Convert.ToDouble(MyRank.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);
                        leaderboard.MyScore = MyScore;
					}
					// Scores is replaced by the single submitted score under the list's own lock,
					// so readers that lock Scores see either the old list or the new one.
					lock (leaderboard.Scores)
					{
                        leaderboard.Scores.Clear();
					    leaderboard.Scores.Add(score);
					}
                    result.Tag = score;
				}
                else
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.SS_LEADERBOARD_ID_INVALID);
                }
			}
			catch (System.Xml.XmlException e)
			{
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
			}
			catch (System.FormatException e)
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
		/// Parses the get score list sucess.
		/// </summary>
		/// <param name="Target">The target.</param>
		/// <returns></returns>
		private AsyncProcessResult ParseXMLGetPlayerScores(NorroNexTransport Transport, object Target)
		{
            AsyncProcessResult result = new AsyncProcessResult();
            string xml = Target as string;
            if (xml == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }
            Leaderboard leaderboard = Transport.Sender as Leaderboard;
            if (leaderboard == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.SS_LEADERBOARD_INSTANCE_NULL);
                return result;
            }
            try
            {
                var root = XElement.Parse(xml);
                if (root.Name == "Error")
                {
                    ErrorHandle(result, root);
                    return result;
                }
                var id = root.Attribute("ID").Value;
                if (leaderboard.Key == id)
                {
                    switch (Transport.Command)
                    {
                        case "Leaderboard.GetHighScores":
                            ParseGetHighScores(leaderboard, root);
                            break;
                        case "Leaderboard.GetFriendsScores":
                            ParseGetFriendsScores(leaderboard, root);
                            break;

                    }
                }
                else
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.SS_LEADERBOARD_ID_INVALID);
                }
            }
            catch (System.Xml.XmlException e)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                result.ErrorMessage = e.Message;
                result.InnerException = e;
            }
            catch (System.FormatException e)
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
		/// Builds the high-score page. Title and the Scores element are required, and DataType is
		/// optional, defaulting to Int. Rows are collected into a local list and Scores is replaced
		/// only after every row parses, so a throw leaves leaderboard.Scores as it was.
		/// </summary>
		private void ParseGetHighScores(Leaderboard leaderboard, XElement root)
		{
			List<Score> list = new List<Score>();
			string ID = leaderboard.Key;
			string Title = root.Attribute("Title").Value;
		    LeaderboardType LeaderboardType = LeaderboardType.Int;
            XAttribute leaderboardType = root.Attribute("DataType");
            if (leaderboardType != null)
            {
                LeaderboardType = (LeaderboardType)Enum.Parse(typeof(LeaderboardType), leaderboardType.Value, true);
            }
			foreach (var element in root.Element("Scores").Elements("Score"))
			{
				var score = new Score();
				score.LeaderboardId = ID;
				score.LeaderboardName = Title;
                score.Type = LeaderboardType;
			    // Each row is either anonymous (Anonymous and UID attributes) or a player
			    // (PlayerID, Account and Title); whichever set is chosen must be present.
			    var MyType = element.Attribute("Type").Value;
			    if (MyType == "Anonymous")
			    {
			        score.IsAnonymous = true;
			        score.AnonymousID = element.Attribute("Anonymous").Value;
			        score.Title = element.Attribute("UID").Value;
			    }
			    else
			    {
			        score.IsAnonymous = false;
			        score.PlayerID = element.Attribute("PlayerID").Value;
			        score.Account = element.Attribute("Account").Value;
			        score.Title = element.Attribute("Title").Value;
			    }
                // IsMyself is optional; Convert.ToBoolean accepts "True" or "false" in any case,
                // but "1" throws FormatException.
                XAttribute myself = element.Attribute("IsMyself");
                if (myself != null)
                {
                    score.IsMyScore = Convert.ToBoolean(myself.Value);
                }
                // Beaten figures are read only for the caller's own row and only when it has a
                // Rank child; other rows keep their defaults.
                if (score.IsMyScore)
                {
                    var scoreRank = element.Element("Rank");
                    if (scoreRank != null)
                    {
                        score.Beaten = Convert.ToInt32(scoreRank.Attribute("Beaten").Value);
                        score.BeatenRate = Convert.ToDouble(scoreRank.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);
                    }
                }
                // Rank, PhotoUrl and Score are required on every row.
                score.Rank = Convert.ToInt32(element.Attribute("Rank").Value);
                score.ImageUrl = element.Attribute("PhotoUrl").Value;
                string value = element.Attribute("Score").Value;
                switch (LeaderboardType)
                {
                    case LeaderboardType.Int:
                        score.Value = Convert.ToInt32(value);
                        break;
                    case LeaderboardType.Float:
                        score.Value = Convert.ToSingle(value);
                        break;
                    case LeaderboardType.DateTime:
                        score.Value = TimeSpan.Parse(value);
                        break;
                }
                list.Add(score);
			}

            // A missing MyScore element clears leaderboard.MyScore, so a stale entry from an
            // earlier page does not survive.
            var MyScoreElement = root.Element("MyScore");
            if (MyScoreElement != null)
			{
                var MySoce = ParseMyScoreElement(LeaderboardType, MyScoreElement);
                MySoce.LeaderboardName = Title;
                MySoce.LeaderboardId = ID;
                MySoce.Type = LeaderboardType;
                leaderboard.MyScore = MySoce;
			}
			else
			{
                leaderboard.MyScore = null;
			}

			lock (leaderboard.Scores)
			{
                leaderboard.Scores.Clear();
                leaderboard.Scores.AddRange(list);
			}
            // CanNext is true when the page came back full. For example, Size 10 with 7 rows gives
            // false, and Size 10 with 10 rows gives true even if no more exist. With Size 0,
            // CanNext is always true.
            if (leaderboard.Size > list.Count)
            {
                leaderboard.CanNext = false;
            }
            else
            {
                leaderboard.CanNext = true;
            }

		}

        /// <summary>
        /// Builds the friends page. Unlike the high-score parser, every row is treated as a named
        /// player, and every row must carry a Rank child with Beaten and BeatenRate; a row without
        /// one throws.
        /// </summary>
        private void ParseGetFriendsScores(Leaderboard leaderboard, XElement root)
        {
            List<Score> list = new List<Score>();
            string ID = leaderboard.Key;
            string Title = root.Attribute("Title").Value;
            LeaderboardType LeaderboardType = LeaderboardType.Int;
            XAttribute leaderboardType = root.Attribute("DataType");
            if (leaderboardType != null)
            {
                LeaderboardType = (LeaderboardType)Enum.Parse(typeof(LeaderboardType), leaderboardType.Value, true);
            }
            foreach (var element in root.Element("Scores").Elements("Score"))
            {
                var score = new Score();
                score.LeaderboardId = ID;
                score.LeaderboardName = Title;
                score.Type = LeaderboardType;
                score.IsAnonymous = false;
                score.PlayerID = element.Attribute("PlayerID").Value;
                score.Account = element.Attribute("Account").Value;
                score.Title = element.Attribute("Title").Value;
                score.Rank = Convert.ToInt32(element.Attribute("Rank").Value);
                score.ImageUrl = element.Attribute("PhotoUrl").Value;
                string value = element.Attribute("Score").Value;
                switch (LeaderboardType)
                {
                    case LeaderboardType.Int:
                        score.Value = Convert.ToInt32(value);
                        break;
                    case LeaderboardType.Float:
                        score.Value = Convert.ToSingle(value);
                        break;
                    case LeaderboardType.DateTime:
                        score.Value = TimeSpan.Parse(value);
                        break;
                }
                var scoreRank = element.Element("Rank");
                score.Beaten = Convert.ToInt32(scoreRank.Attribute("Beaten").Value);
                score.BeatenRate = Convert.ToDouble(scoreRank.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);
                list.Add(score);
            }

            // Same MyScore and CanNext handling as ParseGetHighScores, including clearing MyScore
            // when the element is absent.
            var MyScoreElement = root.Element("MyScore");
            if (MyScoreElement != null)
            {
                var MySoce = ParseMyScoreElement(LeaderboardType, MyScoreElement);
                MySoce.LeaderboardName = Title;
                MySoce.LeaderboardId = ID;
                MySoce.Type = LeaderboardType;
                leaderboard.MyScore = MySoce;
            }
            else
            {
                leaderboard.MyScore = null;
            }

            lock (leaderboard.Scores)
            {
                leaderboard.Scores.Clear();
                leaderboard.Scores.AddRange(list);
            }
            if (leaderboard.Size > list.Count)
            {
                leaderboard.CanNext = false;
            }
            else
            {
                leaderboard.CanNext = true;
            }

        }

	    /// <summary>
	    /// Reads the caller's own entry from a MyScore element that has Score and Rank children.
	    /// The caller fills in LeaderboardName, LeaderboardId and Type afterwards. LastTime is
	    /// optional, and the other attributes read are required.
	    /// </summary>
	    private Score ParseMyScoreElement(LeaderboardType leaderboardType, XElement target)
	    {
            var score = new Score();
            score.IsMyScore = true;
            score.IsAnonymous = false;
            var scoreElement = target.Element("Score");
            string value = scoreElement.Attribute("Score").Value;
            switch (leaderboardType)
            {
                case LeaderboardType.Int:
                    score.Value = Convert.ToInt32(value);
                    break;
                case LeaderboardType.Float:
                    score.Value = Convert.ToSingle(value);
                    break;
                case LeaderboardType.DateTime:
                    score.Value = TimeSpan.Parse(value);
                    break;
            }
            var LastTime = scoreElement.Attribute("LastTime");
            if (LastTime != null)
            {
                score.SubmissionTime = DateTime.SpecifyKind(Convert.ToDateTime(LastTime.Value), DateTimeKind.Utc);
            }
            score.PlayerID = scoreElement.Attribute("PlayerID").Value;
            score.Account = scoreElement.Attribute("Account").Value;
            score.Title = scoreElement.Attribute("Title").Value;
            score.ImageUrl = scoreElement.Attribute("PhotoUrl").Value;
            var scoreRank = target.Element("Rank");
            score.Rank = Convert.ToInt32(scoreRank.Attribute("Rank").Value);
            score.Beaten = Convert.ToInt32(scoreRank.Attribute("Beaten").Value);
            score.BeatenRate = Convert.ToDouble(scoreRank.Attribute("BeatenRate").Value, CultureInfo.InvariantCulture);
	        return score;
	    }
        /// <summary>
        /// Adds a score to the resend queue, ignoring duplicates.
        /// </summary>
        public void AddCache(Score score)
        {
            // When the manager is set to discard local scores, nothing is added to the queue, so
            // failed submits are simply lost; RemoveCache still removes a score loaded into it.
            if (!NorroNexGameManager.IsDiscardLocalScore)
            {
                lock (m_LocalLeaderboard)
                {
                    if (!m_LocalLeaderboard.Contains(score))
                    {
                        m_LocalLeaderboard.Add(score);
                    }
                }
            }
        }

        /// <summary>
        /// Removing a score that is not queued is a no-op, because List.Remove just returns false.
        /// </summary>
        public void RemoveCache(Score score)
        {
            lock (m_LocalLeaderboard)
            {
                m_LocalLeaderboard.Remove(score);
            }
        }

        /// <summary>
        /// Copies the queued scores, those that wait to be resent and that SaveCache writes, into
        /// the leaderboard's Scores, then reports success.
        /// </summary>
        public void GetLocalScores(Leaderboard leaderboard, AsyncEventHandler EventHandler)
        {
            lock (m_LocalLeaderboard)
            {
                leaderboard.Scores.Clear();
                leaderboard.Scores.AddRange(m_LocalLeaderboard);
            }
            if (EventHandler != null)
            {
                EventHandler(leaderboard, new AsyncEventArgs(AsyncProcessResult.SuccessResult));
            }
        }

        /// <summary>
        /// Sends only the head of the queue, and only when the current session exists and is valid.
        /// The next score goes out from ProcessResult once this submit completes without a network
        /// error. Any exception, such as one from SubmitScore's argument check, is swallowed.
        /// </summary>
        public void SubmitLocalScore()
        {
            try
            {
                if (NorroNexGameManager.CurrentSession != null
                    && NorroNexGameManager.CurrentSession.IsValid
                    && m_LocalLeaderboard != null
                    && m_LocalLeaderboard.Count > 0)
                {
                    // The score stays queued while in flight; if it fails again with a network
                    // error, AddCache's Contains check keeps it from being added twice.
                    Score cache = m_LocalLeaderboard[0];
                    Leaderboard leaderboard = new Leaderboard(NorroNexGameManager.CurrentSession, cache.LeaderboardId);
                    this.SubmitScore(leaderboard, NorroNexGameManager.CurrentSession, cache, null);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The base processing runs first so that result holds the final error code before the
        /// queue logic below reads it.
        /// </summary>
        public override void ProcessResult(NorroNexTransport transport, ref AsyncProcessResult result, string Target)
        {
            base.ProcessResult(transport, ref result, Target);
            if (transport.Command == "Leaderboard.SubmitScore")
            {
                // On a network error the submitted score, carried in Tag, joins the queue. Any
                // other outcome, whether success or a server error, removes it and starts the next
                // queued submit.
                if (ErrorHandler.IsNetworkError(result.ErrorCode))
                {
                    Score cache = transport.Tag as Score;
                    if (cache != null)
                    {
                        this.AddCache(cache);
                    }
                }
                else
                {
                    // For example, with two queued scores A and B and A sent: a non-network result
                    // removes A and sends B. A network error on B keeps B queued, and the chain
                    // stops until SubmitLocalScore is called again.
                    Score cache = transport.Tag as Score;
                    if (cache != null)
                    {

                        this.RemoveCache(cache);
                        this.SubmitLocalScore();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the queue to isolated storage as Cache/Leaderboards/Leaderboard elements. An
        /// empty queue deletes the file instead. Any exception is swallowed, so a failed save
        /// leaves no sign.
        /// </summary>
        public void SaveCache()
        {
            try
            {
                IsolatedStorageFile sf = IsolatedStorageFile.GetUserStoreForApplication();
                if (m_LocalLeaderboard.Count <= 0)
                {
                    sf.DeleteFile(m_filePath);
                    return;
                }

                IsolatedStorageFileStream sfs = null;
                // FileMode.Create replaces any earlier file, so the file holds only the current
                // queue.
                sfs = sf.OpenFile(m_filePath, FileMode.Create);
                if (sfs != null)
                {
                    XmlWriterSettings setting = new XmlWriterSettings();
                    setting.Indent = true;
                    setting.OmitXmlDeclaration = true;
                    setting.NewLineOnAttributes = true;
                    XmlWriter xw = XmlWriter.Create(sfs, setting);
                    xw.WriteStartElement("Cache");
                    xw.WriteStartElement("Leaderboards");
                    foreach (var item in m_LocalLeaderboard)
                    {
                        xw.WriteStartElement("Leaderboard");
                        xw.WriteAttributeString("GameId", item.GameId);
                        xw.WriteAttributeString("GameName", item.GameName);
                        xw.WriteAttributeString("IsAnonymous", item.IsAnonymous.ToString());
                        xw.WriteAttributeString("AnonymousID", item.AnonymousID);
                        // PlayerID and Title are written only for named players; Account is never
                        // written, so a reloaded score has none.
                        if (!item.IsAnonymous)
                        {
                            xw.WriteAttributeString("PlayerID", item.PlayerID);
                            xw.WriteAttributeString("Title", item.Title);
                        }

                        xw.WriteAttributeString("LeaderboardId", item.LeaderboardId);
                        // Type is stored as its integer value so LoadCache can read it back with
                        // Convert.ToInt32.
                        xw.WriteAttributeString("Type", ((int)item.Type).ToString());
                        // Value and UserRating are written in the current culture and read back
                        // with Convert in the current culture, so a float round-trips only when
                        // the culture is unchanged.
                        xw.WriteAttributeString("Value", item.Value.ToString());
                        xw.WriteAttributeString("UserRating", item.UserRating.ToString());
                        xw.WriteAttributeString("Comments", item.Comments);

                        xw.WriteEndElement();
                    }
                    xw.WriteEndElement();
                    xw.WriteEndElement();
                    xw.Flush();
                    xw.Close();
                    sfs.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the queue from the saved file. The queue is cleared first, so earlier in-memory
        /// entries are dropped even when the file is missing or unreadable. Every element named
        /// Leaderboard is read, wherever it sits in the file.
        /// </summary>
        public void LoadCache(GameSession session)
        {
            try
            {
                m_LocalLeaderboard.Clear();
                IsolatedStorageFile sf = IsolatedStorageFile.GetUserStoreForApplication();
                if (sf.FileExists(m_filePath))
                {
                    IsolatedStorageFileStream sfs = null;
                    try
                    {
                        // If the file cannot be opened, sfs stays null and the queue stays empty.
                        sfs = sf.OpenFile(m_filePath, FileMode.Open);
                    }
                    catch (IsolatedStorageException)
                    {
                    }
                    if (sfs != null)
                    {
                        XmlReaderSettings setting = new XmlReaderSettings();
                        setting.IgnoreComments = true;
                        setting.IgnoreProcessingInstructions = true;
                        setting.IgnoreWhitespace = true;
                        XmlReader xr = XmlReader.Create(sfs, setting);
                        while (xr.Read())
                        {
                            switch (xr.NodeType)
                            {
                                case XmlNodeType.Element:
                                    switch (xr.Name)
                                    {
                                        case "Leaderboard":
                                            string LeaderboardId = xr.GetAttribute("LeaderboardId");
                                            string type = xr.GetAttribute("Type");
                                            string value = xr.GetAttribute("Value");

                                            // Entries missing LeaderboardId, Type or Value are
                                            // skipped.
                                            if (LeaderboardId != null && type != null && value != null)
                                            {
                                                Score score = new Score();
                                                score.LeaderboardId = LeaderboardId;
                                                try
                                                {
                                                    score.Type = (LeaderboardType)Convert.ToInt32(type);
                                                }
                                                catch (Exception)
                                                {
                                                    // This continue applies to the enclosing while loop,
                                                    // so a non-numeric Type skips just this entry and
                                                    // reading goes on. A bad Value, by contrast, throws
                                                    // to the outer catch and stops loading, keeping the
                                                    // entries already added.
                                                    continue;
                                                }
                                                
                                                switch (score.Type)
                                                {
                                                    case LeaderboardType.Int:
                                                        score.Value = Convert.ToInt32(value);
                                                        break;
                                                    case LeaderboardType.Float:
                                                        score.Value = Convert.ToSingle(value);
                                                        break;
                                                    case LeaderboardType.DateTime:
                                                        score.Value = TimeSpan.Parse(value);
                                                        break;
                                                }
                                                score.GameId = xr.GetAttribute("GameId");
                                                score.GameName = xr.GetAttribute("GameName");
                                                // Convert.ToBoolean returns false for a missing
                                                // attribute, so an entry without IsAnonymous loads
                                                // as a named player.
                                                score.IsAnonymous = Convert.ToBoolean(xr.GetAttribute("IsAnonymous"));
                                                score.AnonymousID = xr.GetAttribute("AnonymousID");
                                                if (!score.IsAnonymous)
                                                {
                                                    score.PlayerID = xr.GetAttribute("PlayerID");
                                                    score.Title = xr.GetAttribute("Title");
                                                }
                                                // Convert.ToSingle returns 0 when UserRating is
                                                // missing.
                                                score.UserRating = Convert.ToSingle(xr.GetAttribute("UserRating"));
                                                score.Comments = xr.GetAttribute("Comments");

                                                lock (m_LocalLeaderboard)
                                                {
                                                    m_LocalLeaderboard.Add(score);
                                                }
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        xr.Close();
                        sfs.Close();
                    }
                }
            }

            catch (Exception)
            {
            }
        }
		#endregion
	}
}
