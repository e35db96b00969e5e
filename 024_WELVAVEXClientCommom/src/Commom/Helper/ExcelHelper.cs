using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// One Excel file (.xlsx, or .xls for any other extension) read into or written from a
    /// DataTable through NPOI.
    /// </summary>
    public partial class ExcelHelper : IDisposable
    {
        private readonly string fileName;

        public ExcelHelper(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>What CreateExcelTemplet returns when the user cancelled.</summary>
        public static string CancelResult { get; set; } = "cancel";

        /// <summary>What CreateExcelTemplet returns when the template could not be made.</summary>
        public static string FailedResult { get; set; } = "failed";

        /// <summary>
        /// Asks where to save the switch screens' import template (starting in the folder text)
        /// and writes its header row on Sheet1, with the account column first when num is 1 (no
        /// account chosen on the screen); returns the file's path, CancelResult or FailedResult.
        /// </summary>
        public string CreateExcelTemplet(string text, int num)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { FileName = fileName, DefaultExt = "xls", Filter = "Excel files (*.xls)|*.xls", InitialDirectory = text };
            if (dialog.ShowDialog() != true)
            {
                return CancelResult;
            }
            var titles = new List<string> { "证券代码", "市场", "方向", "导入数量", "产品净值比例(%)", "导入价格" };
            if (num == 1)
            {
                titles.Insert(0, "产品+资产账户+交易组");
            }
            try
            {
                new ExcelHelper(dialog.FileName).Write(new DataTable(), "Sheet1", titles);
                return dialog.FileName;
            }
            catch (IOException)
            {
                return FailedResult;
            }
        }

        /// <summary>
        /// Writes dt to sheetName, with the column names as the first row when
        /// isColumnWritten; returns the number of data rows written.
        /// </summary>
        public int DataTableToExcel(DataTable dt, string sheetName, bool isColumnWritten)
        {
            var titles = new List<string>();
            if (isColumnWritten)
            {
                foreach (DataColumn column in dt.Columns)
                {
                    titles.Add(column.ColumnName);
                }
            }
            return Write(dt, sheetName, isColumnWritten ? titles : null);
        }

        /// <summary>
        /// Writes dt to sheetName under a first row of the given titles; returns the number of
        /// data rows written.
        /// </summary>
        public int DataTableToExcel(DataTable dt, string sheetName, List<string> columnNames)
        {
            return Write(dt, sheetName, columnNames);
        }

        /// <summary>
        /// Reads sheetName into a table of text columns: named after the first row when
        /// blnFirstColumn (which is then not a data row), else Column1, Column2, ….
        /// Blank rows are left out.
        /// </summary>
        public DataTable ExcelToDataTable(string sheetName, bool blnFirstColumn)
        {
            IWorkbook workbook;
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                workbook = IsXlsx ? (IWorkbook)new XSSFWorkbook(stream) : new HSSFWorkbook(stream);
            }
            ISheet sheet = workbook.GetSheet(sheetName);
            if (sheet == null)
            {
                throw new InvalidOperationException("Excel文件中没有工作表:" + sheetName);
            }
            var table = new DataTable();
            IRow first = sheet.GetRow(sheet.FirstRowNum);
            if (first == null)
            {
                return table;
            }
            int columns = first.LastCellNum;
            for (int c = 0; c < columns; c++)
            {
                string name = blnFirstColumn ? CellText(first.GetCell(c)) : null;
                table.Columns.Add(string.IsNullOrEmpty(name) || table.Columns.Contains(name) ? "Column" + (c + 1) : name);
            }
            int start = blnFirstColumn ? sheet.FirstRowNum + 1 : sheet.FirstRowNum;
            for (int r = start; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                DataRow dataRow = table.NewRow();
                bool blank = true;
                for (int c = 0; c < columns; c++)
                {
                    string text = CellText(row.GetCell(c));
                    dataRow[c] = text;
                    blank &= string.IsNullOrEmpty(text);
                }
                if (!blank)
                {
                    table.Rows.Add(dataRow);
                }
            }
            return table;
        }

        public void Dispose()
        {
        }

        private bool IsXlsx
        {
            get { return string.Equals(Path.GetExtension(fileName), ".xlsx", StringComparison.OrdinalIgnoreCase); }
        }

        private int Write(DataTable dt, string sheetName, List<string> titles)
        {
            IWorkbook workbook = IsXlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet(sheetName);
            int r = 0;
            if (titles != null)
            {
                IRow header = sheet.CreateRow(r++);
                for (int c = 0; c < titles.Count; c++)
                {
                    header.CreateCell(c).SetCellValue(titles[c]);
                }
            }
            foreach (DataRow dataRow in dt.Rows)
            {
                IRow row = sheet.CreateRow(r++);
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    object value = dataRow[c];
                    ICell cell = row.CreateCell(c);
                    if (value is double || value is float || value is decimal || value is int || value is long || value is short)
                    {
                        cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    }
                    else if (value != null && value != DBNull.Value)
                    {
                        cell.SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    }
                }
            }
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(stream);
            }
            return dt.Rows.Count;
        }

        private static string CellText(ICell cell)
        {
            if (cell == null)
            {
                return "";
            }
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        return cell.DateCellValue?.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) ?? "";
                    }
                    return cell.NumericCellValue.ToString(CultureInfo.InvariantCulture);
                case CellType.String:
                    return cell.StringCellValue.Trim();
                case CellType.Boolean:
                    return cell.BooleanCellValue ? "TRUE" : "FALSE";
                default:
                    return "";
            }
        }
    }
}
