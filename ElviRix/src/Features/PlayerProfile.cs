namespace ElviRix.Features
{
    /// <summary>
    /// 玩家资料
    /// </summary>
    public class PlayerProfile
    {
        /// <summary>
        /// 构造玩家资料
        /// </summary>
        /// <param name="Id">ID</param>
        public PlayerProfile(string Id) 
        {
            // All text fields start as empty strings rather than null, so display code can use
            // them without null checks; the counts start at zero.
            this.ID = Id;
            this.Title = "";
            this.Motto = "";
            this.Region = "";
            this.Party = "";
            this.Level = "";
            this.Reputation = "";
            this.HomePage = "";
        }
        
        /// <summary>
        /// 标识
        /// </summary>
        public string ID { set; get; }

        /// <summary>
        /// 昵称
        /// </summary>
        public string Title { set; get; }

        /// <summary>
        /// 座右铭
        /// </summary>
        public string Motto { set; get; }

        /// <summary>
        /// 区域
        /// </summary>
        public string Region { set; get; }

        /// <summary>
        /// 行业
        /// </summary>
        public string Party { set; get; }

        /// <summary>
        /// 等级
        /// </summary>
        public string Level { set; get; }

        /// <summary>
        /// 声望
        /// </summary>
        public string Reputation { set; get; }

        /// <summary>
        /// 个人主页地址
        /// </summary>
        public string HomePage { set; get; }

        /// <summary>
        /// 好友数
        /// </summary>
        public int Friends { set; get; }

        /// <summary>
        /// 关注数
        /// </summary>
        public int Following { set; get; }

        /// <summary>
        /// 追随者数
        /// </summary>
        public int Followers { set; get; }

        public int Listed { set; get; }

        /// <summary>
        /// 积分
        /// </summary>
        public int Points { set; get; }

        /// <summary>
        /// 已玩游戏数
        /// </summary>
        public int MyGames { set; get; }

        /// <summary>
        /// 成就数
        /// </summary>
        public int MyAchievements { set; get; }

        /// <summary>
        /// 收藏游戏数
        /// </summary>
        public int FavoriteGames { set; get; }
    }
}
