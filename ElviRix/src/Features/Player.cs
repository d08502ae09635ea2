using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections;
using ElviRix.Service;

namespace ElviRix.Features
{
    /// <summary>
    /// Represents a Player in ElviRix.
    /// </summary>
    public abstract class Player : AsyncObject
    {
        /// <summary>
        /// These collections are created once and returned by reference. Callers and the service
        /// fill and clear the same instances, so the lists are never null.
        /// </summary>
        private List<MyGame> m_MyGames = new List<MyGame>();
        private List<Score> m_MyScores = new List<Score>();

        private List<Player> m_MyFirends = new List<Player>();
        private List<Player> m_Followings = new List<Player>();
        private List<Player> m_Followers = new List<Player>();
        private List<Player> m_Strangers = new List<Player>();

        private List<Achievement> m_ObtainedAchievements = new List<Achievement>();
        private List<Achievement> m_RencentAchievements = new List<Achievement>();
        private List<GameAchievement> m_GameAchievement = new List<GameAchievement>();

        private Timeline _Timeline;
        private string _PhotoUrl;
        private FollowState m_FollowState;

        private List<Badge> m_Badges = new List<Badge>();

        /// <summary>
        /// This list is internal so that code in the same assembly can fill it directly, while the
        /// public Medals property exposes it read-only.
        /// </summary>
        internal List<Medal> m_Medals = new List<Medal>();

        /// <summary>
        /// Construct a new instance of the <see cref="Player"/> class.
        /// </summary>
        public Player()
        {
            // The Timeline is created once, here, and tied to this player. The Timeline property
            // has no setter, so it never changes afterwards.
            this._Timeline = new Timeline(this);
        }

        /// <summary>
        /// Gets the Player's unique identifier.
        /// </summary>
        public virtual string ID { get; internal set; }

        /// <summary>
        /// Gets the Player's login account name.
        /// </summary>
        public virtual string AccountName { get; internal set; }

        /// <summary>
        /// Gets the Player's title name.
        /// </summary>
        public virtual string Title { get; internal set; }

        /// <summary>
        /// Gets or Sets the Player's photo.
        /// </summary>
        public virtual XImage Photo { get; set; }

