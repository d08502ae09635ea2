/*
 * Links a social-network provider to the signed-in player, or signs in through one, by opening the
 * provider's page in the phone browser and checking the outcome when the app comes back.
 * ConnectProvider or Retry calls CallTask, which marks a flow as pending and launches the browser.
 * Deactivated saves the flow fields to the phone's state store, and Activated restores them,
 * waiting for a valid session first if needed. Verification runs through the session's providers
 * request for linking, or through a token-based social login followed by that request.
 * CurrentSession_GetSocialProvidersCompleted then decides success or failure and switches between
 * the progress, success and failure layouts. Closing raises a shared static event carrying the
 * contract it found, which may be null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Phone.Shell;
using ElviRix.Controls;
using ElviRix.Features;
using System.Linq;
using ElviRix.Service;
using ElviRix.Font;
using Microsoft.Phone.Tasks;
using System.ComponentModel;

namespace ElviRix.Forms
{
    class NorroNexSocialConnectForm : NorroNexForm
    {
        //back button
        NorroNexButton m_BackButton;

        //pivot
        NorroNexPivot m_Pivot;

        //connect failed button
        NorroNexButton m_ButtonRetry;

        //connect failed button
        NorroNexButton m_ButtonCancel;

        //ok button
        NorroNexButton m_ButtonOk;

        //photo control
        NorroNexPhotoControl m_Photo;

        //display the title
        NorroNexLabel m_LabelTitle;

        //display the messages when failed
        NorroNexLabel m_LabelDescription;

        //connecting progress bar
        NorroNexProgressBar m_ProgressBar;

        //connecting tips
        NorroNexLabel m_ProgressTips;

        /// <summary>
        /// Login URL of the chosen provider. It is the base of the browser address, it must be
        /// non-empty for verification after a restore, and SocialLoginSuccess uses it to find the
        /// provider name.
        /// </summary>
        string _ConnectUrl;       
        /// <summary>
        /// ID of the chosen provider, matched against contract and provider IDs when the result is
        /// checked.
        /// </summary>
        string _ProviderId;
        /// <summary>
        /// True when the session's player was non-anonymous at ConnectProvider. It picks linking
        /// (true) or social login (false) for the URL, the verification and the handling of the
        /// reply.
        /// </summary>
        bool _IsHaveLogin;
        /// <summary>
        /// A fresh GUID for each browser launch. It is sent as Token when not logged in and then
        /// passed to SocialLogin to claim the result.
        /// </summary>
        string _socialLoginToken;
        /// <summary>
        /// Pending flags for the two flows. CallTask sets them, Deactivated saves them, they decide
        /// what Activated verifies, and they make DrawBackground clear to black.
        /// </summary>
        bool _IsConnecting;
        bool _IsSocialLogining;

        /// <summary>
        /// When true, the next providers reply is treated as left over from an earlier request
        /// rather than as the answer to this verification; the providers callback handles it
        /// differently.
        /// </summary>
        bool _WaitFirstRequest;

        /// <summary>
        /// Contract for _ProviderId found on the current player; it is handed to the completed
        /// event when the form closes.
        /// </summary>
        SNSContract _Contract;

        #region Event
        
        /// <summary>
        /// Static, so one handler is shared by every instance of this form.
        /// </summary>
        private static event EventHandler<SoicalConnectCompletedArgs> _SocialConnectCompleted;

        /// <summary>
        /// Assigns rather than adds, so each call replaces the handler set before it, and passing
        /// null clears it.
        /// </summary>
        internal void AddSoicalConnectCompletedEventHandler(EventHandler<SoicalConnectCompletedArgs> hanlder)
        {
            _SocialConnectCompleted = hanlder;
        }

        #endregion 

        /// <summary>
        /// Builds every control up front, so LoadContent and the flow methods can rely on them
        /// existing; m_Title is a base-class field set to fixed text.
        /// </summary>
        protected internal NorroNexSocialConnectForm(NorroNexFormManager manager)
            : base(manager)
        {
            this.m_Title = "Connect Success";

            //Init
            InitControls();
        }

        /// <summary>
        /// Places every control with fixed pixel rectangles per screen mode; the pivot widths show
        /// 800 pixels of width for landscape and 480 for portrait. Every control except the
        /// progress bar and its tips is set hidden here.
        /// </summary>
        private void InitControls()
        {
            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Visible = false;
            // Both screen modes put the back button in the same place.
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            }
            else
            {
                m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            }
            m_BackButton.Click += new EventHandler(m_BackButton_Click);

            AddControl(m_BackButton);

            m_Pivot = new NorroNexPivot(this);
            m_Pivot.Visible = false;
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_Pivot.LeftSpace = 100;
                // The pivot holds a single page. Its name is replaced later with failure or
                // success text through Items[0].
                m_Pivot.AddPage(AppResources.SicialConnectSocialConncet);

                this.m_Pivot.Rectangle = new Rectangle(0, 35, 800, 70);
            }
            else
            {
                m_Pivot.LeftSpace = 15;
                m_Pivot.AddPage(AppResources.SicialConnectSocialConncet);

                this.m_Pivot.Rectangle = new Rectangle(0, 70, 480, 70);
            }
            AddControl(this.m_Pivot);

            //fail button1
            m_ButtonRetry = new NorroNexButton(this);
            m_ButtonRetry.Text = AppResources.SocialConnectRetryButton;
            m_ButtonRetry.Visible = false;
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_ButtonRetry.Rectangle = new Rectangle(70, 410, 180, 50);
            }
            else
            {
                m_ButtonRetry.Rectangle = new Rectangle(15, 730, 180, 50);
            }
            m_ButtonRetry.Click += new EventHandler(m_ButtonRetry_Click);
            AddControl(m_ButtonRetry);
            //fail button2
            m_ButtonCancel = new NorroNexButton(this);
            m_ButtonCancel.Text = AppResources.SocialConnectCancelButton;
            m_ButtonCancel.Visible = false;
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_ButtonCancel.Rectangle = new Rectangle(560, 410, 180, 50);
            }
            else
            {
                m_ButtonCancel.Rectangle = new Rectangle(270, 730, 180, 50);
            }
            m_ButtonCancel.Click += new EventHandler(m_ButtonCancel_Click);
            AddControl(m_ButtonCancel);
            //fail description
            m_LabelDescription = new NorroNexLabel(this);
            // Filled later by ConnectFailed or SocialLoginFailed with the error text.
            m_LabelDescription.Text = "";
            m_LabelDescription.Visible = false;
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_LabelDescription.Rectangle = new Rectangle(100, 125, 600, 200);
            }
            else
            {
                m_LabelDescription.Rectangle = new Rectangle(12, 155, 456, 500);
            }
            m_LabelDescription.Multiline = true;
            m_LabelDescription.FontScale = 0.8f;
            AddControl(m_LabelDescription);

            //progress bar
            m_ProgressBar = new NorroNexProgressBar(this);
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                this.m_ProgressBar.Rectangle = new Rectangle(160, 280, 50, 50);
            }
            else
            {
                this.m_ProgressBar.Rectangle = new Rectangle(0, 500, 50, 50);
            }
            AddControl(m_ProgressBar);

            //Progress tips
            m_ProgressTips = new NorroNexLabel(this);
            // This text is kept across retries; only its visibility changes, through
            // ShowProgressBar.
            m_ProgressTips.Text = AppResources.SocialConnectValidating;
            m_ProgressTips.FontScale = 0.9f;
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_ProgressTips.Rectangle = new Rectangle(300, 220, 380, 55);
            }
            else
            {
                m_ProgressTips.Rectangle = new Rectangle(150, 440, 380, 55);
            }
            AddControl(m_ProgressTips);

            //Ok button
            m_ButtonOk = new NorroNexButton(this);
            m_ButtonOk.Visible = false;
            m_ButtonOk.Text = AppResources.SocialLoginResultOkButton;
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_ButtonOk.Rectangle = new Rectangle(350, 380, 150, 50);
            }
            else
            {
                m_ButtonOk.Rectangle = new Rectangle(180, 680, 150, 50);
            }
            m_ButtonOk.Click += new EventHandler(m_ButtonOk_Click);
            AddControl(m_ButtonOk);

            //avatar
            m_Photo = new NorroNexPhotoControl(this);
            m_Photo.Visible = false;
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_Photo.Rectangle = new Rectangle(290, 165, 100, 100);
            }
            else
            {
                m_Photo.Rectangle = new Rectangle(20, 160, 100, 100);
            }
            AddControl(m_Photo);

            // Shows the player's title once a social login succeeds.
            m_LabelTitle = new NorroNexLabel(this);
            m_LabelTitle.Text = "";
            m_LabelTitle.Visible = false;
            if (FormManager.ScreenMode == ScreenMode.Landscape)
            {
                m_LabelTitle.Rectangle = new Rectangle(425, 185, 300, 50);
            }
            else
            {
                m_LabelTitle.Rectangle = new Rectangle(145, 185, 370, 100);
            }
            AddControl(m_LabelTitle);
        }

        /// <summary>
        /// Ok is shown only in the success layout of a social login. It clears the URL and token so
        /// a later Deactivated saves neither, then closes, which raises the completed event.
        /// </summary>
        private void m_ButtonOk_Click(object sender, EventArgs e)
        {
            _ConnectUrl = null;
            _socialLoginToken = null;
            Close();
        }

        /// <summary>
        /// Clears flow state without closing the form or changing what is shown; _IsSocialLogining
        /// is left as it is.
        /// </summary>
        private void m_BackButton_Click(object sender, EventArgs e)
        {
            _ConnectUrl = null;
            _IsConnecting = false;
            _ProviderId = null;
            _socialLoginToken = null;
        }

        /// <summary>
        /// Resets the URL, the connecting flag and the provider ID before closing; the completed
        /// event still gets whatever _Contract holds.
        /// </summary>
        private void m_ButtonCancel_Click(object sender, EventArgs e)
        {
            //Reset
            _ConnectUrl = null;
            _IsConnecting = false;
            _ProviderId = null;

            Close();
        }

        /// <summary>
        /// CallTask already resets the UI to the progress view, so the lines after it repeat part
        /// of that reset.
        /// </summary>
        private void m_ButtonRetry_Click(object sender, EventArgs e)
        {
            RetryBindingProvider();
            ShowProgressBar(true);
            this.m_ButtonRetry.Visible = false;
            this.m_ButtonCancel.Visible = false;
            this.m_LabelDescription.Visible = false;
        }

        /// <summary>
        /// The bar and its tips are always shown or hidden together.
        /// </summary>
        private void ShowProgressBar(bool bShow)
        {
            this.m_ProgressBar.Visible = bShow;
            this.m_ProgressTips.Visible = bShow;
        }

        /// <summary>
        /// Retry and Cancel reuse button textures loaded by path from the form manager's content,
        /// before the base content loads.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = FormManager.Content;

            this.m_ButtonRetry.Image = content.Load<Texture2D>("Images/ButtonOk_50");
            this.m_ButtonCancel.Image = content.Load<Texture2D>("Images/ButtonBack_50");

            base.LoadContent();
        }

        /// <summary>
        /// Failure layout for linking: back button, pivot, Retry, Cancel and the error text. Photo,
        /// title and Ok are not touched here, so they keep their earlier visibility.
        /// </summary>
        private void ConnectFailed(string error)
        {
            ShowProgressBar(false);

            this.m_BackButton.Visible = true;
            this.m_Pivot.Visible = true;
            this.m_ButtonRetry.Visible = true;
            this.m_ButtonCancel.Visible = true;
            this.m_LabelDescription.Visible = true;

            this.m_Pivot.Items[0].Name = AppResources.SocialConnectConnectFailed;
            this.m_LabelDescription.Text = error;
        }

        /// <summary>
        /// Saves the flow so a restarted process can resume after the browser. Strings are stored
        /// only when non-empty, so an older value already under the same key stays in the store and
        /// Activated reads it back.
        /// </summary>
        public override void Deactivated()
        {
            base.Deactivated();

            if (!string.IsNullOrEmpty(_ConnectUrl))
            {
                PhoneApplicationService.Current.State["ConnectUrl"] = _ConnectUrl;
            }
            if (!string.IsNullOrEmpty(_ProviderId))
            {
                PhoneApplicationService.Current.State["ProviderId"] = _ProviderId;
            }
            if (!string.IsNullOrEmpty(_socialLoginToken))
            {
                PhoneApplicationService.Current.State["SocialLoginToken"] = _socialLoginToken;
            }
            // The three flags are written on every deactivation, whatever their value.
            PhoneApplicationService.Current.State["IsConnecting"] = _IsConnecting;
            PhoneApplicationService.Current.State["IsSocialLogining"] = _IsSocialLogining;
            PhoneApplicationService.Current.State["IsHaveLogin"] = _IsHaveLogin;
        }

        /// <summary>
        /// A preserved instance still has its fields in memory, so it verifies directly. Otherwise
        /// fields come back from the state store, but only when StartupMode is Activate.
        /// </summary>
        public override void Activated(ActivatedEventArgs e)
        {
            base.Activated(e);

            // A preserved instance verifies from its in-memory flags alone, without the URL or
            // session checks of the restore path below.
            if (e.IsApplicationInstancePreserved)
            {
                if (_IsHaveLogin)
                {
                    if (_IsConnecting)
                    {
                        VerifyConnectResult();
                    }
                }
                else
                {
                    if (_IsSocialLogining)
                    {
                        VerifySocialLoginResult();
                    }
                }
            }
            else
            {
                // Only a startup by reactivation restores fields; any other startup mode leaves
                // them at their defaults.
                if (PhoneApplicationService.Current.StartupMode == StartupMode.Activate)
                {
                    if (PhoneApplicationService.Current.State.ContainsKey("ConnectUrl"))
                    {
                        _ConnectUrl = (string)PhoneApplicationService.Current.State["ConnectUrl"];
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("IsConnecting"))
                    {
                        _IsConnecting = (bool)PhoneApplicationService.Current.State["IsConnecting"];
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("ProviderId"))
                    {
                        _ProviderId = (string)PhoneApplicationService.Current.State["ProviderId"];
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("IsSocialLogining"))
                    {
                        _IsSocialLogining = (bool)PhoneApplicationService.Current.State["IsSocialLogining"];
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("IsHaveLogin"))
                    {
                        _IsHaveLogin = (bool)PhoneApplicationService.Current.State["IsHaveLogin"];
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("SocialLoginToken"))
                    {
                        _socialLoginToken = (string)PhoneApplicationService.Current.State["SocialLoginToken"];
                    }
                    //session
                    if (NorroNexGameManager.CurrentSession != null
                        && !NorroNexGameManager.CurrentSession.IsValid)
                    {
                        // A session that exists but is not yet valid defers verification to
                        // CreateSessionCompleted; a null or already valid session goes straight to
                        // the checks below.
                        NorroNexGameManager.CurrentSession.CreateSessionCompleted += CurrentSession_CreateSessionCompleted;
                    }
                    else
                    {
                        //Verify
                        if (_IsHaveLogin)
                        {
                            // Linking needs both the restored URL and the connecting flag. For
                            // example, a restore with IsConnecting true but no ConnectUrl key
                            // verifies nothing.
                            if (!string.IsNullOrEmpty(_ConnectUrl)
                            && _IsConnecting)
                            {
                                VerifyConnectResult();
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(_ConnectUrl)
                           && _IsSocialLogining)
                            {
                                VerifySocialLoginResult();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same checks as the restored-activation path once the session has been created.
        /// </summary>
        private void CurrentSession_CreateSessionCompleted(object sender, AsyncEventArgs e)
        {
            //Verify
            if (_IsHaveLogin)
            {
                if (!string.IsNullOrEmpty(_ConnectUrl)
                   && _IsConnecting)
                {
                    VerifyConnectResult();
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(_ConnectUrl)
                   && _IsSocialLogining)
                {
                    VerifySocialLoginResult();
                }
            }
        }

        #region SocialConnect

        /// <summary>
        /// Records the provider, then picks the flow from the player type. If the session is null
        /// or invalid, _IsHaveLogin keeps its earlier value, which is false on a new form.
        /// </summary>
        public void ConnectProvider(SNSProvider provider)
        {
            _ConnectUrl = provider.LoginUrl;
            _ProviderId = provider.ID;
            
            if (NorroNexGameManager.CurrentSession != null
                && NorroNexGameManager.CurrentSession.IsValid)
            {
                if (NorroNexGameManager.CurrentSession.CurrentPlayer.Type != PlayerType.Anonymous)
                {
                    _IsHaveLogin = true;
                }
                else
                {
                    _IsHaveLogin = false;
                }
            }
            
            CallTask();
        }

        /// <summary>
        /// Repeats the launch with the same provider and flow; CallTask makes a new token for it.
        /// </summary>
        private void RetryBindingProvider()
        {
            CallTask();
        }

        /// <summary>
        /// The UI reset and the pending flag come before the browser opens. Show hands control to
        /// the browser and the app deactivates, and Deactivated must find the flag already set.
        /// </summary>
        private void CallTask()
        {
            try
            {
                //Reset UI
                ResetUI();

                if (!_IsHaveLogin)
                {
                    _IsSocialLogining = true;
                }
                else
                {
                    _IsConnecting = true;
                }

                IsManuallyDeactivated = true;

                // A new GUID on each call, so a retry never reuses the previous token.
                _socialLoginToken = Guid.NewGuid().ToString();

                var task = new WebBrowserTask();
                string url = string.Empty;
                // Linking sends the player's ID, while login sends the token. For example,
                // ConnectUrl U and player ID 42 give "U?MemberId=42", and login gives "U?Token="
                // followed by the GUID; the query is appended with a bare '?'.
                if (_IsHaveLogin)
                {
                    url = string.Format("{0}?MemberId={1}", _ConnectUrl, ((Player)NorroNexGameManager.CurrentSession.CurrentPlayer).ID);
                }
                else
                {
                    url = string.Format("{0}?Token={1}", _ConnectUrl, _socialLoginToken);
                }
                // A URL that is not absolute makes the Uri constructor throw. The catch below
                // ignores it, so the form stays on the progress view with the pending flag set.
                task.Uri = new Uri(url, UriKind.Absolute);
                task.Show();
            }
            catch (Exception)
            {

            }
        }

        #region Connect

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription even when
        /// verification runs twice. When providers were never requested or the last request failed,
        /// it requests now and the next reply is the answer; otherwise the next reply is flagged as
        /// a leftover.
        /// </summary>
        private void VerifyConnectResult()
        {
            NorroNexGameManager.CurrentSession.GetSocialProvidersCompleted -= CurrentSession_GetSocialProvidersCompleted;
            NorroNexGameManager.CurrentSession.GetSocialProvidersCompleted += CurrentSession_GetSocialProvidersCompleted;
            if (NorroNexGameManager.CurrentSession.SNSProvidersState == SocialProvidersStatus.RequestFailed
                || NorroNexGameManager.CurrentSession.SNSProvidersState == SocialProvidersStatus.NotRequest)
            {
                NorroNexGameManager.CurrentSession.GetSocialProviders();
                _WaitFirstRequest = false;
            }
            else
            {
                _WaitFirstRequest = true;
            }
            
        }

        /// <summary>
        /// Shared by both flows. A reply is first screened through _WaitFirstRequest, then ends the
        /// flow with success, a not-found failure or a request error.
        /// </summary>
        private void CurrentSession_GetSocialProvidersCompleted(object sender, AsyncEventArgs e)
        {
            //Only Connect
            if (_WaitFirstRequest)
            {
                _WaitFirstRequest = false;
                // For linking, the flagged reply is dropped and a fresh request is sent; the
                // handler stays subscribed for that request's reply.
                if (_IsHaveLogin)
                {
                    NorroNexGameManager.CurrentSession.GetSocialProviders();

                    return;
                }
                else
                {
                    // For login, the flagged reply counts only when the player already holds a
                    // contract for this provider and is of Social type. Otherwise it returns still
                    // subscribed, and since _WaitFirstRequest is now false, the next reply skips
                    // these checks. A null player is processed at once.
                    if (NorroNexGameManager.CurrentSession.CurrentPlayer != null)
                    {
                        _Contract = NorroNexGameManager.CurrentSession.CurrentPlayer.SNSContracts.FirstOrDefault(s => s.Provider != null && s.Provider.ID == _ProviderId);
                        if (_Contract == null)
                        {
                            return;
                        }
                        else
                        {
                            if (NorroNexGameManager.CurrentSession.CurrentPlayer.Type != PlayerType.Social)
                            {
                                return;
                            }
                        }
                    }
                }
            }

            // From here the flow ends: the flags are cleared and the handler is removed, so no
            // later reply reaches this form.
            _IsConnecting = false;
            _IsSocialLogining = false;
            
            NorroNexGameManager.CurrentSession.GetSocialProvidersCompleted -= CurrentSession_GetSocialProvidersCompleted;

            //Success
            var result = e.Result;
            if (result.ReturnValue)
            {
                // Success also needs a contract for _ProviderId on the current player; a
                // successful providers request alone is not enough.
                _Contract = NorroNexGameManager.CurrentSession.CurrentPlayer == null ? null : NorroNexGameManager.CurrentSession.CurrentPlayer.SNSContracts.FirstOrDefault(s => s.Provider != null && s.Provider.ID == _ProviderId);
                if (_Contract != null)
                {
                    var provider = _Contract.Provider;
                    // Linking closes at once, while login shows the success layout, whose texts
                    // player_SocialLoginCompleted filled earlier.
                    if (_IsHaveLogin)
                    {
                        _ConnectUrl = null;
                        _socialLoginToken = null;
                        Close();
                    }
                    else
                    {
                        ShowLoginSuceessUI();
                    }
                    // Removes the saved keys so a later restore of the app does not resume a
                    // finished flow.
                    _ConnectUrl = null;
                    if (PhoneApplicationService.Current.State.ContainsKey("ConnectUrl"))
                    {
                        PhoneApplicationService.Current.State.Remove("ConnectUrl");
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("IsConnecting"))
                    {
                        PhoneApplicationService.Current.State.Remove("IsConnecting");
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("ProviderId"))
                    {
                        PhoneApplicationService.Current.State.Remove("ProviderId");
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("IsSocialLogining"))
                    {
                        PhoneApplicationService.Current.State.Remove("IsSocialLogining");
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("IsHaveLogin"))
                    {
                        PhoneApplicationService.Current.State.Remove("IsHaveLogin");
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("SocialLoginToken"))
                    {
                        PhoneApplicationService.Current.State.Remove("SocialLoginToken");
                    }
                }
                else
                {
                    // Linking without a contract shows an error naming the provider when the
                    // session lists it; otherwise it closes with a null contract.
                    if (_IsHaveLogin)
                    {                        
                        var connectProvider = NorroNexGameManager.CurrentSession.SNSProviders.FirstOrDefault(s => s.ID == _ProviderId);
                        if (connectProvider != null)
                        {
                            ConnectFailed(string.Format(AppResources.SocialConnectNotConnected, connectProvider.Name));
                        }
                        else
                        {
                            Close();
                        }
                    }
                    else
                    {
                        // Login without a contract shows the failure layout; the description text
                        // is not set on this path.
                        ShowLoginFailedUI();
                    }
                }
            }
            else
            {
                //Not determined error
                string errorStr = null;
                // Network errors get fixed text. Other errors pass the message, then the code, as
                // format arguments.
                if (ErrorHandler.IsNetworkError(result.ErrorCode))
                {
                    errorStr = Strings.NetworkInvalid;
                }
                else
                {
                    errorStr = string.Format(Strings.ConnectRetry, result.ErrorMessage, result.ErrorCode);
                }

                ConnectFailed(errorStr);
            }
        }

        #endregion Connect

        #region SocialLogin

        private void VerifySocialLoginResult()
        {
            // Needs a URL and a session; otherwise nothing happens and the pending flags stay set.
            if (!string.IsNullOrEmpty(_ConnectUrl) && NorroNexGameManager.CurrentSession != null)
            {
                NorroNexGameManager.CurrentSession.GetSocialProvidersCompleted -= CurrentSession_GetSocialProvidersCompleted;
                NorroNexGameManager.CurrentSession.GetSocialProvidersCompleted += CurrentSession_GetSocialProvidersCompleted;
                // Unlike VerifyConnectResult, this does not request providers in either case (the
                // login result does). It only sets how the next providers reply is treated.
                if (NorroNexGameManager.CurrentSession.SNSProvidersState == SocialProvidersStatus.RequestFailed
                || NorroNexGameManager.CurrentSession.SNSProvidersState == SocialProvidersStatus.NotRequest)
                {
                    _WaitFirstRequest = false;
                }
                else
                {
                    _WaitFirstRequest = true;
                }

                // Logs in with the same token that went out in the browser URL. On success, its
                // reply handler requests providers, and the providers callback then decides the
                // outcome.
                MyPlayer player = new MyPlayer(NorroNexGameManager.CurrentSession);
                player.SocialLoginCompleted += player_SocialLoginCompleted;
                player.SocialLogin(_socialLoginToken);
            }
        }

        /// <summary>
        /// Fills the success texts only; ShowLoginSuceessUI makes them visible.
        /// </summary>
        private void SocialLoginSuccess(XImage photo, string userTitle, string socialProviderName)
        {
            m_Pivot.Items[0].Name = string.Format(AppResources.SocialLoginResultLoginSucess, socialProviderName);
            m_Photo.Photo = photo;
            m_LabelTitle.Text = userTitle;
        }

        /// <summary>
        /// Progress view: every control except the bar and its tips is hidden.
        /// </summary>
        private void ResetUI()
        {
            this.m_BackButton.Visible = false;
            this.m_Pivot.Visible = false;
            this.m_Photo.Visible = false;
            this.m_LabelTitle.Visible = false;
            this.m_ButtonOk.Visible = false;

            ShowProgressBar(true);
            this.m_ButtonRetry.Visible = false;
            this.m_ButtonCancel.Visible = false;
            this.m_LabelDescription.Visible = false;
        }

        /// <summary>
        /// Success layout for social login: photo, title and Ok are shown, and the progress and
        /// failure controls are hidden.
        /// </summary>
        private void ShowLoginSuceessUI()
        {
            this.m_BackButton.Visible = true;
            this.m_Pivot.Visible = true;
            this.m_Photo.Visible = true;
            this.m_LabelTitle.Visible = true;
            this.m_ButtonOk.Visible = true;

            ShowProgressBar(false);
            this.m_ButtonRetry.Visible = false;
            this.m_ButtonCancel.Visible = false;
            this.m_LabelDescription.Visible = false;
        }

        /// <summary>
        /// Finds the provider by LoginUrl rather than by ID; when none matches, an empty name goes
        /// into the success text.
        /// </summary>
        private void SocialLoginSuccess()
        {
            var provider = NorroNexGameManager.CurrentSession.SNSProviders.FirstOrDefault(s => s.LoginUrl == _ConnectUrl);
            string providerName = string.Empty;
            if (provider != null)
            {
                providerName = provider.Name;
            }

            var player = NorroNexGameManager.CurrentSession.CurrentPlayer;

            this.SocialLoginSuccess(player.Photo, player.Title, providerName);
        }

        /// <summary>
        /// Failure layout for social login: Retry, Cancel and the description are shown, and the
        /// photo, title and Ok are hidden.
        /// </summary>
        private void ShowLoginFailedUI()
        {
            this.m_BackButton.Visible = true;
            this.m_Pivot.Visible = true;
            this.m_Photo.Visible = false;
            this.m_LabelTitle.Visible = false;
            this.m_ButtonOk.Visible = false;

            ShowProgressBar(false);
            this.m_ButtonRetry.Visible = true;
            this.m_ButtonCancel.Visible = true;
            this.m_LabelDescription.Visible = true;
        }

        /// <summary>
        /// Sets texts only; ShowLoginFailedUI handles visibility.
        /// </summary>
        private void SocialLoginFailed(string error)
        {
            this.m_Pivot.Items[0].Name = AppResources.SocialLoginResultLoginFailed;
            this.m_LabelDescription.Text = error;
        }

        /// <summary>
        /// Unsubscribes from the MyPlayer that raised it, since VerifySocialLoginResult creates a
        /// new one each time.
        /// </summary>
        private void player_SocialLoginCompleted(object sender, AsyncEventArgs e)
        {
            var result = e.Result;
            MyPlayer mp = (sender as MyPlayer);
            mp.SocialLoginCompleted -= player_SocialLoginCompleted;
            if (e.Result.ReturnValue)
            {
                SocialLoginSuccess();

                // Only the token is cleared. _IsSocialLogining stays set until the providers
                // callback, whose request goes out here, ends the flow.
                _socialLoginToken = null;
                NorroNexGameManager.CurrentSession.GetSocialProviders();
            }
            else
            {
                // A failed login ends the flow here, without the providers request.
                _IsSocialLogining = false;

                string errorStr = null;
                if (ErrorHandler.IsNetworkError(result.ErrorCode))
                {
                    errorStr = Strings.NetworkInvalid;
                }
                else
                {
                    errorStr = string.Format(Strings.LogonRetry, result.ErrorMessage, result.ErrorCode);
                }

                SocialLoginFailed(errorStr);

                ShowLoginFailedUI();
            }
        }

        #endregion SocialLogin

        /// <summary>
        /// Raises the shared event after base closing on every close that reaches here, with
        /// _Contract null when no contract was found.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (_SocialConnectCompleted != null)
            {
                _SocialConnectCompleted(this, new SoicalConnectCompletedArgs(_Contract));
            }
        }

        /// <summary>
        /// While either flow is pending, for example from CallTask until the providers callback,
        /// the screen is cleared to plain black instead of the base background.
        /// </summary>
        protected override void DrawBackground()
        {
            if (_IsSocialLogining || _IsConnecting)
            {
                FormManager.GraphicsDevice.Clear(Color.Black);
            }
            else
            {
                base.DrawBackground();
            }
        }

        #endregion SocialConnect

    }
}
