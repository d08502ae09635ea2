namespace ElviRix.Features
{
    /// <summary>
    /// 某在线游戏中的玩家
    /// </summary>
    public class OnlinePlayer : Player
    {
        /// <summary>
        /// 根据标识, 帐户名构造玩家基本信息
        /// </summary>
        /// <param name="ID">标识</param>
        /// <param name="Account">帐户名</param>
        public OnlinePlayer(string ID, string Account)  
        {
            // Only the id and account are set; Title keeps whatever default the base class gives
            // it.
            this.ID = ID;
            AccountName = Account;
        }

        /// <summary>
        /// 根据标识, 帐户名, 称号构造玩家基本信息
        /// </summary>
        /// <param name="ID">标识</param>
        /// <param name="Account">帐户名</param>
        /// <param name="Title">称号</param>
        public OnlinePlayer(string ID, string Account, string Title) 
        {
            this.ID = ID;
            AccountName = Account;
            this.Title = Title;
        }
    }
}
