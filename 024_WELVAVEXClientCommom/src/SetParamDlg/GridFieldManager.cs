using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The saved column settings of a grid (ConfigCenter.GridFieldModels, per screen key and grid
    /// name) applied to its columns.
    /// </summary>
    public partial class GridFieldManager
    {
        /// <summary>
        /// Shows, hides and orders the columns of gridView as saved under parentPanel and the grid's
        /// name; a grid with nothing saved stays as it is.
        /// </summary>
        public static void InitGridField(string parentPanel, global::Telerik.Windows.Controls.RadGridView gridView)
        {
            if (gridView == null)
            {
                return;
            }
            GridColumns.Apply(parentPanel, gridView);
        }

        /// <summary>
        /// Applies the saved fields of (parentPanel, gridName) to columns, which are in their
        /// present order: apply(column, visible, place) is called for every column, in the new
        /// order, with places 0, 1, 2, …. Columns with a saved field come first, by Column_order,
        /// visible unless their Column_width is 0; the others follow in their present order,
        /// visible. Returns false (and calls nothing) when nothing is saved for the grid.
        /// </summary>
        public static bool ApplyGridField<TColumn>(string parentPanel, string gridName, IList<TColumn> columns, Func<TColumn, string> nameOf, Action<TColumn, bool, int> apply)
        {
            List<GridFieldModel> fields = GetGridFields(parentPanel, gridName);
            if (fields.Count == 0)
            {
                return false;
            }
            var saved = new List<KeyValuePair<TColumn, GridFieldModel>>();
            var unsaved = new List<TColumn>();
            foreach (TColumn column in columns)
            {
                string name = nameOf(column);
                GridFieldModel field = fields.FirstOrDefault(f => f.DBGrid_column == name);
                if (field != null)
                {
                    saved.Add(new KeyValuePair<TColumn, GridFieldModel>(column, field));
                }
                else
                {
                    unsaved.Add(column);
                }
            }
            int place = 0;
            foreach (var pair in saved.OrderBy(p => p.Value.Column_order))
            {
                apply(pair.Key, pair.Value.Column_width != 0, place++);
            }
            foreach (TColumn column in unsaved)
            {
                apply(column, true, place++);
            }
            return true;
        }

        /// <summary>
        /// The saved fields of (parentPanel, gridName), by Column_order.
        /// </summary>
        public static List<GridFieldModel> GetGridFields(string parentPanel, string gridName)
        {
            return ConfigCenter.Instance.GridFieldModels
                .Where(f => f.Parent_panel == parentPanel && f.DBGrid_name == gridName)
                .OrderBy(f => f.Column_order)
                .ToList();
        }

        /// <summary>
        /// Replaces the saved fields of (parentPanel, gridName) with fields and writes them to the
        /// user's file.
        /// </summary>
        public static void SaveGridFields(string parentPanel, string gridName, IEnumerable<GridFieldModel> fields)
        {
            List<GridFieldModel> all = ConfigCenter.Instance.GridFieldModels;
            all.RemoveAll(f => f.Parent_panel == parentPanel && f.DBGrid_name == gridName);
            foreach (GridFieldModel field in fields)
            {
                field.Parent_panel = parentPanel;
                field.DBGrid_name = gridName;
                all.Add(field);
            }
            ConfigCenter.Instance.SaveGridField(parentPanel, gridName);
        }
    }

    /// <summary>
    /// The WPF side of GridFieldManager, kept apart so that the rest of it loads without WPF.
    /// </summary>
    public static class GridColumns
    {
        public static void Apply(string parentPanel, global::Telerik.Windows.Controls.RadGridView gridView)
        {
            GridFieldManager.ApplyGridField(parentPanel, gridView.Name, gridView.Columns.ToList(), ColumnName, (column, visible, order) =>
            {
                var gridColumn = column as GridViewColumn;
                if (gridColumn != null)
                {
                    gridColumn.IsVisible = visible;
                }
                else
                {
                    column.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                }
                column.DisplayIndex = order;
            });
        }

        /// <summary>
        /// The name a column is saved under: its header text, or its UniqueName when it has no header.
        /// </summary>
        public static string ColumnName(DataGridColumn column)
        {
            var block = column.Header as TextBlock;
            string header = block != null ? block.Text : column.Header as string;
            if (string.IsNullOrEmpty(header))
            {
                var gridColumn = column as GridViewColumn;
                return gridColumn == null ? null : gridColumn.UniqueName;
            }
            return header;
        }
    }
}
