/*
 * Page that links the current player to a social network provider through an embedded WebBrowser.
 * An anonymous player is sent to the provider's LoginUrl with a new GUID token; any other player
 * is sent there with their member ID. The web page reports back through script notifications.
 * "Login:Success" triggers MyPlayer.SocialLogin with the token, and "Binding:Success" triggers
 * GameSession.GetSocialProviders. Their completion handlers marshal onto the UI thread to show the
 * result panels and app bar buttons. The static _Provider must be set before navigation, and the
 * static _ConnectCompleted handler receives the resulting contract once, when this page is left by
 * back navigation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using ElviRix.Silverlight.Controls;
using ElviRix.Features;
using System.Text;
using ElviRix.Service;
using ElviRix.Silverlight.LanguageResources;
using System.Linq;
using System.Windows.Navigation;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Forms
{
    public partial class SocialConnectPage : PhoneApplicationPage
    {
        /// <summary>
        /// A single-handler slot: AddConnectEventHandler replaces any earlier handler instead of
        /// adding to it.
        /// </summary>
        static event EventHandler<SocialConnectCompletedEventArgs> _ConnectCompleted;

        /// <summary>
        /// Set while SocialLogin is pending and cleared when its result arrives.
        /// </summary>
        bool _IsGettingLoginResult = false;
        /// <summary>
        /// The GUID sent to the login page and later passed to SocialLogin; it is set to null after
        /// a successful login.
        /// </summary>
        string _SNSLoginToken;
        /// <summary>
        /// The player's contract for _Provider once login or binding succeeds; it stays null
        /// otherwise and is passed to the completion handler.
        /// </summary>
        SNSContract _Contract;
        /// <summary>
        /// When this is null, neither LoginSNS nor ConnectSNS navigates and Retry does nothing.
        /// </summary>
        internal static SNSProvider _Provider = null;
        SocialConnectType ConnetcType;
        /// <summary>
        /// 0 selects AccountLogin; the default 1, or any other value from the "type" query, selects
        /// UpdateState.
        /// </summary>
        private int flag = 1;
        // 构造函数
        public SocialConnectPage()
        {
            InitializeComponent();            
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (this.NavigationContext.QueryString.ContainsKey("type"))
            {
                string _type = this.NavigationContext.QueryString["type"];
                if (!string.IsNullOrEmpty(_type))
                {
                    // Convert.ToInt32 throws FormatException if "type" is not numeric.
                    flag = Convert.ToInt32(_type);
                }
            }
            // Every arrival at the page starts a connection, including a return by back
            // navigation.
            BeginConnect();
        }
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Only a back navigation raises the handler; it is then cleared so it fires once.
            if (e.NavigationMode == NavigationMode.Back)
            {
                if (_ConnectCompleted != null)
                {
                    _ConnectCompleted(this, new SocialConnectCompletedEventArgs(_Contract));
                    _ConnectCompleted = null;
                }
            }
        }

        internal static void AddConnectEventHandler(EventHandler<SocialConnectCompletedEventArgs> handler)
        {
            _ConnectCompleted = handler;
        }

        void BeginConnect()
        {
            // Nothing starts without a valid session and a current player.
            if (NorroNexGuide.CheckSession() && NorroNexGameManager.CurrentSession.CurrentPlayer != null)
            {
                if (flag == 0)
                    ConnetcType = SocialConnectType.AccountLogin;
                else
                    ConnetcType = SocialConnectType.UpdateState;
                
                // Anonymous players go through token login; other players go through binding by
                // member ID.
                if (NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                {
                    LoginSNS();
                }
                else
                {
                    ConnectSNS();
                }
            }
        }


        void LoginSNS()
        {
            // 随机生成登录口令
            _SNSLoginToken = Guid.NewGuid().ToString();
            if (_Provider != null)
            {
                StringBuilder builder = new StringBuilder(_Provider.LoginUrl);
                // "?" is appended directly, so LoginUrl must not already carry a query string.
                builder.AppendFormat("?Token={0}", _SNSLoginToken);
                browser.Navigate(new Uri(builder.ToString(), UriKind.Absolute));
            }
        }

        void ConnectSNS()
        {
            if (_Provider != null)
            {               
                StringBuilder builder = new StringBuilder(_Provider.LoginUrl);
                builder.AppendFormat("?MemberId={0}", NorroNexGameManager.CurrentSession.CurrentPlayer.ID);
                browser.Navigate(new Uri(builder.ToString(), UriKind.Absolute));
            }
        }

        #region WebBrowser事件
        private void browser_Navigating(object sender, NavigatingEventArgs e)
        {
            // The progress bar shows while the browser loads and is hidden on both success and
            // failure.
            progressBar.Visibility = Visibility.Visible;
        }

        private void browser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            progressBar.Visibility = Visibility.Collapsed;
        }

        private void browser_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            progressBar.Visibility = Visibility.Collapsed;
        }

        private void browser_ScriptNotify(object sender, NotifyEventArgs e)
        {
            // Notifications are matched by exact string; any other value is ignored.
            if (e.Value == "Login:Success")
            {
                ProgressIndicator.IsIndeterminate = true;
                _IsGettingLoginResult = true;
                TitlePanel.Visibility = Visibility.Visible;
                PageTitle.Text = string.Format("{0}", _Provider.Name);
                // The browser area is hidden and a title with the provider's name is shown while
                // the result is fetched.
                ContentPanel.Visibility = Visibility.Collapsed;

                MyPlayer player = new MyPlayer(NorroNexGameManager.CurrentSession);
                // The handler is attached before SocialLogin is called, so a fast completion is
                // not missed.
                player.SocialLoginCompleted += new AsyncEventHandler(player_SocialLoginCompleted);
                player.SocialLogin(_SNSLoginToken);
            }
            else if (e.Value == "Binding:Success")
            {
                TitlePanel.Visibility = Visibility.Visible;
                PageTitle.Text = string.Format("{0}", _Provider.Name);
                ContentPanel.Visibility = Visibility.Collapsed;

                // Providers are refreshed only for a player who is not anonymous.
                if (!NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                {
                    NorroNexGameManager.CurrentSession.GetSocialProvidersCompleted += new AsyncEventHandler(CurrentSession_GetSocialProvidersCompleted);
                    NorroNexGameManager.CurrentSession.GetSocialProviders();
                }
            }
        }

        void CurrentSession_GetSocialProvidersCompleted(object sender, AsyncEventArgs e)
        {
            // BeginInvoke queues the work on the page's UI thread, where the controls may be
            // touched.
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                AppBar.IsVisible = true;
                GameSession session = sender as GameSession;
                if (session != null)
                {
                    // Removing a new delegate instance works because delegates compare equal by
                    // target and method.
                    session.GetSocialProvidersCompleted -= new AsyncEventHandler(CurrentSession_GetSocialProvidersCompleted);
                }

                // On success the contract for _Provider is looked up. If it is found, only button
                // 0 shows. If it is missing and the provider is still listed, buttons 1 and 2 show
                // with the failure text. If the provider is no longer listed, the binding panel
                // shows with no change to the buttons or text.
                if (e.Result.ReturnValue)
                {
                    _Contract = session.CurrentPlayer.SNSContracts.FirstOrDefault(s => s.Provider.ID == _Provider.ID);
                    BindingPanel.Visibility = Visibility.Visible;
                    // 绑定成功
                    if (_Contract != null)
                    {
                        AppBar.Buttons[0].Visibility = Visibility.Visible;
                        AppBar.Buttons[1].Visibility = Visibility.Collapsed;
                        AppBar.Buttons[2].Visibility = Visibility.Collapsed;

                        BindingResultText.Text = AppResources.SocialConnectPage_SNSBindingSucceedText;
                    }
                    else // 绑定失败
                    {
                        SNSProvider provider = NorroNexGameManager.CurrentSession.SNSProviders.FirstOrDefault(s => s.ID == _Provider.ID);
                        if (provider != null)
                        {
                            AppBar.Buttons[0].Visibility = Visibility.Collapsed;
                            AppBar.Buttons[1].Visibility = Visibility.Visible;
                            AppBar.Buttons[2].Visibility = Visibility.Visible;
                            BindingResultText.Text = AppResources.SocialConnectPage_SNSBindingFailedText;
                        }
                    }
                }
                else
                {
                    // Network errors get a fixed message; other errors are formatted with the
                    // server's message and code.
                    AppBar.Buttons[0].Visibility = Visibility.Collapsed;
                    AppBar.Buttons[1].Visibility = Visibility.Visible;
                    AppBar.Buttons[2].Visibility = Visibility.Visible;

                    if (ErrorHandler.IsNetworkError(e.Result.ErrorCode))
                    {
                        txtError.Text = AppResources.Network_ConnectFailedText;
                        FailedPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        txtError.Text = string.Format(AppResources.SocialConnectPage_RetryHintText, e.Result.ErrorMessage, e.Result.ErrorCode);
                        FailedPanel.Visibility = Visibility.Visible;
                    }
                }
                // The indicator is stopped in every branch.
                ProgressIndicator.IsIndeterminate = false;
            });
        }

        private void player_SocialLoginCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)delegate
            {
                AppBar.IsVisible = true;
                _IsGettingLoginResult = false;
                AsyncProcessResult result = e.Result;

                MyPlayer player = sender as MyPlayer;
                player.SocialLoginCompleted -= new AsyncEventHandler(player_SocialLoginCompleted);

                if (e.Result.ReturnValue)
                {
                    // The matching contract is taken from this MyPlayer's contracts, and the token
                    // is no longer needed.
                    _Contract = player.SNSContracts.FirstOrDefault(s => s.Provider.ID == _Provider.ID);
                    _SNSLoginToken = null;
                    AppBar.Buttons[0].Visibility = Visibility.Visible;
                    AppBar.Buttons[1].Visibility = Visibility.Collapsed;
                    AppBar.Buttons[2].Visibility = Visibility.Collapsed;
                    UserInfoPanel.Visibility = Visibility.Visible;
                    // PhotoUrl must be an absolute URI, or the Uri constructor throws.
                    photo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(player.PhotoUrl, UriKind.Absolute));
                    txtName.Text = player.Title;
                }
                else
                {
                    AppBar.Buttons[0].Visibility = Visibility.Collapsed;
                    AppBar.Buttons[1].Visibility = Visibility.Visible;
                    AppBar.Buttons[2].Visibility = Visibility.Visible;
                    if (ErrorHandler.IsNetworkError(result.ErrorCode))
                    {
                        txtError.Text = AppResources.Network_ConnectFailedText;
                        FailedPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        txtError.Text = string.Format(AppResources.SocialConnectPage_RetryHintText, result.ErrorMessage, result.ErrorCode);
                        FailedPanel.Visibility = Visibility.Visible;
                    }
                }
                ProgressIndicator.IsIndeterminate = false;
            });
        }
        #endregion


        private void Back_Click(object sender, RoutedEventArgs e)
        {
            // AccountLogin skips one extra page. Example: with a back stack of A, B, the entry for
            // B is removed and GoBack lands on A. With only B in the stack, B is removed and
            // CanGoBack becomes false, so no navigation happens.
            switch (ConnetcType)
            {
                case SocialConnectType.AccountLogin:
                    if (NavigationService.BackStack.Count() > 0)
                    {
                        NavigationService.RemoveBackEntry();
                    }
                    if (NavigationService.CanGoBack)
                        NavigationService.GoBack();
                    break;
                case SocialConnectType.UpdateState:
                    if (NavigationService.CanGoBack)
                        NavigationService.GoBack();
                    break;
                default:
                    break;
            }
        }

        private void Retry_Click(object sender, RoutedEventArgs e)
        {
            // The browser and panels are reset to their starting layout before connecting again.
            browser.Source = null;
            TitlePanel.Visibility = Visibility.Collapsed;
            UserInfoPanel.Visibility = Visibility.Collapsed;
            BindingPanel.Visibility = Visibility.Collapsed;
            FailedPanel.Visibility = Visibility.Collapsed;
            ContentPanel.Visibility = Visibility.Visible;
            // BeginConnect recreates the token or member-ID URL from scratch.
            if (_Provider != null) BeginConnect();
        }
        #region 页面转场方法
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Page transition effects run on load and unload.
            PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedFromEffect(this);
        }
        #endregion
    }
}
