/*
 * Binds a player to an SNS provider; only library code can create one, and it requires both.
 */
using System;

namespace ElviRix.Features
{
    /// <summary>
    /// SNS合约
    /// </summary>
    public class SNSContract
    {
        /// <summary>
        /// Both arguments are required, so Provider and Player are never null on a constructed
        /// contract. They cannot change afterwards, since their setters are private.
        /// </summary>
        internal SNSContract(SNSProvider provider, MyPlayer player) 
        {
            if (provider == null) 
            {
                throw new ArgumentNullException("provider");
            }
            if (player == null) 
            {
                throw new ArgumentNullException("player");
            }

            this.Provider = provider;
            this.Player = player;
        }

        /// <summary>
        /// SNS服务提供商
        /// </summary>
        public SNSProvider Provider {private set; get;}

        /// <summary>
        /// 玩家
        /// </summary>
        public MyPlayer Player { private set; get; }

        internal string MemberId { set; get; }

        internal DateTime TokenExpireTimeUTC { set; get; }

        /// <summary>
        /// 合约类型
        /// </summary>
        public SNSContractType Type { internal set; get; }

        internal DateTime CreateTime { set; get; }
    }
}
