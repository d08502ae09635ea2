/*
 * Pages through a player's home timeline. Each HomeTimeline call records the category, offset and
 * page size on this object and then hands the object itself to the friends service. The service
 * can therefore read the paging state back from this object, and it can use the internal CanNext
 * setter to mark whether another page exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElviRix.Features;
using Microsoft.Xna.Framework.Media;
using ElviRix.Service;

namespace ElviRix.Features
{
    public class Timeline : AsyncObject, IPaging
    {
        private List<NorroNexStatus> _Statuses = new List<NorroNexStatus>();
        private bool _CanNext = true;

        /// <summary>
        /// A session is accepted only if it is valid and already has a current player. The player
        /// overload takes the player directly and leaves CurrentSession null.
        /// </summary>
        public Timeline(GameSession session)
        {
            if (session == null || !session.IsValid || session.CurrentPlayer == null)
            {
                throw new InvalidOperationException();
            }
            CurrentSession = session;
            CurrentPlayer = session.CurrentPlayer;

            Offset = 0;
            Size = 30;
        }

        public Timeline(Player player)
        {
            if (player == null)
            {
                throw new ArgumentNullException("player must not be null");
            }
            CurrentPlayer = player;

            Offset = 0;
            Size = 30;
        }

        /// <summary>
        /// 获取或设置当前玩家
        /// </summary>
        public Player CurrentPlayer
        {
            get;
            protected set;
        }

        public GameSession CurrentSession
        {
            get;
            set;
        }

        public List<NorroNexStatus> Statuses
        {
            // Returns the list this object owns rather than a copy, so the service and callers all
            // see and change the same list.
            get { return _Statuses; }
        }

        public StatusCategory Category
        {
            get;
            private set;
        }

        public event AsyncEventHandler HomeTimelineCompleted;

        /// <summary>
        /// The current user and people he follows.
        /// </summary>
        public void HomeTimeline()
        {
            // Uses the same defaults as the constructors: all categories, offset 0 and 30 items
            // per page.
            HomeTimeline(StatusCategory.All, 0, 30);
        }

        public void HomeTimeline(int offset, int page_Size)
        {
            HomeTimeline(StatusCategory.All, offset, page_Size);
        }

        public void HomeTimeline(StatusCategory category, int offset, int page_Size)
        {
            // Only negative values are rejected, so an offset or size of 0 passes.
            if (offset < 0)
            {
                throw new ArgumentException("Offset must be greater than 0");
            }

            if (page_Size < 0)
            {
                throw new ArgumentException("Size must be greater than 0");
            }

            // These are stored before the service call because the service receives this object
            // and reads the paging values from it.
            Category = category;
            Offset = offset;
            Size = page_Size;

            // The event's current delegate is passed as a value. Handlers added after this call
            // are not invoked for this request, and null is passed when nobody has subscribed.
            NorroNexServiceManager.FriendsService.HomeTimeline(this, CurrentPlayer, category, HomeTimelineCompleted);
        }

        public int Offset
        {
            get;
            private set;
        }

        public int Size
        {
            get;
            private set;
        }

        public bool CanNext
        {
            get
            {
                return _CanNext;
            }
            internal set
            {
                _CanNext = value;
            }
        }
    }
}
