/*
 * Holds four Score slots, for first, second, third and normal rank; each is set freely and is null
 * until set.
 */
using ElviRix.Features;

namespace ElviRix.Silverlight.Controls
{
    public class LeaderboardItem
    {
        public LeaderboardItem() { }
        public Score FirstRank { get; set; }
        public Score SecondRank { get; set; }
        public Score ThirdRank { get; set; }
        public Score NormalRank { get; set; }
    }
}
