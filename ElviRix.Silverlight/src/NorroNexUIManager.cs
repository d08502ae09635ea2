/*
 * Routes a phone app's root frame to this library's pages and drives a background notification
 * poll while those pages are on screen. Initialize runs once and records the app. It also sets the
 * language and game version, creates a stopped two-second timer, captures the synchronization
 * context and hooks session completion and app lifecycle events. Each Show method calls Validate,
 * gets the cached frame from GetFrame, passes a session or login check, and then navigates to a
 * page URI. Extra data reaches the page through query strings or through static fields on the
 * page, which are set before Navigate. The frame's Navigated hook starts the timer on this
 * library's pages and stops it elsewhere.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ElviRix.Features;
using ElviRix.Silverlight.Forms;
using ElviRix.Silverlight.Utility;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace ElviRix.Silverlight
{
    /// <summary>
    /// Static entry point for the library's pages. Initialize must run once with the app and
    /// session before any Show method, or Validate throws.
    /// </summary>
    public static class NorroNexUIManager
    {                
        /// <summary>
        /// Set once in Initialize and read by session_CreateSessionCompleted, which posts the
        /// profile name update through it.
        /// </summary>
        static SynchronizationContext _CurrrentContext;
        /// <summary>
        /// Set by Initialize, or by GetFrame from Application.Current when Initialize never ran;
        /// Validate requires it to be non-null.
        /// </summary>
        static Application _App;
        /// <summary>
        /// Created only in SetTimer during Initialize, so before that StartTimer and StopTimer find
        /// it null and do nothing.
        /// </summary>
        static DispatcherTimer _Timer;

        #region Initialization
        /// <summary>
        /// Guards the one-time setup in Initialize; nothing in this class resets it, so the setup
        /// cannot run a second time.
        /// </summary>
        static bool _IsInitialized = false;

        static string GetGameVersion(Application app)
        {
            string str = app.GetType().Assembly.FullName;

            int s = str.IndexOf("Version=");
            // Assumes a comma follows the version; with none, e is -1 and Substring throws.
            int e = str.IndexOf(",", s);
            string ver = str.Substring(s + 8, e - s - 8);

            return ver;
        }
        
        /// <summary>
        /// The null checks run before the initialized flag is read, so passing a null app or
        /// session still throws after a successful first call.
        /// </summary>
        public static void Initialize(Application app,GameSession session)
        {
            if (app == null)
            {
                throw new ArgumentNullException("app");
            }
            
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            
            // Repeat calls are ignored, so event handlers are attached only once and the first app
            // and session stay in effect.
            if (!_IsInitialized)
            {
                // Stored first so that GetFrame and Validate can use this app rather than falling
                // back to Application.Current.
                _App = app;
                
                // Reads the UI culture of the thread that calls Initialize, so the language is
                // fixed by that thread's culture at this moment.
                SetServiceLanguageSetting();
                // The version comes from the assembly that declares the app's type, so it is the
                // game's version, not this library's.
                NorroNexGameManager.GameVersion = GetGameVersion(app);
                // The timer only exists after this call; it stays stopped until a navigation to
                // one of this library's pages starts it.
                SetTimer();

                // Captured here so session_CreateSessionCompleted can post back to this thread; if
                // Initialize runs with no current context a default context is used instead.
                _CurrrentContext = SynchronizationContext.Current ?? new SynchronizationContext();
                
                // Only the first session passed in gets its name copied into the parameters.
                session.CreateSessionCompleted += session_CreateSessionCompleted;
                _IsInitialized = true;

                // Lifecycle events are forwarded so the session can be paused, resumed and closed
                // with the app.
                PhoneApplicationService.Current.Activated += Current_Activated;
                PhoneApplicationService.Current.Deactivated += Current_Deactivated;
                PhoneApplicationService.Current.Closing += Current_Closing;
            }
        }

        static void Current_Closing(object sender, ClosingEventArgs e)
        {
            // Closes only a live session; a missing or already invalid one is left alone.
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid)
            {
                NorroNexGameManager.CurrentSession.Close();
            }
        }

        static void Current_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Deactivation is forwarded with no arguments, while activation passes its event args
            // on so the game manager can inspect how the app was restored.
            NorroNexGameManager.Deactivated();
        }

        static void Current_Activated(object sender, ActivatedEventArgs e)
        {
            NorroNexGameManager.Activated(e);
        }

        /// <summary>
        /// For example, a UI culture of "zh-TW" that the manifest lists gives SimplifiedChinese,
        /// "fr-FR" listed in the manifest gives English through the default branch, and any
        /// unlisted culture gives English through the else branch.
        /// </summary>
        static void SetServiceLanguageSetting()
        {
            CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
            // Only cultures the manifest lists as resources are matched; all others fall back to
            // English.
            if (ManifestParser.ContainsResource(ci))
            {
                // Matching is on the exact culture name, so a listed culture whose name is neither
                // "zh-CN" nor "zh-TW" falls to English.
                switch (ci.Name)
                {
                    case "zh-CN":
                    // Both Chinese cultures map to the simplified setting.
                    case "zh-TW":
                        NorroNexGameManager.LanguageSetting = LanguageSetting.SimplifiedChinese;
                        break;
                    default:
                        NorroNexGameManager.LanguageSetting = LanguageSetting.English;
                        break;
                }
            }
            else
            {
                NorroNexGameManager.LanguageSetting = LanguageSetting.English;
            }
        }

        static void SetTimer()
        {
            // Created stopped; navigation to one of the library's pages starts it.
            _Timer = new DispatcherTimer();
            // Hours, minutes, seconds: the interval is two seconds, and the 30-tick count in
            // _Timer_Tick depends on it.
            _Timer.Interval = new TimeSpan(0, 0, 2);
            _Timer.Tick += new EventHandler(_Timer_Tick);
        }

        /// <summary>
        /// Shared by _Timer_Tick, which counts and resets it, and StopTimer, which zeroes it;
        /// internal, so other code in this assembly can also reach it.
        /// </summary>
        internal static int RequestInterval = 0;
        /// <summary>
        /// Does nothing unless a valid session exists and its current player is present and not
        /// anonymous, so anonymous play neither counts ticks nor shows popups.
        /// </summary>
        static void _Timer_Tick(object sender, EventArgs e)
        {
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid)
            {
                if (NorroNexGameManager.CurrentSession.CurrentPlayer != null && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                {
                    // Counts only while a signed-in, non-anonymous player exists; StopTimer resets
                    // it to zero so a fresh page visit waits the full count again.
                    RequestInterval++;
                    // The timer ticks every 2 seconds, so the list is fetched on every 30th tick,
                    // about once a minute; popups below still run on every tick.
                    if (RequestInterval >= 30)
                    {
                        // Reset right after the fetch so the next one waits another 30 ticks. For
                        // example, after StartTimer with the count at 0, the first fetch comes on
                        // tick 30, about 60 seconds later.
                        NotificationComponent.GetList(_Timer);
                        RequestInterval = 0;
                    }
                    // The timer itself is handed to each notification call.
                    NotificationComponent.ShowNotification(_Timer);
                    NotificationComponent.PopupFollowDeveloperTask(_Timer);
                }
            }
        }

        /// <summary>
        /// Zeroes the tick count even when the timer is already stopped, so every return to a
        /// library page restarts the 30-tick wait.
        /// </summary>
        static void StopTimer()
        {
            if (_Timer != null)
            {
                RequestInterval = 0;
                _Timer.Stop();
            }
        }

        /// <summary>
        /// Leaves the tick count alone; StopTimer is the only place here that resets it.
        /// </summary>
        static void StartTimer()
        {
            // Checking IsEnabled avoids restarting an already running timer on every navigation.
            if (_Timer != null && !_Timer.IsEnabled)
            {
                _Timer.Start();
            }
        }

        /// <summary>
        /// Subscribed only to the session passed to the first Initialize call.
        /// </summary>
        static void session_CreateSessionCompleted(object sender, AsyncEventArgs e)
        {
            // The completion may arrive off the UI thread, so the work is posted back to the
            // context captured in Initialize.
            _CurrrentContext.Post((SendOrPostCallback)delegate(object s)
            {
                GameSession gs = sender as GameSession;
                // Only a successful result that carries a profile updates the game name; a failed
                // creation leaves the stored name unchanged.
                if (e.Result.ReturnValue && gs.Profile != null)
                {
                    if (_CurrrentContext != null)
                    {
                        // The profile name is stored in the shared parameters, where the library's
                        // pages can read it.
                        SetGameName(gs.Profile.Name);
                    }
                }
            }, null);
        }

        /// <summary>
        /// A null name is stored as an empty string.
        /// </summary>
        static void SetGameName(object name)
        {
            // A non-null name must be a string, since the cast throws for any other type.
            NorroNexParameters.Parameters.GameName = name == null ? string.Empty : (string)name;
        }
        #endregion       

        /// <summary>
        /// Passes straight through to the shared parameters with no Validate call, so it can be set
        /// before or after Initialize.
        /// </summary>
        public static ImageSource Background
        {
            get
            {
                return NorroNexParameters.Parameters.Background;
            }
            set
            {
                NorroNexParameters.Parameters.Background = value;
            }
        }

        /// <summary>
        /// Runs at the start of Show methods before GetFrame. A null RootVisual also fails the type
        /// test, so Show methods throw until the app's root visual has been set.
        /// </summary>
        static void Validate()
        {
            if (_App == null)
            {
                throw new InvalidOperationException("NorroNexSLFormManager must be initialized.");
            }
            // Page navigation needs a PhoneApplicationFrame root, so any other root visual is
            // rejected.
            if (!(_App.RootVisual is PhoneApplicationFrame))
            {
                throw new InvalidOperationException("Invalid app.");
            }
        }

        #region Forms operation

        /// <summary>
        /// Cached on the first successful GetFrame and never cleared here, so a later change of the
        /// app's root visual is not picked up.
        /// </summary>
        private static PhoneApplicationFrame _CurrrentFrame = null;
        /// <summary>
        /// Caches the root frame on first success and hooks Navigated once; later calls return the
        /// cached frame. Returns null while no root visual exists, and callers then do nothing.
        /// </summary>
        internal static PhoneApplicationFrame GetFrame()
        {
            if (_CurrrentFrame != null)
            {
                return _CurrrentFrame;
            }
            if (_App == null)
            {
                // Falls back to the running application when Initialize was never called.
                _App = Application.Current;
            }
            if (_App == null)
            {
                return null;
            }
            if (_App.RootVisual == null)
            {
                return null;
            }
            // A root visual that is not a frame casts to null, nothing is cached, and the next
            // call tries again.
            _CurrrentFrame = _App.RootVisual as PhoneApplicationFrame;
            if (_CurrrentFrame != null)
            {
                // Hooked only on the call that fills the cache, so the handler is attached once
                // even though GetFrame runs on every Show call.
                _CurrrentFrame.Navigated += new NavigatedEventHandler(_CurrrentFrame_Navigated);
            }
            return _CurrrentFrame;
        }

        /// <summary>
        /// This is the only place that starts or stops the polling timer, so polling follows which
        /// page the frame currently shows.
        /// </summary>
        static void _CurrrentFrame_Navigated(object sender, NavigationEventArgs e)
        {
            Page tmpPage = e.Content as Page;
            if (tmpPage != null)
            {
                // Gets this library's assembly, because the code runs here; game pages come from
                // the game's own assembly and fail the comparison.
                System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
                Type p = tmpPage.GetType();
                // Polling runs only while a page from this library's own assembly is shown; any
                // game page or non-Page content stops it.
                if (p.Assembly == a)
                {
                    StartTimer();
                }
                else
                {
                    StopTimer();
                }
            }
            else
            {
                StopTimer();
            }

        }

        #endregion

        #region Game UIs

        /// <summary>
        /// Shows the pattern the Show methods share: Validate throws if the app is not set up, a
        /// null frame or a failed session check makes the call do nothing, and otherwise the frame
        /// navigates.
        /// </summary>
        public static void ShowGameCenter()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                    // The "/ElviRix.Silverlight;component/" prefix points the URI at a XAML page
                    // compiled into that named assembly rather than into the game.
                    pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/GameCenterPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// The branch taken depends on how many leaderboard profiles the current session holds.
        /// </summary>
        public static void ShowLeaderboard()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                    // With several leaderboards the player picks one first; with exactly one, its
                    // page opens directly; with none, nothing opens.
                    if (NorroNexGameManager.CurrentSession.LeaderboardProfiles.Count > 1)
                    {
                        pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LeaderboardSelectionPage.xaml", UriKind.Relative));
                    }
                    else if (NorroNexGameManager.CurrentSession.LeaderboardProfiles.Count == 1)
                    {
                        // The profile is handed over through a static field, so it must be set
                        // before navigating.
                        LeaderboardPage._Profile = NorroNexGameManager.CurrentSession.LeaderboardProfiles[0];
                        // LeaderboardPage reads the profile from its static field rather than from
                        // the query string.
                        pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LeaderboardPage.xaml", UriKind.Relative));
                    }
            }
        }

        /// <summary>
        /// Follows the same session-gated pattern as ShowGameCenter, with no page data.
        /// </summary>
        public static void ShowOnlinePlayer()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                    pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/OnlinePlayerPage.xaml", UriKind.Relative));
            }
        }

        public static void ShowAchievement()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                     pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/AchievementPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Internal, so only code in this library opens the achievement profile page.
        /// </summary>
        internal static void ShowAchievementsProfile()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                    pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/AchievementProfilePage.xaml", UriKind.Relative));
            }
        }

        public static void ShowAnnouncement()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                    pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/AnnouncementPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// The public overload always passes false, so the friends page gets refresh=false; a
        /// refresh request needs the internal overload.
        /// </summary>
        public static void ShowFriend()
        {
            ShowFriend(false);
        }

        internal static void ShowAnnouncementProfile()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/AnnouncementProfilePage.xaml", UriKind.Relative));
            }
        }

        #endregion

        #region People,Account operations

        /// <summary>
        /// The cast picks the EventHandler overload, so no completion handler is attached.
        /// </summary>
        public static void ShowLogon()
        {
            ShowLogon((EventHandler)null);            
        }

        public static void ShowLogon(EventHandler handler)
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                // The handler is registered before navigation so it is in place when the page
                // loads; a null handler is passed through as is.
                LoginAndRegisterPage.AddLoginEventHandler(handler);
                    pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LoginAndRegisterPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// The cast picks the overload that takes a category and a handler, so no completion
        /// handler is attached.
        /// </summary>
        public static void ShowLogon(LogonPageCategory category)
        {
            ShowLogon(category, (EventHandler)null);           
        }

        /// <summary>
        /// Unlike the plain overload, this one can tell the page which category to show, but only
        /// for anonymous players.
        /// </summary>
        public static void ShowLogon(LogonPageCategory category,EventHandler handler)
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                    LoginAndRegisterPage.AddLoginEventHandler(handler);
                    // The category reaches the page only for anonymous players; signed-in players
                    // get the plain page.
                    if (NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                    {
                        // The query value is the enum member's name, so renaming a
                        // LogonPageCategory member changes what the page receives.
                        pFrame.Navigate(new Uri(string.Format("/ElviRix.Silverlight;component/Forms/LoginAndRegisterPage.xaml?category={0}", category.ToString()), UriKind.Relative));
                    }
                    else
                    {
                        pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/LoginAndRegisterPage.xaml", UriKind.Relative));
                    }
            }
        }

        /// <summary>
        /// Opens the featured list by default, giving "?type=featured".
        /// </summary>
        public static void ShowMoreGames()
        {
            ShowMoreGames(FeaturedType.Featured);
        }

        public static void ShowMoreGames(FeaturedType FeaturedType)
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                string tmpString = "/ElviRix.Silverlight;component/Forms/FeaturedGamePage.xaml";
                // Each known type maps to a lowercase query value; for example, FeaturedType.Hot
                // gives "FeaturedGamePage.xaml?type=hot".
                switch (FeaturedType)
                {
                    case FeaturedType.Featured:
                        tmpString += "?type=featured";
                        break;
                    case FeaturedType.Hot:
                        tmpString += "?type=hot";
                        break;
                    case FeaturedType.MostOnline:
                        tmpString += "?type=mostonline";
                        break;
                    case FeaturedType.New:
                        tmpString += "?type=new";
                        break;
                    case FeaturedType.Recent:
                        tmpString += "?type=recent";
                        break;
                    default:
                        // An unlisted type still navigates, with an empty type value.
                        tmpString += "?type=";
                        break;
                }
                pFrame.Navigate(new Uri(tmpString, UriKind.Relative));
            }
        }

        /// <summary>
        /// The profile must be non-null because its fields are read directly. ID is appended as is,
        /// while text fields are escaped and nulls become empty; for example, a name "A&amp;B" is
        /// sent as "A%26B" so its ampersand does not split the query.
        /// </summary>
        internal static void ShowGameProfile(GameProfile profile)
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                string tmpString = "/ElviRix.Silverlight;component/Forms/GameProfilePage.xaml";
                tmpString += "?ID=" + profile.ID;
                tmpString += "&Name=" + Uri.EscapeDataString(profile.Name ?? string.Empty);
                tmpString += "&Developer=" + Uri.EscapeDataString(profile.Developer ?? string.Empty);
                tmpString += "&url=" + Uri.EscapeDataString(profile.ImageUrl ?? string.Empty);
                // The description goes through a static field rather than the query string.
                GameProfilePage.GameDescription = profile.Description;
                pFrame.Navigate(new Uri(tmpString, UriKind.Relative));
            }
        }

        /// <summary>
        /// Builds the same query as the profile overload from loose values; ID is not escaped, so
        /// it must already be URI-ready text.
        /// </summary>
        internal static void ShowGameProfile(string ID,string Name,string Developer,string Url)
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                string tmpString = "/ElviRix.Silverlight;component/Forms/GameProfilePage.xaml";
                tmpString += "?ID=" + ID;
                tmpString += "&Name=" + Uri.EscapeDataString(Name ?? string.Empty);
                tmpString += "&Developer=" + Uri.EscapeDataString(Developer ?? string.Empty);
                tmpString += "&url=" + Uri.EscapeDataString(Url ?? string.Empty);
                pFrame.Navigate(new Uri(tmpString, UriKind.Relative));
            }
        }

        /// <summary>
        /// Public alias for the internal thread list method.
        /// </summary>
        public static void ShowMessageThread()
        {
            ShowMessageThreadList();
        }

        /// <summary>
        /// Gated by CheckLogin rather than CheckSession, unlike the game pages.
        /// </summary>
        internal static void ShowMessageThreadList()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            // Message and friend pages require a signed-in player, not just a session.
            if (pFrame != null && NorroNexGuide.CheckLogin())
            {
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/MessageThreadListPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Login-gated like the other message pages.
        /// </summary>
        internal static void ShowMessage()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckLogin())
            {
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/MessagesPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Login-gated like the other message pages.
        /// </summary>
        internal static void ShowSendMessage()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckLogin())
            {
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/SendMessagePage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Login-gated like the other message pages.
        /// </summary>
        internal static void ShowToPlayerSelection()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckLogin())
            {
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/ToPlayerSelectionPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// The refresh flag always reaches the page as an explicit "true" or "false" query value.
        /// </summary>
        internal static void ShowFriend(bool isRefresh)
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckLogin())
            {
                string tmpString = "/ElviRix.Silverlight;component/Forms/FriendsListPage.xaml";
                if (isRefresh)
                {
                    tmpString += "?refresh=true";
                }
                else
                {
                    tmpString += "?refresh=false";
                }
                pFrame.Navigate(new Uri(tmpString, UriKind.Relative));
            }
        }

        /// <summary>
        /// Player profile and medal pages use the session check, not the login check.
        /// </summary>
        internal static void ShowPlayerProfile()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/PlayerProfilePage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Session-gated like the player profile page.
        /// </summary>
        internal static void ShowPlayerMedals()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/PlayerMedalsPage.xaml", UriKind.Relative));
            }
        }

        #endregion

        /// <summary>
        /// Always opens in New mode. Unlike ShowUpdateStatus(UpdateStatusType.New), it takes no
        /// screenshot of its own and uses only the image passed in. Empty or null content adds no
        /// query.
        /// </summary>
        public static void ShowUpdateStatus(BitmapSource image,string content)
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                // Static fields configure the page before it is created, so they are all set
                // before Navigate.
                UpdateStatusPage._Tag = true;
                UpdateStatusPage._Type = UpdateStatusType.New;
                if (image != null)
                {
                    // The source image is copied into a WriteableBitmap; with no image, any
                    // earlier screenshot field is left as it was.
                    WriteableBitmap wbmp = new WriteableBitmap(image);
                    UpdateStatusPage._ScreenShot = wbmp;
                }
                
                string tmpString = "/ElviRix.Silverlight;component/Forms/UpdateStatusPage.xaml";
                if (!string.IsNullOrEmpty(content))
                {
                    // The content is escaped so characters such as '&' or '?' stay part of the
                    // value.
                    tmpString += "?content=" + Uri.EscapeDataString(content);
                }
                pFrame.Navigate(new Uri(tmpString, UriKind.Relative));
            }
        }

        /// <summary>
        /// The comment must be non-null because its Publisher is read in the guard.
        /// </summary>
        internal static void ShowUpdateStatus(NorroNexStatus comment)
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            // Replies need a publisher to address; without one nothing opens.
            if (pFrame != null && NorroNexGuide.CheckSession() && comment.Publisher != null)
            {
                UpdateStatusPage._Tag = true;
                UpdateStatusPage._Type = UpdateStatusType.Reply;

                string tmpString = "/ElviRix.Silverlight;component/Forms/UpdateStatusPage.xaml";
                // A null publisher title is sent as an empty commentTo value.
                tmpString += "?commentTo=" + Uri.EscapeDataString(comment.Publisher.Title ?? string.Empty);

                pFrame.Navigate(new Uri(tmpString, UriKind.Relative));
            }
        }

        /// <summary>
        /// A value not listed in the switch leaves _Type as an earlier call set it, while _Tag is
        /// still set and the page still opens.
        /// </summary>
        internal static void ShowUpdateStatus(UpdateStatusType updateStatusType)
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                switch (updateStatusType)
                {
                    case UpdateStatusType.New:
                        // Only a new status takes a fresh screenshot of the current screen.
                        UpdateStatusPage._ScreenShot = ScreenShot.Screenshot();
                        UpdateStatusPage._Type = UpdateStatusType.New;
                        break;
                    case UpdateStatusType.Reply:
                        UpdateStatusPage._Type = UpdateStatusType.Reply;
                        break;
                    case UpdateStatusType.Comment:
                        UpdateStatusPage._Type = UpdateStatusType.Comment;
                        break;
                    case UpdateStatusType.Repost:
                        UpdateStatusPage._Type = UpdateStatusType.Repost;
                        break;
                }

                UpdateStatusPage._Tag = true;
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/UpdateStatusPage.xaml", UriKind.Relative));
            }
        }

        internal static void ShowStatusContent()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/StatusContentPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// The provider check comes before Validate, so a null provider throws
        /// ArgumentNullException even when the app is not initialized. This overload always opens
        /// with type=1.
        /// </summary>
        public static void ShowSocialConnect(SNSProvider provider, EventHandler<SocialConnectCompletedEventArgs> connectCompleted)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                SocialConnectPage._Provider = provider;
                SocialConnectPage.AddConnectEventHandler(connectCompleted);
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/SocialConnectPage.xaml?type=1", UriKind.Relative));
            }
        }

        /// <summary>
        /// Sets neither SocialConnectPage._Provider nor a handler, so the page sees whatever an
        /// earlier public call left there. AccountLogin gives type=0 and UpdateState gives type=1.
        /// </summary>
        internal static void ShowSocialConnect(SocialConnectType ConnectType)
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                string tmpString = "/ElviRix.Silverlight;component/Forms/SocialConnectPage.xaml";
                // Any other connect type opens the page with no type value.
                if (ConnectType == SocialConnectType.AccountLogin)
                {
                    tmpString += "?type=0";
                }
                else if (ConnectType == SocialConnectType.UpdateState)
                {
                    tmpString += "?type=1";
                }
                
                pFrame.Navigate(new Uri(tmpString, UriKind.Relative));
            }
        }

        /// <summary>
        /// Player search is the public default.
        /// </summary>
        public static void ShowSearch()
        {
            ShowSearch(ElviRix.Silverlight.Forms.SearchType.Player);
        }

        /// <summary>
        /// The cast picks the three-argument overload, so no result handler is attached.
        /// </summary>
        internal static void ShowSearch(SearchType type)
        {
            ShowSearch(type, (EventHandler<ChosenSearchResultArgs>)null);
        }

        /// <summary>
        /// A search type other than Game or Player opens the page with no type query.
        /// </summary>
        internal static void ShowSearch(SearchType type, EventHandler<ChosenSearchResultArgs> handler)
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                string targetString = "/ElviRix.Silverlight;component/Forms/SearchPage.xaml";
                if (type == SearchType.Game)
                {
                    targetString += "?type=game";
                }
                else if (type == SearchType.Player)
                {
                    targetString += "?type=player";
                }
                // The handler is registered even when null and before navigation, matching how the
                // login page gets its handler.
                SearchPage.AddChosenSearchResultEventHandler(handler);
                pFrame.Navigate(new Uri(targetString, UriKind.Relative));
            }
        }

        /// <summary>
        /// Session-gated with no page data.
        /// </summary>
        internal static void ShowTask()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/TaskPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Session-gated; the page gets no data from this method.
        /// </summary>
        internal static void ShowPictureView()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            if (pFrame != null && NorroNexGuide.CheckSession())
            {
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/PictureViewPage.xaml", UriKind.Relative));
            }
        }

        /// <summary>
        /// Validate still runs, so an uninitialized app or a root visual that is not a frame still
        /// throws.
        /// </summary>
        internal static void ShowSettings()
        {
            Validate();
            PhoneApplicationFrame pFrame = GetFrame();
            // Settings need only the frame, not a session.
            if (pFrame != null)
            {
                pFrame.Navigate(new Uri("/ElviRix.Silverlight;component/Forms/SettingsPage.xaml", UriKind.Relative));
            }
        }
    }
}
