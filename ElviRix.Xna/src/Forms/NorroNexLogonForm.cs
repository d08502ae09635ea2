/*
 * Collects an account and password, plus a display name for a new account, or lets the player pick
 * a social network, then signs the player on through a new MyPlayer. The pivot's focus index and
 * LogonFormCategory values are cast into each other, so the order of the AddPage calls must match
 * the category values. ShowPage sets which controls are visible for the focused page. On the
 * social page it also fills the provider list from the session, fetching the providers first when
 * the session has none. Creating an account chains into a logon with the same fields, and every
 * outcome ends in player_LogonCompleted.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;
using ElviRix.Service;

namespace ElviRix.Forms
{
    /// <summary>
    /// Logs a player on, creates an account, or logs on through a social network. Three pivot
    /// pages in LogonFormCategory order; the account and password boxes serve the first two. On
    /// success the form closes back to the form that opened it.
    /// </summary>
    public class NorroNexLogonForm : NorroNexAnimationForm
    {
        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        private NorroNexLabel m_LabelAccount;
        private NorroNexTextBox m_TextAccount;
        private NorroNexLabel m_LabelPassword;
        private NorroNexTextBox m_TextPassword;
        private NorroNexLabel m_LabelName;
        private NorroNexTextBox m_TextName;
        private NorroNexButton m_ButtonOk;
        private NorroNexListView<SNSProvider> m_ListView;
        private NorroNexProgressBar m_ProgressBar;
        private LogonFormCategory m_Category = LogonFormCategory.Normal;

        protected internal NorroNexLogonForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "Logon";
            SupportGesture = GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.Flick;
            bool landscape = FormManager.ScreenMode == ScreenMode.Landscape;

            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);

            m_Pivot = new NorroNexPivot(this);
            m_Pivot.Rectangle = landscape ? new Rectangle(0, 35, 800, 70) : new Rectangle(0, 70, 480, 70);
            m_Pivot.LeftSpace = landscape ? 100 : 15;
            m_Pivot.AddPage(AppResources.LogonFormTitle);
            m_Pivot.AddPage(AppResources.LogonSocial);
            m_Pivot.AddPage(AppResources.LogonNewAccount);
            // Each change of page resets the form's animation and then applies the new page's
            // visibility through ShowPage.
            m_Pivot.FoucsItemChanged += new EventHandler(m_Pivot_FoucsItemChanged);
            AddControl(m_Pivot);

            // One row per field: in landscape the label sits left of its box, in portrait above it.
            m_LabelAccount = AddLabel(AppResources.LogonAccount, 0);
            // Each box uses its label's text as the title and description of the input panel.
            m_TextAccount = AddTextBox(AppResources.LogonAccount, 0, false);
            m_LabelPassword = AddLabel(AppResources.LogonPassword, 1);
            m_TextPassword = AddTextBox(AppResources.LogonPassword, 1, true);
            m_LabelName = AddLabel(AppResources.LogonName, 2);
            m_TextName = AddTextBox(AppResources.LogonName, 2, false);

            m_ButtonOk = new NorroNexButton(this);
            // Placed below the third row in both layouts: that row's box ends at y 315 in
            // landscape and at y 525 in portrait.
            m_ButtonOk.Rectangle = landscape ? new Rectangle(330, 335, 300, 60) : new Rectangle(30, 560, 300, 60);
            m_ButtonOk.Click += new EventHandler(m_ButtonOk_Click);
            AddControl(m_ButtonOk);

            m_ListView = new NorroNexListView<SNSProvider>(this);
            // The list covers the same area as the fields. ShowPage makes only one of the two
            // groups visible at a time.
            m_ListView.Rectangle = landscape ? new Rectangle(0, 105, 800, 370) : new Rectangle(0, 140, 480, 660);
            m_ListView.DrawAdapter = new SocialItemListViewDrawAdapter(m_ListView);
            m_ListView.Click += new EventHandler(m_ListView_Click);
            AddControl(m_ListView);

            m_ProgressBar = new NorroNexProgressBar(this);
            m_ProgressBar.Rectangle = landscape ? new Rectangle(160, 170, 50, 50) : new Rectangle(0, 220, 50, 50);
            m_ProgressBar.Visible = false;
            AddControl(m_ProgressBar);
        }

        private NorroNexLabel AddLabel(string text, int row)
        {
            NorroNexLabel label = new NorroNexLabel(this);
            label.Text = text;
            label.FontScale = 0.8f;
            // In portrait, row 1's label is at y 290 and its box at y 340, so each label sits 50
            // above its box. In landscape the label and box share a row with a 70 step.
            label.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(100, 125 + row * 70, 220, 50) : new Rectangle(30, 160 + row * 130, 420, 50);
            AddControl(label);
            return label;
        }

        private NorroNexTextBox AddTextBox(string title, int row, bool isPassword)
        {
            NorroNexTextBox box = new NorroNexTextBox(this);
            box.IMETitle = title;
            box.IMEDescription = title;
            box.IsPassword = isPassword;
            box.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(330, 120 + row * 70, 400, 55) : new Rectangle(30, 210 + row * 130, 420, 55);
            AddControl(box);
            return box;
        }

        /// <summary>
        /// Shows the form on the page of the given category.
        /// </summary>
        public void Show(LogonFormCategory category)
        {
            // This only records the category. LoadContent turns the pivot to it.
            m_Category = category;
            Show();
        }

        void m_Pivot_FoucsItemChanged(object sender, EventArgs e)
        {
            this.ResetAnimation();
            ShowPage();
        }

        /// <summary>
        /// Shows the controls of the focused page; the social page asks for the providers the
        /// first time it is shown.
        /// </summary>
        private void ShowPage()
        {
            // The focus index is taken directly as a category, so index 1 is Social and index 2 is
            // CreateNewAccount only if the enum values match the page order.
            LogonFormCategory page = (LogonFormCategory)m_Pivot.FoucsIndex;
            bool social = page == LogonFormCategory.Social;
            m_LabelAccount.Visible = m_TextAccount.Visible = !social;
            m_LabelPassword.Visible = m_TextPassword.Visible = !social;
            // The name field appears only on the create page, and the OK button's caption changes
            // to match that page.
            m_LabelName.Visible = m_TextName.Visible = page == LogonFormCategory.CreateNewAccount;
            m_ButtonOk.Visible = !social;
            m_ButtonOk.Text = page == LogonFormCategory.CreateNewAccount ? AppResources.LogonCreateButton : AppResources.LogonButton;
            m_ListView.Visible = social;
            // The fetch runs only while the list is empty. Once providers are listed, coming back
            // to the page just toggles visibility. If the session holds none, the next visit
            // fetches again.
            if (social && m_ListView.Items.Count <= 0)
            {
                GameSession session = FormManager.CurrentSession;
                // The Loading text stays until ShowProviders replaces it with either nothing or
                // NoItems.
                m_ListView.Text = AppResources.Loading;
                if (session.SNSProviders.Count > 0)
                {
                    ShowProviders();
                }
                else
                {
                    m_ProgressBar.Visible = true;
                    // The handler is attached to the session before the call starts, and its
                    // completion handler removes it from the session the same way.
                    session.GetSocialProvidersCompleted += new AsyncEventHandler(session_GetSocialProvidersCompleted);
                    session.GetSocialProviders();
                }
            }
        }

        void session_GetSocialProvidersCompleted(object sender, AsyncEventArgs e)
        {
            FormManager.CurrentSession.GetSocialProvidersCompleted -= session_GetSocialProvidersCompleted;
            // The call's result is not read. Whatever providers the session then holds are listed,
            // and NoItems is shown if there are none.
            m_ProgressBar.Visible = false;
            ShowProviders();
        }

        private void ShowProviders()
        {
            // The list is cleared first so that a second call does not add the providers twice.
            m_ListView.Items.Clear();
            foreach (SNSProvider provider in FormManager.CurrentSession.SNSProviders)
            {
                m_ListView.AddItem(provider);
            }
            m_ListView.Text = m_ListView.Items.Count > 0 ? "" : AppResources.NoItems;
        }

        void m_ListView_Click(object sender, EventArgs e)
        {
            // Nothing happens unless the list reports a selected provider.
            if (m_ListView.SelectItem != null)
            {
                NorroNexFormFactory.Factory.ShowSocialConnect(m_ListView.SelectItem, new EventHandler<SoicalConnectCompletedArgs>(SocialConnectCompleted));
            }
        }

        void SocialConnectCompleted(object sender, SoicalConnectCompletedArgs e)
        {
            // The form closes only if the social connect left a non-anonymous current player.
            // Otherwise the player stays on the provider page.
            if (!FormManager.CurrentSession.CurrentPlayer.IsAnonymous)
            {
                Close();
            }
        }

        /// <summary>
        /// Logs on, or creates the account and then logs on with it, as 004's logon page does.
        /// </summary>
        void m_ButtonOk_Click(object sender, EventArgs e)
        {
            // The focused page decides whether the OK button creates an account or logs on.
            bool create = m_Pivot.FoucsIndex == (int)LogonFormCategory.CreateNewAccount;
            // Only the account and name are trimmed. An account of "  " fails this check, but a
            // password of "  " passes it and is sent unchanged.
            if (m_TextAccount.Text.Trim() == "" || m_TextPassword.Text == "" || (create && m_TextName.Text.Trim() == ""))
            {
                MessageBox.Show(Strings.LogonMissingFields);
                return;
            }
            // The button stays disabled until player_LogonCompleted runs, which keeps a second
            // submission from starting while a call is pending.
            m_ButtonOk.Enabled = false;
            m_ProgressBar.Visible = true;
            // Each submission makes a new MyPlayer on the current session, and the completion
            // handlers are attached to that object.
            MyPlayer player = new MyPlayer(FormManager.CurrentSession);
            if (create)
            {
                player.CreateAccountCompleted += new AsyncEventHandler(player_CreateAccountCompleted);
                player.CreateAccount(m_TextAccount.Text.Trim(), m_TextPassword.Text, m_TextName.Text.Trim());
            }
            else
            {
                player.LogonCompleted += new AsyncEventHandler(player_LogonCompleted);
                player.Logon(m_TextAccount.Text.Trim(), m_TextPassword.Text);
            }
        }

        void player_CreateAccountCompleted(object sender, AsyncEventArgs e)
        {
            if (e.Result.ReturnValue)
            {
                MyPlayer player = sender as MyPlayer;
                player.LogonCompleted += new AsyncEventHandler(player_LogonCompleted);
                // The logon reads the account and password from the boxes again, so it uses
                // whatever they hold when the creation completes.
                player.Logon(m_TextAccount.Text.Trim(), m_TextPassword.Text);
            }
            else
            {
                // A failed creation goes through the logon handler, so it gets the same cleanup
                // and the LogonRetry message.
                player_LogonCompleted(sender, e);
            }
        }

        void player_LogonCompleted(object sender, AsyncEventArgs e)
        {
            // The bar is hidden and the button re-enabled before the result is checked, so every
            // outcome leaves the form usable.
            m_ProgressBar.Visible = false;
            m_ButtonOk.Enabled = true;
            if (e.Result.ReturnValue)
            {
                Close();
            }
            else if (ErrorHandler.IsNetworkError(e.Result.ErrorCode))
            {
                MessageBox.Show(Strings.NetworkInvalid);
            }
            else
            {
                // For example, the message "Bad password" with code 5 gives "Could not log on: Bad
                // password (error 5). Try again."
                MessageBox.Show(string.Format(Strings.LogonRetry, e.Result.ErrorMessage, e.Result.ErrorCode));
            }
        }

        /// <summary>
        /// The pivot turns to the category's page once its animation exists, after the controls
        /// have loaded.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            if (m_Category == LogonFormCategory.Normal)
            {
                // For Normal the visibility is applied here by calling ShowPage. For any other
                // category the pivot's focus is set to that category's index instead.
                ShowPage();
            }
            else
            {
                m_Pivot.FoucsIndex = (int)m_Category;
            }
        }
    }
}
