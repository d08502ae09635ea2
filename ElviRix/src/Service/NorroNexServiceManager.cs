/*
 * Gives the rest of the library one shared instance of each client service, reached through static
 * properties. Each property checks its backing field and constructs the service on the first read,
 * so no service object exists until something asks for it, and later reads return that same
 * object. Services such as TaskService and TimeService register their command parsers in their
 * constructors, so going through this class keeps one set of registrations per service.
 */
namespace ElviRix.Service
{
    public class NorroNexServiceManager
    {
        #region  ServiceSingleton

        /// <summary>
        /// Backing fields start null; each is filled only by its property's getter below, and
        /// nothing in this class clears them.
        /// </summary>
        private static LogonService m_LogonService;

        private static LeaderboardService m_LeaderboardService;

        private static GameService m_GameService;

        private static AchievementService m_AchievementService;

        private static PlayerService m_PlayerService;

        // Global Friends Service
        private static FriendsService m_FriendsService;

        private static AnnouncementService m_AnnouncementService;

        /// <summary>
        /// Lazy getter: the first read constructs the service and stores it, and every later read
        /// returns the stored instance. Every other property in this class follows the same
        /// pattern.
        /// </summary>
        public static LogonService LogonService
        {
            get
            {
                if (m_LogonService == null)
                {
                    m_LogonService = new LogonService();
                }
                return m_LogonService;
            }
        }

        public static LeaderboardService LeaderboardService
        {
            get
            {
                if (m_LeaderboardService == null)
                {
                    m_LeaderboardService = new LeaderboardService();
                }
                return m_LeaderboardService;
            }
        }

        public static GameService GameService
        {
            get
            {
                if (m_GameService == null)
                {
                    m_GameService = new GameService();
                }
                return m_GameService;
            }

        }

        public static AchievementService AchievementService
        {
            get
            {
                if (m_AchievementService == null)
                {
                    m_AchievementService = new AchievementService();
                }
                return m_AchievementService;
            }
        }

        public static PlayerService PlayerService
        {
            get
            {
                if (m_PlayerService == null)
                {
                    m_PlayerService = new PlayerService();
                }
                return m_PlayerService;
            }
        }

        public static FriendsService FriendsService
        {
            get
            {
                if (m_FriendsService == null)
                {
                    m_FriendsService = new FriendsService();
                }
                return m_FriendsService;
            }

        }

        public static AnnouncementService AnnouncementService
        {
            get
            {
                if (m_AnnouncementService == null)
                {
                    m_AnnouncementService = new AnnouncementService();
                }
                return m_AnnouncementService;
            }

        }

        

        /// <summary>
        /// The remaining services keep the same lazy pattern but declare their backing field next
        /// to the property instead of in the block above.
        /// </summary>
        private static SocialService socialService;
        public static SocialService SocialService
        {
            get
            {
                if (socialService == null)
                {
                    socialService = new SocialService();
                }
                return socialService;
            }
        }

        /// <summary>
        /// TimeService's constructor registers the Tools.UtcNow parser, so this single instance is
        /// the one that parses time synchronization replies.
        /// </summary>
        private static TimeService timeService;
        public static TimeService TimeService
        {
            get
            {
                if (timeService == null)
                {
                    timeService = new TimeService();
                }
                return timeService;
            }
        }

        private static NotificationService notificationService;

        public static NotificationService NotificationService
        {
            get
            {
                if (notificationService == null)
                {
                    notificationService = new NotificationService();
                }
                return notificationService;
            }
        }

        /// <summary>
        /// TaskService's constructor is protected internal, so code outside this assembly reaches
        /// it only through this property; that constructor registers the Task.GetActivatedList and
        /// Task.GetFinalizedList parsers.
        /// </summary>
        private static TaskService taskService;
        public static TaskService TaskService
        {
            get
            {
                if (taskService == null)
                {
                    taskService = new TaskService();
                }
                return taskService;
            }
        }

        private static PromotionService promotionService;
        public static PromotionService PromotionService
        {
            get
            {
                if (promotionService == null)
                {
                    promotionService = new PromotionService();
                }
                return promotionService;
            }
        }

        #endregion
    }
}
