/*
 * Declares a set of plain enums with no explicit values and no XML attributes, so each starts at 0
 * and XML serialization writes member names. Because a new field or an unset value holds 0, the
 * first member listed in each enum acts as its default.
 */
using System;
using System.Windows;
using Microsoft.Xna.Framework;
using System.Net.NetworkInformation;
using System.Xml.Serialization;

namespace ElviRix.Features
{
    public enum AsyncProcessStates
    {
        Start,
        Processing,
        Success,
        Failed
    }

    /// <summary>
    /// None is 0, so an unassigned follow state reads as None.
    /// </summary>
    public enum FollowState
    {
        None,
        FollowPlayer,
        FollowMe,
        Friends
    }

    public enum GameCategoryType
    {
        App,
        Game,
        Other
    }

    /// <summary>
    /// None is 0, and the other members follow in declared order from 1 to 7.
    /// </summary>
    public enum GameRating
    {
        None,
        eC,
        E,
        E10,
        T,
        M,
        AO,
        RP
    }

    /// <summary>
    /// All is 0 here, while the related GameCategoryType starts with App at 0.
    /// </summary>
    public enum GameType
    {
        All,
        Game,
        App
    }

    public enum LeaderboardType
    {
        Int,
        Float,
        DateTime
    }

    public enum MessageType
    {
        Receive,
        Send
    }

    public enum NotificationState
    {
        Unread,
        Read,
        Close
    }

    public enum PlayerState
    {
        Online,
        Offline,
        Playing,
        Away,
        Busy
    }

    public enum PlayerType
    {
        Anonymous,
        Normal,
        Social
    }

    /// <summary>
    /// All is listed last, with value 2, so the default value is Published, not All.
    /// </summary>
    public enum PublishStatus
    {
        Published,
        Unpublished,
        All
    }

    /// <summary>
    /// All is 0, so an unset time range means All.
    /// </summary>
    public enum ScoreTimeRange
    {
        All,
        Daily,
        Weekly
    }

    /// <summary>
    /// Activated is 0, so an unset task state reads as Activated.
    /// </summary>
    public enum TaskState
    {
        Activated,
        Tracking,
        Finished,
        Abandoned,
        Failed
    }
}
