using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using ElviRix.Service;

namespace ElviRix.Features
{
	/// <summary>
	/// Current announcement item.
	/// </summary>
	public class AnnouncementItem
	{
		#region properties

		/// <summary>
		/// Gets or sets announcment ID.
		/// </summary>
		public string ID { get; set; }

		/// <summary>
		/// Gets or sets the publisher(name).
		/// </summary>
		public string Publisher { get; set; }

		/// <summary>
		/// Gets or sets the publisher name.
		/// </summary>
		public string PublisherName { get; set; }

		/// <summary>
		/// Gets or sets the title of the item.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets the content of the item.
		/// </summary>
		public string Text { get; set; }

		/// <summary>
		/// Gets or sets the announcement type.
		/// </summary>
		public string Type { get; set; }

		/// <summary>
		/// Gets or sets the announcement's level.
		/// </summary>
		public int Level { get; set; }
		#endregion
	}

	/// <summary>
	/// Announcement Servie.
	/// </summary>
	public class Announcement : AsyncObject
	{
		#region .ctor

		/// <summary>
		/// Initializes a new instance of the Announcement class.
		/// </summary>
		/// <param name="session">Game session.</param>
		public Announcement(GameSession session)
		{
			// The session must carry a non-blank ID; anything else throws NullReferenceException
			// instead of an argument exception.
			if (session == null || session.ID == null || session.ID.Trim() == "")
			{
				throw new NullReferenceException();
			}

			this.Session = session;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets game session.
		/// </summary>
		public GameSession Session { get; internal set; }

		/// <summary>
		/// List is created once and exposed directly; callers and the service share the same
		/// instance.
		/// </summary>
		private List<AnnouncementItem> m_List = new List<AnnouncementItem>();

		/// <summary>
		/// Gets announcement items for current game.
		/// </summary>
		public List<AnnouncementItem> List
		{
			get { return m_List; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Triggered when loading announcement list is completed (Successful or Failure).
		/// </summary>
		public event AsyncEventHandler GetListCompleted;
		#endregion

		#region Public member functions

		/// <summary>
		/// Get announcement list for the current session's game.
		/// </summary>
		public void GetList()
		{
			// The event's current delegate is passed by value, so handlers added after this call
			// are not notified of this request's completion, and with no handlers it is null.
			NorroNexServiceManager.AnnouncementService.GetList(this, GetListCompleted);
		}
		#endregion
	}
}
