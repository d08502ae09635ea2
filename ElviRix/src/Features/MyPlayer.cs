using System;
using System.Collections.Generic;
using ElviRix.Service;
using System.Collections.ObjectModel;
using System.Linq;
using ElviRix.Features;

namespace ElviRix.Features {
    /// <summary>
    /// Represents my player object for phone game application. This class is the provider of critical features.
    /// </summary>
    public class MyPlayer : Player {

        /// <summary>
        /// Throws on a null session because later members reach CurrentSession without checking it.
        /// The title is set to "" and the profile cleared, so a new player starts in the Start
        /// state.
        /// </summary>
        public MyPlayer(GameSession session, string AccountName, string Password, string PlayerID) {
            if (session == null) {
                throw new NullReferenceException("Game Session can not be set null");
            }
            this.CurrentSession = session;
            this.ID = PlayerID;
            this.AccountName = AccountName;
            this.Password = Password;
            this.Title = "";
            this.Profile = null;
            this.FeatureStates = Features.FeatureStates.Start;
        }

        /// <summary>
        /// All-empty credentials: the player is anonymous and the password stays null.
        /// </summary>
        public MyPlayer(GameSession session) : this(session, "","","") { }

        /// <summary>
        /// Gets Player type of current player. Default is Anonymous.
        /// </summary>
        public PlayerType Type { get; internal set; }

        /// <summary>
        /// Gets the related game session of current player.
        /// </summary>
        public GameSession CurrentSession { get; protected set; }

        /// <summary>
        /// Gets the the generated player ticket after logon successful.
        /// </summary>
        public string PlayerTicket { get; internal set; }

        /// <summary>
        /// Gets a value indicating current player is anonymous player or not.
        /// </summary>
        public Boolean IsAnonymous {
            // A null, empty or whitespace-only account name counts as anonymous. Players built
            // with the one-argument constructor are anonymous.
            get {
                return (AccountName == null || AccountName.Trim() == "");
            }
        }
        #region Password
        private string m_Password = null;
        internal string Password {
            get { return m_Password; }
            // Null or blank values are ignored and the previous value is kept. So the
            // constructor's "" leaves the password null, and a later set never clears it.
            set {
                    if (value != null && value.Trim() != "") {
                    // Only the encrypted form is stored. Reads return the encrypted text, never
                    // the plain input.
                    m_Password = CryptManager.Encrypt(value);
                }
            }
        }

        /// <summary>
        /// Stores the value as given, with no encryption and no blank check. Use it only for text
        /// that is already encrypted.
        /// </summary>
        internal void SetCryptPassword(string Pwd) {
            m_Password = Pwd;
        }

        #endregion

        #region Player State

        public FeatureStates FeatureStates { get; set; }
        #endregion

        /// <summary>
        /// Gets current location of this player.
        /// </summary>
        public XLocation MyLocation { get; internal set; }

        internal string SocialLoginSucessToken { get; set; }

        #region SNS Contracts
        private List<SNSContract> m_SNSContracts = new List<SNSContract>();
        /// <summary>
        /// Internal mutable access to the same list that SNSContracts wraps.
        /// </summary>
        internal List<SNSContract> WritableSNSContracts {
            get { return m_SNSContracts; }
        }
        /// <summary>
        /// Gets the SNS Contracts binded with this player.
        /// </summary>
        public ReadOnlyCollection<SNSContract> SNSContracts {
            // A new read-only view over the live list on each call. It reflects later changes made
            // through WritableSNSContracts.
            get { return new ReadOnlyCollection<SNSContract>(m_SNSContracts); }
        }
        #endregion

        #region Social Login
        /// <summary>
        /// Occurs when the social login agent's login process is finished.
        /// </summary>
        public event AsyncEventHandler SocialLoginCompleted;

        #endregion

        #region Logon/Logoff
        /// <summary>
        /// Occurs when the logon process has been finished.
        /// </summary>
        public event AsyncEventHandler LogonCompleted;

        /// <summary>
        /// Occurs when the logoff process has been finished.
        /// </summary>
        public event AsyncEventHandler LogoffCompleted;

        #endregion

        #region Create Account
        /// <summary>
        /// Occurs when the create new account process has been finished.
        /// </summary>
        public event AsyncEventHandler CreateAccountCompleted;
        #endregion

        #region Location
        /// <summary>
        /// Occurs when the upload location process has been finished.
        /// </summary>
        public event AsyncEventHandler UploadLocationCompleted;

        /// <summary>
        /// Occurs when the get location process has been finished.
        /// </summary>
        public event AsyncEventHandler GetLocationCompleted;

        #endregion

        #region Friends

        public event AsyncEventHandler AddFollowCompleted;

        public event AsyncEventHandler RemoveFollowCompleted;

        public event AsyncEventHandler ShowFollowCompleted;

