/*
 * Declares StatusCategory, which repeats the four StatusType members in the same order and adds
 * All as 4.
 */
using ElviRix.Utility;

namespace ElviRix.Features
{
    public enum StatusCategory
    {
        Normal,
        GameNormal,
        GameAnnouncement,
        GlobalAnnouncement,
        All
    }

    public enum StatusType
    {
        Normal,
        GameNormal,
        GameAnnouncement,
        GlobalAnnouncement
    }
}
