/*
 * Collection of notification wrappers kept unique by Id, used to mirror a list of
 * NotificationItem. Inserts whose Id is already present are dropped silently. Refresh adds
 * wrappers for new Ids, swaps the Item of existing wrappers in place, and then removes wrappers
 * whose Id is no longer in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using ElviRix.Features;

namespace ElviRix.Silverlight
{
    /// <summary>
    /// 通告信息缓存类
    /// </summary>
    class NotificationCache : Collection<NotificationItemWrapper>
    {
        /// <summary>
        /// 初始化 <see cref="NotificationCache"/> 类的新实例。
        /// </summary>
        public NotificationCache()
        {          
        }

        /// <summary>
        /// 初始化 <see cref="NotificationCache"/> 类的新实例。
        /// </summary>
        /// <param name="list">
        /// 列表，它的元素被复制到此集合。
        ///</param>
        public NotificationCache(List<NotificationItemWrapper> list)
            : base(list)
        {
        }

        /// <summary>
        /// 在指定位置插入元素。
        /// </summary>
        /// <param name="index">从零开始的索引，应在该位置插入 item。</param>
        /// <param name="item">要插入的对象。</param>
        protected override void InsertItem(int index, NotificationItemWrapper item)
        {
            // Collection<T> sends both Add and Insert through InsertItem, so both ignore
            // duplicates.
            if (HasExist(item)) return;
           
            base.InsertItem(index, item);
        }

        /// <summary>
        /// 判断通告是否存在于缓存中。
        /// </summary>
        private bool HasExist(NotificationItemWrapper item)
        {          
            // A null item counts as present only if a null is already stored.
            if (item == null)
                return Items.Contains(null);

            // Items are matched by Id, not by reference.
            NotificationItemWrapper temp = Items.FirstOrDefault(w => w.Id == item.Id);
            if (temp != null)
                return true;

            return false;
        }

        /// <summary>
        /// 刷新通告缓存。
        /// </summary>
        public void Refresh(IList<NotificationItem> list)
        {
            if (list == null)
                throw new ArgumentNullException("list");

            //添加和修改
            for (int i = 0; i < list.Count; i++)
            {
                NotificationItem item = list[i];

                // If the list itself repeats an Id, the first occurrence is added and later ones
                // replace that wrapper's Item.
                NotificationItemWrapper temp = Items.FirstOrDefault(w => w.Id == item.Id);
                if (temp == null)
                {
                    temp = new NotificationItemWrapper(item);
                    Add(temp);
                }
                else
                {
                    temp.Item = item;
                }
            }

            //删除
            for (int i = 0; i < Items.Count; i++)
            {
                string id = Items[i].Id;

                NotificationItem item = list.FirstOrDefault(n => n.Id == id);
                if (item == null)
                {
                    RemoveAt(i);
                    // Stepping back re-checks the element that shifted into slot i. Example: Ids
                    // a, b, c with list c: a is removed at index 0, then b (now at index 0) is
                    // removed, and c stays.
                    i--;
                }
            }
        }
    }
}
