/*
 * Keeps a static, older API for showing the game UI and opening a session; each call forwards to
 * NorroNexUIManager. The Show methods forward only when a current session exists and a page is
 * passed. The page is not used beyond that check, and the logon variants also require the session
 * to be valid. Opening a session needs the constructor that takes a secret key to run first,
 * because OpenSession reads the key it stores in a static field and passes the stored App on. The
 * file also defines the event args that carry the contract of a connected social network.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows.Media.Imaging;
using ElviRix.Features;
using ElviRix.Silverlight.Forms;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight
{
    /// <summary>
    /// Carries the contract of the connected social network to the connectCompleted handler. The
    /// contract is set once in the constructor and has a private setter.
    /// </summary>
    public class SocialConnectCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 创建SocialConnectCompletedEventArgs类实例
        /// </summary>
        /// <param name="contract"></param>
        public SocialConnectCompletedEventArgs(SNSContract contract)
        {
            Contract = contract;
        }
        /// <summary>
        /// 获取链接的社交网络的联系支持对象
        /// </summary>
        public SNSContract Contract { get; private set; }
    }

    /// <summary>
    /// Legacy static entry points; each forwards to NorroNexUIManager once a session exists.
    /// </summary>
    [Obsolete("This method is obsolete, it has been replaced by ElviRix.Silverlight.NorroNexUIManager")]
    public class NorroNexSLFormManager
    {
        #region Properties

        /// <summary>
        /// Only stored and returned; nothing here applies it to a page. The same holds for
        /// SupportedOrientation.
        /// </summary>
        static PageOrientation m_Orientation = PageOrientation.Portrait;
        /// <summary>
        /// 获取和设置XBoX Live UI的屏幕方向属性
        /// </summary>
        [Obsolete("This property has been obsoleted, it has been not supported")]
        public static PageOrientation Orientation
        {
            get { return m_Orientation; }
            set { m_Orientation = value; }
        }

        static SupportedPageOrientation m_SupportedOrientation = SupportedPageOrientation.PortraitOrLandscape;
        /// <summary>
        /// 获取和设置XBox Live UI屏幕的支持方向
        /// </summary>
        [Obsolete("This property has been obsoleted, it has been not supported")]
        public static SupportedPageOrientation SupportedOrientation
        {
            get { return m_SupportedOrientation; }
            set { m_SupportedOrientation = value; }
        }

        static string _BackgroundImage = null;
        /// <summary>
        /// XBox Live UI 界面背景图
        /// </summary>
        public static string BackgroundImage
        {
            get { return _BackgroundImage; }
            set
            {
                // Reacts only to a change, so setting the same string again does not rebuild the
                // bitmap.
                if (_BackgroundImage != value)
                {
                    _BackgroundImage = value;
                    Uri uri = null;
                    // RelativeOrAbsolute accepts most strings as relative URIs. If parsing fails,
                    // uri stays null and the previous Background is kept even though
                    // _BackgroundImage has changed.
                    Uri.TryCreate(_BackgroundImage, UriKind.RelativeOrAbsolute, out uri);
                    if (uri != null)
                        NorroNexParameters.Parameters.Background = new BitmapImage(uri);
                }
            }
        }

        /// <summary>
        /// XBox Live UI 应用程序
        /// </summary>
        public static System.Windows.Application App { get; internal set; }
        #endregion

        /// <summary>
        /// The force flag is not read. The call returns silently when there is no session, no page,
        /// or an invalid session.
        /// </summary>
        [Obsolete("This method has been obsoleted, it has been replaced by ElviRix.Silverlight.NorroNexUIManager.ShowLogon")]
        public static void ShowLogon(PhoneApplicationPage page, bool force = false)
        {
            if (NorroNexGameManager.CurrentSession != null && page != null)
            {
                if (!NorroNexGameManager.CurrentSession.IsValid) return;
                NorroNexUIManager.ShowLogon();
            }
        }

        /// <summary>
        /// Same guards as above; loginCompleted is passed to NorroNexUIManager.ShowLogon.
        /// </summary>
        [Obsolete("This method has been obsoleted, it has been replaced by ElviRix.Silverlight.NorroNexUIManager.ShowLogon")]
        public static void ShowLogon(PhoneApplicationPage page, EventHandler loginCompleted, bool force = false)
        {
            if (NorroNexGameManager.CurrentSession != null && page != null)
            {
                if (!NorroNexGameManager.CurrentSession.IsValid) return;
                NorroNexUIManager.ShowLogon(loginCompleted);
            }

        }

        /// <summary>
        /// Same guards; forwards only the logon page category.
        /// </summary>
        [Obsolete("This method has been obsoleted, it has been replaced by ElviRix.Silverlight.NorroNexUIManager.ShowLogon")]
        public static void ShowLogon(PhoneApplicationPage page, LogonPageCategory category, bool force = false)
        {
            if (NorroNexGameManager.CurrentSession != null && page != null)
            {
                if (!NorroNexGameManager.CurrentSession.IsValid) return;
                NorroNexUIManager.ShowLogon(category);
            }
        }

        /// <summary>
        /// Same guards; forwards both the category and the completion callback.
        /// </summary>
        [Obsolete("This method has been obsoleted, it has been replaced by ElviRix.Silverlight.NorroNexUIManager.ShowLogon")]
        public static void ShowLogon(PhoneApplicationPage page, LogonPageCategory category, EventHandler loginCompleted, bool force = false)
        {
            if (NorroNexGameManager.CurrentSession != null && page != null)
            {
                if (!NorroNexGameManager.CurrentSession.IsValid) return;
                NorroNexUIManager.ShowLogon(category, loginCompleted);
            }
        }

        /// <summary>
        /// A null provider throws before the session check. With no session or no page nothing
        /// happens, and connectCompleted is never raised.
        /// </summary>
        [Obsolete("This method has been obsoleted, it has been replaced by ElviRix.Silverlight.NorroNexUIManager.ShowSocialConnect")]
        public static void ShowSocialConnect(PhoneApplicationPage page, SNSProvider provider, EventHandler<SocialConnectCompletedEventArgs> connectCompleted)
        {
            if (provider == null)
                throw new ArgumentNullException("provider must not be null");

            if (NorroNexGameManager.CurrentSession != null && page != null)
            {
                NorroNexUIManager.ShowSocialConnect(provider, connectCompleted);
            }

        }

        /// <summary>
        /// Unlike the logon variants, this and the following Show methods do not check IsValid.
        /// </summary>
        [Obsolete("This method has been obsoleted, it has been replaced by ElviRix.Silverlight.NorroNexUIManager.ShowGameCenter")]
        public static void ShowGameCenter(PhoneApplicationPage page)
        {
            if (NorroNexGameManager.CurrentSession != null && page != null)
            {
                NorroNexUIManager.ShowGameCenter();

            }

        }

        /// <summary>
        /// Forwards to ShowLeaderboard when a session exists and a page is passed.
        /// </summary>
        [Obsolete("This method has been obsoleted, it has been replaced by ElviRix.Silverlight.NorroNexUIManager.ShowLeaderboard")]
        public static void ShowLeaderboards(PhoneApplicationPage page)
        {
            if (NorroNexGameManager.CurrentSession != null && page != null)
            {
                NorroNexUIManager.ShowLeaderboard();
            }

        }

        /// <summary>
        /// Forwards to ShowAchievement under the same session and page check.
        /// </summary>
        [Obsolete("This method has been obsoleted, it has been replaced by ElviRix.Silverlight.NorroNexUIManager.ShowAchievement")]
        public static void ShowAchievements(PhoneApplicationPage page)
        {
            if (NorroNexGameManager.CurrentSession != null && page != null)
            {
                NorroNexUIManager.ShowAchievement();
            }

        }

        /// <summary>
        /// Forwards to ShowMoreGames under the same session and page check.
        /// </summary>
        [Obsolete("This method has been obsoleted, it has been replaced by ElviRix.Silverlight.NorroNexUIManager.ShowMoreGames")]
        public static void ShowMoreGames(PhoneApplicationPage page)
        {
            if (NorroNexGameManager.CurrentSession != null && page != null)
            {
                NorroNexUIManager.ShowMoreGames();
            }

        }

        #region 获取并打开会话

        /// <summary>
        /// Throws NullReferenceException for a null app, a null key or a key of only whitespace.
        /// Both values are stored statically, so a later instance overwrites an earlier one.
        /// </summary>
        [Obsolete("suggest use NorroNexGameManger to Create game session, don't use NorroNexSLFormManger OpenSession method")]
        public NorroNexSLFormManager(System.Windows.Application app, string secretKey)
        {
            if (app == null || secretKey == null || secretKey.Trim() == "") 
                throw new NullReferenceException();

            App = app;
            m_SecretKey = secretKey;
        }

        /// <summary>
        /// Static, so any instance's OpenSession uses the key from the most recent key-taking
        /// constructor.
        /// </summary>
        static string m_SecretKey;

        /// <summary>
        /// 提供会话
        /// 由于ElviRix API 版本更新，目前建议使用XLiveGameManger的静态方法创建会话，禁止使用该方法。
        /// </summary>
        [Obsolete("suggest use NorroNexGameManger to Create game session, don't use NorroNexSLFormManger OpenSession method")]
        public void OpenSession()
        {
            // Does nothing if a current session already exists, or if no key was stored.
            if (NorroNexGameManager.CurrentSession == null && m_SecretKey != null && m_SecretKey.Trim() != "")
            {
                GameSession session = NorroNexGameManager.CreateSession(m_SecretKey);
                // The handler is attached before Open so the completion is not missed.
                // NorroNexUIManager is initialised right after Open, without waiting for that
                // completion.
                session.CreateSessionCompleted += new AsyncEventHandler(session_CreateSessionCompleted);
                session.Open();
                NorroNexUIManager.Initialize(App, session);
            }
        }

        void session_CreateSessionCompleted(object sender, AsyncEventArgs e)
        {
            if (e.Result.ReturnValue)
            {
                GameSession session = sender as GameSession;
            }
        }

        #endregion

        /// <summary>
        /// 已践用
        /// </summary>
        /// <param name="app"></param>
        /// <param name="session"></param>
        [Obsolete("This method has been obsoleted, it has been replaced by ElviRix.Silverlight.NorroNexUIManager.Initialize(Application app, GameSession session)")]
        public NorroNexSLFormManager(System.Windows.Application app, GameSession session)
        {
            // This overload only initialises NorroNexUIManager; it does not set App or the key.
            NorroNexUIManager.Initialize(app, session);
        }
    }
}
