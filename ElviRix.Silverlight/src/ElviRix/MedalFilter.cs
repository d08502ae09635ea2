/*
 * Groups medals by SeriesName, keeping groups in the order each series first appears, and ranks
 * each group by Level from highest down, either keeping only the top medal or keeping every medal.
 */
using System.Collections.Generic;
using System.Linq;
using ElviRix.Features;

namespace ElviRix
{
    class MedalFilter
    {
        /// <summary>
        /// Returns one medal per series; when top levels tie, the stable sort keeps whichever came
        /// first in the input.
        /// </summary>
        public static IList<Medal> FilterByHighLevelInGroup(IList<Medal> medals)
        {
            IList<Medal> result = new List<Medal>();

            foreach (var group in from m in medals group m by m.SeriesName)
            {
                var high = (from m in @group orderby m.Level descending select m).FirstOrDefault();
                if (high != null)
                    result.Add(high);
            }

            return result;
        }

        /// <summary>
        /// Series stay contiguous: for example A level 1, B level 3, A level 2 becomes A2, A1, B3.
        /// </summary>
        public static List<Medal> OrderByHighLevelInGroup(IList<Medal> medals)
        {
            var result = new List<Medal>();

            foreach (var group in from m in medals group m by m.SeriesName)
            {
                var orderedGroup = from m in @group orderby m.Level descending select m;

                foreach (var m in orderedGroup)
                    result.Add(m);
            }

            return result;
        }
    }
}
