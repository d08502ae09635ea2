/*
 * Wraps one leaderboard of a GameSession. It builds score records and hands the submit,
 * high-score, friends-score and local-score requests to NorroNexServiceManager.LeaderboardService,
 * passing itself so the service can read Key, Offset, Size, Session and Profile. Results come back
 * through the events; only SubmitScore checks the session first and reports SessionInvalid at
 * once. Paging lives on the instance: the constructors set 0 and 30 and the paged overloads
 * overwrite them, while CanNext is changed only through its internal setter.
 */
using System;
using System.Threading;
using ElviRix.Service;
using System.Collections.Generic;

namespace ElviRix.Features
{
    /// <summary>
    /// 排行榜
    /// </summary>
    public class Leaderboard : AsyncObject, IPaging
    {
        #region field
        /// <summary>
        /// Never null after construction, since both constructors throw on a null session.
        /// </summary>
        private GameSession m_Session;
        /// <summary>
        /// Set only by the profile constructor; with the key constructor it stays null, so Key
        /// falls back to m_Key.
        /// </summary>
        private LeaderboardProfile m_Profile;
        private AsyncEventHandler submitScoreCompleted;
        private AsyncEventHandler getHighScoresCompleted;
        private AsyncEventHandler getFriendsScoresCompleted;
        /// <summary>
        /// Read by Key only when Profile has no non-blank ID.
        /// </summary>
        private string m_Key;
        private List<Score> m_Scores;
        /// <summary>
        /// Starts true, so a new leaderboard reports that a further page can be fetched until the
        /// internal CanNext setter clears it.
        /// </summary>
        private bool _CanNext = true;

        #endregion
       
        #region API
        /// <summary>
        /// Throws when either argument is null. The profile ID becomes the key only when it is
        /// non-blank; otherwise Key comes from m_Key, which stays null in that case.
        /// </summary>
        public Leaderboard(GameSession session, LeaderboardProfile LeaderboardProfile)
        {
            if (session == null || LeaderboardProfile == null)
            {
                throw new NullReferenceException();
            }
            m_Scores = new List<Score>();
            m_Session = session;
            m_Profile = LeaderboardProfile;            
            if (LeaderboardProfile.ID != null && LeaderboardProfile.ID.Trim() != "")
            {
                // The Key setter's null check cannot fire here, because the ID was just checked to
                // be non-blank.
                Key = LeaderboardProfile.ID;
                
            }
            // Paging starts at the first row with 30 entries per page, matching
            // GameSession.GetOnlinePlayers.
            Offset = 0;
            Size = 30;
        }

        /// <summary>
        /// A null or empty key throws here, whereas the Key setter alone rejects only null.
        /// </summary>
        public Leaderboard(GameSession session, string LeaderboardKey)
        {
            if (session == null || string.IsNullOrEmpty(LeaderboardKey))
            {
                throw new NullReferenceException();
            }
            m_Scores = new List<Score>();
            m_Session = session;
            // With no profile on this instance, the Key getter always returns this value.
            Key = LeaderboardKey;

            Offset = 0;
            Size = 30;
        }

