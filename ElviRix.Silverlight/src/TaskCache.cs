/*
 * Stores task items as an observable collection that rejects duplicates; two items count as the
 * same when Name, State and Progress all match. With sorting enabled, an insert lands before the
 * first existing item whose DateTime is not later, which keeps a newest-first list in order.
 * Refresh and RefreshByState reconcile the cache with a fresh list: missing items are added first,
 * then cached items absent from the list are removed. The by-state variant touches only the
 * activated group or only the rest. When no close match exists, new activated items go to the end
 * of the activated run or the front, and others to the end.
 */
using System.Linq;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ElviRix.Features;

namespace ElviRix.Silverlight
{
    internal class TaskCache : ObservableCollection<TaskItem>
    {
        public TaskCache()
            : base()
        {
        }

        /// <summary>
        /// Only this constructor sets CanSort; the others leave it false, so they keep insertion
        /// order.
        /// </summary>
        public TaskCache(bool sort)
        {
            CanSort = sort;
        }

        public TaskCache(IEnumerable<TaskItem> collection)
            : base(collection)
        {

        }

        public TaskCache(List<TaskItem> list)
            : base(list)
        {

        }

        public bool CanSort { get; private set; }

        /// <summary>
        /// 覆写该事件用于排序
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        protected override void InsertItem(int index, TaskItem item)
        {
            // Add and Insert both reach this override, so a duplicate is dropped silently and no
            // CollectionChanged is raised.
            if (HasExist(item)) return;

            if (CanSort)
            {
                // Example: dates 10:00, 09:00, 08:00 and a new 09:30 item give 09:00 at index 1,
                // which produces 10:00, 09:30, 09:00, 08:00. If every item is newer, -1 appends
                // the new item.
                var i = GetClosestIndex(item);
                if (i == -1)
                {
                    base.InsertItem(Items.Count, item);
                    return;
                }
                base.InsertItem(i, item);
            }
            else
            {
                // Without sorting, the caller's index is honoured.
                base.InsertItem(index, item);
            }
        }

        private bool HasExist(TaskItem item)
        {
            // A null item counts as existing only when a null is already stored.
            if (item == null) return Items.Contains(null);

            var old = Items.FirstOrDefault(t => t.Name == item.Name && t.State == item.State && t.Progress == item.Progress);
            if (old != null) return true;
            return false;
        }

        /// <summary>
        /// 刷新任务列表，如果有新的任务在加载时将新加入的任务以统一方式插入最顶端，如果有已经完成的任务则删除提示
        /// </summary>
        /// <param name="list"></param>
        public void Refresh(IList<TaskItem> list)
        {
            if (list == null) throw new ArgumentNullException("list");

            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                var old = Items.FirstOrDefault(t => t.Name == item.Name && t.State == item.State && t.Progress == item.Progress);
                if (old == null)
                {
                    // Add goes through InsertItem, so CanSort ordering and the duplicate check
                    // apply.
                    this.Add(item);
                }
            }

            for (int i = 0; i < Items.Count; i++)
            {
                var exsitItem = Items[i];
                var newItem = list.FirstOrDefault(t => t.Name == exsitItem.Name && t.State == exsitItem.State && t.Progress == exsitItem.Progress);
                if (newItem == null)
                {
                    // Decrementing i re-examines the slot that the next item shifts into. Example:
                    // with items [a, b, c] and only c in the list, a is removed at i=0, then b at
                    // i=0, and c is kept.
                    base.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// 根据特定状态刷新任务列表，如果有新的任务在加载时将新加入的任务以统一方式插入最顶端，如果有已经完成的任务则删除提示
        /// </summary>
        /// <param name="list"></param>
        /// <param name="isActivated">是否是转运期任务</param>
        public void RefreshByState(IList<TaskItem> list, bool isActivated)
        {
            if (list == null) throw new ArgumentNullException("list");

            for (int i = 0; i < list.Count; i++)
            {
                var item = list[i];
                var old = Items.FirstOrDefault(t => t.Name == item.Name && t.State == item.State && t.Progress == item.Progress);
                if (old == null)
                {
                    // base.Insert still dispatches to the overridden InsertItem, so when CanSort
                    // is on, this index is replaced by GetClosestIndex.
                    var index = GetClosestIndexByState(item, isActivated);
                    base.Insert(index, item);
                }
            }

            for (int i = 0; i < Items.Count; i++)
            {
                var exsitItem = Items[i];
                // Items outside the refreshed group are kept even when they are absent from the
                // list.
                if (exsitItem.IsActivated() != isActivated) continue;
                var newItem = list.FirstOrDefault(t => t.Name == exsitItem.Name && t.State == exsitItem.State && t.Progress == exsitItem.Progress);
                if (newItem == null)
                {
                    base.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// 找到插入位置的索引，如果没有就在末位索引
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private int GetClosestIndex(TaskItem item)
        {
            if (item == null) throw new ArgumentNullException("Item");

            // Assumes Items is ordered newest first, as sorted inserts keep it.
            var closest = Items.FirstOrDefault(t => t.DateTime <= item.DateTime);
            if (closest == null) return -1;
            return Items.IndexOf(closest);
        }

        /// <summary>
        /// 根据特定状态获取插入位置索引，如果没有就获取这类型对应的末尾索引
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private int GetClosestIndexByState(TaskItem item, bool isActivated)
        {
            if (item == null) throw new ArgumentNullException("Item");

            TaskItem closest = null;
            if (isActivated)
            {
                // Both branches match items in the same activation group as item itself, with a
                // DateTime not later than item's. The isActivated argument only chooses the
                // fallback.
                closest = Items.FirstOrDefault(t => t.DateTime <= item.DateTime && t.IsActivated() == item.IsActivated());
            }
            else
            {
                closest = Items.FirstOrDefault(t => t.DateTime <= item.DateTime && !t.IsActivated() == !item.IsActivated());
            }
            if (closest == null) return GetLastedIndexByState(isActivated);
            return Items.IndexOf(closest);
        }

        /// <summary>
        /// 根据任务状态判断获性的位置
        /// </summary>
        /// <param name="isActivated"></param>
        /// <returns></returns>
        private int GetLastedIndexByState(bool isActivated)
        {
            // Returns the position just past the first contiguous run in the group. With states A,
            // A, N, N, activated gives 2 (the loop stops at the first N) and non-activated gives
            // 4. With no item in the group, activated gives 0 and non-activated gives Count.
            int index = -1;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].IsActivated() == isActivated)
                {
                    index = i + 1;
                }
                else if (index != -1)
                {
                    break;
                }
            }

            if (index == -1)
            {
                if (isActivated)
                {
                    index = 0;
                }
                else
                {
                    index = Items.Count;
                }
            }
            return index;
        }
    }
}
