/*
 * Turns a launch argument into an action: a string that parses as an absolute URI opens in the web
 * browser, and any other string names a page by the text before '?', optionally followed by an
 * integer that is cast to an enum for that page. Each Show method gets the current frame from
 * NorroNexUIManager and opens its page only when a frame exists and isn't already showing that
 * page type. Unknown keys, empty input and failures while parsing the suffix all end without
 * showing anything.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Phone.Tasks;
using ElviRix.Silverlight;
using ElviRix.Silverlight.Forms;

namespace ElviRix
{
    static class NorroNexArgumentsPaser
    {
        /// <summary>
        /// Empty input does nothing; an absolute URI is handed to the browser and ends parsing.
        /// </summary>
        internal static void Parse(string arg)
        {
            if (string.IsNullOrEmpty(arg))
            {
                return;
            }

            var parseUrl = ParseUrL(arg);
            if (parseUrl)
            {
                return;
            }

            // Only the text before the first '?' picks the page, e.g. "SearchPage?1" gives
            // "SearchPage"; the full argument is passed on so the pages that take a parameter can
            // read the suffix. Matching is case-sensitive and unmatched keys fall through the
            // switch.
            string argkey = arg;
            if (arg.Contains("?"))
            {
                argkey = arg.Split('?')[0];
            }
            switch (argkey)
            {
                case "AchievementPage":
                    ShowAchievementPage();
                    break;
                case "AnnouncementPage":
                    ShowAnnouncementPage();
                    break;
                case "FeaturedGamePage":
                    ShowFeaturedGamePage(arg);
                    break;
                case "FriendsListPage":
                    ShowFriendsListPage();
                    break;
                case "GameCenterPage":
                    ShowGameCenterPage();
                    break;
                case "LeaderboardPage":
                    ShowLeaderboardPage();
                    break;
                case "LoginPage":
                    ShowLoginPage(arg);
                    break;
                case "MessageThreadPage":
                    ShowMessageThreadPage();
                    break;
                case "OnlinePlayerPage":
                    ShowOnlinePlayerPage();
                    break;
                case "SearchPage":
                    ShowSearchPage(arg);
                    break;
                case "SendMessagePage":
                    ShowSendMessagePage();
                    break;
                case "TaskPage":
                    ShowTaskPage();
                    break;
                case "UpdateStatusPage":
                    ShowUpdateStatusPage();
                    break;
            }
        }

        /// <summary>
        /// Returns true for any string that parses as an absolute URI, even when showing the
        /// browser throws, so such an argument is never looked up as a page key; plain keys such as
        /// "LeaderboardPage" have no scheme and fail this parse.
        /// </summary>
        static bool ParseUrL(string arg)
        {
            Uri tryUrl = null;
            Uri.TryCreate(arg, UriKind.Absolute, out tryUrl);
            if (tryUrl != null)
            {
                try
                {
                    WebBrowserTask wab = new WebBrowserTask { Uri = tryUrl };
                    wab.Show();
                }
                catch
                {
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like every Show method here, it does nothing without a frame and skips navigation when
        /// the frame already shows this page, so the same page isn't opened again on top of itself.
        /// </summary>
        static void ShowAchievementPage()
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as AchievementPage;
                if (setting == null)
                {
                    NorroNexUIManager.ShowAchievement();
                }
            }
        }

        static void ShowAnnouncementPage()
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as AnnouncementPage;
                if (setting == null)
                {
                    NorroNexUIManager.ShowAnnouncement();
                }
            }
        }

        static void ShowFeaturedGamePage(string arg)
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as FeaturedGamePage;
                if (setting == null)
                {
                    try
                    {
                        // "FeaturedGamePage?2" casts 2 to FeaturedType; with no suffix, or more
                        // than one '?', the overload without a type is used. A non-numeric suffix
                        // makes int.Parse throw, which is caught, so nothing is shown.
                        string[] ss = arg.Split('?');
                        if (ss.Length == 2)
                        {
                            var type = (FeaturedType)(int.Parse(ss[1]));
                            NorroNexUIManager.ShowMoreGames(type);
                        }
                        else
                        {
                            NorroNexUIManager.ShowMoreGames();
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        static void ShowFriendsListPage()
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as FriendsListPage;
                if (setting == null)
                {
                    NorroNexUIManager.ShowFriend(false);
                }
            }
        }

        static void ShowGameCenterPage()
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as GameCenterPage;
                if (setting == null)
                {
                    NorroNexUIManager.ShowGameCenter();
                }
            }
        }

        static void ShowLeaderboardPage()
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as LeaderboardPage;
                if (setting == null)
                {
                    NorroNexUIManager.ShowLeaderboard();
                }
            }
        }

        static void ShowLoginPage(string arg)
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as LoginAndRegisterPage;
                if (setting == null)
                {
                    try
                    {
                        // Defaults to Login unless there is exactly one suffix; a number that maps
                        // to neither Login nor NewAccount matches no case and opens nothing.
                        LoginType logintype = LoginType.Login;
                        string[] ss = arg.Split('?');
                        if (ss.Length == 2)
                        {
                            logintype = (LoginType)(int.Parse(ss[1]));
                        }

                        switch (logintype)
                        {
                            case LoginType.Login:
                                NorroNexUIManager.ShowLogon(LogonPageCategory.Normal);
                                break;
                            case LoginType.NewAccount:
                                NorroNexUIManager.ShowLogon(LogonPageCategory.CreateNewAccount);
                                break;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        static void ShowMessageThreadPage()
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as MessageThreadListPage;
                if (setting == null)
                {
                    NorroNexUIManager.ShowMessageThreadList();
                }
            }
        }

        static void ShowOnlinePlayerPage()
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as OnlinePlayerPage;
                if (setting == null)
                {
                    NorroNexUIManager.ShowOnlinePlayer();
                }
            }
        }

        static void ShowSearchPage(string arg)
        {
            // The only handler gated on a session check, and it returns before the frame is even
            // looked up.
            if (!NorroNexGuide.CheckSession())
            {
                return;
            }

            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as SearchPage;
                if (setting == null)
                {
                    try
                    {
                        // Defaults to Player; the suffix is cast with no range check, so any
                        // integer reaches ShowSearch.
                        SearchType searcType = SearchType.Player;
                        string[] ss = arg.Split('?');
                        if (ss.Length == 2)
                        {
                            searcType = (SearchType)(int.Parse(ss[1]));
                        }

                        NorroNexUIManager.ShowSearch(searcType);
                    }
                    catch
                    {
                    }
                }
            }
        }

        static void ShowSendMessagePage()
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as SendMessagePage;
                if (setting == null)
                {
                    NorroNexUIManager.ShowSendMessage();
                }
            }
        }

        static void ShowTaskPage()
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as TaskPage;
                if (setting == null)
                {
                    NorroNexUIManager.ShowTask();
                }
            }
        }

        static void ShowUpdateStatusPage()
        {
            var frame = NorroNexUIManager.GetFrame();
            if (frame != null)
            {
                var setting = frame.Content as UpdateStatusPage;
                if (setting == null)
                {
                    // Always opens in the New mode; no suffix is read for this page.
                    NorroNexUIManager.ShowUpdateStatus(UpdateStatusType.New);
                }
            }
        }

        static SynchronizationContext _CurrrentContext = SynchronizationContext.Current;
    }
}