        /// <summary>
        /// Gets or sets the Player's photo url.
        /// </summary>
        public string PhotoUrl
        {
            get { return _PhotoUrl; }
            set
            {
                // Photo is rebuilt only when the URL actually changes, so setting the same URL
                // again keeps the existing XImage. A null or empty URL clears Photo.
                if (_PhotoUrl != value)
                {
                    _PhotoUrl = value;
                    if (!String.IsNullOrEmpty(_PhotoUrl))
                        Photo = new XImage(_PhotoUrl);
                    else
                        Photo = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Player's online state.
        /// </summary>
        public virtual PlayerState OnlineStates { get; set; }

        /// <summary>
        /// Gets or sets the Player's Following State.
        /// </summary>
        public virtual FollowState FollowState {
            get
            {
                return m_FollowState;
            }
            set
            {
                this.m_FollowState = value;
            }
        }

        /// <summary>
        /// Gets the Player's profile.
        /// </summary>
        public virtual PlayerProfile Profile { get; internal set; }

        /// <summary>
        /// Gets all of Player's games.
        /// </summary>
        public List<MyGame> MyGames
        {
            get { return m_MyGames; }
        }

        /// <summary>
        /// Gets all of Player's scores.
        /// </summary>
        public List<Score> MyScores
        {
            get { return m_MyScores; }
        }

        /// <summary>
        /// Gets all of Player's Firends.
        /// </summary>
        public List<Player> MyFirends
        {
            get { return m_MyFirends; }
        }

        /// <summary>
        /// Gets all of Player's Followings.
        /// </summary>
        public List<Player> MyFollowings
        {
            get { return m_Followings; }
        }

        /// <summary>
        /// Gets all of Player's Followers.
        /// </summary>
        public List<Player> MyFollowers
        {
            get { return m_Followers; }
        }

        /// <summary>
        /// Gets all of Player's Strangers.
        /// </summary>
        public List<Player> Strangers
        {
            get { return m_Strangers; }
        }

        /// <summary>
        /// Gets all of a achievements in a game which this player had obtained.
        /// </summary>
        public List<Achievement> ObtainedAchievements
        {
            get { return m_ObtainedAchievements; }
        }

        /// <summary>
        /// Gets the achievements this player obtained in the current game, the newest first.
        /// </summary>
        public List<Achievement> RencentAchievements
        {
            get { return m_RencentAchievements; }
        }

        /// <summary>
        /// Gets the achievements of each of the player's games.
        /// </summary>
        public List<GameAchievement> GameAchievement
        {
            get { return m_GameAchievement; }
        }

        /// <summary>
        /// Gets the Player's timeline.
        /// </summary>
        public Timeline Timeline
        {
            get { return _Timeline; }
        }

        /// <summary>
        /// Gets all of Player's badges.
        /// </summary>
        public List<Badge> Badges { get { return m_Badges; } }

        /// <summary>
        /// Gets a readonly collection of medals obtained by this player.
        /// </summary>
        public IList<Medal> Medals
        {
            get
            {
                // Each get wraps the internal list in a new read-only view. Callers cannot add or
                // remove medals, but they do see later changes made through m_Medals.
                return m_Medals.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the Player's level.
        /// </summary>
        public PlayerLevel Level { get; internal set; }

        /// <summary>
        /// Gets the Player's last game played.
        /// </summary>
        public MyGame LastGame { get; set; }

        /// <summary>
        /// Gets the Player's higest score in current game session.
        /// </summary>
        public Score HighestScore { get; internal set; }

        #region Asynchronous
        /// <summary>
        /// Occurs when <see cref="GetProfile"/> operation is completed.
        /// </summary>
        public event AsyncEventHandler PlayerGetProfileCompleted;

        /// <summary>
        /// Occurs when <see cref="GetMyScores()"/> has been completed.
        /// </summary>
        public event AsyncEventHandler GetMyScoresCompleted;

        /// <summary>
        /// Occurs when <see cref="GetMyGames()"/> has been completed.
        /// </summary>
        public event AsyncEventHandler GetMyGamesCompleted;

        /// <summary>
        /// Occurs when <see cref="GetMyFriends()"/> has been completed.
        /// </summary>
        public event AsyncEventHandler GetMyFriendsCompleted;

        /// <summary>
        /// Occurs when <see cref="GetMyFollowers()"/> has been completed.
        /// </summary>
        public event AsyncEventHandler GetMyFollowersCompleted;

        /// <summary>
        /// Occurs when <see cref="GetMyFollowings()"/> has been completed.
        /// </summary>
        public event AsyncEventHandler GetMyFollowingsCompleted;

        /// <summary>
        /// Occurs when <see cref="GetMyAchievements()"/> has been completed.
        /// </summary>
        public event AsyncEventHandler GetMyAchievementsCompleted;
        #endregion

        #region Method
        /// <summary>
        /// Get all games of this player.
        /// </summary>
        public virtual void GetMyGames()
        {
            // The default request is the first page of up to 30 entries, starting at offset 0. The
            // same 0 and 30 are used for friends, followers and followings.
            this.GetMyGames(0, 30);
        }

        /// <summary>
        /// Get all of games of this player.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="page_Size"></param>
        public virtual void GetMyGames(int offset, int page_Size)
        {
            // Zero is accepted for both offset and page_Size. Only negative values throw.
            if (offset < 0)
                throw new ArgumentOutOfRangeException("Offset must be greater than 0");
            if (page_Size < 0)
                throw new ArgumentOutOfRangeException("Size must be greater than 0");

            // The event delegate is passed as it stands at this moment. A handler subscribed after
            // this call is not notified, and if none is subscribed the delegate passed is null.
            // Friends, followers and followings re-read their event at completion instead.
            NorroNexServiceManager.PlayerService.GetMyGames(this, offset, page_Size, this.GetMyGamesCompleted);
        }

        /// <summary>
        /// Get the profile of this player.
        /// </summary>
        public virtual void GetProfile()
        {
            // The viewer passed to the service is the current session's player only when that
            // player exists and is not anonymous. Otherwise null is sent, so the profile is
            // requested with no viewer.
            if(NorroNexGameManager.CurrentSession != null &&
                NorroNexGameManager.CurrentSession.CurrentPlayer != null &&
                !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                NorroNexServiceManager.PlayerService.GetProfile(NorroNexGameManager.CurrentSession.CurrentPlayer, this, PlayerGetProfileCompleted);
            else
                NorroNexServiceManager.PlayerService.GetProfile(null, this, PlayerGetProfileCompleted);
        }

        /// <summary>
        /// Get all of player's scores.
        /// </summary>
        public virtual void GetMyScores()
        {
            // Without a session there is no GameID to fall back on. The failure is reported
            // through the completion event instead of an exception, so callers handle it on the
            // same path as a service error.
            if (NorroNexGameManager.CurrentSession == null || 
                !NorroNexGameManager.CurrentSession.IsValid)
            {
                if (GetMyScoresCompleted != null)
                    GetMyScoresCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorCodes.NotInGame)));
                return;
            }
            // The score request is scoped to the game of the current session.
            this.GetMyScores(NorroNexGameManager.CurrentSession.GameID);
        }

        /// <summary>
        /// Get all of player's scores.
        /// </summary>
        public virtual void GetMyScores(string gameId)
        {
            // A null gameId and an empty gameId throw different exceptions. Both are checked
            // before the session, so a bad argument throws even when no game is running.
            if (gameId == null)
                throw new ArgumentNullException("gameId must not be null.");
            if (gameId == String.Empty)
                throw new ArgumentException("gameId is invalid.");

            // This repeats the session check from the parameterless overload because callers may
            // pass a gameId directly. Without a valid session the call never reaches the service.
            // GetMyScoresCompleted is raised at once with a NotInGame error, and nothing is
            // thrown.
            if (NorroNexGameManager.CurrentSession == null || 
                !NorroNexGameManager.CurrentSession.IsValid)
            {
                if (GetMyScoresCompleted != null)
                    GetMyScoresCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorCodes.NotInGame)));
                return;
            }

            NorroNexServiceManager.PlayerService.GetMyScores(this, gameId, GetMyScoresCompleted);
        }

