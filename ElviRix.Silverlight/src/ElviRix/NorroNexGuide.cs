/*
 * Holds guide settings and persists them as XML in the isolated-storage file NorroNexGuide.xml: a
 * first-start flag, a status category, and per-player, per-game flags for following the developer
 * and for showing level-up and notification message boxes. The static constructor loads the file,
 * and each effective setter rewrites the whole file. Getters call RefreshState to reload the flags
 * for the current session's player and game. Setters copy them back through ChangeState before
 * saving. Start shows a one-time sign-in toast for a valid session without a signed-in player, and
 * Stop marks first start as done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Xml.Linq;
using ElviRix.Features;
using ElviRix.Silverlight;
using ElviRix.Silverlight.Controls;
using ElviRix.Silverlight.LanguageResources;

namespace ElviRix
{   
    internal static class NorroNexGuide
    {
        /* 按照用户标识和游戏编号保存的状态信息 */
        private class UserState
        {
            /// <summary>
            /// These defaults match the ones RefreshState uses when the current player has no
            /// stored entry.
            /// </summary>
            public UserState()
            {
                this.FollowDeveloper = false;
                this.ShowLevelUpMessageBox = true;
                this.ShowNotificationMessageBox = true;
            }
            public string GameId { get; set; }
            public string Id { get; set; }
            public bool FollowDeveloper { get; set; }
            public bool ShowLevelUpMessageBox { get; set; }
            public bool ShowNotificationMessageBox { get; set; }
        }

        #region 当前登录用户相应游戏的状态
        /// <summary>
        /// Entries are matched on the pair of Id and GameId, and lookups take the first match.
        /// </summary>
        private static List<UserState> _UserState = new List<UserState>();
        #endregion

        /// <summary>
        /// This is true only while the first-start toast is on screen; the toast's completion and
        /// Stop both clear it.
        /// </summary>
        private static bool _FirstStartGuideShown = false;
        /// <summary>
        /// This is the persisted "FirstStart" value; once it is false and saved, Init no longer
        /// shows the guide.
        /// </summary>
        private static bool _FirstStartValue = true;
        
        /// <summary>
        /// The three fields below are working copies of the current player's flags and are reloaded
        /// by RefreshState on every getter call.
        /// </summary>
        private static bool _FollowDeveloper = false;
        
        private static bool _ShowLevelUpMessageBox = true;
        
        private static bool _ShowNotificationMessageBox = true;

        /// <summary>
        /// This is one value for all players, stored as an integer under TimelineGroupType.
        /// </summary>
        private static StatusCategory _StatusCategory = StatusCategory.All;

        public static bool CheckSession()
        {
            if (NorroNexGameManager.CurrentSession == null || !NorroNexGameManager.CurrentSession.IsValid)
                return false;
            return true;
        }

        public static bool CheckLogin()
        {
            // Unlike CheckSession, this also requires a player who is not anonymous.
            if (NorroNexGameManager.CurrentSession != null && NorroNexGameManager.CurrentSession.IsValid &&  NorroNexGameManager.CurrentSession.CurrentPlayer!=null && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                return true;
            return false;
        }
        private static readonly string FileName = "NorroNexGuide.xml";
        
        static NorroNexGuide()
        {
            // This is set before Load, so it stays true when the file or its FirstStart element is
            // missing; Start and Stop never change it afterwards.
            FirstStart = true;
            Load();
        }

        internal static void Start()
        {
            Init();
        }

        internal static void Stop()
        {
            if (_FirstStartGuideShown)
                _FirstStartGuideShown = false;
            
            // This saves only on the first call that flips the flag, so later calls skip the disk
            // write.
            if (_FirstStartValue)
            {
                _FirstStartValue = false;
                Save();
            }
        }

        private static void Init()
        {
            if (CheckSession() && _FirstStartValue)
            {
                // When a signed-in player already exists, the sign-in prompt is pointless, so
                // first start is marked done and saved through Stop.
                if (NorroNexGameManager.CurrentSession.CurrentPlayer != null && !NorroNexGameManager.CurrentSession.CurrentPlayer.IsAnonymous)
                {
                    Stop();
                    return;
                }

                _FirstStartGuideShown = true;
                // The flag is cleared and saved before the toast appears, so the guide does not
                // return on a later launch even if the toast is never answered.
                _FirstStartValue = false;
                Save();
                ShowFirstStartGuide();
            }
        }

        internal static bool FirstStart { get; private set; }
        
        internal static bool FollowDeveloper
        {
            get
            {
                // Reloading on each read means a change of player or game is reflected without an
                // explicit refresh.
                RefreshState();
                return _FollowDeveloper;
            }
            set
            {
                // Assigning the current value does nothing and does not touch storage.
                if (_FollowDeveloper != value)
                {
                    _FollowDeveloper = value;
                    // ChangeState copies all three flags into the player's entry, not only this
                    // one.
                    ChangeState();
                    Save();
                }
            }
        }

        internal static bool ShowLevelUpMessageBox
        {
            get
            {
                RefreshState();
                return _ShowLevelUpMessageBox;
            }
            set
            {
                if (_ShowLevelUpMessageBox != value)
                {
                    _ShowLevelUpMessageBox = value;
                    ChangeState();
                    Save();
                }
            }
        }

        internal static bool ShowNotificationMessageBox
        {
            get
            {
                RefreshState();
                return _ShowNotificationMessageBox;
            }
            set
            {
                if (_ShowNotificationMessageBox != value)
                {
                    _ShowNotificationMessageBox = value;
                    ChangeState();
                    Save();
                }
            }
        }

        internal static StatusCategory StatusCategory
        {
            get
            {
                return _StatusCategory;
            }
            set
            {
                // Unlike the per-player flags, this always saves, even when the value is
                // unchanged.
                _StatusCategory = value;
                Save();
            }
        }

        private static void RefreshState()
        {
            // Without a signed-in player only FollowDeveloper is reset; the two message-box flags
            // keep their last values.
            if (!CheckLogin())
            {
                _FollowDeveloper = false;
                return;
            }
            var s = _UserState.FirstOrDefault(s1 => s1.Id == NorroNexGameManager.CurrentSession.CurrentPlayer.ID&&s1.GameId==NorroNexGameManager.CurrentSession.GameID);
            if (s != null)
            {
                _FollowDeveloper = s.FollowDeveloper;
                _ShowLevelUpMessageBox = s.ShowLevelUpMessageBox;
                _ShowNotificationMessageBox = s.ShowNotificationMessageBox;
            }
            else
            {
                _FollowDeveloper = false;
                _ShowLevelUpMessageBox = true;
                _ShowNotificationMessageBox = true;
            }
        }

        private static void ChangeState()
        {
            // When nobody is signed in, the change stays in the static fields only, and the Save
            // that follows writes no entry for it.
            if (!CheckLogin())
                return;
            var s = _UserState.FirstOrDefault(s1 => s1.Id == NorroNexGameManager.CurrentSession.CurrentPlayer.ID && s1.GameId == NorroNexGameManager.CurrentSession.GameID);
            if (s != null)
            {
                s.FollowDeveloper = _FollowDeveloper;
                s.ShowLevelUpMessageBox = _ShowLevelUpMessageBox;
                s.ShowNotificationMessageBox = _ShowNotificationMessageBox;
            }
            else
            {
                // The first change for a player and game pair creates its entry, so later changes
                // update that entry instead of adding another.
                var us = new UserState();
                us.GameId=NorroNexGameManager.CurrentSession.GameID;
                us.Id=NorroNexGameManager.CurrentSession.CurrentPlayer.ID;
                us.FollowDeveloper = _FollowDeveloper;
                us.ShowLevelUpMessageBox = _ShowLevelUpMessageBox;
                us.ShowNotificationMessageBox = _ShowNotificationMessageBox;
                _UserState.Add(us);
            }
        }
        
        private static void ShowFirstStartGuide()
        {
            ToastPrompt FirstMission = new ToastPrompt
            {
                Message = AppResources.SignInMission,
            };

            FirstMission.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>(_FirstMission_Completed);
            FirstMission.Show();
        }

        private static void _FirstMission_Completed(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            // The login screen opens only when the prompt is confirmed and the current frame page
            // is not already the login page.
            if (e.PopUpResult == PopUpResult.Ok)
            {
                var framePage = NorroNexUIManager.GetFrame().Content as Page;

                if (framePage == null || framePage.GetType() != typeof(ElviRix.Silverlight.Forms.LoginAndRegisterPage))
                {
                    NorroNexUIManager.ShowLogon();
                }
            }
            // This is cleared whatever the result, including when the prompt is dismissed.
            _FirstStartGuideShown = false;
        }


        /// <summary>
        /// The resulting shape is Guide containing FirstStart, then UserStates with one State
        /// element per entry, then TimelineGroupType. Booleans are written as "True" or "False",
        /// which Convert.ToBoolean reads back.
        /// </summary>
        private static XElement ConvertToXElement()
        {
            XElement root = new XElement("Guide");

            XElement fsElement = new XElement("FirstStart");
            fsElement.Value = _FirstStartValue.ToString();
            root.Add(fsElement);

            XElement uss = new XElement("UserStates");
            root.Add(uss);
            for (int i = 0; i < _UserState.Count; i++)
            {
                var us = _UserState[i];
                XElement usElement = new XElement("State");
                var gIdA = new XAttribute("GameId", us.GameId);
                usElement.Add(gIdA);
                var idA = new XAttribute("Id", us.Id);
                usElement.Add(idA);
                var fdA = new XAttribute("FollowDeveloper", us.FollowDeveloper);
                usElement.Add(fdA);
                var lumA = new XAttribute("ShowLevelUpMessageBox", us.ShowLevelUpMessageBox);
                usElement.Add(lumA);
                var nmA = new XAttribute("ShowNotificationMessageBox", us.ShowNotificationMessageBox);
                usElement.Add(nmA);
                uss.Add(usElement);
            }


            XElement fdElement = new XElement("TimelineGroupType");
            // The category is stored as its numeric value and cast back in RestoreGuide.
            fdElement.Value = ((int)_StatusCategory).ToString();
            root.Add(fdElement);

            return root;
        }

        private static void RestoreGuide(XElement root)
        {
            // A missing element leaves both the field and FirstStart as they were.
            XElement fsElement = root.Element("FirstStart");
            if (fsElement != null)
            {
                _FirstStartValue = Convert.ToBoolean(fsElement.Value);
                FirstStart = _FirstStartValue;
            }
            // Entries are cleared even when UserStates is absent, so such a file yields no
            // per-player state.
            _UserState.Clear();
            XElement usRoot = root.Element("UserStates");
            if (usRoot != null)
            {
                IList<UserState> usList = new List<UserState>();
                foreach (var usElement in usRoot.Elements("State"))
                {
                    UserState us =new UserState();
                    XAttribute gIdA = usElement.Attribute("GameId");
                    // A State without GameId or Id is dropped. Missing flag attributes keep the
                    // UserState constructor defaults.
                    if (gIdA != null)
                    {
                        us.GameId=gIdA.Value;
                        XAttribute idA = usElement.Attribute("Id");
                        if (idA != null)
                        {
                            us.Id=idA.Value;
                            XAttribute fdA = usElement.Attribute("FollowDeveloper");
                            if (fdA != null)
                            {
                                us.FollowDeveloper = Convert.ToBoolean(fdA.Value);
                            }
                            XAttribute lumA = usElement.Attribute("ShowLevelUpMessageBox");
                            if (lumA != null)
                            {
                                us.ShowLevelUpMessageBox = Convert.ToBoolean(lumA.Value);
                            }
                            XAttribute nmA = usElement.Attribute("ShowNotificationMessageBox");
                            if (nmA != null)
                            {
                                us.ShowNotificationMessageBox = Convert.ToBoolean(nmA.Value);
                            }
                            usList.Add(us);
                        }
                    }
                }
                _UserState.AddRange(usList);
            }

            // Steps run in order, so a conversion failure here or earlier aborts the remaining
            // steps and keeps what was already restored; Load swallows the exception.
            XElement fdElement = root.Element("TimelineGroupType");
            if (fdElement != null)
            {
                _StatusCategory = (StatusCategory)Convert.ToInt32(fdElement.Value);
            }
        }

        /// <summary>
        /// Failures are swallowed, so the in-memory values stay current even when the file was not
        /// written.
        /// </summary>
        private static void Save()
        {
            try
            {
                var fileData = ConvertToXElement();

                using (IsolatedStorageFile myStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // The file is deleted first because FileMode.CreateNew fails if the file
                    // already exists.
                    if (myStore.FileExists(FileName))
                    {
                        myStore.DeleteFile(FileName);
                    }

                    using (var storageStream = new IsolatedStorageFileStream(FileName, FileMode.CreateNew, myStore))
                    {
                        byte[] codelistBytes = Encoding.UTF8.GetBytes(fileData.ToString());
                        storageStream.Write(codelistBytes, 0, codelistBytes.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static void Load()
        {
            try
            {
                using (IsolatedStorageFile myStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Without a file, the static defaults and FirstStart = true stay in effect.
                    if (myStore.FileExists(FileName))
                    {
                        using (var storageStreamRead = new IsolatedStorageFileStream(FileName, FileMode.Open, myStore))
                        {
                            using (var reader = new StreamReader(storageStreamRead))
                            {
                                var dat = reader.ReadToEnd();

                                // Malformed XML makes Parse throw, which is caught below and
                                // leaves the defaults in place.
                                RestoreGuide(XElement.Parse(dat));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
