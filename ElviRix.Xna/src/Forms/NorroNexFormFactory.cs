/*
 * Opens NorroNex forms by name through one shared factory instance. ShowForm checks the name and
 * the static FormManager, makes sure the manager has an open session, then maps the name to a Show
 * method. Each Show method builds a form around FormManager and calls Show on it. The static
 * Factory property returns a lazily created default instance unless RegisterFormFactory has
 * replaced it, so a subclass can override the virtual Show methods and have them used by callers
 * going through Factory. FormManager must be assigned before any form is shown.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using ElviRix.Features;

namespace ElviRix.Forms
{
    /// <summary>
    /// Only the virtual Show methods can be replaced by a registered subclass; ShowStartup and the
    /// members declared without an access keyword are private in C# and stay as written here.
    /// </summary>
    public class NorroNexFormFactory
    {
        /// <summary>
        /// Factory instance
        /// </summary>
        protected static NorroNexFormFactory m_Factory = null;

        /// <summary>
        /// Gets Form show factory instance.
        /// </summary>
        public static NorroNexFormFactory Factory
        {
            get
            {
                // The default instance is created on the first read, and only when nothing has
                // been registered before it.
                if (m_Factory == null)
                {
                    m_Factory = new NorroNexFormFactory();
                }
                return m_Factory;
            }
        }

        public static void RegisterFormFactory(NorroNexFormFactory factory)
        {
            // A null argument is ignored, so whichever instance is current, default or registered,
            // stays in place.
            if (factory != null)
            {
                m_Factory = factory;
            }
        }


        /// <summary>
        /// Gets or sets form scene manager. 
        /// </summary>
        public static NorroNexFormManager FormManager
        {
            // Static and shared by every factory instance; ShowForm throws a
            // NullReferenceException until it is set.
            get;
            set;
        }

        /// <summary>
        /// Show norronex form by maintained form name.
        /// </summary>
        /// <param name="FormName">Form name string in NorroNexFormName.</param>
        public virtual void ShowForm(string FormName)
        {
            // Whitespace-only names count as empty, so "  " throws the same way as null.
            if (FormName == null || FormName.Trim() == "")
            {
                throw new NullReferenceException("Form name can not be null");
            }

            if (FormManager == null)
            {
                throw new NullReferenceException("Create NorroNexFormManager instances before show norronex form.");
            }
            // The session is opened before the name is matched, so an unsupported name still
            // leaves a session open on the manager before NotSupportedException is thrown.
            CreateGameSession();

            switch (FormName)
            {
                case "Startup": ShowStartup(); break;
                // "Lobby" falls through to the same handler as "GameCenter".
                case "Lobby":
                case "GameCenter": ShowGameCenter(); break;
                case "Leaderboard": ShowLeaderboard(); break;
                case "Achievements": ShowAchievements(); break;
                case "Logon": ShowLogon(); break;
                case "MyCenter": ShowMyCenter(); break;
                case "FirendsList": ShowFirendsList(); break;
                case "OnlinePlayer": ShowOnlinePlayer(); break;
                case "Pause": ShowPauseForm(); break;
                case "Announcement": ShowAnnouncementForm(); break;
                case "ElviRixGames": ShowMoreGames(); break;
                // Matching is exact and case-sensitive, so a name such as "startup" ends up here.
                default: throw new NotSupportedException("NorroNexForm can not support this type name");
            }

        }

        /// <summary>
        /// CreateGameSession
        /// </summary>
        private void CreateGameSession()
        {
            // An existing session is reused; only a missing one leads to OpenSession.
            if (FormManager.CurrentSession == null)
            {
                FormManager.OpenSession();
            }
        }

        /// <summary>
        /// Show more games form
        /// </summary>
        public virtual NorroNexForm ShowMoreGames()
        {
            NorroNexPromoteGamesForm form = new NorroNexPromoteGamesForm(FormManager);
            form.Show();
            return form;
        }

        /// <summary>
        /// Show startup NorroNex Start form.
        /// </summary>
        private void ShowStartup()
        {
            NorroNexStartupForm startup = new NorroNexStartupForm(FormManager);
            startup.Show();
        }

        /// <summary>
        /// Show GameCenter NorroNex form.
        /// </summary>
        public virtual NorroNexForm ShowGameCenter()
        {
            NorroNexForm form = new NorroNexLobbyForm(FormManager);
            form.Show();
            return form;
        }

        /// <summary>
        /// Show Logon NorroNex form.
        /// </summary>
        public virtual NorroNexForm ShowLogon()
        {
            NorroNexForm form = new NorroNexLogonForm(FormManager);
            form.Show();
            return form;
        }

        /// <summary>
        /// Show Logon NorroNex form by background parameter.
        /// </summary>
        public virtual NorroNexForm ShowLogon(LogonFormCategory category)
        {
            // The concrete logon type is used because the category overload of Show is called on
            // it.
            NorroNexLogonForm form = new NorroNexLogonForm(FormManager);
            form.Show(category);
            return form;
        }

        public virtual NorroNexForm ShowSocialConnect(SNSProvider provider, EventHandler<SoicalConnectCompletedArgs> socialConnectCompleted)
        {
            // The completion handler is attached before ConnectProvider and Show run, so it is in
            // place from the start of the connect.
            NorroNexSocialConnectForm form = new NorroNexSocialConnectForm(FormManager);
            form.AddSoicalConnectCompletedEventHandler(socialConnectCompleted);
            form.ConnectProvider(provider);
            form.Show();
            return form;
        }

        /// <summary>
        /// Show Achievements NorroNex form.
        /// </summary>
        public virtual NorroNexForm ShowAchievements()
        {

            NorroNexForm form = new NorroNexAchievementsForm(FormManager);
            form.Show();
            return form;
        }

        /// <summary>
        /// Show Leaderboard NorroNex form.
        /// </summary>
        public virtual void ShowLeaderboard()
        {
            // The session's profile count is read before anything else, so CurrentSession must
            // exist; ShowForm ensures that through CreateGameSession.
            int iCount = FormManager.CurrentSession.LeaderboardProfiles.Count;

            // Online, one profile opens that leaderboard directly, several open a selection form,
            // and zero profiles shows no form at all.
            if (Network.IsConnect == true)
            {
                NorroNexLeaderboardForm form;

                if (iCount == 1)
                {
                    form = new NorroNexLeaderboardForm(FormManager);
                    form.Profile = FormManager.CurrentSession.LeaderboardProfiles[0];
                    form.Show();
                }
                else if (iCount > 1)
                {
                    NorroNexLeaderboardSelectionForm formSel = new NorroNexLeaderboardSelectionForm(FormManager);
                    formSel.Show();
                }
            }
            else
            {
                // Offline, a leaderboard form with no Profile assigned is shown with FocusPage set
                // to 5.
                NorroNexLeaderboardForm form1 = new NorroNexLeaderboardForm(FormManager);
                form1.FocusPage = 5;
                form1.Show();
            }

        }


        /// <summary>
        /// Show Firends NorroNex form.
        /// </summary>
        NorroNexForm ShowFirendsList()
        {
            NorroNexLobbyForm form = new NorroNexLobbyForm(FormManager);
            // The friends list and MyCenter both reuse the lobby form and differ only in
            // ActivePage, 2 here and 1 in ShowMyCenter.
            form.ActivePage = 2;
            form.Show();
            return form;
        }

        /// <summary>
        /// Show MyCenter NorroNex form.
        /// </summary>
        NorroNexForm ShowMyCenter()
        {
            NorroNexLobbyForm form = new NorroNexLobbyForm(FormManager);
            form.ActivePage = 1;
            form.Show();
            return form;
        }

        /// <summary>
        /// Show OnlinePlayer NorroNex form.
        /// </summary>
        NorroNexForm ShowOnlinePlayer()
        {
            NorroNexForm form = new NorroNexOnlinePlayerForm(FormManager);
            form.Show();
            return form;
        }

        /// <summary>
        /// Show Pause NorroNex form.
        /// </summary>
        void ShowPauseForm()
        {
            NorroNexForm form = new NorroNexPauseForm(FormManager);
            form.Show();
            // The game is paused only after the pause form has been shown.
            FormManager.PauseGame();
        }

        /// <summary>
        /// Show Annoucmenet NorroNex form.
        /// </summary>
        NorroNexForm ShowAnnouncementForm()
        {
            NorroNexAnnouncementForm form = new NorroNexAnnouncementForm(FormManager);
            form.Show();
            return form;
        }
    }
}
