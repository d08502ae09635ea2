using System;
using System.Collections.Generic;
using System.Linq;
using ElviRix.Service;

namespace ElviRix.Features
{
	/// <summary>
	/// Search NorroNex for game profiles.
	/// </summary>
	public class GameSearch : AsyncObject, IPaging
	{
		#region .ctor

		/// <summary>
		/// Initializes a new instance of the GameSearch class.
		/// </summary>
		/// <param name="session">Game session.</param>
		public GameSearch(GameSession session)
		{
			if (session == null)
			{
				throw new NullReferenceException();
			}

			this.Session = session;
			Offset = 0;
			// Default page is offset 0 with 30 items, matching the defaults of Search and
			// GetGameList.
			Size = 30;
		}
		#endregion

		#region properties
		/// <summary>
		/// Gets session.
		/// </summary>
		public GameSession Session { get; internal set; }

		private List<MyGame> m_GameList = new List<MyGame>();

		/// <summary>
		/// Gets game list, that return based on the condition.
		/// </summary>
		public List<MyGame> GameList
		{
			get { return m_GameList; }
		}

		/// <summary>
		/// Static list, shared by every GameSearch instance and every session.
		/// </summary>
		private static List<GameCategory> _GameCategories = new List<GameCategory>();

		/// <summary>
		/// Gets game categories.
		/// </summary>
		public static List<GameCategory> GameCategories
		{
			get { return _GameCategories; }
		}
		#endregion

		#region Events

		/// <summary>
		/// Triggered when searching for game is completed (Successful or Failure).
		/// </summary>
		public event AsyncEventHandler SearchCompleted;

		/// <summary>
		/// Trigger when submssion of game list is completed (Successful or Failure).
		/// </summary>
		public event AsyncEventHandler GetGameListCompleted;

		/// <summary>
		/// Triggered when get game categories is completed (Successful or failure).
		/// </summary>
		public event AsyncEventHandler GetGameCategoriesCompleted;

		/// <summary>
		/// Triggered when get game list on device is completed.
		/// </summary>
		public event AsyncEventHandler GetGamesOnDeviceCompleted;
		#endregion

		#region IPaging implementation

		/// <summary>
		/// Offset.
		/// </summary>
		public int Offset { get; private set; }

		/// <summary>
		/// Page Size.
		/// </summary>
		public int Size { get; private set; }

		private bool _CanNext = true;

		/// <summary>
		/// Gets a value indicating whether user can view next page.
		/// </summary>
		public bool CanNext
		{
			get { return _CanNext; }
			internal set { _CanNext = value; }
		}
		#endregion

		#region Public member functions
		/// <summary>
		/// Search for game.
		/// </summary>
		/// <param name="keyword">Key words of game.</param>
		public void Search(string keyword)
		{
			// Always starts from the first page of 30 and ignores the current Offset and Size.
			Search(keyword, 0, 30);
		}