        public event AsyncEventHandler SubmitScoreCompleted
        {
            add
            {
                AsyncEventHandler handler = this.submitScoreCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Combine(handler2, value);
                    // If another thread subscribed between the read and this exchange,
                    // CompareExchange returns that thread's delegate, which differs from handler2,
                    // so the loop combines again with it instead of overwriting it.
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.submitScoreCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                AsyncEventHandler handler = this.submitScoreCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.submitScoreCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Receives the results of every GetHighScores overload. The field's delegate is handed to
        /// the service as it stands at call time, and delegates are immutable, so handlers added
        /// after the call are not invoked for that request.
        /// </summary>
        public event AsyncEventHandler GetHighScoresCompleted
        {
            add
            {
                AsyncEventHandler handler = this.getHighScoresCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.getHighScoresCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                AsyncEventHandler handler = this.getHighScoresCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.getHighScoresCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// Like GetHighScoresCompleted, a request is bound to the subscribers present when
        /// GetFriendsScores is called.
        /// </summary>
        public event AsyncEventHandler GetFriendsScoresCompleted
        {
            add
            {
                AsyncEventHandler handler = this.getFriendsScoresCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.getFriendsScoresCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                AsyncEventHandler handler = this.getFriendsScoresCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.getFriendsScoresCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// For example, SubmitScore(5) becomes SubmitScore(5, null, null), then the general
        /// overload with LeaderboardType.Int and the int boxed as object.
        /// </summary>
        public void SubmitScore(int score)
        {
            SubmitScore(score, null, null);
        }

        public void SubmitScore(int score, Single? UserRating, string Comments)
        {            
            SubmitScore(LeaderboardType.Int, score, UserRating, Comments);
        }

        /// <summary>
        /// Float scores follow the same chain, tagged LeaderboardType.Float.
        /// </summary>
        public void SubmitScore(Single score)
        {
            SubmitScore(score, null, null);
        }

        public void SubmitScore(Single score, Single? UserRating, string Comments)
        {            
            SubmitScore(LeaderboardType.Float, score, UserRating, Comments);
        }

        /// <summary>
        /// TimeSpan scores are tagged LeaderboardType.DateTime.
        /// </summary>
        public void SubmitScore(TimeSpan score)
        {
            SubmitScore(score, null, null);
        }

        public void SubmitScore(TimeSpan score, Single? UserRating, string Comments)
        {            
            SubmitScore(LeaderboardType.DateTime, score, UserRating, Comments);
        }

        /// <summary>
        /// The typed overloads above pair each score type with its LeaderboardType; a direct caller
        /// of this overload chooses both.
        /// </summary>
        public void SubmitScore(LeaderboardType type, object score, Single? UserRating, string Comments)
        {
            // An invalid session never reaches the service; subscribers are told synchronously,
            // with a SessionInvalid result.
            if (Session == null || !Session.IsValid)
            {
                OnSubmitScoreCompleted(this, new AsyncEventArgs(ElviRix.Service.ErrorHandler.MakeErrorResult((int)ElviRix.Service.ErrorHandler.ErrorCodes.SessionInvalid)));
                return;
            }
            Score gameScore = new Score();
            // GameId is read from the session at submit time, not when the leaderboard was
            // created.
            gameScore.GameId = this.Session.GameID;
            // This is the session's Profile, not this leaderboard's; GameName stays unset when the
            // session has none.
            if (Session.Profile != null)
            {
                gameScore.GameName = Session.Profile.Name;
            }
            // Anonymous scores carry only the anonymous ID; the player ID and title are attached
            // for formal players only.
            gameScore.IsAnonymous = Session.CurrentPlayer.IsAnonymous;
            gameScore.AnonymousID = Session.AnonymousID;
            if (!gameScore.IsAnonymous)
            {
                
                gameScore.PlayerID = Session.CurrentPlayer.ID;
                gameScore.Title = Session.CurrentPlayer.Title;
            }

            // Key is resolved at submit time, so a profile-based leaderboard sends its profile ID.
            gameScore.LeaderboardId = Key;
            gameScore.Type = type;
            gameScore.Value = score;
            // A null rating leaves the score's default UserRating unchanged.
            if (UserRating != null)
            {
                gameScore.UserRating = UserRating.Value;
            }
            gameScore.Comments = Comments;
            // Completion arrives at OnSubmitScoreCompleted, which forwards it to the subscribers.
            NorroNexServiceManager.LeaderboardService.SubmitScore(this, Session, gameScore, OnSubmitScoreCompleted);
        }

        void OnSubmitScoreCompleted(object sender, AsyncEventArgs e)
        {
            // The delegate is copied first so that an unsubscribe on another thread between the
            // check and the call cannot cause a null call.
            AsyncEventHandler handler = this.submitScoreCompleted;
            if (handler != null)
            {
                // Subscribers always get this leaderboard as sender, whatever object raised the
                // completion.
                handler(this, e);
            }
        }

        /// <summary>
        /// 取得目前遊戲內排行榜，當時段內次數。
        /// </summary>        
        public void GetHighScores()
        {
            // Uses the Offset and Size already on this object, 0 and 30 unless an earlier paged
            // call changed them.
            NorroNexServiceManager.LeaderboardService.GetHighScores(this, getHighScoresCompleted);
        }
        public void GetHighScores(ScoreTimeRange timeRange, int offset, int pageSize)
        {                 
            GetHighScores(timeRange, null, offset, pageSize);
        }
        public void GetHighScores(ScoreTimeRange timeRange, SortType? sortType, int offset, int pageSize)
        {            
            // Paging is kept on the instance; later parameterless calls reuse these values.
            Offset = offset;
            Size = pageSize;
            // timeRange and sortType go only to this request; unlike Offset and Size they are not
            // kept, so the parameterless GetHighScores sends neither.
            NorroNexServiceManager.LeaderboardService.GetHighScores(this, timeRange, sortType, getHighScoresCompleted);
        }

        public void GetFriendsScores()
        {
            NorroNexServiceManager.LeaderboardService.GetFriendsScores(this, getFriendsScoresCompleted);
        }
        /// <summary>
        /// No range check is made here, so a negative offset or size reaches the service as given.
        /// </summary>
        public void GetFriendsScores(int offset, int pageSize)
        {
            Offset = offset;
            Size = pageSize;
            // The parameterless call has the service read the Offset and Size just stored.
            GetFriendsScores();
        }

        /// <summary>
        /// Occurs when <see cref="GetLocalScores"/> has read the local scores into Scores.
        /// </summary>
        public event AsyncEventHandler GetLocalScoresCompleted;

        /// <summary>
        /// Reads the scores that wait on this device to be sent to the server.
        /// </summary>
        public void GetLocalScores()
        {
            // The event's current delegate is passed, which is null when nothing is subscribed.
            NorroNexServiceManager.LeaderboardService.GetLocalScores(this, GetLocalScoresCompleted);
        }
        #endregion

        #region property
        /// <summary>
        /// Key值
        /// </summary>
        public string Key
        {
            get
            {
                // A non-blank profile ID always wins over a key that was set directly.
                if (Profile != null && Profile.ID != null && Profile.ID.Trim() != "")
                {
                    return Profile.ID;
                }
                return m_Key;
            }
            // Subclasses may set the key, but it takes effect only while Profile has no non-blank
            // ID.
            protected set
            {
                if (value == null)
                {
                    throw new NullReferenceException();
                }
                m_Key = value;
            }
        }
        /// <summary>
        /// The same list instance for the leaderboard's whole life, returned without copying, so
        /// callers share it.
        /// </summary>
        public List<Score> Scores
        {
            get
            {
                return m_Scores;
            }
        }
        public Score MyScore
        {
            get;
            internal set;
        }
        public GameSession Session
        {
            get
            {
                return m_Session;
            }
        }

        public LeaderboardProfile Profile
        {
            get
            {
                return m_Profile;
            }
        }

        /// <summary>
        /// Changed only by the constructors and the paged GetHighScores and GetFriendsScores
        /// overloads.
        /// </summary>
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
        #endregion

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