        /// <summary>
        /// Get all of friends of player.
        /// </summary>
        public virtual void GetMyFriends()
        {
            // Unlike GetMyGames, the paged overloads for friends, followers and followings do not
            // check their arguments here.
            this.GetMyFriends(0, 30);
        }

        /// <summary>
        /// Get all of friends of player.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="page_Size"></param>
        public virtual void GetMyFriends(int offset, int page_Size)
        {
            // Friends, followers and followings all go through the same service call; only the
            // FollowState value picks the list. The completion is routed through a private handler
            // so the public event is read when the call finishes, not when it starts. Handlers
            // attached after the request still run.
            NorroNexServiceManager.PlayerService.GetFriends(this, FollowState.Friends, offset, page_Size, 
                new AsyncEventHandler(OnGetMyFriendsCompleted));
        }

        private void OnGetMyFriendsCompleted(object sender, AsyncEventArgs e)
        {
            // Copy the event to a local before the null check. A handler removed between the check
            // and the call then cannot cause a null invocation.
            AsyncEventHandler _handler = this.GetMyFriendsCompleted;
            if (_handler != null)
                _handler(sender, e);
        }

        /// <summary>
        /// Get all of followers of player.
        /// </summary>
        public virtual void GetMyFollowers()
        {
            this.GetMyFollowers(0, 30);
        }

