/*
 * Adds drag-to-reorder to a DataGrid. Holding the left button while moving over a row starts a
 * drag that carries that row's item. Dropping it on another row moves the item to that row's place
 * in the grid's ItemsSource list. RowItem finds the row under the mouse in both handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WELVAVEX.Client.Commom.Behavior
{
    /// <summary>
    /// Lets the user drag a grid's row onto another row to move it there, in the grid's own list
    /// (its ItemsSource, when that is a list).
    /// </summary>
    public partial class RowReorderBehavior
    {
        public static void SetIsEnabled(object viewDataGrid, bool arg1)
        {
            var grid = viewDataGrid as DataGrid;
            // Anything that is not a DataGrid, or a false flag, returns without adding any
            // handlers.
            if (grid == null || !arg1)
            {
                return;
            }
            grid.AllowDrop = true;
            grid.PreviewMouseMove += (s, e) =>
            {
                object item = RowItem(e.OriginalSource);
                if (e.LeftButton == MouseButtonState.Pressed && item != null)
                {
                    DragDrop.DoDragDrop(grid, new DataObject(typeof(RowReorderBehavior), item), DragDropEffects.Move);
                }
            };
            grid.Drop += (s, e) =>
            {
                var list = grid.ItemsSource as IList;
                object item = e.Data.GetData(typeof(RowReorderBehavior));
                object target = RowItem(e.OriginalSource);
                // Nothing moves when the drop lands outside a row, the data came from elsewhere,
                // ItemsSource is not an IList, or the row is dropped on itself.
                if (list == null || item == null || target == null || item == target)
                {
                    return;
                }
                // The index is read before Remove. In [A,B,C], dropping A on C gives 2, so A is
                // reinserted last: [B,C,A]. Dropping C on A gives 0, so the result is [C,A,B].
                int to = list.IndexOf(target);
                list.Remove(item);
                list.Insert(to, item);
            };
        }

        private static object RowItem(object source)
        {
            // Walks up the visual parents of the hit element to the enclosing DataGridRow. It
            // returns null for a non-visual source or a point outside any row.
            for (var element = source as DependencyObject; element != null; element = VisualTreeHelper.GetParent(element))
            {
                var row = element as DataGridRow;
                if (row != null)
                {
                    return row.Item;
                }
            }
            return null;
        }
    }
}
