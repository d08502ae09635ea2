/*
 * Static helpers that walk the Silverlight visual tree through VisualTreeHelper to find
 * descendants by name, by type, or as a vertical ScrollBar. FindByName stores its match in the
 * static targetElement, so callers read that property after the call. The other methods return the
 * match, or null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ElviRix.Silverlight.Utility
{
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Never cleared by FindByName, so when nothing matches it still holds the match from an
        /// earlier search.
        /// </summary>
        public static FrameworkElement targetElement { get; internal set; }

        /// <summary>
        /// Depth-first search that records the last match it finds, the node itself before its
        /// children. Because level is passed as ++level, it grows with each sibling and not only
        /// with depth.
        /// </summary>
        public static void FindByName(DependencyObject obj, int level, string name)
        {
            if (obj.GetValue(FrameworkElement.NameProperty).ToString() == name)
            {
                targetElement = obj as FrameworkElement;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                FindByName(VisualTreeHelper.GetChild(obj, i), ++level, name);
            }
        }

        /// <summary>
        /// Breadth-first search over descendants only; the root itself is not tested. Each node's
        /// children are visited from the last index to the first, and the first match met is
        /// returned, so a shallower match wins over a deeper one; null means no match.
        /// </summary>
        public static T FindChildOfType<T>(DependencyObject root)
        where T : class
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                for (int i = VisualTreeHelper.GetChildrenCount(current) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    var typedChild = child as T;
                    if (typedChild != null)
                    {
                        return typedChild;
                    }
                    // Children that do not match are queued, so their own children are searched at
                    // the next level.
                    queue.Enqueue(child);
                }
            }
            return null;
        }




        /// <summary>
        /// Uses the same breadth-first walk as FindChildOfType. A horizontal ScrollBar is not
        /// returned, but its subtree is still searched.
        /// </summary>
        public static ScrollBar FindVerticalScrollBar(this DependencyObject root)
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                for (int i = VisualTreeHelper.GetChildrenCount(current) - 1; 0 <= i; i--)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    var typedChild = child as ScrollBar;
                    if (typedChild != null && typedChild.Orientation == Orientation.Vertical)
                    {
                        return typedChild;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }


        /// <summary>
        /// Depth-first search that returns the first descendant whose runtime type equals
        /// targetType exactly, so subclasses never match. Each child's whole subtree is searched
        /// before its next sibling, and null is returned when nothing matches.
        /// </summary>
        public static UIElement FindElementRecursive(this FrameworkElement parent, Type targetType)
        {
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            UIElement returnElement = null;

            if (childCount > 0)
            {
                for (int i = 0; i < childCount; i++)
                {
                    Object element = VisualTreeHelper.GetChild(parent, i);
                    if (element.GetType() == targetType)
                    {
                        return element as UIElement;
                    }
                    else
                    {
                        returnElement = FindElementRecursive(VisualTreeHelper.GetChild(parent, i) 
                            as FrameworkElement, targetType);
                        if (returnElement != null)
                            return returnElement;
                    }
                }
            }
            return returnElement;
        }
    }
}