        /// <summary>
        /// Get all of followers of player.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="page_Size"></param>
        public virtual void GetMyFollowers(int offset, int page_Size)
        {
            NorroNexServiceManager.PlayerService.GetFriends(this, FollowState.FollowMe, offset, page_Size,
                new AsyncEventHandler(OnGetMyFollowersCompleted));
        }

        private void OnGetMyFollowersCompleted(object sender, AsyncEventArgs e)
        {
            AsyncEventHandler _handler = this.GetMyFollowersCompleted;
            if (_handler != null)
                _handler(sender, e);
        }

        /// <summary>
        /// Get all of followings of player.
        /// </summary>
        public virtual void GetMyFollowings()
        {
            this.GetMyFollowings(0, 30);
        }

        /// <summary>
        /// Get all of followings of player.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="page_Size"></param>
        public virtual void GetMyFollowings(int offset, int page_Size)
        {
            NorroNexServiceManager.PlayerService.GetFriends(this, FollowState.FollowPlayer, offset, page_Size,
                new AsyncEventHandler(OnGetMyFollowingsCompleted));
        }

        private void OnGetMyFollowingsCompleted(object sender, AsyncEventArgs e)
        {
            AsyncEventHandler _handler = this.GetMyFollowingsCompleted;
            if (_handler != null)
                _handler(sender, e);
        }

        /// <summary>
        /// Get the player's games with their achievement counts, then the achievements the player
        /// obtained in the current game.
        /// </summary>
        public virtual void GetMyAchievements()
        {
            // Each game's achievements are read within the current session, so without a valid
            // one the failure is reported as GetMyScores reports it.
            if (NorroNexGameManager.CurrentSession == null ||
                !NorroNexGameManager.CurrentSession.IsValid)
            {
                OnGetMyAchievementsCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorCodes.NotInGame)));
                return;
            }
            NorroNexServiceManager.PlayerService.GetMyGames(this, 0, 30, new AsyncEventHandler(OnGetMyAchievementsGamesCompleted));
        }

        private void OnGetMyAchievementsGamesCompleted(object sender, AsyncEventArgs e)
        {
            GameSession session = NorroNexGameManager.CurrentSession;
            if (!e.Result.ReturnValue || session == null)
            {
                OnGetMyAchievementsCompleted(sender, e);
                return;
            }
            List<GameAchievement> games = new List<GameAchievement>();
            lock (MyGames)
            {
                foreach (MyGame game in MyGames)
                {
                    GameAchievement item = new GameAchievement(session);
                    item.GameID = game.GameID;
                    item.GameName = game.Name;
                    item.Image = game.Image;
                    item.Owner = this;
                    item.AwardCount = game.Profile.ObtainedAchievementsCount;
                    item.TotalCount = game.Profile.AchievementsCount;
                    games.Add(item);
                }
            }
            lock (m_GameAchievement)
            {
                m_GameAchievement.Clear();
                m_GameAchievement.AddRange(games);
            }
            NorroNexServiceManager.PlayerService.GetMyScores(this, session.GameID, new AsyncEventHandler(OnGetMyAchievementsScoresCompleted));
        }

        private void OnGetMyAchievementsScoresCompleted(object sender, AsyncEventArgs e)
        {
            if (e.Result.ReturnValue)
            {
                List<Achievement> recent;
                lock (ObtainedAchievements)
                {
                    recent = new List<Achievement>(ObtainedAchievements);
                }
                recent.Sort((a, b) => b.Time.CompareTo(a.Time));
                lock (m_RencentAchievements)
                {
                    m_RencentAchievements.Clear();
                    m_RencentAchievements.AddRange(recent);
                }
            }
            OnGetMyAchievementsCompleted(sender, e);
        }

        private void OnGetMyAchievementsCompleted(object sender, AsyncEventArgs e)
        {
            AsyncEventHandler _handler = this.GetMyAchievementsCompleted;
            if (_handler != null)
                _handler(sender, e);
        }
        #endregion
    }
}
