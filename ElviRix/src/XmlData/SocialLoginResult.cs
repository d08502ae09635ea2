namespace ElviRix.XmlData
{
    using ElviRix.Features;
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// 社交网络认证登录后得到的结果
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("Logon")]
    public class SocialLoginResult
    {
        #region Properties

        /// <summary>
        /// 获取或设置认证成功登录后提供的游戏会话实体
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute]
        public Session GameSession { get; set; }

        /// <summary>
        /// 获取或设置登录用户信息（如果关联到账户的话）
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute]
        public Owner Owner { get; set; }

        #endregion
    }

    /// <summary>
    /// 定义了游戏会话状态信息
    /// </summary>
    public class Session
    {
        #region Properties

        /// <summary>
        /// 获取或设置游戏会话Id
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute]
        public string ID { get; set; }

        /// <summary>
        /// 获取或设置关联的游戏的唯一标识
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public Guid GameID { get; set; }

        /// <summary>
        /// 获取或设置游戏功能使用状况
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public ElviRix.Features.FeatureStates State { get; set; }

        /// <summary>
        /// 获取或设置当前会话保存时间
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public int Duration { get; set; }

        /// <summary>
        /// 获取或设置当前游戏会话最后执行事务所在的时间戳，用于计算超时时长
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public long TimeOut { get; set; }

        #endregion
    }

    /// <summary>
    /// 社交网络内标识用户的信息
    /// </summary>
    public class Owner
    {
        #region Properties

        /// <summary>
        /// 获取或设置用户Id标识
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public Guid ID { get; set; }

        /// <summary>
        /// 获取或设置玩家令牌
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public Guid PlayerTicket { get; set; }

        /// <summary>
        /// 获取或设置账户昵称
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public string AccountName { get; set; }

        /// <summary>
        /// 获取或设置账户头衔
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public string Title { get; set; }

        /// <summary>
        /// 获取或设置账户头像
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute]
        public string PhotoUrl { get; set; }

        #endregion
    }
}
