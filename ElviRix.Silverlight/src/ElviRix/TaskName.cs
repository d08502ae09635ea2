/*
 * String constants naming three tasks, and each value matches its field name.
 */
namespace ElviRix
{
    static class TaskName
    {
        public const string SayHi = "SayHi";
        public const string DoNotBeLonely = "DoNotBeLonely";
        public const string FollowDeveloper = "FollowDeveloper";
    }
}
