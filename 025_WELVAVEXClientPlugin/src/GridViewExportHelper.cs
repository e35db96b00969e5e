using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Win32;
using Telerik.Windows.Controls;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// Exports the rows a grid shows (after its filters and sorting) with its visible columns,
    /// as the cells show them, to an Excel or CSV file that the user picks.
    /// </summary>
    public partial class GridViewExportHelper
    {
        /// <summary>
        /// Asks for the file, writes it, and tells the user through the owner (a view model).
        /// </summary>
        public void Export(RadGridView gridView, object owner)
        {
            if (gridView == null)
            {
                return;
            }
            var dialog = new SaveFileDialog
            {
                Filter = "Excel 文件 (*.xlsx)|*.xlsx|Excel 97-2003 文件 (*.xls)|*.xls|CSV 文件 (*.csv)|*.csv",
                FileName = DateTime.Now.ToString("yyyyMMddHHmmss"),
                AddExtension = true,
            };
            if (dialog.ShowDialog(WindowShower.Instance.ActiveWindow) != true)
            {
                return;
            }
            var viewModel = owner as ViewModelBase;
            try
            {
                this.Export(gridView, dialog.FileName);
                viewModel?.Alert("导出成功！文件：" + dialog.FileName);
            }
            catch (Exception ex)
            {
                if (viewModel == null)
                {
                    throw;
                }
                viewModel.AlertError("导出失败：" + ex.Message);
            }
        }

        /// <summary>
        /// Writes the grid's shown rows to the file (its extension picks the format).
        /// </summary>
        public void Export(RadGridView gridView, string fileName)
        {
            var columns = gridView.Columns.OfType<Telerik.Windows.Controls.GridViewColumn>()
                .Where(c => c.IsVisible && c.Visibility == Visibility.Visible)
                .OrderBy(c => c.DisplayIndex)
                .ToList();
            var headers = columns.Select(HeaderText).ToList();
            var rows = gridView.Items.Cast<object>()
                .Where(item => item != CollectionView.NewItemPlaceholder)
                .Select(item => (IList<object>)columns.Select(c => CellValue(c, item)).ToList());
            TableFile.Write(fileName, headers, rows);
        }

        private static string HeaderText(Telerik.Windows.Controls.GridViewColumn column)
        {
            var header = column.Header;
            if (header is TextBlock block)
            {
                return block.Text;
            }
            if (header is ContentControl content)
            {
                return Convert.ToString(content.Content);
            }
            return Convert.ToString(header) ?? column.UniqueName;
        }

        /// <summary>
        /// The item's value in the column: the member its binding (or sort path) names, through the
        /// binding's converter and string format; numbers stay numbers where nothing formats them.
        /// </summary>
        private static object CellValue(Telerik.Windows.Controls.GridViewColumn column, object item)
        {
            var binding = (column as GridViewDataColumn)?.DataMemberBinding as Binding;
            var path = binding?.Path?.Path ?? column.SortMemberPath;
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            object value = item;
            foreach (var name in path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                value = value?.GetType().GetProperty(name)?.GetValue(value, null);
            }
            if (binding?.Converter != null)
            {
                value = binding.Converter.Convert(value, typeof(string), binding.ConverterParameter, binding.ConverterCulture ?? CultureInfo.CurrentCulture);
            }
            if (!string.IsNullOrEmpty(binding?.StringFormat))
            {
                var format = binding.StringFormat.Contains("{0") ? binding.StringFormat : "{0:" + binding.StringFormat + "}";
                value = string.Format(CultureInfo.CurrentCulture, format, value);
            }
            return value;
        }
    }
}