        #endregion

        #region Logon/Logoff Methods

        /// <summary>
        /// Log on the ElviRix based on the stored AccountName and Password
        /// </summary>
        public void Logon() {
            this.Logon(this.AccountName, this.Password, false);
        }


        /// <summary>
        /// Log on the ElviRix based on the stored AccountName and Password
        /// </summary>
        /// <param name="isLoginSameDevice">A value indicates whether or not allow to login on same device</param>
        public void Logon(Boolean isLoginSameDevice)
        {
            this.Logon(this.AccountName, this.Password, isLoginSameDevice);
        }

        /// <summary>
        /// Log on the ElviRix with specified username and password
        /// </summary>
        /// <param name="Account">The login Account</param>
        /// <param name="Password">The login Password</param>
        public void Logon(String Account, String Password)
        {
            Logon(Account, Password, false);
        }

        /// <summary>
        /// Log on the ElviRix with specified username and password
        /// </summary>
        /// <param name="Account">The login Account</param>
        /// <param name="Password">The login Password</param>
        /// <param name="isLoginSameDevice">A value indicates whether or not allow to login on same device</param>
        public void Logon(String Account, String Password, Boolean isLoginSameDevice) {
            // Whitespace-only values pass this check, unlike IsAnonymous, which trims.
            if (Account == null || Account == "" || Password == null || Password == "") {
                throw new NullReferenceException("Account Name and Password can not be null");
            }
            this.AccountName = Account;
            // The stored password is already encrypted, so it is not encrypted again.
            if (Password != this.Password) {
                this.Password = Password;
            }
            // The state is reset to Start before the request, so an earlier Active state can't
            // make this player current on a stale result.
            this.FeatureStates = FeatureStates.Start;
            NorroNexServiceManager.LogonService.PlayerLogon(this, isLoginSameDevice, new AsyncEventHandler(OnLogonCompleted));
        }

        /// <summary>
        /// The session cache is saved only on success. Subscribers are notified either way, after
        /// the save.
        /// </summary>
        private void OnLogonCompleted(Object sender, AsyncEventArgs e) {

            if (e.Result.ReturnValue) {
                if (NorroNexGameManager.CurrentSession != null) {
                    NorroNexGameManager.CurrentSession.SaveCache();
                }
            }
            if (LogonCompleted != null) {
                LogonCompleted(sender, e);
            }
        }


        /// <summary>
        /// Log off current player.
        /// </summary>
        public void Logoff() {
            // No local state is cleared here. The outcome comes only through OnLogoffCompleted.
            NorroNexServiceManager.LogonService.PlayerLogoff(this, new AsyncEventHandler(OnLogoffCompleted));
        }

        private void OnLogoffCompleted(Object sender, AsyncEventArgs e) {
            if (e.Result.ReturnValue) {
                if (NorroNexGameManager.CurrentSession != null) {
                    NorroNexGameManager.CurrentSession.SaveCache();
                }
            }
            if (LogoffCompleted != null) {
                LogoffCompleted(sender, e);
            }
        }

        #endregion

        #region CreateAccount Methods

        /// <summary>
        /// Create a new account with specified username, password and title and logon the new account.
        /// </summary>
        /// <param name="accountName">The login username</param>
        /// <param name="Pwd">The login password</param>
        /// <param name="title">The title of new account</param>
        public void CreateAccount(String accountName, String Pwd, String title) {
            // All three values must be non-empty. The title is required here even though Logon
            // doesn't use it.
            if (accountName == null || accountName == "" || Pwd == null || Pwd == "" || title == null || title == "") {
                throw new NullReferenceException("User name, password and Title can not be null");
            }
            this.AccountName = accountName;
            this.Password = Pwd;
            this.Title = title;
            this.FeatureStates = FeatureStates.Start;

            NorroNexServiceManager.LogonService.CreateNewAccount(this, AccountName, Password, Title, new AsyncEventHandler(OnCreateAccountCompleted));
        }

        private void OnCreateAccountCompleted(Object sender, AsyncEventArgs e) {
            if (e.Result.ReturnValue) {
                if (NorroNexGameManager.CurrentSession != null) {
                    NorroNexGameManager.CurrentSession.SaveCache();
                }
            }
            if (CreateAccountCompleted != null) {
                CreateAccountCompleted(sender, e);
            }
        }

        #endregion

        #region Location

        public virtual void UploadLocation(String Longitude, String Latitude) {
            UploadLocation(Longitude, Latitude, "", "");
        }
        public virtual void UploadLocation(String Longitude, String Latitude, String SiteName, String Comments) {
            XLocation myLocation = new XLocation(Longitude, Latitude);
            // Null site name or comments are sent as "", so the service never receives null for
            // these fields.
            myLocation.SiteName = SiteName == null ? "" : SiteName;
            myLocation.Comments = Comments == null ? "" : Comments;

            // The caller's event is handed to the service directly. Any subscriber added after
            // this call still depends on when the service reads the delegate.
            NorroNexServiceManager.PlayerService.UploadLocation(this, myLocation, UploadLocationCompleted);
        }

