using Microsoft.Phone.Controls;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace System.Windows.Controls
{
    /// <summary>
    /// Being in System.Windows.Controls, these extensions are visible wherever that namespace is
    /// imported.
    /// </summary>
    public static class TemplatedVisualTreeExtensions
    {
        /// <summary>
        /// Retrieves the first child of this element with real layout.
        /// </summary>
        /// <typeparam name="T">Child must be of this type.</typeparam>
        /// <param name="parent"></param>
        /// <param name="applyTemplates">If true, internally calls ApplyTemplate on any
        /// element found that is of type Control. Defaults to false.</param>
        /// <returns>Null or an element of type T.</returns>
        internal static T GetFirstLogicalChildByType<T>(this FrameworkElement parent, bool applyTemplates)
    where T : FrameworkElement
        {
            // Breadth-first, so the shallowest match wins. The parent itself is never returned,
            // even if it is a T.
            Queue<FrameworkElement> childQueue = new Queue<FrameworkElement>();
            childQueue.Enqueue(parent); // Start foreach FE off.
            while (childQueue.Count > 0)
            { // For each element put into the queue.
                FrameworkElement fe = childQueue.Dequeue();
                Control ctrl = fe as Control;
                if (applyTemplates && ctrl != null)
                {
                    // A control whose template has not been applied has no visual children yet.
                    ctrl.ApplyTemplate();
                }
                if (fe is T && fe != parent)
                {
                    return (T)fe;
                }
                foreach (var child in fe.GetVisualChildren().OfType<FrameworkElement>())
                {
                    childQueue.Enqueue(child); // Process on child elements.
                }
            }
            return null;
        }

        /// <summary>
        /// Lazily yields every descendant of type T, breadth-first, excluding the parent. Being an
        /// iterator, it only starts running, and so only applies the parent's template, on the
        /// first MoveNext.
        /// </summary>
        internal static IEnumerable<T> GetLogicalChildrenByType<T>(this FrameworkElement parent, bool applyTemplates)
  where T : FrameworkElement
        {
            if (applyTemplates && parent is Control)
            {
                ((Control)parent).ApplyTemplate();
            }
            var childQueue = new Queue<FrameworkElement>(parent.GetVisualChildren().OfType<FrameworkElement>());
            while (childQueue.Count > 0)
            { // For each element put into the queue.
                var child = childQueue.Dequeue();
                if (applyTemplates && child is Control)
                {
                    ((Control)child).ApplyTemplate();
                }
                // The search goes on below a match, so nested matches are also yielded.
                if (child is T)
                {
                    yield return (T)child;
                }
                foreach (var item in child.GetVisualChildren().OfType<FrameworkElement>())
                {
                    childQueue.Enqueue(item); // Process on child elements.
                }
            }
        }
    }
}
