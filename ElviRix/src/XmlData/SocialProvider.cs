namespace ElviRix.XmlData
{
    using ElviRix.Features;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// 对现有认证提供类型进行Xml序列化实体承载
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("SNS")]
    public class SocialProvider
    {
        #region Properties

        /// <summary>
        /// 获取或设置有效的认证提供者列表
        /// </summary>
        [XmlArray("ValidList")]
        public List<SocialItem> SocialList { get; set; }

        #endregion
    }

    /// <summary>
    /// 认证提供者实体
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("Item")]
    public class SocialItem
    {
        #region Properties

        /// <summary>
        /// 获取或设置认证提供者得ID
        /// </summary>
        public string ProviderId { get; set; }

        /// <summary>
        /// 获取或设置存储认证提供类型名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 获取或设置图标Url
        /// </summary>
        public string Logo { get; set; }

        /// <summary>
        /// 获取或设置登录Url
        /// </summary>
        public string LoginUrl { get; set; }

        /// <summary>
        /// 获取或设置认证账户的Url
        /// </summary>
        public string Url { get; set; }

        #endregion
    }
}