		/// <summary>
		/// Search for game.
		/// </summary>
		/// <param name="keyword">Key words.</param>
		/// <param name="offset">Offset of search.</param>
		/// <param name="page_Size">Size of page.</param>
		public void Search(string keyword, int offset, int page_Size)
		{
			if (keyword == null)
			{
				throw new System.ArgumentNullException("keyword must not be null.");
			}

			// Only the exact empty string is rejected; whitespace-only keywords pass through.
			if (keyword == string.Empty)
			{
				throw new System.ArgumentException("keyword must not be and empty string.");
			}

			if (offset < 0)
			{
				throw new System.ArgumentException("offset must be greater than 0");
			}

			// Zero passes this check despite the message; only negative sizes throw.
			if (page_Size < 0)
			{
				throw new System.ArgumentException("page_Size must be greater than 0");
			}

			// Session is not null-checked here; the constructor guarantees it unless internal code
			// clears it.
			if (Session.IsValid)
			{
				// Offset and Size are updated only for a valid session; on failure the previous
				// paging values remain.
				Offset = offset;
				Size = page_Size;
				NorroNexServiceManager.GameService.Search(this, keyword, OnSearchCompleted);
			}
			else
			{
				OnSearchCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCode.NOT_SIGNED_IN)));
			}
		}

		/// <summary>
		/// Triggered the SearchCompleted event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnSearchCompleted(object sender, AsyncEventArgs e)
		{
			if (SearchCompleted != null)
			{
				SearchCompleted(sender, e);
			}
		}
		#endregion

		#region GetGameList
		/// <summary>
		/// Gets all published games.
		/// </summary>
		public void GetGameList()
		{
			// Empty strings mean no category, sort or tag filter; the chain adds GameType.All,
			// Published, offset 0 and size 30.
			GetGameList("", "", "");
		}

		/// <summary>
		/// Gets games that based on the condition.
		/// </summary>
		/// <param name="CategoryID">Category ID.</param>
		/// <param name="Sort">Sort.</param>
		/// <param name="Tag">Tag Key</param>
		public void GetGameList(String CategoryID, String Sort, String Tag)
		{
			GetGameList(GameType.All, CategoryID, Sort, Tag);
		}

		/// <summary>
		/// Gets Game list.
		/// </summary>
		/// <param name="type">Game type.</param>
		/// <param name="CategoryID">Category ID.</param>
		/// <param name="Sort">Sort.</param>
		/// <param name="Tag">TAG key.</param>
		public void GetGameList(GameType type, String CategoryID, String Sort, String Tag)
		{
			GetGameList(type, CategoryID, Sort, Tag, PublishStatus.Published);
		}

		/// <summary>
		/// Gets Game list.
		/// </summary>
		/// <param name="type">Game type.</param>
		/// <param name="CategoryID">Category ID.</param>
		/// <param name="Sort">Sort.</param>
		/// <param name="Tag">TAG key</param>
		/// <param name="publish">Publish status.</param>
		public void GetGameList(GameType type, String CategoryID, String Sort, String Tag, PublishStatus publish)
		{
			GetGameList(type, CategoryID, Sort, Tag, publish, 0, 30);
		}

		/// <summary>
		/// Gets game list.
		/// </summary>
		/// <param name="type">Game type</param>
		/// <param name="CategoryID">Category ID.</param>
		/// <param name="Sort">Sort.</param>
		/// <param name="Tag">Tag key</param>
		/// <param name="publish">Publish status.</param>
		/// <param name="offset">Offset in server side.</param>
		/// <param name="page_Size">Size of page.</param>
		public void GetGameList(GameType type, String CategoryID, String Sort, String Tag, PublishStatus publish, int offset, int page_Size)
		{
			if (Session == null)
			{
				throw new NullReferenceException();
			}

			if (offset < 0)
			{
				throw new System.ArgumentException("offset must be greater than 0");
			}

			if (page_Size < 0)
			{
				throw new System.ArgumentException("page_Size must be greater than 0");
			}

			if (Session.IsValid)
			{
				Offset = offset;
				Size = page_Size;
				NorroNexServiceManager.GameService.GetList(this, type, CategoryID, Sort, Tag, publish, OnGetGameListCompleted);
			}
			else
			{
				OnGetGameListCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCode.NOT_SIGNED_IN)));
			}
		}

		/// <summary>
		/// Triggered the GetGameListCompleted event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnGetGameListCompleted(object sender, AsyncEventArgs e)
		{
			if (this.GetGameListCompleted != null)
			{
				// Passes this as sender, unlike OnSearchCompleted, which forwards the service's
				// sender.
				this.GetGameListCompleted(this, e);
			}
		}
		#endregion

		#region GetGameCategories

		/// <summary>
		/// Gets game categories.
		/// </summary>
		public void GetGameCategories()
		{
			if (Session == null)
			{
				throw new NullReferenceException();
			}

			if (Session.IsValid)
			{
				NorroNexServiceManager.GameService.GetGameCategories(this, OnGetGameCategoriesCompleted);
			}
			else
			{
				OnGetGameCategoriesCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCode.NOT_SIGNED_IN)));
			}
		}

		/// <summary>
		/// Triggered the GetGameCategoriesCompleted event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnGetGameCategoriesCompleted(object sender, AsyncEventArgs e)
		{
			if (GetGameCategoriesCompleted != null)
			{
				GetGameCategoriesCompleted(this, e);
			}
		}
		#endregion

		#region GetGamesOnDevice
		/// <summary>
		/// Gets game list installed on this device.
		/// </summary>
		public void GetGamesOnDevice()
		{
			// No session check here, so this call works even when signed out.
			NorroNexServiceManager.GameService.GetGamesOnDevice(this, OnGetGamesOnDeviceCompleted);
		}

		/// <summary>
		/// Triggered the GetGamesOnDeviceCompleted event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnGetGamesOnDeviceCompleted(object sender, AsyncEventArgs e)
		{
			if (GetGamesOnDeviceCompleted != null)
			{
				GetGamesOnDeviceCompleted(this, e);
			}
		}
		#endregion
	}
}
