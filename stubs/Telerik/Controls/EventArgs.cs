// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Collections;
using System.Windows;

namespace Telerik.Windows
{
    /// <summary>
    /// The arguments of the routed events of these controls.
    /// </summary>
    public class RadRoutedEventArgs : RoutedEventArgs
    {
    }

    /// <summary>The handler of these controls' routed events (a menu item's Click).</summary>
    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// How a column is sorted.
    /// </summary>
    public enum SortingState
    {
        None,
        Ascending,
        Descending,
    }

    /// <summary>
    /// The items that join and leave a selection as it changes.
    /// </summary>
    public class SelectionChangingEventArgs : EventArgs
    {
        public SelectionChangingEventArgs(IList removedItems, IList addedItems)
        {
            this.RemovedItems = removedItems;
            this.AddedItems = addedItems;
        }

        public IList AddedItems { get; }

        public IList RemovedItems { get; }
    }
}
