/*
 * Describes one leaderboard: its ID, title, data type and optional image. Instances come only from
 * the static Create overloads, which all go through one protected constructor that rejects a null
 * ID or title. The ImageUrl setter keeps Image in step with the URL, making a new XImage for a
 * non-empty URL and clearing it for null or empty.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using System.Windows;

namespace ElviRix.Features
{
    /// <summary>
    /// 排行榜
    /// </summary>
    public class LeaderboardProfile
    {
        #region protected
        /// <summary>
        /// Compared on every set, so Image is rebuilt only when the URL actually changes.
        /// </summary>
        private string _ImageUrl;
        #endregion

        #region property
        /// <summary>
        /// 排行榜ID
        /// </summary>
        public string ID { get; internal set; }
        /// <summary>
        /// 排行榜名稱
        /// </summary>
        public string Title { get; internal set; }
        /// <summary>
        /// 排行榜圖片
        /// </summary>
        public XImage Image { get; internal set; }
        /// <summary>
        /// 圖片網址
        /// </summary>
        public string ImageUrl
        {
            get
            {
                return _ImageUrl;
            }
            set
            {
                // Setting the same URL again does nothing, so the image is not reloaded.
                if (_ImageUrl != value)
                {
                    _ImageUrl = value;
                    // For example, changing the URL from a non-empty value to "" leaves Image null
                    // rather than pointing at the old picture.
                    if (!String.IsNullOrEmpty(_ImageUrl))
                    {
                        this.Image = new XImage(_ImageUrl);
                    }
                    else
                    {
                        this.Image = null;
                    }        
                }
            }
        }        
 
        /// <summary>
        /// 資料型態
        /// </summary>
        public LeaderboardType DataType { get; internal set; }
        #endregion
        /// <summary>
        /// Title may be empty but not null; the single-argument Create passes "" for it.
        /// </summary>
        protected LeaderboardProfile(string ID, string Title, LeaderboardType type, string imageUrl)
        {
            // A blank ID passes this check; Leaderboard then ignores it and uses its own key.
            if (ID == null || Title == null)
            {
                throw new NullReferenceException("The ID and Title of LeaderboardIdentity can not be null");
            }
            this.ID = ID;
            this.Title = Title;            
            DataType = type;
            // Goes through the setter; a null imageUrl equals the unset field, so nothing runs and
            // Image stays null.
            ImageUrl = imageUrl;
        }

        public static LeaderboardProfile Create(string Id, string title, LeaderboardType type, string imageUrl)
        {
            return new LeaderboardProfile(Id, title, type, imageUrl);
        }

        public static LeaderboardProfile Create(string ID, string Title, LeaderboardType type)
        {
            // Leaves the profile without an image.
            return new LeaderboardProfile(ID, Title, type, null);
        }

        public static LeaderboardProfile Create(string ID, LeaderboardType type)
        {
            // Gives an empty title, which the constructor accepts.
            return new LeaderboardProfile(ID, "", type, null);
        }
    }
}
