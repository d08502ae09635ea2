/*
 * Decides whether another page of results may be requested, given an IPaging state and a cap on
 * the number of items. Paging stops when the source reports no next page or when the next page
 * would start at or beyond the cap. ValidCanNext applies that decision to a DynamicLoadListBox by
 * switching its load indicator on the page's UI dispatcher.
 */
using System;
using ElviRix.Features;
using Microsoft.Phone.Controls;
using ElviRix.Silverlight.Controls;
using System.Windows.Threading;

namespace ElviRix.Silverlight.Utility
{
    /// <summary>
    /// 分页帮助函数。
    /// </summary>
    internal static class PagingHelper
    {
        /// <summary>
        /// 检查搜索参数是否可以获取下一页。
        /// </summary>
        /// <param name="search">搜索参数的引用。</param>
        /// <param name="maximum">最大数据项两想的数量。</param>
        /// <returns>可以返回true，否则返回false。</returns>
        public static bool CanNext(IPaging search, int maximum)
        {
            if (search == null)
            {
                throw new ArgumentNullException("search must not be null.");
            }

            return (search.CanNext && !GreaterThanMaxSize(search, maximum));
        }

        /// <summary>
        /// 验证下一页。
        /// </summary>
        /// <param name="search">搜索参数的引用。</param>
        /// <param name="maxSize">数据最大上限。</param>
        public static void ValidCanNext(PhoneApplicationPage page, IPaging search, DynamicLoadListBox dlListBox, int maxSize)
        {
            // A null page gives no dispatcher to post to, so the list box is left unchanged.
            if (page == null)
            {
                return;
            }

            if (!GreaterThanMaxSize(search, maxSize) && search.CanNext)
            {
                // BeginInvoke queues the update on the UI thread, so callers off that thread can
                // use this method, and the change takes effect after the method returns.
                page.Dispatcher.BeginInvoke(() => { dlListBox.IsLoadVisible = true; });
                return;
            }
            page.Dispatcher.BeginInvoke(() => { dlListBox.IsLoadVisible = false; });
        }

        /// <summary>
        /// 是否超过最大值。
        /// </summary>
        /// <param name="search">搜索参数。</param>
        /// <param name="maxSize">最大数据量。</param>
        /// <returns>如果超过返回true，否则返回false。</returns>
        public static bool GreaterThanMaxSize(IPaging search, int maxSize)
        {
            if (search == null)
            {
                throw new ArgumentNullException("search must not be null.");
            }

            // With no next page this returns false; CanNext and ValidCanNext still reject that
            // case through their own search.CanNext check.
            if (search.CanNext)
            {
                // For example, with Offset 40 and Size 20, a maxSize of 60 gives 40 + 20 >= 60 and
                // returns true, while a maxSize of 61 returns false.
                if (search.Offset + search.Size >= maxSize)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
