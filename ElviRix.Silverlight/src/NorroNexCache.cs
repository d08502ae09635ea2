using ElviRix.Features;

namespace ElviRix.Silverlight
{
    /// <summary>
    /// Shared caches, built once on first use of the class. Recommended players load straight away;
    /// the other caches start empty.
    /// </summary>
    internal static class NorroNexCache
    {
        static NorroNexCache()
        {
            _Friends = new FriendCache();
            _Followings = new FriendCache();
            _Followers = new FriendCache();
            _HomeTimeline = new TimelineCache();
            _ActivatedTask = new TaskCache();
            _FinishedTask = new TaskCache();
            _RecommendedPlayer = new RecommendedPlayerCache();
            _RecommendedPlayer.Load();
        }

        private static FriendCache _Friends;

        public static FriendCache Friends
        {
            get { return _Friends; }
        }

        private static FriendCache _Followings;

        public static FriendCache Followings
        {
            get { return _Followings; }
        }

        private static FriendCache _Followers;

        public static FriendCache Followers
        {
            get { return _Followers; }
        }

        private static TimelineCache _HomeTimeline;

        public static TimelineCache HomeTimeline
        {
            get { return _HomeTimeline; }
        }

        private static TaskCache _ActivatedTask;

        public static TaskCache ActivatedTask
        {
            get { return _ActivatedTask; }
        }

        private static TaskCache _FinishedTask;

        public static TaskCache FinishedTask
        {
            get { return _FinishedTask; }
        }

        private static RecommendedPlayerCache _RecommendedPlayer;

        public static RecommendedPlayerCache RecommendedPlayer
        {
            get { return _RecommendedPlayer; }
        }

        /// <summary>
        /// Adds the player to the end of the list for its state and leaves the other lists alone.
        /// None clears the player from all three lists. States not listed do nothing.
        /// </summary>
        public static void AppendToFriendCache(Player player)
        {
            switch (player.FollowState)
            {
                case FollowState.None:
                    Friends.Remove(player);
                    Followers.Remove(player);
                    Followings.Remove(player);
                    break;
                case FollowState.FollowPlayer:
                    Followings.Add(player);
                    break;
                case FollowState.FollowMe:
                    Followers.Add(player);
                    break;
                case FollowState.Friends:
                    Friends.Add(player);
                    break;
            }
        }

        /// <summary>
        /// Moves the player to the front of the list for its state. FollowPlayer and FollowMe also
        /// drop the player from the other two lists. Friends only inserts into Friends, and None
        /// removes from all three.
        /// </summary>
        public static void RefreshFriendCache(Player player)
        {
            switch (player.FollowState)
            {
                case FollowState.None:
                    Friends.Remove(player);
                    Followers.Remove(player);
                    Followings.Remove(player);
                    break;
                case FollowState.FollowPlayer:
                    Friends.Remove(player);
                    Followers.Remove(player);
                    Followings.Insert(0, player);
                    break;
                case FollowState.FollowMe:
                    Friends.Remove(player);
                    Followers.Insert(0, player);
                    Followings.Remove(player);
                    break;
                case FollowState.Friends:
                    Friends.Insert(0, player);
                    break;
            }
        }
    }
}
