using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using WELVAVEX.ClientPlugin;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// The column settings dialog of a grid: Fields lists the grid's columns in their present
    /// order, with their saved settings where there are some; DoSave stores Fields under the
    /// screen key and the grid's name and applies them to the grid. It lives beside the plugin
    /// base because the screens hand it on as an LDViewModelBase.
    /// </summary>
    public partial class GridParamDlgViewModel : LDWindowViewModel
    {
        private readonly string parentPanel;
        private readonly RadGridView gridView;

        public GridParamDlgViewModel(string parentPanel, RadGridView gridView)
            : this(parentPanel, gridView, (Func<GridViewColumn, bool>)null)
        {
        }

        /// <summary>
        /// The dialog lists only the grid's columns that columnFilter accepts (all when it is null).
        /// </summary>
        public GridParamDlgViewModel(string parentPanel, RadGridView gridView, Func<GridViewColumn, bool> columnFilter)
        {
            this.parentPanel = parentPanel;
            this.gridView = gridView;
            Fields = new ObservableCollection<GridFieldModel>();
            if (gridView == null)
            {
                return;
            }
            List<GridFieldModel> saved = GridFieldManager.GetGridFields(parentPanel, gridView.Name);
            int order = 0;
            foreach (var column in gridView.Columns.OrderBy(c => c.DisplayIndex))
            {
                string name = GridColumns.ColumnName(column);
                GridFieldModel field = saved.FirstOrDefault(f => f.DBGrid_column == name);
                var gridColumn = column as GridViewColumn;
                if (columnFilter != null && gridColumn != null && !columnFilter(gridColumn))
                {
                    continue;
                }
                bool visible = gridColumn != null ? gridColumn.IsVisible : column.Visibility == Visibility.Visible;
                Fields.Add(new GridFieldModel
                {
                    Parent_panel = parentPanel,
                    DBGrid_name = gridView.Name,
                    DBGrid_column = name,
                    Column_order = order++,
                    Column_width = field != null ? field.Column_width : (visible ? Math.Max(1, (int)column.ActualWidth) : 0),
                });
            }
        }

        /// <summary>
        /// The third argument is null at every caller and not used.
        /// </summary>
        public GridParamDlgViewModel(string parentPanel, RadGridView gridView, object unused)
            : this(parentPanel, gridView)
        {
        }

        public ObservableCollection<GridFieldModel> Fields { get; }

        public void DoSave()
        {
            if (gridView == null)
            {
                return;
            }
            GridFieldManager.SaveGridFields(parentPanel, gridView.Name, Fields.Select((f, i) => new GridFieldModel
            {
                DBGrid_column = f.DBGrid_column,
                Column_order = i,
                Column_width = f.Column_width,
            }));
            GridFieldManager.InitGridField(parentPanel, gridView);
        }
    }
}
