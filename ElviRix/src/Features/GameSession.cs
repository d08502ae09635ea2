/*
 * Keeps an authenticated game session and the signed-in player. The constructor restores the
 * player, the anonymous ID and the crypt key and IV from Global.Settings, then loads the
 * achievement and leaderboard caches. It also subscribes to Network so that Open runs whenever a
 * connection comes up and the session is not valid. Open asks LogonService to create the session,
 * and a successful result submits locally stored achievements and scores. The other API methods
 * call a service only while IsValid holds; otherwise they raise their own completion event with an
 * error result. Close and SaveCache write the state back to settings for the next run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ElviRix.Service;

namespace ElviRix.Features
{
    /// <summary>
    /// 已經認證過的Session
    /// </summary>
    public class GameSession : XGame
    {
        #region field
        /// <summary>
        /// Backing delegates for the public events below. Service calls receive either this
        /// delegate as it stands at call time or a forwarding method that reads the field when the
        /// result arrives.
        /// </summary>
        private AsyncEventHandler getSocialProvidersCompleted;
        #region Asynchronous event
        private AsyncEventHandler createSessionCompleted;
        private AsyncEventHandler querySessionCompleted;
        private AsyncEventHandler closeSessionCompleted;        
        private AsyncEventHandler getOnlinePlayersCompleted;
        private AsyncEventHandler getLeaderboardIdentityHandler;
        private AsyncEventHandler registNotificationUriCompleted;
        #endregion

        /// <summary>
        /// Filled by LoadPlayerInfo during construction and read through CurrentPlayer, which
        /// throws while it is null.
        /// </summary>
        protected MyPlayer m_CurrentPlayer;
        private List<LeaderboardProfile> m_LeaderboardProfiles;
        private List<OnlinePlayer> m_OnlinePlayers;
        private List<SNSProvider> _SNSProviders;

        /// <summary>
        /// Sent with CreateGameSession in Open and with RegisterNotificationUri.
        /// </summary>
        internal string SecretKey { get; set; }
        #endregion

        #region constructor
        /// <summary>
        /// Order matters here. The lists and provider state exist before LoadPlayerInfo, and the
        /// caches load only after the player and Owner are set. Achievements is built after the
        /// player, so it can take the player as its owner. The network subscription comes last, so
        /// a reconnect never calls Open on a half-built session.
        /// </summary>
        internal GameSession(string SecretKey)
        {
            m_LeaderboardProfiles = new List<LeaderboardProfile>();
            m_OnlinePlayers = new List<OnlinePlayer>();
            _SNSProviders = new List<SNSProvider>();
            SNSProvidersState = SocialProvidersStatus.NotRequest;
            this.SecretKey = SecretKey;

            LoadPlayerInfo();
            LoadCache();

            if (m_CurrentPlayer == null)
            {
                m_CurrentPlayer = new MyPlayer(this);
                this.Owner = CurrentPlayer;
            }

            this.Achievements = new GameAchievement(this);
            this.Achievements.GameID = this.GameID;
            this.Achievements.Owner = CurrentPlayer;
            Network.NetworkConnected += this.Network_NetworkConnected;
        }

        /// <summary>
        /// Attached by Open and detached as its first step, so it acts on a single completion. On
        /// success it pushes achievements and scores that were stored locally while there was no
        /// session.
        /// </summary>
        private void GameSession_CreateSessionCompleted(object sender, AsyncEventArgs e)
        {
            CreateSessionCompleted -= GameSession_CreateSessionCompleted;

            if (e.Result.ReturnValue)
            {
                ElviRix.Service.NorroNexServiceManager.AchievementService.SubmitLocalAchievement();
                ElviRix.Service.NorroNexServiceManager.LeaderboardService.SubmitLocalScore();
            }
        }

        /// <summary>
        /// Both services receive this session, and LoadPlayerInfo has already set its player and
        /// Owner.
        /// </summary>
        private void LoadCache()
        {            
            ElviRix.Service.NorroNexServiceManager.AchievementService.LoadCache(this);
            ElviRix.Service.NorroNexServiceManager.LeaderboardService.LoadCache(this);
        }

        /// <summary>
        /// Restores the player from settings. A missing or unparsable PlayerType falls back to
        /// Normal when an account name exists and to Anonymous when it does not.
        /// </summary>
        private void LoadPlayerInfo()
        {
            string AnonymousID; //非正式用戶帳號
            string PlayerID; //正式用戶UID
            string AccountName; //正式用戶帳號
            string Title;
            string Password;
            string photoUrl;

            string key;
            string iv;
            string SocialLoginSucessToken;
            PlayerType playerType;
            AnonymousID = Global.Settings.GetString("AnonymousID");
            PlayerID = Global.Settings.GetString("PlayerID");
            AccountName = Global.Settings.GetString("AccountName");
            Title = Global.Settings.GetString("Title");
            Password = Global.Settings.GetString("Password");
            photoUrl = Global.Settings.GetString("PhotoUrl");
            key = Global.Settings.GetString("Key");
            iv = Global.Settings.GetString("IV");
            SocialLoginSucessToken = Global.Settings.GetString("SocialLoginSucessToken");
            // Enum.Parse ignores case here, so a stored "normal" gives PlayerType.Normal. An
            // empty, null or unknown name throws, and the catch falls back on whether an account
            // name was stored.
            try
            {
                playerType = (PlayerType)Enum.Parse(typeof(PlayerType), Global.Settings.GetString("PlayerType"), true);
            }
            catch
            {
                playerType = String.IsNullOrEmpty(AccountName) ? PlayerType.Anonymous : PlayerType.Normal;
            }

            // A stored empty ID is replaced by a new GUID and written back at once. The same
            // anonymous identity is then read on later runs.
            if (AnonymousID == "")
            {
                AnonymousID = System.Guid.NewGuid().ToString();
                Global.Settings.SetValue("AnonymousID", AnonymousID);
            }

            // The ID starts empty, so IsValid is false until a session is created.
            this.ID = "";
            this.AnonymousID = AnonymousID;
            this.States = FeatureStates.Start;

            m_CurrentPlayer = new MyPlayer(this);
            CurrentPlayer.AccountName = AccountName;
            CurrentPlayer.Title = Title;
            CurrentPlayer.ID = PlayerID;
            CurrentPlayer.SetCryptPassword(Password);
            CurrentPlayer.SocialLoginSucessToken = SocialLoginSucessToken;
            CurrentPlayer.Type = playerType;
            m_CurrentPlayer.PhotoUrl = photoUrl;
            Owner = CurrentPlayer;
            // A blank stored key or IV leaves the current CryptManager value as it is.
            if (key != null && key.Trim() != "")
            {
                CryptManager.Key = key;
            }
            if (iv != null && iv.Trim() != "")
            {
                CryptManager.IV = iv;
            }
        }

        /// <summary>
        /// Mirrors LoadPlayerInfo. Null strings are written as "" and PlayerType as its enum name,
        /// which Enum.Parse reads back.
        /// </summary>
        internal void SaveCache()
        {
            Global.Settings.SetValue("AnonymousID", AnonymousID == null ? "" : this.AnonymousID);
            Global.Settings.SetValue("PlayerID", CurrentPlayer.ID == null ? "" : this.CurrentPlayer.ID);
            Global.Settings.SetValue("AccountName", CurrentPlayer.AccountName == null ? "" : this.CurrentPlayer.AccountName);
            Global.Settings.SetValue("Title", CurrentPlayer.Title);
            Global.Settings.SetValue("Password", CurrentPlayer.Password == null ? "" : this.CurrentPlayer.Password);
            Global.Settings.SetValue("Key", CryptManager.Key == null ? "" : CryptManager.Key);
            Global.Settings.SetValue("IV", CryptManager.IV == null ? "" : CryptManager.IV);
            Global.Settings.SetValue("SocialLoginSucessToken", CurrentPlayer.SocialLoginSucessToken == null ? "" : this.CurrentPlayer.SocialLoginSucessToken);
            Global.Settings.SetValue("PlayerType", this.CurrentPlayer.Type.ToString());
            // PhotoUrl is written only when it is set, so a null URL keeps whatever value was
            // stored before.
            if (CurrentPlayer.PhotoUrl != null)
            {
                Global.Settings.SetValue("PhotoUrl", CurrentPlayer.PhotoUrl);
            }
            NorroNexServiceManager.AchievementService.SaveCache();
            NorroNexServiceManager.LeaderboardService.SaveCache();
        }
        #endregion
        /// <summary>
        /// This fires on each connection event and reopens only while no valid session exists. Each
        /// call goes through Open, which attaches the one-shot completion handler again.
        /// </summary>
        void Network_NetworkConnected(object sender, EventArgs e)
        {
            if (Network.IsConnect && !IsValid)
            {
                Open();
            }
        }
        /// <summary>
        /// Each accessor reads the delegate, builds the combined or reduced delegate and swaps it
        /// in with Interlocked.CompareExchange. If another thread changed the field in between, the
        /// swap returns a different value and the loop retries, so concurrent add and remove calls
        /// never lose a handler. The other events follow the same pattern.
        /// </summary>
        public event AsyncEventHandler GetSocialProvidersCompleted
        {
            add
            {
                AsyncEventHandler handler = this.getSocialProvidersCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.getSocialProvidersCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                AsyncEventHandler handler = this.getSocialProvidersCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.getSocialProvidersCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
        }
        #region API
        public event AsyncEventHandler CreateSessionCompleted
        {
            add
            {
                AsyncEventHandler handler = this.createSessionCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.createSessionCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                AsyncEventHandler handler = this.createSessionCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.createSessionCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        public event AsyncEventHandler QuerySessionCompleted
        {
            add
            {
                AsyncEventHandler handler = this.querySessionCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.querySessionCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                AsyncEventHandler handler = this.querySessionCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.querySessionCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        public event AsyncEventHandler CloseSessionCompleted
        {
            add
            {
                AsyncEventHandler handler = this.closeSessionCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.closeSessionCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                AsyncEventHandler handler = this.closeSessionCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.closeSessionCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        public event AsyncEventHandler GetOnlinePlayersCompleted
        {
            add
            {
                AsyncEventHandler handler = this.getOnlinePlayersCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.getOnlinePlayersCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                AsyncEventHandler handler = this.getOnlinePlayersCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.getOnlinePlayersCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        public event AsyncEventHandler GetLeaderboardIdentityCompleted
        {
            add
            {
                AsyncEventHandler handler = this.getLeaderboardIdentityHandler;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.getLeaderboardIdentityHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                AsyncEventHandler handler = this.getLeaderboardIdentityHandler;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.getLeaderboardIdentityHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        public event AsyncEventHandler RegistNotificationUriCompleted
        {
            add
            {
                AsyncEventHandler handler = this.registNotificationUriCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.registNotificationUriCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                AsyncEventHandler handler = this.registNotificationUriCompleted;
                AsyncEventHandler handler2;
                do
                {
                    handler2 = handler;
                    AsyncEventHandler handler3 = (AsyncEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<AsyncEventHandler>(ref this.registNotificationUriCompleted, handler3, handler2);
                }
                while (handler != handler2);
            }
        }
        
        /// <summary>
        /// 開啟連線
        /// </summary>
        public void Open()
        {
            // The one-shot handler goes on the event before the request starts, so it is in place
            // when the result arrives.
            CreateSessionCompleted += GameSession_CreateSessionCompleted;            
            NorroNexServiceManager.LogonService.CreateGameSession(this, SecretKey, CreateSessionCompletedHandler);
        }

        /// <summary>
        /// Reads the field when the result comes in, so handlers attached after Open still receive
        /// the result.
        /// </summary>
        void CreateSessionCompletedHandler(object sender, AsyncEventArgs e)
        {
            if (createSessionCompleted != null)
            {
                this.createSessionCompleted(sender, e);
            }
        }

        /// <summary>
        /// The player handles the result before the base class does.
        /// </summary>
        internal override void OnProcessCompleted(AsyncEventArgs EventArgs)
        {
            CurrentPlayer.OnProcessCompleted(EventArgs);
            base.OnProcessCompleted(EventArgs);            
        }

        /// <summary>
        /// 關閉Session連線
        /// </summary>
        public void Close()
        {
            // The valid branch passes the event delegate as it stands now, so handlers added after
            // this call are not notified. The invalid branch reports SessionInvalid at once.
            if (IsValid)
            {
                NorroNexServiceManager.LogonService.CloseGameSession(this, closeSessionCompleted);
            }
            else if (closeSessionCompleted != null)
            {
                closeSessionCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ElviRix.Service.ErrorHandler.ErrorCodes.SessionInvalid)));
            }

            //save cache   
            SaveCache();
        }

        /// <summary>
        /// 詢問Game Service更新訊息
        /// </summary>
        public void Query()
        {
            // Like Close, this passes the current delegate and not a forwarding method.
            if (IsValid)
            {                
                NorroNexServiceManager.LogonService.QuerySession(this, querySessionCompleted);
            }
            else if (querySessionCompleted != null)
            {                
                querySessionCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ElviRix.Service.ErrorHandler.ErrorCodes.SessionInvalid)));
            }
        }

        /// <summary>
        /// This passes the forwarding method GetLeaderboardIdentityHandler, which reads the event
        /// field only when the result arrives.
        /// </summary>
        public void GetLeaderboardIdentity()
        {
            if (IsValid)
            {                
                NorroNexServiceManager.GameService.GetLeaderboardIdentity(this, GetLeaderboardIdentityHandler);
            }
            else if (getLeaderboardIdentityHandler != null)
            {
                getLeaderboardIdentityHandler(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ElviRix.Service.ErrorHandler.ErrorCodes.SessionInvalid)));
            }            
        }

        void GetLeaderboardIdentityHandler(object sender, AsyncEventArgs e)
        {
            if (getLeaderboardIdentityHandler != null)
            {
                this.getLeaderboardIdentityHandler(sender, e);
            }
        }

        /// <summary>
        /// 取得線上玩家列表
        /// </summary>
        public void GetOnlinePlayers()
        {
            // Defaults to the first page of 30 players, starting at offset 0.
            GetOnlinePlayers(0, 30);
        }

        /// <summary>
        /// 取得線上玩家列表
        /// </summary>
        /// <param name="offset">表單起始列數</param>
        /// <param name="page_Size">表單筆數</param>
        public void GetOnlinePlayers(int offset, int page_Size)
        {
            // Negative values throw before the session is checked, even when it is invalid. A
            // value of 0 is accepted for both arguments.
            if (offset < 0)
            {
                throw new ArgumentException("Offset must be greater than 0");
            }
            else if (page_Size < 0)
            {
                throw new ArgumentException("Size must be greater than 0");
            }
            if (IsValid)
            {
                NorroNexServiceManager.GameService.GetOnlinePlayer(this, offset, page_Size, GetOnlinePlayersHandler);
            }
            else if (getOnlinePlayersCompleted != null)
            {                
                getOnlinePlayersCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ElviRix.Service.ErrorHandler.ErrorCodes.SessionInvalid)));
            }

        }

        void GetOnlinePlayersHandler(object sender, AsyncEventArgs e)
        {
            if (getOnlinePlayersCompleted != null)
            {
                this.getOnlinePlayersCompleted(sender, e);
            }
        }

        /// <summary>
        /// A null URI throws before anything else runs. An invalid session reports
        /// InvalidSessionCredential, not SessionInvalid. The request carries the URI as a string
        /// and the device's unique ID.
        /// </summary>
        public void RegisterNotificationUri(Uri channelUri)
        {
            if (channelUri == null)
            {
                throw new NullReferenceException("Channel Uri can not be null");
            }            
            if (this != null && IsValid)
            {
                NorroNexServiceManager.LogonService.RegisterNotificationUri(this, SecretKey, channelUri.ToString(), NorroNexDeviceManager.GetDeviceUniqueID(), RegistNotificationUriHandler);
            }
            else if (registNotificationUriCompleted != null)
            {
                registNotificationUriCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ElviRix.Service.ErrorHandler.ErrorCodes.InvalidSessionCredential)));
            }
        }
       
        void RegistNotificationUriHandler(object sender, AsyncEventArgs e)
        {
            if (registNotificationUriCompleted != null)
            {
                this.registNotificationUriCompleted(sender, e);
            }
        }
        #region SocialProvider
        /// <summary>
        /// There is no IsValid check here. The state is set to IsRequesting before the request
        /// starts.
        /// </summary>
        public void GetSocialProviders()
        {
            SNSProvidersState = SocialProvidersStatus.IsRequesting;
            NorroNexServiceManager.SocialService.GetSocialProviders(this, GetSocialProvidersHandler);
        }

        void GetSocialProvidersHandler(object sender, AsyncEventArgs e)
        {
            // The final state is set before subscribers run, so they can read SNSProvidersState
            // from inside their handler.
            SNSProvidersState = e.Result.ReturnValue ? SocialProvidersStatus.RequestSucceed : SocialProvidersStatus.RequestFailed;
            if (getSocialProvidersCompleted != null)
            {
                this.getSocialProvidersCompleted(sender, e);
            }
        }
        #endregion
        #endregion

        #region SocialLogin
        private string m_SocialLoginToken;

        /// <summary>
        /// The token that ties a sign-in on a social network's login page to this session: the
        /// page is opened with it and MyPlayer.SocialLogin() asks the server for its result. It is
        /// made on first use and stays until ResetSocialLoginToken.
        /// </summary>
        public string SocialLoginToken
        {
            get
            {
                if (m_SocialLoginToken == null)
                {
                    ResetSocialLoginToken();
                }
                return m_SocialLoginToken;
            }
        }

        /// <summary>
        /// Name of the social network the player signs in with, shown once the sign-in succeeds.
        /// </summary>
        public string SocialLoginProviderName { get; set; }

        /// <summary>
        /// Makes a new token, so a retried sign-in never reuses the one of a failed attempt.
        /// </summary>
        public void ResetSocialLoginToken()
        {
            // Format "N" gives 32 hex digits without hyphens.
            m_SocialLoginToken = Guid.NewGuid().ToString("N");
        }
        #endregion

        /// <summary>
        /// 玩家ID
        /// </summary>
        public string ID
        {
            get;
            internal set;
        }
        /// <summary>
        /// Session玩家
        /// </summary>  
        public virtual MyPlayer CurrentPlayer
        {
            // Throws instead of returning null.
            get
            {
                if (m_CurrentPlayer == null)
                {
                    throw new NotSupportedException("You need call Initialize method before get Current Player.");
                }
                return m_CurrentPlayer;
            }
            // Also hands the new player to Achievements when it exists. The session's Owner
            // property is left unchanged.
            set
            {
                this.m_CurrentPlayer = value;
                if (this.Achievements != null)
                {
                    this.Achievements.Owner = value;
                }
            }
        }
        /// <summary>
        /// 程序片段擁有者,當前session Root game
        /// </summary>
        public virtual Player Owner
        {
            get;
            set;
        }
        /// <summary>
        /// 非正式用戶ID
        /// </summary>
        public string AnonymousID
        {
            get;
            internal set;
        }
        /// <summary>
        /// A null, empty or all-space ID such as " " counts as invalid. Every API method above uses
        /// this check to choose between calling the service and reporting an error.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return ID != null && ID.Trim() != "";
            }
        }
        /// <summary>
        /// Session狀態
        /// </summary>
        public FeatureStates States
        {
            get;
            internal set;
        }

        public long TimeOut
        {
            get;
            internal set;
        }
        /// <summary>
        /// 取得目前遊戲排行榜列表
        /// </summary>
        public List<LeaderboardProfile> LeaderboardProfiles
        {
            // This is the same list instance created in the constructor, never null, so changes
            // made through it are live.
            get
            {

                return m_LeaderboardProfiles;
            }
        }

        public GameAchievement Achievements
        {
            get;
            internal set;
        }
        /// <summary>
        /// 目前在線用戶
        /// </summary>
        public List<OnlinePlayer> OnlinePlayers
        {
            // This is the live list created in the constructor and never replaced.
            get
            {
                return m_OnlinePlayers;
            }
        }

        #region SocialProvider
        /// <summary>
        /// 可以進行SNS Login的清單
        /// </summary>
        internal List<SNSProvider> WritableSNSProviders
        {
            // Returns the backing list itself, so internal code can fill it in place. SNSProviders
            // then shows the changes.
            get
            {
                return _SNSProviders;
            }
        }
        /// <summary>
        /// Where the request for the SNS providers stands.
        /// </summary>
        public SocialProvidersStatus SNSProvidersState
        {
            get;
            internal set;
        }
        public System.Collections.ObjectModel.ReadOnlyCollection<SNSProvider> SNSProviders
        {
            get
            {
                // A new read-only wrapper is made on each read. It wraps the live list, so later
                // changes to the providers show through it.
                return new System.Collections.ObjectModel.ReadOnlyCollection<SNSProvider>(_SNSProviders);
            }
        }
        #endregion

        public bool IsLoginSameDevice
        {
            get;
            internal set;
        }
    }
}