        public virtual void GetLocation() {
            NorroNexServiceManager.PlayerService.GetLocation(this, this.ID, GetLocationCompleted);
        }

        #endregion

        #region Social Login
        /// <summary>
        /// The token is passed on unchecked. On success the session cache is saved before
        /// SocialLoginCompleted is raised.
        /// </summary>
        public void SocialLogin(String token) {
            NorroNexServiceManager.SocialService.GetSocialLoginResult(this, token, new AsyncEventHandler(OnSocialLoginCompleted));
        }

        /// <summary>
        /// Asks for the result of the sign-in made with the session's SocialLoginToken.
        /// </summary>
        public void SocialLogin() {
            SocialLogin(CurrentSession.SocialLoginToken);
        }

        private void OnSocialLoginCompleted(Object sender, AsyncEventArgs e) {
            if (e.Result.ReturnValue) {
                if (NorroNexGameManager.CurrentSession != null) {
                    NorroNexGameManager.CurrentSession.SaveCache();
                }
            }
            if (this.SocialLoginCompleted != null) {
                this.SocialLoginCompleted(sender, e);
            }
        }

        #endregion

        /// <summary>
        /// Occurs when current player upload player's photo process was completed
        /// </summary>
        public event AsyncEventHandler UploadPhotoCompleted;

        /// <summary>
        /// Two-step upload. The logon service first returns the upload URL in Result.Tag, then
        /// UploadPhotoManager sends the bytes. UploadPhotoCompleted is raised from whichever step
        /// ends the process.
        /// </summary>
        public virtual void UploadPhoto(Byte[] PhotoBytes) {
            if (PhotoBytes == null) {
                throw new NullReferenceException();
            }

             // The bytes are kept until the upload URL arrives. A later UploadPhoto call before
             // that replaces them, so the pending upload sends the newest bytes.
             SelectDatas = PhotoBytes;
            this.GetPhotoUrlCompleted += new AsyncEventHandler(MyPlayer_GetPhotoUrlCompleted);

            NorroNexServiceManager.LogonService.UploadPlayerPhoto(this, GetPhotoUrlCompleted);
        }
        private Byte[] SelectDatas;

        event AsyncEventHandler GetPhotoUrlCompleted;

