using System;
using System.Collections.Generic;
using ElviRix.Service;

namespace ElviRix.Features
{
	/// <summary>
	/// Message.
	/// </summary>
	public class Message : AsyncObject
	{
		#region .ctor

		/// <summary>
		/// Initializes a new instance of the Message class.
		/// </summary>
		/// <param name="thread">Message thread.</param>
		public Message(MessageThread thread)
		{
			// No null check on the thread, unlike MessageThread's own constructor.
			this.Thread = thread;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets message thread.
		/// </summary>
		public MessageThread Thread { get; set; }

		/// <summary>
		/// Gets to sets message.
		/// </summary>
		public String Text { get; set; }

		/// <summary>
		/// Gets or sets message datetime.
		/// </summary>
		public DateTime DateTime { get; set; }

		/// <summary>
		/// Gets or sets message type.
		/// </summary>
		public MessageType Type { get; set; }

		/// <summary>
		/// Gets or sets whether this is a read message.
		/// </summary>
		public bool IsRead { get; set; }
		#endregion
	}

	/// <summary>
	/// Message thread.
	/// </summary>
	public class MessageThread : AsyncObject, IPaging
	{
		#region .ctor

		/// <summary>
		/// Initializes a new instance of the MessageThread class.
		/// </summary>
		/// <param name="owner">Playre Owner.</param>
		/// <param name="toPlayer">Target Player</param>
		public MessageThread(MyPlayer owner, Player toPlayer)
		{
			// Both parties are mandatory; a thread always has an owner and a target player.
			if (owner == null)
			{
				throw new ArgumentNullException("owner");
			}

			if (toPlayer == null)
			{
				throw new ArgumentNullException("toPlayer");
			}

			Owner = owner;
			ToPlayer = toPlayer;
			Offset = 0;
			Size = 30;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets thread owner.
		/// </summary>
		public MyPlayer Owner { get; private set; }

		/// <summary>
		/// Gets jump-to player.
		/// </summary>
		public Player ToPlayer { get; private set; }

		/// <summary>
		/// Gets or sets lastmessage.
		/// </summary>
		public String LastMessage { get; set; }

		/// <summary>
		/// Gets or sets total count of messge.
		/// </summary>
		public Int32 MessageCount { get; set; }

		/// <summary>
		/// Gets or sets last time that sent or received message.
		/// </summary>
		public DateTime LastTime { get; set; }

		/// <summary>
		/// Gets or sets unread count.
		/// </summary>
		public Int32 UnreadCount { get; set; }

		/// <summary>
		/// Messages are kept in this single list shared with the service.
		/// </summary>
		private List<Message> m_Messages = new List<Message>();

		/// <summary>
		/// Gets current message.
		/// </summary>
		public List<Message> Messages
		{
			get { return m_Messages; }
		}
		#endregion

		#region Events
		/// <summary>
		/// Triggered when loading massage thread is completed (Successful or Failure).
		/// </summary>
		public event AsyncEventHandler GetMessagesCompleted;
		#endregion

		#region IPaging implementation

		/// <summary>
		/// Gets offset.
		/// </summary>
		public int Offset { get; private set; }

		/// <summary>
		/// Gets page size;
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

		#region Public member functions
		/// <summary>
		/// Get Message list.
		/// </summary>
		public void GetMessages()
		{
			// Always requests the first page of 30, whatever Offset and Size currently hold.
			GetMessages(0, 30);
		}

		/// <summary>
		/// Get Message list.
		/// </summary>
		/// <param name="offset">Offset.</param>
		/// <param name="page_Size">Page size.</param>
		public void GetMessages(int offset, int page_Size)
		{
			if (offset < 0)
			{
				throw new System.ArgumentException("offset must be greater than 0");
			}

			// Zero is accepted; only negative sizes throw.
			if (page_Size < 0)
			{
				throw new System.ArgumentException("page_Size must be greater than 0");
			}

			// Paging is stored before the request because the service reads Offset and Size from
			// this thread.
			Offset = offset;
			Size = page_Size;
			// No session check, and the event's current delegate is passed, so handlers added
			// after this call miss the result.
			NorroNexServiceManager.FriendsService.GetMessages(this, GetMessagesCompleted);
		}
		#endregion
	}
}
