using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// Extension methods that makes it easier to work with the Visual and Logical trees.
    /// </summary>
    internal static class VisualTreeExtensions
    {
        /// <summary>
        /// Get all visual children of the parent FrameworkElement.
        /// </summary>
        internal static IEnumerable<DependencyObject> GetVisualChildren(this DependencyObject parent)
        {
            // Direct children only; callers recurse when they need more depth.
            var numberOfChildren = VisualTreeHelper.GetChildrenCount(parent);
            for (var counter = 0; counter < numberOfChildren; counter++)
            {
                yield return VisualTreeHelper.GetChild(parent, counter);
            }
        }

        /// <summary>
        /// Get all the descendents of a specified object in breadth-first order
        /// (first all children of the parent, then their children, etc.).
        /// </summary>
        /// <param name="parent">Parent object.</param>
        /// <returns>All children within the tree.</returns>
        internal static IEnumerable<FrameworkElement> GetLogicalChildrenBreadthFirst(this FrameworkElement parent)
        {
            // Seeding with the direct children means the parent itself is never yielded; a leaf
            // yields nothing.
            var queue = new Queue<FrameworkElement>(parent.GetVisualChildren().OfType<FrameworkElement>());
            while (queue.Count > 0)
            {
                var item = queue.Dequeue();
                yield return item;
                // Non-FrameworkElement children are skipped together with everything beneath them.
                foreach (FrameworkElement child in item.GetVisualChildren().OfType<FrameworkElement>())
                {
                    queue.Enqueue(child);
                }
            }
        }
    }
}
