/*
 * Lists promoted titles in three pivot tabs, Featured, Games and Apps, each backed by its own
 * cache list. A cache is filled from a GameSearch request the first time its tab needs it.
 * Initialize and a switch to the Featured tab start the feature request, and switching to Games or
 * Apps starts theirs. Each completion handler hides the progress bar, fills its cache only while
 * that cache is empty, and shows the items only if its tab still has focus. Later switches reuse
 * the cached items, and tapping a row opens NorroNexGameProfileForm for that entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;


namespace ElviRix.Forms
{
    using Controls;
    using Features;
    using Font;

    public class NorroNexPromoteGamesForm : NorroNexAnimationForm
    {
        private NorroNexButton m_BackButton;
        private NorroNexPivot m_Pivot;
        private NorroNexListView<MyGame> m_ListView;
        private NorroNexProgressBar m_ProgressBar;
        /// <summary>
        /// These are per-tab caches, and an empty one means its tab has not loaded anything yet. A
        /// request that fails or returns no items leaves it empty, so the next switch to that tab
        /// asks again.
        /// </summary>
        private List<MyGame> _GameList = new List<MyGame>();
        private List<MyGame> _FeatureList = new List<MyGame>();
        private List<MyGame> _AppList = new List<MyGame>();

        #region Initialize Methods

        protected internal NorroNexPromoteGamesForm(NorroNexFormManager manager)
            : base(manager)
        {
            m_Title = "OXLGames";
            SupportGesture = GestureType.HorizontalDrag | GestureType.VerticalDrag | GestureType.Flick;

            //初始化BackButton
            m_BackButton = new NorroNexBackButton(this);
            m_BackButton.Rectangle = new Rectangle(15, 15, 80, 80);
            AddControl(m_BackButton);

            //初始化Pivot
            m_Pivot = new NorroNexPivot(this);
            m_Pivot.Rectangle = (FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(0, 35, 800, 70) : new Rectangle(0, 70, 480, 70);
            m_Pivot.LeftSpace = (FormManager.ScreenMode == ScreenMode.Landscape) ? 100 : 15;
            // The page order fixes the indices checked in m_Pivot_FoucsItemChanged and in the
            // completion handlers: 0 is Featured, 1 is Games and 2 is Apps.
            m_Pivot.AddPage(AppResources.PromoteGamesFeatured);
            m_Pivot.AddPage(AppResources.PromoteGamesGames);
            m_Pivot.AddPage(AppResources.PromoteGamesApps);
            m_Pivot.FoucsItemChanged += new EventHandler(m_Pivot_FoucsItemChanged);
            AddControl(m_Pivot);

            //初始化ListView
            m_ListView = new NorroNexListView<MyGame>(this);
            m_ListView.Text = AppResources.Loading;
            // The list sits directly under the pivot: at y 35 + 70 = 105 in landscape, and at y 70
            // + 70 = 140 in portrait.
            m_ListView.Rectangle = (FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(0, 105, 800, 370) : new Rectangle(0, 140, 480, 660);
            m_ListView.Click += new EventHandler(m_ListView_Click);
            m_ListView.DrawAdapter = new MyGameListViewDrawAdapter(m_ListView);
            AddControl(m_ListView);

            //初始化ProgressBar
            m_ProgressBar = new NorroNexProgressBar(this);
            m_ProgressBar.Rectangle = (FormManager.ScreenMode == ScreenMode.Landscape) ? new Rectangle(160, 170, 50, 50) : new Rectangle(0, 220, 50, 50);
            // The bar stays hidden until a request starts; each request shows it and each
            // completion handler hides it.
            m_ProgressBar.Visible = false;
            AddControl(m_ProgressBar);
        }
        #endregion

        #region Pivot Changed Methods
        void m_Pivot_FoucsItemChanged(object sender, EventArgs e)
        {
            m_ListView.ScrollToTop();
            // The list is emptied first, so it never shows another tab's rows while this tab
            // loads.
            m_ListView.Items.Clear();
            //如果Pivot的焦点是Featured
            if (m_Pivot.FoucsIndex == 0)
            {
                if (_FeatureList.Count == 0)
                {
                    // With an empty cache the list shows Loading and a request starts. The
                    // matching handler adds the rows later only if this tab still has focus.
                    m_ListView.Text = AppResources.Loading;
                    // 初始化Feature GameList
                    InitGameList();
                }
                else
                {
                    // A cached tab hides the progress bar, which may still be showing for a
                    // request started from another tab.
                    m_ProgressBar.Visible = false;
                    m_ListView.Items.AddRange(_FeatureList);
                }
            }
            else if (m_Pivot.FoucsIndex == 1)
            {
                if (_GameList.Count == 0)
                {
                    m_ListView.Text = AppResources.Loading;
                    GetGamesList();
                }
                else
                {
                    m_ProgressBar.Visible = false;
                    m_ListView.Items.AddRange(_GameList);
                }
            }
            else if (m_Pivot.FoucsIndex == 2)
            {
                if (_AppList.Count == 0)
                {
                    m_ListView.Text = AppResources.Loading;
                    GetAppsList();
                }
                else
                {
                    m_ProgressBar.Visible = false;
                    m_ListView.Items.AddRange(_AppList);
                }
            }

        }


        #endregion

        #region Get GameList Methods
        private void GetGamesList()
        {
            m_ProgressBar.Visible = true;
            // A new GameSearch is made for each request, so each handler reads the results of its
            // own search through sender.
            GameSearch _GameSearch = new GameSearch(FormManager.CurrentSession);
            _GameSearch.GetGameListCompleted += new AsyncEventHandler(session_GetGameListCompleted);
            // Only the GameType differs from GetAppsList; the three string arguments are passed
            // empty here, unlike in the feature request.
            _GameSearch.GetGameList(GameType.Game, "", "", "");
        }
        private void GetAppsList()
        {
            m_ProgressBar.Visible = true;
            GameSearch _GameSearch = new GameSearch(FormManager.CurrentSession);
            _GameSearch.GetGameListCompleted += new AsyncEventHandler(session_GetAppListCompleted);
            _GameSearch.GetGameList(GameType.App, "", "", "");
        }

        #endregion

        #region ListView Event Methods
        void m_ListView_Click(object sender, EventArgs e)
        {
            // With no row selected, SelectItem is null and no form is opened.
            if (m_ListView.SelectItem != null)
            {
                NorroNexGameProfileForm _Form = new NorroNexGameProfileForm(FormManager);
                _Form.Game = m_ListView.SelectItem;
                _Form.Show();
            }
        }

        #endregion

        #region Initialize GameList Method
        public override void Initialize()
        {
            // The featured list is requested only while the list view is still empty, so
            // initialising a populated form again does not fetch again.
            if (m_ListView.Items.Count <= 0)
            {
                InitGameList();
            }
            base.Initialize();
        }

        private void InitGameList()
        {
            // Without a valid session no request is made, and the list keeps its Loading text with
            // the progress bar hidden.
            if ((FormManager.CurrentSession != null) && (FormManager.CurrentSession.IsValid))
            {
                m_ProgressBar.Visible = true;
                GameSearch _GameSearch = new GameSearch(FormManager.CurrentSession);
                _GameSearch.GetGameListCompleted += new AsyncEventHandler(session_GetFeatureListCompleted);
                // Unlike the Games and Apps requests, this passes GameType.All and "#Features#" as
                // its last argument, and its result goes to _FeatureList.
                _GameSearch.GetGameList(GameType.All, "", "", "#Features#");
            }
        }


        #endregion

        #region Session Event Methods
        void session_GetGameListCompleted(object sender, AsyncEventArgs e)
        {
            m_ProgressBar.Visible = false;
            // NoItems replaces Loading whatever the outcome. On failure the cache stays empty, so
            // the next switch to this tab asks again.
            m_ListView.Text = AppResources.NoItems;
            if (e.Result.ReturnValue)
            {
                GameSearch _Search = sender as GameSearch;
                if (_Search != null && _GameList.Count == 0)
                {
                    // AddRange appends, so only a request finishing while the cache is still empty
                    // fills it; a later one for the same tab is ignored.
                    _GameList.AddRange(_Search.GameList);
                    // The rows are pushed into the view only if the Games tab still has focus;
                    // otherwise they wait in the cache for the next switch to it.
                    if (m_Pivot.FoucsIndex == 1)
                    {
                        m_ListView.Items.AddRange(_GameList);
                    }
                }
            }
        }

        void session_GetFeatureListCompleted(object sender, AsyncEventArgs e)
        {
            m_ProgressBar.Visible = false;
            m_ListView.Text = AppResources.NoItems;
            if (e.Result.ReturnValue)
            {
                GameSearch _Search = sender as GameSearch;
                if (_Search != null && _FeatureList.Count == 0)
                {
                    _FeatureList.AddRange(_Search.GameList);
                    // As with the games handler, the cached items reach the view only while the
                    // Featured tab, index 0, has focus.
                    if (m_Pivot.FoucsIndex == 0)
                    {
                        m_ListView.Items.AddRange(_FeatureList);
                    }
                }
            }
        }

        void session_GetAppListCompleted(object sender, AsyncEventArgs e)
        {
            m_ProgressBar.Visible = false;
            m_ListView.Text = AppResources.NoItems;
            if (e.Result.ReturnValue)
            {
                GameSearch _Search = sender as GameSearch;
                if (_Search != null && _AppList.Count == 0)
                {
                    _AppList.AddRange(_Search.GameList);
                    // The rows are shown only if the Apps tab, index 2, still has focus when the
                    // request finishes.
                    if (m_Pivot.FoucsIndex == 2)
                    {
                        m_ListView.Items.AddRange(_AppList);
                    }
                }
            }
        }

        #endregion
    }
}
