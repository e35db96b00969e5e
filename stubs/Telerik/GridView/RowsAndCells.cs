// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls.GridView, not available here): only the members that TelreVik calls, written from its callers.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// A row of a grid: WPF's DataGridRow.
    /// </summary>
    public class GridViewRowItem : DataGridRow
    {
    }

    /// <summary>
    /// A data row of a RadGridView; its template shows its cells as GridViewCells.
    /// </summary>
    public class GridViewRow : GridViewRowItem
    {
        static GridViewRow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewRow), new FrameworkPropertyMetadata(typeof(GridViewRow)));
        }
    }

    /// <summary>
    /// A cell of a grid row: WPF's DataGridCell.
    /// </summary>
    public class GridViewCell : DataGridCell
    {
        public new GridViewColumn Column
        {
            get { return base.Column as GridViewColumn; }
        }

        /// <summary>
        /// The row that holds the cell.
        /// </summary>
        public GridViewRowItem ParentRow
        {
            get
            {
                DependencyObject current = this;
                while (current != null && !(current is GridViewRowItem))
                {
                    current = VisualTreeHelper.GetParent(current);
                }
                return (GridViewRowItem)current;
            }
        }
    }

    /// <summary>
    /// Lays out the cells of a GridViewRow, making each a GridViewCell.
    /// </summary>
    public class GridViewCellsPresenter : DataGridCellsPresenter
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewCell();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is GridViewCell;
        }
    }

    /// <summary>
    /// The arguments of RadGridView.Filtered.
    /// </summary>
    public class GridViewFilteredEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The arguments of RadGridView.Sorting: the sorting that the column goes to.
    /// </summary>
    public class GridViewSortingEventArgs : EventArgs
    {
        public GridViewSortingEventArgs(SortingState newSortingState)
        {
            this.NewSortingState = newSortingState;
        }

        public SortingState NewSortingState { get; }
    }

    /// <summary>
    /// The arguments of RadGridView.CellEditEnded.
    /// </summary>
    public class GridViewCellEditEndedEventArgs : EventArgs
    {
    }
}
