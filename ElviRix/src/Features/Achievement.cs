using System;
using System.Collections.Generic;
using System.Windows;
using ElviRix.Service;

namespace ElviRix.Features
{
	/// <summary>
	/// Achievement class.
	/// </summary>
	public class Achievement : AsyncObject
	{
		#region .ctor

		/// <summary>
		/// Initializes a new instance of the Achievement class.
		/// </summary>
		/// <param name="ID">Achievement id.</param>
		/// <param name="Name">Achievement name.</param>
		/// <param name="Description">Achievement description.</param>
		/// <param name="Point">Achievement point.</param>
		internal Achievement(string ID, string Name, string Description, int Point)
		{
			// The internal constructor leaves Session null, so Award() throws and Award(score,
			// leaderboard, comments) reports NOT_SIGNED_IN until a session is assigned.
			this.ID = ID;
			this.Name = Name;
			this.Description = Description;
			this.Point = Point;
			HowTo = "";
		}

        /// <summary>
        /// Initializes a new instance of the Achievement class.
        /// </summary>
        /// <param name="session">Game session.</param>
        /// <param name="AchievementKey">Achievement key.</param>
        public Achievement(GameSession session, string AchievementKey)
        {
            // Null and blank keys are rejected here so ID, which copies the key, is never empty
            // for a session-bound achievement.
            if (session == null)
            {
                throw new NullReferenceException("Game Session can not be null when create a Achievement object");
            }
            if (AchievementKey == null || AchievementKey.Trim() == "")
            {
                throw new NullReferenceException("Achievement Key can not be null when create a Achievement object");
            }

            this.Session = session;
            this.AchievementKey = AchievementKey;
            this.ID = AchievementKey;
            // Player is captured at construction; a later change of the session's current player
            // does not update it.
            this.Player = session.CurrentPlayer;
        }
		#endregion

		#region Events
		/// <summary>
		/// Backing delegate for AwardCompleted; the custom accessors below update it without a
		/// lock.
		/// </summary>
		private event AsyncEventHandler m_AwardCompleted;

		/// <summary>
		/// Triggered when submission of achievement is completed (Successful or Failure).
		/// </summary>
		public event AsyncEventHandler AwardCompleted
		{
			add
			{
				// Ensure thread safety
				AsyncEventHandler handler;
				AsyncEventHandler newHandler;
				// Compare-and-swap loop: the combined delegate is stored only if no other thread
				// changed the field since it was read, otherwise the read and combine are retried.
				do
				{
					handler = m_AwardCompleted;
					newHandler = (AsyncEventHandler)Delegate.Combine(handler, value);
				} while (
					System.Threading.Interlocked.CompareExchange<AsyncEventHandler>
				 (ref m_AwardCompleted,
				  newHandler,
				  handler) != handler);
			}
			remove
			{
				AsyncEventHandler handler;
				AsyncEventHandler newHandler;
				// Same retry loop as add; removing a handler that was never added leaves the
				// delegate unchanged and still exits the loop.
				do
				{
					handler = m_AwardCompleted;
					newHandler = (AsyncEventHandler)Delegate.Remove(handler, value);

				} while (
					System.Threading.Interlocked.CompareExchange<AsyncEventHandler>
				 (ref m_AwardCompleted,
				  newHandler,
				  handler) != handler);
			}
		}

		private event AsyncEventHandler m_GetProfileCompleted;

