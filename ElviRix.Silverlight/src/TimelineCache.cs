/*
 * An observable collection of NorroNexStatus items, with methods that add statuses at the bottom
 * or the top. AppendToTop with a list merges the incoming list into the cache by ID. Runs already
 * cached are skipped, incoming items that come before a match are inserted ahead of it, and
 * whatever is left after the cache runs out is added at the end. It returns the number of items it
 * added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ElviRix.Features;

namespace ElviRix.Silverlight
{
    internal class TimelineCache : ObservableCollection<NorroNexStatus>
    {
        #region  Constructors
        public TimelineCache()
        {

        }

        public TimelineCache(IEnumerable<NorroNexStatus> collection)
            : base(collection)
        {

        }

        public TimelineCache(List<NorroNexStatus> list)
            : base(list)
        {

        }
        #endregion

        /// <summary>
        /// Adds each status at the end in list order; a null list adds nothing.
        /// </summary>
        public void AppendToBottom(IList<NorroNexStatus> statuses)
        {
            if (statuses == null)
            {
                return;
            }
            for (int i = 0; i < statuses.Count; i++)
            {
                this.Add(statuses[i]);
            }
        }

        /// <summary>
        /// Puts one status at index 0; null is ignored.
        /// </summary>
        public void AppendToTop(NorroNexStatus status)
        {
            if (status == null)
            {
                return;
            }

            this.Insert(0, status);
        }

        /// <summary>
        /// With an empty cache, the list is added as it is and its full count is returned;
        /// otherwise the recursive merge starts at the head of both lists.
        /// </summary>
        public int AppendToTop(IList<NorroNexStatus> statuses)
        {
            int rt = 0;
            if (statuses == null)
            {
                return rt;
            }

            if (this.Items.Count == 0)
            {
                for (int i = 0; i < statuses.Count; i++)
                {
                    this.Add(statuses[i]);
                }

                rt = statuses.Count;
                return rt;
            }

            rt = AppendToTop(statuses, 0, 0);

            return rt;
        }

        /// <summary>
        /// Merges statuses from compareNewIndex into the cache from compareOldIndex and returns how
        /// many it inserted. Trace with cache [C, D] and incoming [A, B, C, D, E]: C is found at 2
        /// and the run C, D matches 2 items, so A and B go in at 0 and 1. The call then recurses
        /// with 4 and 4, finds the cache used up and appends E, returning 2 + 1 = 3 with cache [A,
        /// B, C, D, E].
        /// </summary>
        private int AppendToTop(IList<NorroNexStatus> statuses, int compareNewIndex, int compareOldIndex)
        {
            int rt = 0;
            if (statuses == null)
            {
                return rt;
            }

            // Every incoming item is handled, so nothing more is added.
            if (compareNewIndex == statuses.Count)
            {
                return rt;
            }

            // The cache is used up, so the remaining incoming items go at the end in order.
            if (compareOldIndex == this.Items.Count)
            {
                for (int i = compareNewIndex; i < statuses.Count; i++)
                {
                    this.Add(statuses[i]);
                }

                rt = statuses.Count - compareNewIndex;
                return rt;
            }

            NorroNexStatus oldItem = this.Items[compareOldIndex];
            // The search starts at compareNewIndex, and the first match by ID wins when an ID
            // repeats.
            int equalIndex = -1;
            for (int i = compareNewIndex; i < statuses.Count; i++)
            {
                NorroNexStatus newItem = statuses[i];
                if (oldItem.ID == newItem.ID)
                {
                    equalIndex = i;
                    break;
                }
            }
            // When the cached item at compareOldIndex appears nowhere in the rest of the incoming
            // list, the rest of the incoming list is inserted in front of that cached item.
            if (equalIndex == -1)
            {
                for (int i = compareNewIndex; i < statuses.Count; i++)
                {
                    this.Insert(compareOldIndex + i - compareNewIndex, statuses[i]);
                }

                rt = statuses.Count - compareNewIndex;
            }
            else
            {
                // Counts how many cache items from compareOldIndex match incoming items from
                // equalIndex one after another, stopping at the first mismatch or when either list
                // ends.
                int successiveCount = 0;
                int successiveCountOffset = 0;
                for (int i = compareOldIndex; i < this.Items.Count; i++)
                {
                    NorroNexStatus oldItem1 = this.Items[i];
                    int newIndex = equalIndex + successiveCountOffset;
                    if (newIndex >= statuses.Count)
                    {
                        break;
                    }
                    NorroNexStatus newItem1 = statuses[newIndex];
                    if (oldItem1.ID != newItem1.ID)
                    {
                        break;
                    }
                    successiveCount++;
                    successiveCountOffset++;
                }

                int compareNewIndex1 = equalIndex + successiveCount;
                int compareOldIndex1 = compareOldIndex + successiveCount;

                int insertedCount = 0;
                // Incoming items before the match are new, so they go in front of the matched
                // cache item in their original order.
                for (int i = compareNewIndex; i < equalIndex; i++)
                {
                    this.Insert(compareOldIndex + insertedCount, statuses[i]);
                    insertedCount++;
                }

                // The recursion resumes after the matched run; the old index also moves past the
                // items just inserted, because they shifted the cache.
                rt = equalIndex - compareNewIndex + AppendToTop(statuses, compareNewIndex1, compareOldIndex1 + insertedCount);
            }

            return rt;
        }
    }
}
