/*
 * Runs the sign-in and account-creation page: a pivot whose first item logs in with an email and
 * password and whose second registers a new account. Both paths validate their input, disable
 * their button, start an indeterminate progress indicator and call a new MyPlayer, whose
 * completion event is posted back to the UI thread. A successful registration goes straight into a
 * logon with the same player, and a successful logon navigates back. Leaving the page by back
 * navigation invokes the single static callback set through AddLoginEventHandler, then clears it.
 * Tapping a listed provider hands it to SocialConnectPage and opens the social connect UI.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using ElviRix.Features;
using ElviRix.Silverlight.LanguageResources;
using System.Windows.Threading;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.Utility;
using Microsoft.Phone.Shell;

namespace ElviRix.Silverlight.Forms
{
    public partial class LoginAndRegisterPage : PhoneApplicationPage
    {
        /// <summary>
        /// Applied to both the login account name and the registration email; a non-matching string
        /// is rejected before any player call is made.
        /// </summary>
        private const string EmailPattern = "^([\\w-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([\\w-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$";

        /// <summary>
        /// 构造函数
        /// </summary>
        public LoginAndRegisterPage()
        {
            InitializeComponent();
            InitializeSNSProvider();
            // The list is filled before it becomes ItemsSource, because a List<T> raises no change
            // notifications and items added later would not appear.
            SNSLogin.ItemsSource = proviers;

            this.KeyUp += new KeyEventHandler(LoginAndRegisterPage_KeyUp);
        }

        /// <summary>
        /// Initialized with its declaration, so it already exists when the constructor calls
        /// InitializeSNSProvider.
        /// </summary>
        private List<SNSProvider> proviers = new List<SNSProvider>();

        private void InitializeSNSProvider()
        {
            GameSession session = NorroNexGameManager.CurrentSession;
            // When the session check fails, the provider list stays empty and the checkbox keeps
            // its markup default.
            if (NorroNexGuide.CheckSession())
            {
                foreach (SNSProvider item in session.SNSProviders)
                {
                    proviers.Add(item);
                }

                this.isSDSO.IsChecked = session.IsLoginSameDevice;
            }
        }

        private void LoginAndRegisterPage_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter submits only on the login item at index 0; on the registration item it
                // does nothing.
                if (pivot.SelectedIndex == 0)//登录页面
                {
                    NormalLogin();
                }
            }

        }

        /// <summary>
        /// 页面加载时。根据传入的参数选择显示的页面
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            NorroNexGuide.Stop();
            // Normal and Social both open the login item and CreateNewAccount opens registration;
            // a missing or unrecognised category leaves the pivot where it was.
            if (this.NavigationContext.QueryString.ContainsKey("category"))
            {
                string value = this.NavigationContext.QueryString["category"];
                if (value == LogonPageCategory.Normal.ToString()
                    || value == LogonPageCategory.Social.ToString())
                {
                    this.pivot.SelectedIndex = 0;
                }
                else if (value == LogonPageCategory.CreateNewAccount.ToString())
                {
                    this.pivot.SelectedIndex = 1;
                }
            }

        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            // Only back navigation fires the callback, so it runs after the GoBack of a successful
            // login and also when the user backs out without signing in.
            if (e.NavigationMode == NavigationMode.Back)
            {
                if (hm != null)
                {
                    hm(this, EventArgs.Empty);
                    // Cleared after one call so the callback fires at most once and is not rerun
                    // on a later visit.
                    hm = null;

                }
            }
        }

        /// <summary>
        /// 定义一个事件
        /// </summary>
        private static event EventHandler _LoginCompleted
        {
            add { hm += value; }
            remove { hm -= value; }
        }

        /// <summary>
        /// Static, so a single callback is shared by every instance of the page.
        /// </summary>
        static EventHandler hm;

        /// <summary>
        /// 添加事件处理
        /// </summary>
        /// <param name="hanlder"></param>
        internal static void AddLoginEventHandler(EventHandler hanlder)
        {
            // Overwrites whatever callback hm already holds, so only the latest one is invoked.
            hm = hanlder;
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {

            NormalLogin();

        }
        private void NormalLogin()
        {
            // Whitespace-only account names fail these checks, while the password only has to be
            // non-empty.
            if (string.IsNullOrEmpty(AccountName.Text) ||
                AccountName.Text.Trim() == string.Empty || 
                string.IsNullOrWhiteSpace(AccountName.Text) ||
                string.IsNullOrEmpty(Password.Text))
            {
                MessageBox.Show(AppResources.LoginPage_AccountOrPasswordNullWarningText);
                return;
            }

            // 验证邮箱格式
            if (!RegexValidation.IsPatternedString(AccountName.Text,
                         EmailPattern))
            {
                MessageBox.Show(AppResources.LoginPage_EmailFormatErrorWarningText);
                return;
            }

            // The button stays disabled until a failed result re-enables it, which blocks repeated
            // submissions while a request is pending.
            this.ProgressIndicator.IsIndeterminate = true;
            this.LoginButton.IsEnabled = false;

            GameSession session = NorroNexGameManager.CurrentSession;
            // A new player is created for each attempt, and its LogonCompleted event is the only
            // route back to this page.
            MyPlayer player = new MyPlayer(session);
            player.LogonCompleted += new AsyncEventHandler(player_LogonCompleted);
            // The account name is trimmed but the password is passed exactly as typed.
            player.Logon(AccountName.Text.Trim(), Password.Text, isSDSO.IsChecked.Value);


        }

        void player_LogonCompleted(object sender, AsyncEventArgs e)
        {
            // Controls are touched only inside work posted through the Dispatcher, which runs it
            // on the UI thread.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (e.Result.ReturnValue == true)
                {
                    this.Dispatcher.BeginInvoke(() =>
                   {
                       // GoBack is skipped when there is no back stack, which leaves the user on
                       // this page.
                       if (NavigationService.CanGoBack)
                       {
                           NavigationService.GoBack();
                       }
                   });
                }
                else
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        ToastPrompt tp = new ToastPrompt();
                        // Joins the failure text, the error message and the code; for example, the
                        // message "Wrong password" with code 3 gives "<failure text>,Wrong
                        // password(3)".
                        tp.Message = string.Format("{0},{1}({2})", AppResources.LoginPage_SignInFailed, e.Result.ErrorMessage, e.Result.ErrorCode); //登陆失败！
                        tp.Show();

                        this.LoginButton.IsEnabled = true;
                    });

                }
                this.ProgressIndicator.IsIndeterminate = false;

            }));
        }

        private void Create_Click(object sender, RoutedEventArgs e)
        {
            // Email, name and both password fields must be filled, and email and name may not be
            // whitespace only.
            if (string.IsNullOrEmpty(Email.Text) || Email.Text.Trim() == string.Empty ||
                string.IsNullOrEmpty(Name.Text) || Name.Text.Trim() == string.Empty ||
                string.IsNullOrEmpty(Psw.Text) ||
                string.IsNullOrEmpty(ConfirmPsw.Text))
            {
                MessageBox.Show(AppResources.LoginPage_UncompletedInfoWarningText);
                return;
            }

            // 验证邮箱格式
            if (!RegexValidation.IsPatternedString(Email.Text,
                         EmailPattern))
            {
                MessageBox.Show(AppResources.LoginPage_EmailFormatErrorWarningText);
                return;
            }

            // On a mismatch only the confirmation is cleared, and focus moves to the page itself.
            if (Psw.Text != ConfirmPsw.Text)
            {
                MessageBox.Show(AppResources.LoginPage_RePasswordErrorWarningText);
                ConfirmPsw.Text = "";
                this.Focus();
                return;
            }

            this.ProgressIndicator.IsIndeterminate = true;
            this.CreateButton.IsEnabled = false;

            GameSession session = NorroNexGameManager.CurrentSession;
            MyPlayer player = new MyPlayer(session);
            player.CreateAccountCompleted += new AsyncEventHandler(player_CreateAccountCompleted);
            // ConfirmPsw.Text is sent as the password; the check above ensures it equals Psw.Text.
            player.CreateAccount(Email.Text.Trim(), ConfirmPsw.Text, Name.Text.Trim());
        }

        void player_CreateAccountCompleted(object sender, AsyncEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                // The sender is the player that created the account, reused so the follow-up logon
                // runs on the same object.
                MyPlayer player = sender as MyPlayer;
                if (e.Result.ReturnValue == true)
                {
                    // Uses the same handler as a normal login, so a successful registration ends
                    // the same way.
                    player.LogonCompleted += new AsyncEventHandler(player_LogonCompleted);
                    player.Logon(Email.Text, ConfirmPsw.Text); //创建账号成功后直接登录游戏
                }
                else
                {
                    var tp = new ToastPrompt
                    {
                        Message = AppResources.LoginPage_RegisterFailed
                    };
                    tp.Show();
                    // Both password fields are cleared so the user types them again before
                    // retrying.
                    Psw.Text = "";
                    ConfirmPsw.Text = "";
                }
                this.CreateButton.IsEnabled = true;
                this.ProgressIndicator.IsIndeterminate = false;

            });
        }
        SNSProvider provider;

        private void StackPanel_Tap(object sender, GestureEventArgs e)
        {

            FrameworkElement element = sender as FrameworkElement;
            // A tapped item's DataContext is an entry of the list bound to SNSLogin; any other
            // DataContext is ignored.
            provider = element.DataContext as SNSProvider;
            if (provider != null)
            {
                // The provider is stored in the static field before the social connect UI is
                // shown.
                SocialConnectPage._Provider = provider;

                NorroNexUIManager.ShowSocialConnect(SocialConnectType.AccountLogin);

            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Plays the entry transition on load, while Unloaded plays the matching exit effect.
            PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            PageNavigationEffect.BeginNavigatedFromEffect(this);
        }
    }
}
