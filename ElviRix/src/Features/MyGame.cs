using System;
using System.Collections.Generic;
using Microsoft.Phone.Tasks;
using ElviRix.Service;

namespace ElviRix.Features
{
	/// <summary>
	/// The game this current user playing, this is user profile.
	/// </summary>
	public class XGame : AsyncObject
	{
		#region Events
		/// <summary>
		/// Triggered when getting game profile is completed (Successful or Failure).
		/// </summary>
		public event AsyncEventHandler GameGetProfileCompleted;
		#endregion

		#region Properties

		/// <summary>
		/// Game ID.
		/// </summary>
		public virtual String GameID { get; internal set; }

		/// <summary>
		/// Game profile.
		/// </summary>
		public virtual GameProfile Profile { get; set; }

		private List<Player> _CurrentPlaying = new List<Player>();

		/// <summary>
		/// Gets who are playing this game.
		/// </summary>
		public List<Player> CurrentPlaying
		{
			get { return _CurrentPlaying; }
		}
		#endregion

		#region Public member functions
		/// <summary>
		/// Get Game profile.
		/// </summary>
		public void GetProfile()
		{
			// The GAME_HAS_NO_ID and GET_PROFILE_FAILED results are raised only when there are
			// subscribers; with none, the call simply does nothing.
			if (this.GameID == null)
			{
				if (GameGetProfileCompleted != null)
				{
					GameGetProfileCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCode.GAME_HAS_NO_ID)));
					return;
				}
			}
			else
			{
				// Uses the global current session, not a session stored on this object.
				if (NorroNexGameManager.CurrentSession == null || !NorroNexGameManager.CurrentSession.IsValid)
				{
					if (GameGetProfileCompleted != null)
					{
						GameGetProfileCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCode.GET_PROFILE_FAILED)));
						return;
					}
				}
				else
				{
					// GameGetProfileHandler is passed rather than the event so subscribers added
					// later are still notified.
					NorroNexServiceManager.GameService.GetProfile(NorroNexGameManager.CurrentSession, this, GameGetProfileHandler);
				}
			}
		}

		/// <summary>
		///  Triggered the GameGetProfileCompleted event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void GameGetProfileHandler(object sender, AsyncEventArgs e)
		{
			if (GameGetProfileCompleted != null)
			{
				GameGetProfileCompleted(sender, e);
			}
		}
		#endregion
	}

	/// <summary>
	/// The game this current user playing, this is user profile.
	/// </summary>
	public class MyGame : XGame
	{
		#region .ctor
		/// <summary>
		/// Initializes a new instance of the MyGame class.
		/// </summary>
		public MyGame()
		{
		}

		/// <summary>
		/// Initializes a new instance of the MyGame class.
		/// </summary>
		/// <param name="GameId">Game ID.</param>
		public MyGame(String GameId)
		{
			this.GameID = GameId;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets game's name.
		/// </summary>
		public String Name { get; set; }

		/// <summary>
		/// Gets or sets game's description.
		/// </summary>
		public String Description { get; set; }

		/// <summary>
		/// Gets or sets Developer.
		/// </summary>
		public String Developer { get; set; }

		/// <summary>
		/// Gets or sets user rating for this game.
		/// </summary>
		public Single UserRating { get; set; }

		/// <summary>
		/// Get or sets MarketPlace ID.
		/// </summary>
		public String MarketplaceId { get; set; }

		/// <summary>
		/// Gets or sets price.
		/// </summary>
		public String Price { get; set; }

		/// <summary>
		/// Gets or sets game image.
		/// </summary>
		public XImage Image { get; set; }

		/// <summary>
		/// Gets or sets recent visit time.
		/// </summary>
		public DateTime LastAccessTime { get; set; }

		/// <summary>
		/// Gets or sets game profile.
		/// </summary>
		public override GameProfile Profile
		{
			get
			{
				return base.Profile;
			}
			set
			{
				base.Profile = value;
				// GameID is taken from the profile only when not already set, so an explicit ID
				// from the constructor takes precedence.
				if (String.IsNullOrEmpty(GameID))
				{
					GameID = base.Profile.ID;
				}

				// Assigning null throws here, since the profile fields are read without a null
				// check.
				Name = base.Profile.Name;
				Description = base.Profile.Description;
				Developer = base.Profile.Developer;
				UserRating = base.Profile.UserRating;
				MarketplaceId = base.Profile.MarketplaceId;
				// The numeric price is formatted using the current culture, with no currency
				// symbol; a price of 0.99 becomes "0.99" only where the decimal separator is a
				// point.
				Price = base.Profile.Price.ToString();
				Image = base.Profile.Image;
			}
		}
		#endregion

		#region Events
		/// <summary>
		/// Triggered when promotion is completed (Successful or Failure).
		/// </summary>
		public event AsyncEventHandler PromoteCompleted;
		#endregion

		#region Public member functions
		/// <summary>
		/// Promote this game.
		/// </summary>
		public void Promote()
		{
			GameSession session = NorroNexGameManager.CurrentSession;

			if (session == null || !session.IsValid)
			{
				// Failure
				OnPromoteCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCode.NOT_SIGNED_IN)));
				return;
			}

			// Both IDs are required: GameID identifies the game to the service and MarketplaceId
			// is needed to open the store page.
			if (String.IsNullOrEmpty(GameID) || String.IsNullOrEmpty(MarketplaceId))
			{
				OnPromoteCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCode.NOT_CURRENT_GAME)));
				return;
			}

			try
			{
				// The marketplace page is shown before the promotion is reported, so a Show
				// failure skips the service call and lands in the catch.
				MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();

				marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
				marketplaceDetailTask.ContentIdentifier = this.MarketplaceId;
				marketplaceDetailTask.Show();
				NorroNexServiceManager.PromotionService.Promote(this, OnPromoteCompleted);
			}
			catch (Exception error)
			{
				AsyncProcessResult result = new AsyncProcessResult();
				result.ErrorCode = (int)ErrorCode.REQUEST_FAILED;

				// The exception's own InnerException is stored, not the exception itself; for an
				// exception without an inner one, only the message survives.
				if (error != null)
				{
					result.ErrorMessage = error.Message;
					result.InnerException = error.InnerException;
				}
				OnPromoteCompleted(this, new AsyncEventArgs(result));
			}
		}

		/// <summary>
		/// Triggered the PromoteCompleted event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnPromoteCompleted(object sender, AsyncEventArgs e)
		{
			if (PromoteCompleted != null)
			{
				PromoteCompleted(sender, e);
			}
		}
		#endregion
	}

	/// <summary>
	/// Game's achievement.
	/// </summary>
	public class GameAchievement : AsyncObject, IPaging
	{
		#region .ctor
		/// <summary>
		/// Initializes a new instance of the GameAchievement class.
		/// </summary>
		/// <param name="session">Game session.</param>
		public GameAchievement(GameSession session)
		{
			if (session == null)
			{
				throw new NullReferenceException();
			}

			this.Session = session;
			Offset = 0;
			// Paging defaults match the other paged features: offset 0, size 30.
			Size = 30;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets game session.
		/// </summary>
		public GameSession Session { get; internal set; }

		/// <summary>
		/// Gets or sets game ID.
		/// </summary>
		public String GameID { get; set; }

		/// <summary>
		/// Gets or sets game name.
		/// </summary>
		public String GameName { get; set; }

		/// <summary>
		/// Gets or sets the achievements that have awarded.
		/// </summary>
		public int AwardCount { get; set; }

		/// <summary>
		/// Gets or sets total count.
		/// </summary>
		public int TotalCount { get; set; }

		/// <summary>
		/// Gets or sets the owner of this profile.
		/// </summary>
		public Player Owner { get; set; }

		/// <summary>
		/// Gets or sets image.
		/// </summary>
		public XImage Image { get; set; }

		private List<Achievement> m_Achievements = new List<Achievement>();

		/// <summary>
		/// Gets achievements.
		/// </summary>
		public List<Achievement> Achievements
		{
			get { return m_Achievements; }
		}
		#endregion

		#region Events

		/// <summary>
		/// Triggered when loading game all achievements is completed (Successful or Failure).
		/// </summary>
		public event AsyncEventHandler GetAchievementsCompleted;
		#endregion

		#region Public member functions
		/// <summary>
		/// Get game achievements.
		/// </summary>
		public void GetAchievements()
		{
			// Session is guaranteed non-null by the constructor; GameID and Owner are passed as
			// they stand, including null.
			if (Session.IsValid)
			{
				NorroNexServiceManager.GameService.GetAchievements(this, GameID, Owner, GetAchievementsCompleted);
			}
			else
			{
				if (GetAchievementsCompleted != null)
				{
					// Signed-out failure is reported only when a handler is attached.
					GetAchievementsCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCode.NOT_SIGNED_IN)));
				}
			}
		}

		/// <summary>
		/// Get game achievements.
		/// </summary>
		/// <param name="offset">Offset in server side.</param>
		/// <param name="page_Size">Size of page.</param>
		public void GetAchievements(int offset, int page_Size)
		{
			if (offset < 0)
			{
				throw new System.ArgumentException("offset must be greater than 0");
			}

			if (page_Size < 0)
			{
				throw new System.ArgumentException("page_Size must be greater than 0");
			}

			// Offset and Size are stored even if the session later turns out invalid, unlike
			// GameSearch.
			Offset = offset;
			Size = page_Size;
			GetAchievements();
		}
		#endregion

		#region IPaging implementation
		/// <summary>
		/// Gets offset.
		/// </summary>
		public int Offset { get; private set; }

		/// <summary>
		/// Gets page size.
		/// </summary>
		public int Size { get; private set; }

		private Boolean _CanNext = true;

		/// <summary>
		/// Gets a value indicating whether user can go next page.
		/// </summary>
		public bool CanNext
		{
			get { return _CanNext; }
			internal set { _CanNext = value; }
		}
		#endregion
	}

	/// <summary>
	/// Game Profile.
	/// </summary>
	public class GameProfile : AsyncObject
	{
		#region Properties
		/// <summary>
		/// Gets or sets game id.
		/// </summary>
		public string ID { get; internal set; }

		/// <summary>
		/// Gets or sets Name.
		/// </summary>
		public string Name { get; internal set; }

		/// <summary>
		/// Gets or sets description of game.
		/// </summary>
		public string Description { get; internal set; }

		/// <summary>
		/// Gets or sets summary info of one game.
		/// </summary>
		public String Summary { get; internal set; }

		/// <summary>
		/// Gets or sets game developer.
		/// </summary>
		public String Developer { get; internal set; }

		/// <summary>
		/// Gets or sets developer id.
		/// </summary>
		public String DeveloperId { get; internal set; }

		/// <summary>
		/// Gets or sets Email.
		/// </summary>
		public String Email { get; internal set; }

		/// <summary>
		/// Gets or sets Price.
		/// </summary>
		public Single Price { get; internal set; }

		/// <summary>
		/// Gets or sets currency.
		/// </summary>
		public String Currency { get; internal set; }

		/// <summary>
		/// Gets or sets category.
		/// </summary>
		public String Category { get; internal set; }

		/// <summary>
		/// Gets the version of ElviRix the client Inside.
		/// </summary>
		public String ElviRixVersion { get; internal set; }

		/// <summary>
		/// Gets or sets version of game in marketplace.
		/// </summary>
		public String MarketPlaceVersion { get; internal set; }

		/// <summary>
		/// Gets or sets the date when release the game.
		/// </summary>
		public String Released { get; internal set; }

		/// <summary>
		/// Gets or sets the device support; seprated by comma.
		/// </summary>
		public String SupportDevices { get; internal set; }

		/// <summary>
		/// Gets or sets the game rating.
		/// </summary>
		public GameRating GameRating { get; internal set; }

		/// <summary>
		/// Gets or sets ElviRixFeature.
		/// </summary>
		public String ElviRixFeature { get; internal set; }

		/// <summary>
		/// Gets or sets website URL.
		/// </summary>
		public String URL { get; internal set; }

		/// <summary>
		/// Gets or sets the image.
		/// </summary>
		public XImage Image { get; internal set; }

		private String _ImageUrl;

		/// <summary>
		/// Gets or sets image url.
		/// </summary>
		public String ImageUrl
		{
			get { return _ImageUrl; }
			set
			{
				// Image is rebuilt only when the URL changes; null or empty sets it to null.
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
		/// Gets or sets promotion icon.
		/// </summary>
		public String PromotionIcon { get; internal set; }

		/// <summary>
		/// Gets or sets user rating.
		/// </summary>
		public Single UserRating { get; internal set; }

		/// <summary>
		/// Gets or sets tag value.
		/// </summary>
		public String Tag { get; internal set; }

		/// <summary>
		/// Gets or sets the download count.
		/// </summary>
		public int DownloadNumber { get; internal set; }

		/// <summary>
		/// Gets or sets number of people that are using this game now.
		/// </summary>
		public int OnlineDeviceNumber { get; internal set; }

		/// <summary>
		/// Gets or sets marketplace ID.
		/// </summary>
		public String MarketplaceId { get; internal set; }

		/// <summary>
		/// Gets or sets highest score.
		/// </summary>
		public Score HighestScore { get; internal set; }

		/// <summary>
		/// Gets or sets the count of achievements.
		/// </summary>
		public int AchievementsCount { get; internal set; }

		/// <summary>
		/// Gets or sets the count thta current user obtained.
		/// </summary>
		public int ObtainedAchievementsCount { get; internal set; }
		#endregion
	}
}
