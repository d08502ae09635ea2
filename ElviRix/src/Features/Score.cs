using System;

namespace ElviRix.Features
{
    /// <summary>
    /// 成绩
    /// </summary>
    public class Score
    {
        /// <summary>
        /// 游戏ID
        /// </summary>
        public string GameId { get; internal set; }

        /// <summary>
        /// 游戏名
        /// </summary>
        public string GameName { get; internal set; }

        /// <summary>
        /// 排行榜标识
        /// </summary>
        public string LeaderboardId { get; internal set; }

        /// <summary>
        /// 排行榜名
        /// </summary>
        public string LeaderboardName { get; internal set; }

        /// <summary>
        /// 标识
        /// </summary>
        public string PlayerID { get; internal set; }

        /// <summary>
        /// 帐户名
        /// </summary>
        public string Account { get; internal set; }
        
        /// <summary>
        /// 称号
        /// </summary>
        public string Title { get; internal set; }

        /// <summary>
        /// 排名
        /// </summary>
        public int Rank { get; internal set; }

        /// <summary>
        /// 分数
        /// </summary>
        public object Value { get; internal set; }

        #region 头像
        string _ImageUrl;
        
        /// <summary>
        /// 图片
        /// </summary>
        public XImage Image { get; private set; }

        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImageUrl 
        {
            get 
            {
                return _ImageUrl;
            }
            set
            {
                // The image is rebuilt only when the URL actually changes, so setting the same
                // value again keeps the existing XImage.
                if (_ImageUrl != value) 
                {
                    _ImageUrl = value;
                    // A null or empty URL clears Image instead of building an XImage from it.
                    if (!string.IsNullOrEmpty(_ImageUrl)) 
                    {
                        Image = new XImage(_ImageUrl);
                    }
                    else 
                    {
                        Image = null;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 匿名用户标识
        /// </summary>
        public string AnonymousID { get; internal set; }

        /// <summary>
        /// 留言
        /// </summary>
        public string Comments { get; internal set; }
        
        /// <summary>
        /// 评分
        /// </summary>
        public float UserRating { get; internal set; }

        /// <summary>
        /// 是否是匿名
        /// </summary>
        public bool IsAnonymous { get; internal set; }

        /// <summary>
        /// 是否是当前玩家的分数
        /// </summary>
        public bool IsMyScore { get; internal set; }

        /// <summary>
        /// 击败的用户数
        /// </summary>
        public int Beaten { get; internal set; }

        /// <summary>
        /// 击败率
        /// </summary>
        public double BeatenRate { get; internal set; }

        /// <summary>
        /// 提交时间
        /// </summary>
        public DateTime SubmissionTime { get; internal set; }

        /// <summary>
        /// 排行榜类型
        /// </summary>
        public LeaderboardType Type { get; internal set; }
    }
}