		/// <summary>
		/// Triggered when loading of achievement is completed (Successful or Failure).
		/// </summary>
		public event AsyncEventHandler GetProfileCompleted
		{
			add
			{
				// Ensure thread safety
				AsyncEventHandler handler;
				AsyncEventHandler newHandler;
				// Same compare-and-swap pattern as AwardCompleted, applied to the profile event.
				do
				{
					handler = m_GetProfileCompleted;
					newHandler = (AsyncEventHandler)Delegate.Combine(handler, value);
				} while (
					System.Threading.Interlocked.CompareExchange<AsyncEventHandler>
				 (ref m_GetProfileCompleted,
				  newHandler,
				  handler) != handler);
			}
			remove
			{
				AsyncEventHandler handler;
				AsyncEventHandler newHandler;
				do
				{
					handler = m_GetProfileCompleted;
					newHandler = (AsyncEventHandler)Delegate.Remove(handler, value);

				} while (
					System.Threading.Interlocked.CompareExchange<AsyncEventHandler>
				 (ref m_GetProfileCompleted,
				  newHandler,
				  handler) != handler);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets Achievement ID
		/// </summary>
		public String ID { get; set; }

		/// <summary>
		/// Gets or sets Achievement name.
		/// </summary>
		public String Name { get; set; }

		/// <summary>
		/// Get or sets Achievement's Game ID
		/// </summary>
		public String GameId { get; set; }

		/// <summary>
		/// Get or sets Achievement's game name
		/// </summary>
		public String GameName { get; set; }

		/// <summary>
		/// Gets or sets Achievement description.
		/// </summary>
		public String Description { get; set; }

		/// <summary>
		/// Gets or sets "how to earn this achievement" sentence.
		/// </summary>
		public String HowTo { get; set; }

		/// <summary>
		/// Gets or sets Achievement point.
		/// </summary>
		public int Point { get; set; }

		/// <summary>
		/// Gets or sets Achievement's image.
		/// </summary>
		public XImage Image { get; set; }

		private String _ImageUrl;

		/// <summary>
		/// Gets or sets Achievement's image url.
		/// </summary>
		public String ImageUrl
		{
			get { return _ImageUrl; }
			set
			{
				// The image is rebuilt only when the URL actually changes; null or empty clears
				// Image.
				if (_ImageUrl != value)
				{
					_ImageUrl = value;
					if (!String.IsNullOrEmpty(_ImageUrl))
					{
						Image = new XImage(_ImageUrl);
					}
					else
					{
						Image = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the achievement is secret.
		/// </summary>
		public bool IsSecret { get; set; }

		/// <summary>
		/// Is this achievement earned?
		/// </summary>
		public bool IsEarned { get; set; }

		/// <summary>
		/// Gets Game session.
		/// </summary>
		public GameSession Session { get; internal set; }

		/// <summary>
		/// Gets or sets Achievement owner.
		/// </summary>
		public Player Player { get; set; }

		/// <summary>
		/// Gets a value indicating whether the achievement is submit successfully.
		/// </summary>
		public bool IsSubmit { get; internal set; }

		/// <summary>
		/// Achievement's key (not identify yet)
		/// </summary>
		internal String AchievementKey { get; set; }

		/// <summary>
		/// Whether it's must be submit online to earn.
		/// </summary>
		public bool IsOnline { get; set; }

		/// <summary>
		/// When earned this achievement.
		/// </summary>
		public DateTime Time { get; internal set; }

		/// <summary>
		/// Give the Achievement a score.
		/// </summary>
		public String Score { get; set; }

		/// <summary>
		/// When committing a score, identify a leader board profile ID.
		/// </summary>
		public String LeaderboardId { get; set; }

		/// <summary>
		/// Comments about this achievement.
		/// </summary>
		public String Comments { get; set; }

		private List<Player> _Friends = new List<Player>();

		/// <summary>
		/// Gets friends obtained this achievement.
		/// </summary>
		public List<Player> Friends
		{
			get { return _Friends; }
		}

		/// <summary>
		/// Gets or Sets the Count of players obtained this achievement.
		/// </summary>
		public int ObtainedPlayerNumber { get; set; }
		#endregion

		#region Public member functions
		/// <summary>
		/// Submission of achievement.
		/// </summary>
		public void Award()
		{
			// Only this overload throws on a missing session; the three-argument overload reports
			// the same case through the event instead.
			if (this.Session == null)
			{
				throw new InvalidOperationException("Session must not be null");
			}

			Award(null, null, null);
		}

		/// <summary>
		/// Submission of achivement with results.
		/// </summary>
		/// <param name="score">New Score.</param>
		/// <param name="leaderboard">LeaderBoard</param>
		/// <param name="comments">Comments.</param>
		public void Award(string score, LeaderboardProfile leaderboard, string comments)
		{
			// A missing or invalid session completes with NOT_SIGNED_IN through AwardCompleted
			// rather than throwing.
			if (Session == null || !Session.IsValid)
			{
				// Failure
				OnAwardCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCode.NOT_SIGNED_IN)));
				return;
			}
			// A second Award throws only when IsSubmit is set and the state has left Start; an
			// achievement still in Start can be awarded again.
			if (this.ProcessStates != AsyncProcessStates.Start
				&& this.IsSubmit)
			{
				throw new InvalidOperationException("The Achievement has send to service.");
			}
			IsOnline = true;
			Time = DateTime.UtcNow;

			// Leaderboard and score are stored only as a pair; if either is null, earlier
			// LeaderboardId and Score values are kept.
			if (leaderboard != null && score != null)
			{
				this.LeaderboardId = leaderboard.ID;
				this.Score = score;
			}
			// Comments are always overwritten, so passing null clears earlier comments.
			this.Comments = comments;

			// OnAwardCompleted is passed as the callback so subscribers added after this call
			// still receive the result.
			NorroNexServiceManager.AchievementService.Award(this, Session, OnAwardCompleted);
			return;
		}

		/// <summary>
		/// Triggered the AwardCompleted event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAwardCompleted(object sender, AsyncEventArgs e)
		{
			// Reads the backing field directly; with no subscribers the result is dropped.
			if (m_AwardCompleted != null)
			{
				m_AwardCompleted(sender, e);
			}
		}

		/// <summary>
		/// Get Achievement profile, always hit the local cache.
		/// </summary>
		public void GetProfile()
		{
			// Clears IsSubmit before loading, which re-enables Award on this instance.
			IsSubmit = false;
			NorroNexServiceManager.AchievementService.GetProfile(this, OnGetProfileCompleted);
			return;
		}

		/// <summary>
		/// Get Achievement profile info, True is return if retrieval is success.
		/// </summary>
		/// <param name="session">Game session.</param>
		public void GetProfile(GameSession session)
		{
			// Null throws here, so the null half of the following check is never reached.
			if (session == null)
			{
				throw new NullReferenceException("Game session can not be null");
			}

			// An invalid session completes through GetProfileCompleted and leaves Session
			// unchanged.
			if (session == null || !session.IsValid)
			{
				// Failure
				OnGetProfileCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCode.NOT_SIGNED_IN)));
				return;
			}

			this.Session = session;
			GetProfile();
		}

		/// <summary>
		/// Gets achievement profile.
		/// </summary>
		/// <param name="player">The player that obtained this achievement.</param>
		public void GetProfile(Player player)
		{
			if (player == null)
			{
				throw new NullReferenceException("player can not be null");
			}

			// Player is replaced before loading, so the profile is fetched for the given player,
			// not the session's current one.
			this.Player = player;
			GetProfile();
		}

		/// <summary>
		/// Triggered the GetProfileCompleted event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnGetProfileCompleted(object sender, AsyncEventArgs e)
		{
			if (m_GetProfileCompleted != null)
			{
				m_GetProfileCompleted(sender, e);
			}
		}
		#endregion
	}
}
