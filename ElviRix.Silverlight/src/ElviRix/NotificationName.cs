/*
 * Lists notification kinds as string constants whose values match their field names, covering
 * announcements, social events, task starts and level-ups.
 */
namespace ElviRix
{
    static class NotificationName
    {
        public const string GameAnnouncement = "GameAnnouncement";
        public const string GlobalAnnouncement = "GlobalAnnouncement";
        public const string NewComment = "NewComment";
        public const string NewFollower = "NewFollower";
        public const string NewFriend = "NewFriend";
        public const string NewMessage = "NewMessage";
        public const string NewRt = "NewRt";
        public const string TaskStarted = "TaskStarted";
        public const string LevelUp = "LevelUp";
    }
}
