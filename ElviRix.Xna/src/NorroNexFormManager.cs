/*
 * Game component that keeps a list of forms, switches the game between Playing and Form state, and
 * in Form state updates and draws only the active form. Forms enter through ChangeActiveForm or
 * AddForm, which run their load, initialize, content and shown steps; forms found in the Closeing
 * state are removed in every Update, the last remaining form then becomes active, and an empty
 * list sends the game back to Playing. Every real state change saves or restores the touch
 * gestures and raises GameStateChanged, while PauseGame, ResumeGame and the other game methods
 * pair a state change with their own event. The component also opens or receives a game session,
 * reacts to its creation result, closes it when the phone app closes, and on deactivation stores
 * the active form's type so that form can be rebuilt by reflection after a non-preserved
 * activation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.Xna.Framework;
using ElviRix.Forms;
using ElviRix.Font;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;
using ElviRix.Features;
using ElviRix.Service;

namespace ElviRix
{
    /// <summary>
    /// ElviRix UI Manager
    /// </summary>
    public class NorroNexFormManager : DrawableGameComponent
    {
        /// <summary>
        /// Game State
        /// </summary>
        private NorroNexGameState m_LastGameState;
        /// <summary>
        /// Ordered list of open forms; when the active one is removed, the last entry in this list
        /// becomes active.
        /// </summary>
        private List<NorroNexForm> m_Forms = new List<NorroNexForm>();
        /// <summary>
        /// Static, so one content manager is shared by every form manager; it is built lazily by
        /// the first Content access and bound to the manager that made that access.
        /// </summary>
        private static NorroNexContentManager m_Content = null;
        /// <summary>
        /// NorroNex Form Manager Constrcution method.
        /// </summary>
        /// <param name="game"></param>
        /// <param name="APISecretKey"></param>
        [Obsolete("suggest use NorroNexGameManger to Create game session, don't use NorroNexFormManger OpenSession method")]
        public NorroNexFormManager(Game game, String APISecretKey)
            : base(game)
        {
            // Both checks throw NullReferenceException; a key made only of whitespace is rejected
            // as well.
            if (game == null)
            {
                throw (new NullReferenceException("Game can not be null"));
            }
            if (APISecretKey == null || APISecretKey.Trim() == "")
            {
                throw (new NullReferenceException("API Secret Key can not be null"));
            }
            // Hooks the phone app's Closing event so the current session is closed through
            // ShutdownGame.
            Microsoft.Phone.Shell.PhoneApplicationService.Current.Closing += new EventHandler<Microsoft.Phone.Shell.ClosingEventArgs>(Current_Closing);
            SecretKey = APISecretKey;
            NorroNexFormFactory.FormManager = this;
            // Goes through the GameState setter, so GameStateChanged is raised only if the field's
            // default value differs from Playing.
            GameState = NorroNexGameState.Playing;
            ElviRixFont = new ElviRixFont(game.Services);
        }

        void Current_Closing(object sender, Microsoft.Phone.Shell.ClosingEventArgs e)
        {
            ShutdownGame();
        }

        /// <summary>
        /// The Current Game Session object
        /// </summary>
        public GameSession CurrentSession
        {
            set;
            get;
        }
        /// <summary>
        /// <para>ElviRix Server API Secret Key.</para>
        /// </summary>
        public String SecretKey
        {
            protected set;
            get;
        }
        /// <summary>
        /// NorroNex Content Loaded Method.
        /// </summary>
        public NorroNexContentManager Content
        {
            get
            {
                if (m_Content == null)
                {
                    m_Content = new NorroNexContentManager(this);
                }
                return m_Content;
            }
        }
        /// <summary>
        /// Initialize method
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Load Game Content
        /// </summary>
        protected override void LoadContent()
        {
            // Only the font is loaded here; each form loads its own content when AddForm adds it.
            ElviRixFont.LoadFont();
        }
        /// <summary>
        /// Unload Game's all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // The active form is unloaded first, then every form in the list.
            if (ActiveForm != null)
            {
                ActiveForm.UnloadContent();
            }
            foreach (NorroNexForm frm in m_Forms)
            {
                frm.UnloadContent();
            }
        }
        /// <summary>
        /// Update Active form status
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Forms are updated only in Form state and never once Closed, but the closing sweep
            // below runs every frame in any state.
            if (GameState == NorroNexGameState.Form)
            {
                if (ActiveForm != null && ActiveForm.State != NorroNexFormState.Closed)
                {
                    ActiveForm.Update(gameTime);
                }
            }
            // The sweep runs after the active form's update, so a form that enters Closeing during
            // this update is removed in the same frame.
            UpdateCloseingForms();
        }
        /// <summary>
        /// Draw Active Form
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            if (GameState == NorroNexGameState.Form)
            {
                if (ActiveForm != null && ActiveForm.State != NorroNexFormState.Closed)
                {
                    ActiveForm.Draw(gameTime);
                }
            }

        }
        /// <summary>
        /// Get Active Form Object
        /// </summary>
        public NorroNexForm ActiveForm
        {
            get
            {
                return m_ActiveForm;
            }

        }
        #region Game Status
        /// <summary>
        /// Game State Changed Event Handler
        /// </summary>
        public delegate void NorroNexGameStateEventHandler(Object sender, NorroNexGameStateEventArgs e);
        /// <summary>
        /// Game State Changed Event
        /// </summary>
        public event NorroNexGameStateEventHandler GameStateChanged;
        /// <summary>
        /// Raise Game State Changed Event 
        /// </summary>
        protected void OnGameStateChanged()
        {
            // Entering Form state stores the game's enabled gestures and any other state puts them
            // back; e.g. Playing to Form saves them and Form to Playing restores them.
            if (m_GameState != NorroNexGameState.Form)
            {                
                TouchPanel.EnabledGestures = LastSupportGesture;
            }
            else
            {
                LastSupportGesture = TouchPanel.EnabledGestures;
            }
            if (GameStateChanged != null)
            {
                // The event arguments carry both the new state and the one it replaced.
                GameStateChanged(this, new NorroNexGameStateEventArgs(GameState, m_LastGameState));
            }
        }
        /// <summary>
        /// Current Game State
        /// </summary>
        public NorroNexGameState GameState
        {
            get
            {
                return m_GameState;
            }
            protected set
            {
                // Setting the current value again is ignored, so neither the gesture swap nor
                // GameStateChanged runs; e.g. LeaveGame while already in Form state only raises
                // LeaveGameEvent.
                if (m_GameState != value)
                {
                    m_LastGameState = m_GameState;
                    m_GameState = value;
                    OnGameStateChanged();
                }
            }
        }
        private NorroNexGameState m_GameState;

        public Texture2D Background
        {
            get;
            set;
        }
        public ScreenMode ScreenMode
        {
            get
            {
                Viewport vp = this.GraphicsDevice.Viewport;
                // Width is compared with the viewport bounds' height; a square viewport counts as
                // portrait.
                if (vp.Width <= this.GraphicsDevice.Viewport.Bounds.Height)
                {
                    return ScreenMode.Portrait;
                }
                else
                {
                    return ScreenMode.Landscape;
                }
            }
        }
        public BackgroundStyle BackgroundStyle
        {
            get;
            set;
        }
        /// <summary>
        /// Determine whether screen is running
        /// </summary>
        public Boolean IsRunning
        {
            get
            {
                return GameState == NorroNexGameState.Playing;
            }
        }
        /// <summary>
        /// Display Start game form.
        /// </summary>
        public void StartGame()
        {
            // The state is set before the event, and NewGameEvent is raised even if the game was
            // already Playing, since only GameStateChanged depends on an actual change.
            GameState = NorroNexGameState.Playing;
            OnStartGame();
        }
        /// <summary>
        /// Start Game form shown event
        /// </summary>
        public event EventHandler NewGameEvent;
        /// <summary>
        /// Raise Start game form shown event
        /// </summary>
        protected void OnStartGame()
        {
            if (NewGameEvent != null)
            {
                NewGameEvent(this, EventArgs.Empty);
            }
        }
        public GestureType LastSupportGesture
        {
            get;
            set;
        }
        /// <summary>
        /// Continue game status
        /// </summary>
        public void ContinueGame()
        {
            GameState = NorroNexGameState.Playing;
            OnContinueGame();
        }
        /// <summary>
        /// Continue game return event
        /// </summary>
        public event EventHandler ContinueGameEvent;
        /// <summary>
        /// Raise Continue game return Event
        /// </summary>
        protected void OnContinueGame()
        {
            if (ContinueGameEvent != null)
            {
                ContinueGameEvent(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Pause Game status
        /// </summary>
        public void PauseGame()
        {
            GameState = NorroNexGameState.Form;
            OnPauseGame();
        }
        /// <summary>
        /// Pause game event
        /// </summary>
        public event EventHandler PauseGameEvent;
        /// <summary>
        /// Raise Pause Game event
        /// </summary>
        protected void OnPauseGame()
        {
            if (PauseGameEvent != null)
            {
                PauseGameEvent(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Resume game status
        /// </summary>
        public void ResumeGame()
        {
            GameState = NorroNexGameState.Playing;
            OnResumeGame();
        }
        /// <summary>
        /// Resume game event
        /// </summary>
        public event EventHandler ResumeGameEvent;
        /// <summary>
        /// Raise Resume game event
        /// </summary>
        protected void OnResumeGame()
        {
            if (ResumeGameEvent != null)
            {
                ResumeGameEvent(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Leave game status and display main menu.
        /// </summary>
        public void LeaveGame()
        {
            GameState = NorroNexGameState.Form;
            OnLeaveGame();
        }
        /// <summary>
        /// Leave game event
        /// </summary>
        public event EventHandler LeaveGameEvent;
        /// <summary>
        /// Raise leave game event
        /// </summary>
        protected void OnLeaveGame()
        {
            if (LeaveGameEvent != null)
            {
                LeaveGameEvent(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// UI exiting event
        /// </summary>
        public event EventHandler UIExitingEvent;
        protected void OnUIExiting()
        {
            if (UIExitingEvent != null)
            {
                UIExitingEvent(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Close current game session.
        /// </summary>
        public void ShutdownGame()
        {
            if (CurrentSession != null)
                CurrentSession.Close();
        }
        /// <summary>
        /// Raise Shutdown game event
        /// </summary>
        public event EventHandler ShutdownGameEvent;
        /// <summary>
        /// Raise Shutdown game event
        /// </summary>
        protected void OnShutdownGame()
        {
            if (ShutdownGameEvent != null)
            {
                ShutdownGameEvent(this, EventArgs.Empty);
            }
        }

        #endregion
        #region Form Methods
        /// <summary>
        /// Active form.
        /// </summary>
        private NorroNexForm m_ActiveForm;
        /// <summary>
        /// Change active form
        /// </summary>
        /// <param name="form"></param>
        public void ChangeActiveForm(NorroNexForm form)
        {
            // A null form only clears the active form; the list and the game state are left
            // unchanged.
            if (form == null)
            {
                m_ActiveForm = null;
                return;
            }
            else
            {
                // A form not in the list goes through the full AddForm sequence; a known form is
                // only re-initialized, and only if it supports animation, after being marked
                // Animating.
                if (!m_Forms.Contains(form))
                {
                    AddForm(form);
                }
                else
                {
                    if (form.IsSupportAnimation)
                    {
                        form.State = NorroNexFormState.Animating;
                        form.Initialize();
                    }
                    m_ActiveForm = form;
                }
            }
            // Both non-null branches end here, so OnShown runs after the form has been added or
            // re-activated.
            form.OnShown();
        }
        /// <summary>
        /// Add form to container
        /// </summary>
        /// <param name="form"></param>
        protected internal void AddForm(NorroNexForm form)
        {
            // Order: add, make active, OnLoad, switch to Form state, Initialize, then LoadContent,
            // so controls made in Initialize exist before content is assigned to them.
            m_Forms.Add(form);
            m_ActiveForm = form;
            form.OnLoad();
            if (m_ActiveForm != null)
            {
                GameState = NorroNexGameState.Form;
            }
            form.Initialize();
            form.LoadContent();
            form.OnShown();
        }
        /// <summary>
        /// Remove form from container
        /// </summary>
        /// <param name="form"></param>
        protected void RemoveForm(NorroNexForm form)
        {
            // Removal order: unload content, drop from the list, mark Closed, raise OnClosed, and
            // then, if it was active, activate the last remaining form or clear the active form.
            if (m_Forms.Contains(form))
            {
                form.UnloadContent();
                m_Forms.Remove(form);
                form.State = NorroNexFormState.Closed;
                form.OnClosed();
                if (form == ActiveForm)
                {
                    if (m_Forms.Count > 0)
                    {
                        ChangeActiveForm(m_Forms.Last());
                    }
                    else
                    {
                        ChangeActiveForm(null);
                    }
                }
            }
            // Also runs when the form was not in the list: whenever no forms remain, the game
            // returns to Playing and UIExitingEvent is raised.
            if (m_Forms.Count <= 0)
            {
                GameState = NorroNexGameState.Playing;
                OnUIExiting();
            }
        }
        /// <summary>
        /// Update Closeing forms(remove from items)
        /// </summary>
        private void UpdateCloseingForms()
        {
            // Closing forms are collected first because RemoveForm changes m_Forms, and changing a
            // List while a foreach walks it throws InvalidOperationException.
            List<NorroNexForm> frms = new List<NorroNexForm>();
            foreach (NorroNexForm frm in m_Forms)
            {
                if (frm.State == NorroNexFormState.Closeing && m_Forms.Contains(frm))
                {
                    frms.Add(frm);
                }
            }
            if (frms.Count > 0)
            {
                foreach (NorroNexForm frm in frms)
                {
                    RemoveForm(frm);
                }
                frms.Clear();
            }
        }
        /// <summary>
        /// Close Logon Form
        /// </summary>
        internal void CloseLogonForm()
        {
            // Calls Close on every logon form in the list, not only the active one.
            foreach (NorroNexForm frm in m_Forms)
            {
                if (frm is NorroNexLogonForm)
                {
                    frm.Close();
                }
            }
        }
        #endregion
        #region Game Session
        /// <summary>
        /// suggest use NorroNexGameManger to Create game session, don't use NorroNexFormManger OpenSession method
        /// </summary>
        [Obsolete("suggest use NorroNexGameManger to Create game session, don't use NorroNexFormManger OpenSession method")]
        public void OpenSession()
        {
            // On a fresh launch as after resuming from suspension the session is created, opened
            // and its completion is handled here.
            if (NorroNexGameManager.CurrentSession == null)
            {
                // Runs only when the game manager holds no session; the completion handler is
                // attached before Open so a completion raised during Open still reaches it.
                this.CurrentSession = NorroNexGameManager.CreateSession(this.SecretKey);
                this.CurrentSession.CreateSessionCompleted += new AsyncEventHandler(CurrentSession_CreateSessionCompleted);
                this.CurrentSession.Open();
            }
        }
        /// <summary>
        /// Open Session Completed event
        /// </summary>
        public event EventHandler<AsyncEventArgs> OpenSessionCompleted;
        /// <summary>
        /// Raise Open session completed event.
        /// </summary>
        /// <param name="result"></param>
        protected void OnOpenSessionCompleted(AsyncEventArgs result)
        {
            if (OpenSessionCompleted != null)
            {
                OpenSessionCompleted(this, result);
            }
        }
        /// <summary>
        /// Create Session Completed event handler
        /// </summary>
        /// <param name="sender">must be NorroNexGameSession type</param>
        /// <param name="e">Create session result</param>
        private void CurrentSession_CreateSessionCompleted(Object sender, AsyncEventArgs e)
        {
            // On success with a non-blank GameID, the profile is fetched only if missing and the
            // leaderboard identities only if the list is empty; a false result or a blank GameID
            // skips these steps.
            AsyncProcessResult result = e.Result;
            if (result.ReturnValue)
            {
                GameSession curSession = sender as GameSession;
                if (curSession != null)
                {
                    if (curSession.GameID != null && curSession.GameID.Trim() != "")
                    {
                        //Get Profile information
                        if (curSession.Profile == null)
                        {
                            curSession.GetProfile();
                        }
                        //Get leaderboard profiles
                        if (curSession.LeaderboardProfiles.Count <= 0)
                        {
                            curSession.GetLeaderboardIdentity();
                        }
                    }
                }
            }
            else
            {
                // Network errors show a message only when IsShowWarning is set; error code 1002
                // clears the current player's account name without a message; any other error
                // shows the returned message when warnings are on.
                if (ErrorHandler.IsNetworkError(result.ErrorCode))
                {
                    if (IsShowWarning)
                    {
                        MessageBox.Show(Strings.NetworkInvalid);
                    }
                }
                else if (result.ErrorCode == 1002)
                {
                    CurrentSession.CurrentPlayer.AccountName = "";
                }
                else if (IsShowWarning)
                {
                    MessageBox.Show(result.ErrorMessage);
                }
            }
            // Raised after both success and failure, passing the same arguments the session
            // supplied.
            OnOpenSessionCompleted(e);
        }
        /// <summary>
        /// Static, so it is shared by every manager; it decides whether the creation handler shows
        /// message boxes.
        /// </summary>
        [DefaultValue(true)]
        public static Boolean IsShowWarning
        {
            get;
            set;
        }
        /// <summary>
        /// NorroNex Form Manager Construction method.
        /// </summary>
        /// <param name="game"></param>
        /// <param name="session"></param>
        public NorroNexFormManager(Game game, GameSession session)
            : base(game)
        {
            // The session is stored and its completion handler attached, but it is not opened
            // here.
            if (game == null || session == null)
            {
                throw (new NullReferenceException("Game or game session object can not be null"));
            }
            Microsoft.Phone.Shell.PhoneApplicationService.Current.Closing += new EventHandler<Microsoft.Phone.Shell.ClosingEventArgs>(Current_Closing);
            this.CurrentSession = session;
            NorroNexFormFactory.FormManager = this;
            GameState = NorroNexGameState.Playing;
            session.CreateSessionCompleted += new AsyncEventHandler(CurrentSession_CreateSessionCompleted);
            ElviRixFont = new ElviRixFont(game.Services);
        }
        #region Manager page events
        public ElviRixFont ElviRixFont
        {
            get;
            private set;
        }

        /// <summary>
        /// The game manager is told first; the active form's type is then stored if it asks for
        /// that, and every form in the list is notified.
        /// </summary>
        public void Deactivated()
        {
            NorroNexGameManager.Deactivated();
            if (ActiveForm != null)
            {
                SaveFormState(ActiveForm);
            }
            foreach (NorroNexForm frm in m_Forms)
            {
                frm.Deactivated();
            }
        }

        public void Activated(Microsoft.Phone.Shell.ActivatedEventArgs e)
        {
            // Form recreation runs only when the app instance was not preserved; the game
            // manager's Activated is also called only in that case.
            if (!e.IsApplicationInstancePreserved)
            {
                NorroNexGameManager.Activated(e);
                //restore active form state
                String formType = null;
                if (Microsoft.Phone.Shell.PhoneApplicationService.Current.State.ContainsKey("DeactivatedForm"))
                {
                    formType = Microsoft.Phone.Shell.PhoneApplicationService.Current.State["DeactivatedForm"].ToString();
                    // The key is removed as soon as it is read, so a stored form is rebuilt at
                    // most once.
                    Microsoft.Phone.Shell.PhoneApplicationService.Current.State.Remove("DeactivatedForm");
                }
                if (!String.IsNullOrEmpty(formType))
                {
                    try
                    {
                        // The stored name comes from GetType().ToString(), a full name without
                        // assembly, which Type.GetType resolves only in the calling assembly or
                        // mscorlib; any exception raised here, including a null type, is caught
                        // and ignored, and the app continues without the form.
                        Type type = Type.GetType(formType);
                        // Looks for a constructor taking exactly one NorroNexFormManager, public or
                        // not; types without one are skipped.
                        var ctors = from c in type.GetConstructors(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                                    select new { c, parameters = c.GetParameters() };
                        var ctor = (from c in ctors
                                    where c.parameters.Length == 1 && c.parameters[0].ParameterType == typeof(NorroNexFormManager)
                                    select c.c).FirstOrDefault();
                        if (ctor != null)
                        {
                            // The new form receives this manager and is shown through its own Show
                            // method.
                            NorroNexForm frm = ctor.Invoke(new object[] { this }) as NorroNexForm;
                            frm.Show();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // Every form in the list is notified whether or not the instance was preserved.
            foreach (NorroNexForm frm in m_Forms)
            {
                frm.Activated(e);
            }
        }
        #endregion

        private void SaveFormState(NorroNexForm form)
        {
            // Only forms flagged IsManuallyDeactivated are recorded; otherwise nothing is stored
            // and Activated recreates no form.
            if (form.IsManuallyDeactivated)
            {
                Microsoft.Phone.Shell.PhoneApplicationService.Current.State["DeactivatedForm"] = form.GetType().ToString();
            }
        }
        #endregion
    }
}
