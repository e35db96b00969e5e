// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls, not available here): only the members that TelreVik calls, written from its callers.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Finds the elements of a type below an element in the visual tree.
    /// </summary>
    public static class ChildrenOfTypeExtensions
    {
        /// <summary>
        /// Every element of type T below the element, nearest first.
        /// </summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element)
            where T : DependencyObject
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                int count = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(current) : 0;
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is T found)
                    {
                        yield return found;
                    }
                    queue.Enqueue(child);
                }
            }
        }

        /// <summary>
        /// The first element of type T below the element, or null.
        /// </summary>
        public static T FindChildByType<T>(this DependencyObject element)
            where T : DependencyObject
        {
            return element.ChildrenOfType<T>().FirstOrDefault();
        }
    }

    /// <summary>
    /// Finds an element of a type above an element in the visual tree.
    /// </summary>
    public static class ParentOfTypeExtensions
    {
        /// <summary>
        /// The nearest element of type T above the element (through the logical parent where the
        /// visual tree ends, as in a popup), or null.
        /// </summary>
        public static T ParentOfType<T>(this DependencyObject element)
            where T : DependencyObject
        {
            var current = Parent(element);
            while (current != null)
            {
                if (current is T found)
                {
                    return found;
                }
                current = Parent(current);
            }
            return null;
        }

        private static DependencyObject Parent(DependencyObject element)
        {
            DependencyObject parent = null;
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                parent = VisualTreeHelper.GetParent(element);
            }
            if (parent == null && element is FrameworkElement fe)
            {
                parent = fe.Parent ?? fe.TemplatedParent;
            }
            if (parent == null && element is FrameworkContentElement fce)
            {
                parent = fce.Parent;
            }
            return parent;
        }
    }
}
