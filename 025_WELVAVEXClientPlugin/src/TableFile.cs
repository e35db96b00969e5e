using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace WELVAVEX.ClientPlugin
{
    /// <summary>
    /// Writes a table (a header row, then the rows) to a file, by the file's extension: .csv
    /// (UTF-8, fields quoted where needed), .xls, or else .xlsx. Numbers stay numbers in Excel.
    /// </summary>
    public static class TableFile
    {
        public static void Write(string path, IList<string> headers, IEnumerable<IList<object>> rows)
        {
            var extension = (Path.GetExtension(path) ?? string.Empty).ToLowerInvariant();
            if (extension == ".csv")
            {
                WriteCsv(path, headers, rows);
            }
            else
            {
                WriteExcel(path, headers, rows, extension == ".xls");
            }
        }

        private static void WriteCsv(string path, IList<string> headers, IEnumerable<IList<object>> rows)
        {
            var text = new StringBuilder();
            AppendCsvLine(text, headers);
            foreach (var row in rows)
            {
                var cells = new List<string>();
                foreach (var value in row)
                {
                    cells.Add(Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                AppendCsvLine(text, cells);
            }
            // The byte-order mark lets Excel read the Chinese text as UTF-8.
            File.WriteAllText(path, text.ToString(), new UTF8Encoding(true));
        }

        private static void AppendCsvLine(StringBuilder text, IEnumerable<string> cells)
        {
            var first = true;
            foreach (var cell in cells)
            {
                if (!first)
                {
                    text.Append(',');
                }
                first = false;
                var value = cell ?? string.Empty;
                if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
                {
                    value = "\"" + value.Replace("\"", "\"\"") + "\"";
                }
                text.Append(value);
            }
            text.Append("\r\n");
        }

        private static void WriteExcel(string path, IList<string> headers, IEnumerable<IList<object>> rows, bool oldFormat)
        {
            IWorkbook book = oldFormat ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            var sheet = book.CreateSheet("Sheet1");
            var header = sheet.CreateRow(0);
            for (int i = 0; i < headers.Count; i++)
            {
                header.CreateCell(i).SetCellValue(headers[i] ?? string.Empty);
            }
            int r = 1;
            foreach (var row in rows)
            {
                var line = sheet.CreateRow(r++);
                for (int i = 0; i < row.Count; i++)
                {
                    var cell = line.CreateCell(i);
                    var value = row[i];
                    if (value is double || value is float || value is decimal || value is int || value is long || value is short || value is uint || value is ulong || value is byte)
                    {
                        cell.SetCellValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        cell.SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty);
                    }
                }
            }
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                book.Write(stream);
            }
        }
    }
}
