namespace ElviRix.Features
{
    /// <summary>
    /// 玩家等级
    /// </summary>
    public class PlayerLevel
    {
        /// <summary>
        /// 等级值
        /// </summary>
        public int Value { set; get; }

        /// <summary>
        /// 经验值
        /// </summary>
        public int Exp { set; get; }

        /// <summary>
        /// 升级值
        /// </summary>
        public int Upgrade { set; get; }

        /// <summary>
        /// 升级比例
        /// </summary>
        public float UpgradeRate { set; get; }
    }
}
