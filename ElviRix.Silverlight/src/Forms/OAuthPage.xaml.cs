/*
 * Runs a social sign-in inside an embedded web browser: on arrival the page opens the LoginUrl
 * from its query string with the session's social login token appended, then waits for the web
 * page's script to report "Login:Success" through ScriptNotify. That report, or a back press after
 * it, starts a server check through MyPlayer.SocialLogin. Its completion handler shows either the
 * signed-in user's photo and name or an error with a retry option. Three flags carry state between
 * these handlers: whether the web page reported success, whether a server check is in flight, and
 * whether the server confirmed the login. Once the server confirms, the OK button and the back key
 * both drop the previous back-stack entry before going back, so the user skips the page that
 * opened the sign-in.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElviRix.Features;
using ElviRix.Service;

namespace ElviRix.Silverlight.Forms
{
    public partial class OAuthPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set while a server check started by VerifySocialLoginResult is waiting for its
        /// completion; the back key reads it so it does not start a second check.
        /// </summary>
        bool isGetingSocialLoginResult;
        /// <summary>
        /// Set when the web page script reports "Login:Success", and cleared by any other script
        /// message; it is only the page's own claim, before the server confirms it.
        /// </summary>
        bool isLoginSuccess;
        /// <summary>
        /// Set only after the server confirms the login; from then on the back key leaves the page
        /// instead of starting a check.
        /// </summary>
        bool isSocialLoginSuccess;
        /// <summary>
        /// The LoginUrl from the navigation query, kept so Retry can rebuild the address with a
        /// fresh token.
        /// </summary>
        string loginUrl;
        public static CookieContainer SocialLoginCookieContainer;

        // 构造函数
        public OAuthPage()
        {
            InitializeComponent();
            browser.ScriptNotify += new EventHandler<NotifyEventArgs>(browser_ScriptNotify);
            browser.Navigated += new EventHandler<NavigationEventArgs>(browser_Navigated);
            browser.NavigationFailed += new NavigationFailedEventHandler(browser_NavigationFailed);
            this.BackKeyPress +=new EventHandler<CancelEventArgs>(OAuthPage_BackKeyPress);
            btnOK.Click +=new RoutedEventHandler(btnOK_Click);
            btnRetry.Click +=new RoutedEventHandler(btnRetry_Click);
            btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            OrientationChanged +=new EventHandler<OrientationChangedEventArgs>(OAuthPage_OrientationChanged);
        }

        /// <summary>
        /// Cancel just goes back one page and keeps the back-stack entry, unlike OK.
        /// </summary>
        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Restores the browser view with the progress bar and reloads the login page, as on first
        /// arrival.
        /// </summary>
        void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            loginFailedPanel.Visibility = System.Windows.Visibility.Collapsed;
            TitlePanel.Visibility = System.Windows.Visibility.Collapsed;
            LoadingPanel.Visibility = System.Windows.Visibility.Collapsed;
            ContentPanel.Visibility = System.Windows.Visibility.Visible;
            progressBar.Visibility = System.Windows.Visibility.Visible;
            // The token is reset before the URL is rebuilt, so the retried page gets a new token
            // and not the one used by the failed attempt.
            NorroNexGameManager.CurrentSession.ResetSocialLoginToken();
            string navigateUrl = string.Format("{0}?Token={1}", loginUrl,
              NorroNexGameManager.CurrentSession.SocialLoginToken);
            browser.Navigate(new Uri(navigateUrl, UriKind.Absolute));
        }

        /// <summary>
        /// RemoveBackEntry drops the newest back entry, the page that opened this one, so GoBack
        /// lands on the page before it.
        /// </summary>
        void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (this.NavigationService.BackStack.Count() > 0)
            {
                this.NavigationService.RemoveBackEntry();
            }
            if (this.NavigationService.CanGoBack)
            {
                this.NavigationService.GoBack();
            }
        }

        void browser_Navigating(object sender, NavigatingEventArgs e)
        {
        }

        /// <summary>
        /// The web page signals through the browser's script notify channel; only the exact string
        /// "Login:Success" counts as success.
        /// </summary>
        void browser_ScriptNotify(object sender, NotifyEventArgs e)
        {
            if (e.Value == "Login:Success")
            {
                isLoginSuccess = true;
                isGetingSocialLoginResult = true;
                VerifySocialLoginResult();
            }
            else
            {
                isLoginSuccess = false;
            }
        }

        /// <summary>
        /// The progress bar is hidden on both a finished and a failed navigation, so it never stays
        /// visible after a load ends.
        /// </summary>
        void browser_Navigated(object sender, NavigationEventArgs e)
        {
            progressBar.Visibility = System.Windows.Visibility.Collapsed;
        }


        void browser_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            progressBar.Visibility = System.Windows.Visibility.Collapsed;
        }

        void OAuthPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // After the server confirms, back behaves like the OK button; e.Cancel is set only
            // when this code does the navigation itself.
            if (isSocialLoginSuccess)
            {
                if (this.NavigationService.BackStack.Count() > 0)
                {
                    this.NavigationService.RemoveBackEntry();
                }
                if (this.NavigationService.CanGoBack)
                {
                    e.Cancel = true;
                    this.NavigationService.GoBack();
                }
            }
            else if (isLoginSuccess)
            {
                // If the web page reported success but the server has not yet confirmed, back is
                // consumed to run the check instead of leaving the page.
                e.Cancel = true;
                // Stops repeated back presses from starting parallel checks while one is pending.
                if (!isGetingSocialLoginResult)
                {
                    isGetingSocialLoginResult = true;
                    VerifySocialLoginResult();
                }
            }
        }
        /// <summary>
        /// 向服务器请求确认登录结果
        /// </summary>
        private void VerifySocialLoginResult()
        {
            // Hides the browser and shows the loading panel with a "logging in" title while the
            // server request runs.
            TitlePanel.Visibility = System.Windows.Visibility.Visible;
            PageTitle.Text = ElviRix.Silverlight.MyResources.AppResources.OAuthSNSLogging;
            ContentPanel.Visibility = System.Windows.Visibility.Collapsed;
            LoadingPanel.Visibility = System.Windows.Visibility.Visible;
            // A new MyPlayer is made for each check; its completion handler removes its own
            // subscription.
            MyPlayer player = new MyPlayer(NorroNexGameManager.CurrentSession);
            player.SocialLoginCompleted += new AsyncEventHandler(player_SocialLoginCompleted);
            player.SocialLogin();
        }

        void player_SocialLoginCompleted(object sender, AsyncEventArgs e)
        {
            // Clearing the flag first lets a later back press start a new check if this one fails.
            isGetingSocialLoginResult = false;
            AsyncProcessResult result = e.Result;
            MyPlayer player = sender as MyPlayer;
            // Removing a new delegate for the same method and target detaches the handler added in
            // VerifySocialLoginResult.
            player.SocialLoginCompleted -= new AsyncEventHandler(player_SocialLoginCompleted);
            //如果登录成功
            if (e.Result.ReturnValue)
            {
                isSocialLoginSuccess = true;
                // UI changes go through the Dispatcher so they run on the UI thread whatever
                // thread raised the completion.
                Dispatcher.BeginInvoke(() =>
                 {
                     LoadingPanel.Visibility = System.Windows.Visibility.Collapsed;
                     TitlePanel.Visibility = System.Windows.Visibility.Visible;
                     userInfoPanel.Visibility = System.Windows.Visibility.Visible;
                     // Photo is optional; without it the image keeps its previous source.
                     if (player.Photo != null)
                     {
                         this.Poto.Source = new BitmapImage(new Uri(player.Photo.Url, UriKind.Absolute));
                     }
                     this.txtName.Text = player.Title;
                     this.PageTitle.Text = string.Format(
                         ElviRix.Silverlight.MyResources.AppResources.OAuthLoginSucess,
                         NorroNexGameManager.CurrentSession.SocialLoginProviderName);
                 });
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    TitlePanel.Visibility = System.Windows.Visibility.Visible;
                    LoadingPanel.Visibility = System.Windows.Visibility.Collapsed;
                    // Network errors get a fixed message, and other failures show the server's
                    // message and code.
                    if (ErrorHandler.IsNetworkError(result.ErrorCode))
                    {
                        this.PageTitle.Text = ElviRix.Silverlight.MyResources.AppResources.OAuthLoginFailed;
                        txtError.Text = ElviRix.Silverlight.MyResources.Strings.NetworkInvalid;
                        loginFailedPanel.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        // LogonRetry is formatted with the error message as the first argument and
                        // the error code as the second.
                        string error = string.Format(
                            ElviRix.Silverlight.MyResources.Strings.LogonRetry,
                            result.ErrorMessage, result.ErrorCode);
                        this.PageTitle.Text = ElviRix.Silverlight.MyResources.AppResources.OAuthLoginFailed;
                        txtError.Text = error;
                        loginFailedPanel.Visibility = System.Windows.Visibility.Visible;
                    }
                });
            }
        }

        // 导航到此页
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Runs on every arrival at the page, so the browser reloads the login page each time;
            // a missing LoginUrl throws instead of navigating.
            if (!this.NavigationContext.QueryString.ContainsKey("LoginUrl"))
            {
                throw new InvalidOperationException("QueryString not containskey \"LoginUrl\"");
            }
            string navigateUrl = this.NavigationContext.QueryString["LoginUrl"];
            loginUrl = navigateUrl;
            StringBuilder navigateBuilder = new StringBuilder(navigateUrl);
            // The token is added with "?" directly after the LoginUrl value, and the result must
            // form an absolute URI.
            navigateBuilder.AppendFormat("?Token={0}", NorroNexGameManager.CurrentSession.SocialLoginToken);
            browser.Navigate(new Uri(navigateBuilder.ToString(), UriKind.Absolute));
        }

        /// <summary>
        /// Only Landscape, LandscapeLeft and LandscapeRight take the wide layout; every other
        /// orientation uses the portrait values.
        /// </summary>
        void OAuthPage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            //界面样式横竖屏
            if (this.Orientation == PageOrientation.Landscape || this.Orientation == PageOrientation.LandscapeLeft || this.Orientation == PageOrientation.LandscapeRight)
            {
                // In landscape OK sits 450 units from the top and the error text is 550 high;
                // portrait uses 120 and 250.
                this.btnOK.Margin = new Thickness(100, 450, 0, 0);
                this.btnCancel.Margin = new Thickness(10, 0, 0, 0);
                this.txtError.Height = 550;

            }
            else
            {
                this.btnOK.Margin = new Thickness(100, 120, 0, 0);
                this.btnCancel.Margin = new Thickness(100, 0, 0, 0);
                this.txtError.Height = 250;
            }
        }
        /// <summary>
        /// Sets the optional background image and the application title when the page loads.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // A null or whitespace-only BackgroundImage leaves the brush unchanged; any other
            // value is loaded as a relative URI.
            if (NorroNexSLFormManager.BackgroundImage != null && NorroNexSLFormManager.BackgroundImage.Trim() != "")
            {
                BitmapImage image = new BitmapImage(new Uri(NorroNexSLFormManager.BackgroundImage, UriKind.Relative));
                this.imgBrush.ImageSource = image;
            }
            // The title is replaced only when a valid session with a profile exists; otherwise it
            // keeps its markup text.
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid
                && NorroNexGameManager.CurrentSession.Profile != null)
            {
                this.ApplicationTitle.Text = NorroNexGameManager.CurrentSession.Profile.Name;
            }
        }

    }
}
