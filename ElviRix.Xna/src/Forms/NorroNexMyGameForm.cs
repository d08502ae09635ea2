/*
 * Builds a screen listing the current player's games, with a back button, a one-page pivot header,
 * a list view, a tips label and a progress indicator, each placed for landscape or portrait.
 * LoadContent asks the player object for its games and adds the pivot page. The completion handler
 * hides the progress indicator and fills the list, or shows a tip when no games came back. Tapping
 * a row opens a profile form for that game.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using ElviRix.Controls;
using ElviRix.Features;
using ElviRix.Font;

namespace ElviRix.Forms
{
	/// <summary>
	/// 我的游戏窗口
	/// </summary>
	public class NorroNexMyGameForm : NorroNexAnimationForm
	{
		private NorroNexButton m_BackButton;
		private NorroNexPivot m_Pivot;
		private NorroNexListView<MyGame> m_ListView;
		private NorroNexLabel m_TipsLabel;
		private NorroNexProgressBar m_ProgressBar;

		/// <summary>
		/// 创建XLiveMyGameForm实例
		/// </summary>
		/// <param name="manager">窗口管理器</param>
		protected internal NorroNexMyGameForm(NorroNexFormManager manager)
			: base(manager)
		{
			m_Title = "MyGame";

			SupportGesture = GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.Flick;

			m_BackButton = new NorroNexBackButton(this);
			m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
			m_BackButton.Click += new EventHandler(m_BackButton_Click);
			AddControl(m_BackButton);

			m_Pivot = new NorroNexPivot(this);
			// Landscape uses an 800-wide layout and portrait a 480-wide one; the other controls
			// follow the same split.
			m_Pivot.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 35, 800, 70) : new Rectangle(0, 70, 480, 70);
			m_Pivot.LeftSpace = FormManager.ScreenMode == ScreenMode.Landscape ? 100 : 15;
			AddControl(m_Pivot);

			m_ListView = new NorroNexListView<MyGame>(this);
			// The loading text stays until a successful result clears it; a failed request leaves
			// it in place.
			m_ListView.Text = AppResources.Loading;
			m_ListView.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(0, 105, 800, 370) : new Rectangle(0, 140, 480, 660);
			m_ListView.Click += new EventHandler(m_ListView_Click);
			m_ListView.DrawAdapter = new MyGameListViewDrawAdapter(m_ListView);
			AddControl(m_ListView);

			m_TipsLabel = new NorroNexLabel(this);
			m_TipsLabel.Text = "";
			m_TipsLabel.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(200, 110, 400, 140) : new Rectangle(50, 160, 370, 140);
			m_TipsLabel.Multiline = true;
			AddControl(m_TipsLabel);

			m_ProgressBar = new NorroNexProgressBar(this);
			m_ProgressBar.Rectangle = FormManager.ScreenMode == ScreenMode.Landscape ? new Rectangle(160, 170, 50, 50) : new Rectangle(0, 220, 50, 50);
			// Hidden until InitMyGame starts the request.
			m_ProgressBar.Visible = false;
			AddControl(m_ProgressBar);
		}

		/// <summary>
		/// 当前玩家
		/// </summary>
		public Player MyPlayer { get; set; }

		private void m_BackButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void m_ListView_Click(object sender, EventArgs e)
		{
			MyGame game = m_ListView.SelectItem;
			// A click with no selected row does nothing.
			if (game != null)
			{
				NorroNexGameProfileForm f = new NorroNexGameProfileForm(FormManager);
				f.Game = game;
				f.Show();
			}
		}
		/// <summary>
		/// Falls back to the session's current player when MyPlayer was not set before loading.
		/// Without any player no request is made, the pivot still gets the plain title and the
		/// progress bar stays visible.
		/// </summary>
		private void InitMyGame()
		{
			m_ProgressBar.Visible = true;
			if (MyPlayer == null)
				MyPlayer = FormManager.CurrentSession.CurrentPlayer;
			string name = AppResources.MyGamesFormTitle;
			if (MyPlayer != null)
			{
				// A blank or whitespace-only title keeps the generic page name.
				if (MyPlayer.Title != null && MyPlayer.Title.Trim() != "")
					name = string.Format(AppResources.MyGamesFormTitle2, MyPlayer.Title);

				// Subscribed before GetMyGames is called, so the completion handler is attached
				// when the request starts.
				MyPlayer.GetMyGamesCompleted += new AsyncEventHandler(player_ProcessCompleted);
				MyPlayer.GetMyGames();
			}

			// The pivot measures names only in its own LoadContent, so this page is sized only if
			// that runs after this call.
			m_Pivot.AddPage(name);
		}

		private void player_ProcessCompleted(object sender, AsyncEventArgs e)
		{
			// Hidden on both success and failure.
			m_ProgressBar.Visible = false;
			if (e.Result.ReturnValue)
			{
				m_ListView.Items.Clear();
				m_ListView.Text = "";

				// The sender is the player whose games are read; a sender that is not a Player
				// leaves the list cleared and empty.
				Player p = sender as Player;
				if (p != null)
				{
					foreach (MyGame g in p.MyGames)
						m_ListView.AddItem(g);

					// An empty result shows the tip text instead of rows.
					m_TipsLabel.Text = m_ListView.Items.Count <= 0 ? Strings.MyGame : "";
				}
			}
		}

		#region override function
		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Loads the content.
		/// </summary>
		public override void LoadContent()
		{
			// Runs before base.LoadContent, so the request and the pivot page are set up first.
			InitMyGame();
			base.LoadContent();
		}

		/// <summary>
		/// Unloads the content.
		/// </summary>
		public override void UnloadContent()
		{
			base.UnloadContent();
		}

		/// <summary>
		/// Updates the specified game time.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
		}

		/// <summary>
		/// Draws the specified game time.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
		}
		#endregion
	}
}