        /// <summary>
        /// Unsubscribes itself first, so each UploadPhoto call has exactly one pending handler.
        /// Without this, repeated uploads would stack handlers and start one photo upload per
        /// stacked handler.
        /// </summary>
        void MyPlayer_GetPhotoUrlCompleted(object sender, AsyncEventArgs e) {
            this.GetPhotoUrlCompleted -= MyPlayer_GetPhotoUrlCompleted;
            // Step 1: check error
            if (e.Result.ReturnValue) {
                // Step 2: step into the real upload photo process
                string PhotoUploadUrl = e.Result.Tag as String;
                // A successful URL request with a null or blank URL is still reported as an error,
                // not passed on as success.
                if (PhotoUploadUrl != null && PhotoUploadUrl.Trim() != "" && SelectDatas != null) {

                    UploadPhotoManager UploadManager = new UploadPhotoManager();
                    UploadManager.UploadPhoto(PhotoUploadUrl, SelectDatas, UploadPhotoCompleted);
                }
                else {
                    if (UploadPhotoCompleted != null) {
                        UploadPhotoCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCodes.MissingServiceAPIPathIDError)));
                    }
                }
            }
            else {
                if (UploadPhotoCompleted != null) {
                    UploadPhotoCompleted(this, e);
                }
            }
        }

        /// <summary>
        /// Gets the binded SNS contract Info.
        /// </summary>
        /// <param name="provider">The provider of the SNS API.</param>
        /// <returns></returns>
        public SNSContract GetSNSContract(SNSProvider provider) {
            // Returns null for anonymous players or when no contract is bound. Otherwise it
            // returns the first contract whose provider ID matches, or null.
            if (IsAnonymous || SNSContracts.Count <= 0) {
                return null;
            }
            SNSContract sns = this.SNSContracts.FirstOrDefault(s => s.Provider.ID == provider.ID);
            return sns;
        }

        /// <summary>
        /// Called by remote player retrieve service send event to notify current player of the result data.
        /// If the result is ok and this player is active, it becomes the current player of its game session.
        /// </summary>
        /// <param name="EventArgs">AsyncEventArgs holds the result data.</param>
        internal override void OnProcessCompleted(AsyncEventArgs EventArgs) {
            // The player becomes the session's current player only when the result succeeded, the
            // player is Active, and it isn't already current. A failed or Start-state result
            // leaves the session's current player unchanged.
            if (EventArgs.Result.ReturnValue && this.FeatureStates == Features.FeatureStates.Active && CurrentSession.CurrentPlayer != this) {
                CurrentSession.CurrentPlayer = this;
            }

            // The base handler runs in every case, after any current-player switch.
            base.OnProcessCompleted(EventArgs);
        }

        public virtual void AddFollow(Player player) {
            if(player == null) {
                throw new NullReferenceException("Current Player of Game Session can not be null or Anonymous player");
            }

            // Anonymous players get an error through the completion event instead of an exception.
            // Only a null target throws.
            if(!IsAnonymous) {
                NorroNexServiceManager.FriendsService.AddFollow(this, player, AddFollowCompleted);
            }
            else {
                if(AddFollowCompleted != null) {
                    AddFollowCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCodes.OnlyAccessedByAnonymousPlayer)));
                }
            }
        }

        public virtual void RemoveFollow(Player player) {
            if(player == null) {
                throw new NullReferenceException("Current Player of Game Session can not be null or Anonymous player");
            }

            // Same rule as AddFollow: a null target throws, and anonymous players are refused
            // through the event.
            if(!IsAnonymous) {
                NorroNexServiceManager.FriendsService.RemoveFollow(this, player, RemoveFollowCompleted);
            }
            else {
                if(RemoveFollowCompleted != null) {
                    RemoveFollowCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCodes.OnlyAccessedByAnonymousPlayer)));
                }
            }
        }

        public virtual void ShowFollow(Player player) {
            if(player == null) {
                throw new NullReferenceException("Current Player of Game Session can not be null or Anonymous player");
            }

            // Same rule as AddFollow: a null target throws, and anonymous players are refused
            // through the event.
            if(!IsAnonymous) {
                NorroNexServiceManager.FriendsService.ShowFollow(this, player, ShowFollowCompleted);
            }
            else {
                if(ShowFollowCompleted != null) {
                    ShowFollowCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCodes.OnlyAccessedByAnonymousPlayer)));
                }
            }
        }

        #region Message
        /// <summary>
        /// Gets the latest message threads of chat history.
        /// </summary>
        public List<MessageThread> MessageThread {
            get { return m_MessageThread; }
        }
        private List<MessageThread> m_MessageThread = new List<MessageThread>();

        /// <summary>
        /// Occurs when message thread get completed.
        /// </summary>
        public event AsyncEventHandler GetMessageThreadCompleted;

        /// <summary>
        /// Gets the message threads.
        /// </summary>
        public void GetMessageThread() {
            // Default first page: offset 0, 30 threads.
            this.GetMessageThread(0, 30);
        }

        /// <summary>
        /// Gets the specified message threads.
        /// </summary>
        /// <param name="offset">index of start message</param>
        /// <param name="page_Size">total size of message will be retrieved</param>
        public void GetMessageThread(int offset, int page_Size) {
            // Zero is accepted for both offset and page size; only negative values throw.
            if(offset < 0) {
                throw new ArgumentException("offset must be greater than 0");
            }
            if(page_Size < 0) {
                throw new ArgumentException("page_Size must be greater than 0");
            }
            // The session check comes before the anonymous check, so an invalid session is
            // reported first. Both failures are reported through the event and return without a
            // request.
            if(CurrentSession == null || !CurrentSession.IsValid) {
                if(GetMessageThreadCompleted != null) {
                    GetMessageThreadCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCodes.InvalidGameSession)));
                }
                return;
            }
            if(IsAnonymous) {
                if(GetMessageThreadCompleted != null) {
                    GetMessageThreadCompleted(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult((int)ErrorCodes.OnlyAccessedByRegisteredPlayer)));
                }
                return;
            }
            // Results arrive through GetMessageThreadCompleted. The MessageThread list is not
            // filled anywhere in this class.
            NorroNexServiceManager.FriendsService.GetMessageThread(this, offset, page_Size, GetMessageThreadCompleted);
        }

        public event AsyncEventHandler SendMessageCompleted;

        /// <summary>
        /// Send a message to specified player.
        /// </summary>
        /// <param name="ToPlayer">the recipient</param>
        /// <param name="Text">message content</param>
        public void SendMessage(Player ToPlayer, string Text) {

            // When the session is missing or invalid, or the player is anonymous, nothing is sent
            // and SendMessageCompleted is not raised. The recipient and text are passed on
            // unchecked.
            if(CurrentSession != null && CurrentSession.IsValid && !this.IsAnonymous) {
                NorroNexServiceManager.FriendsService.SendMessage(this, ToPlayer, Text, SendMessageCompleted);
            }
        }
        #endregion
    }
}
