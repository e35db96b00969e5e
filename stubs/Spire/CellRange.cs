// Stand-in for Spire.Xls (not available here): only the members that TelreVik calls, written from its callers; NPOI does the reading and writing.
using System;
using System.Collections.Generic;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace Spire.Xls
{
    /// <summary>
    /// How the text of cells is aligned across.
    /// </summary>
    public enum HorizontalAlignType
    {
        General,
        Center,
    }

    /// <summary>
    /// A rectangle of cells of a sheet.
    /// </summary>
    public class CellRange
    {
        private readonly Worksheet worksheet;
        private readonly CellRangeAddress address;

        internal CellRange(Worksheet worksheet, CellRangeAddress address)
        {
            this.worksheet = worksheet;
            this.address = address;
            this.Style = new CellStyle(this);
        }

        /// <summary>
        /// A range of the sheet by address: "A1" or "A1:K1".
        /// </summary>
        public CellRange this[string name]
        {
            get { return new CellRange(this.worksheet, CellRangeAddress.ValueOf(name)); }
        }

        /// <summary>
        /// The text of the first cell; setting it writes it to every cell of the range.
        /// </summary>
        public string Text
        {
            get { return this.Cell(this.address.FirstRow, this.address.FirstColumn).ToString(); }
            set
            {
                foreach (var cell in this.Cells())
                {
                    cell.SetCellValue(value);
                }
            }
        }

        public HorizontalAlignType HorizontalAlignment
        {
            get { return this.Cell(this.address.FirstRow, this.address.FirstColumn).CellStyle.Alignment == NPOI.SS.UserModel.HorizontalAlignment.Center ? HorizontalAlignType.Center : HorizontalAlignType.General; }
            set
            {
                var alignment = value == HorizontalAlignType.Center ? NPOI.SS.UserModel.HorizontalAlignment.Center : NPOI.SS.UserModel.HorizontalAlignment.General;
                this.Restyle(key => key.With(alignment: alignment));
            }
        }

        public CellStyle Style { get; }

        /// <summary>
        /// Joins the cells of the range into one.
        /// </summary>
        public void Merge()
        {
            this.worksheet.Sheet.AddMergedRegion(this.address);
        }

        /// <summary>
        /// Makes each column of the range wide enough for the longest text in it (a wide character
        /// counts as two).
        /// </summary>
        public void AutoFitColumns()
        {
            for (int c = this.address.FirstColumn; c <= this.address.LastColumn; c++)
            {
                int widest = 0;
                for (int r = this.address.FirstRow; r <= this.address.LastRow; r++)
                {
                    var cell = this.worksheet.Sheet.GetRow(r)?.GetCell(c);
                    if (cell != null && !this.IsInMergedRegion(r, c))
                    {
                        widest = Math.Max(widest, cell.ToString().Sum(ch => ch > 0xFF ? 2 : 1));
                    }
                }
                if (widest > 0)
                {
                    this.worksheet.Sheet.SetColumnWidth(c, Math.Min(widest + 2, 255) * 256);
                }
            }
        }

        /// <summary>
        /// Makes each row of the range high enough for its largest font.
        /// </summary>
        public void AutoFitRows()
        {
            var book = this.worksheet.Workbook.Book;
            for (int r = this.address.FirstRow; r <= this.address.LastRow; r++)
            {
                var row = this.worksheet.Sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                double largest = row.Cells.Where(c => c.ColumnIndex >= this.address.FirstColumn && c.ColumnIndex <= this.address.LastColumn)
                    .Select(c => c.CellStyle.GetFont(book).FontHeightInPoints)
                    .DefaultIfEmpty(book.GetFontAt(0).FontHeightInPoints)
                    .Max();
                row.HeightInPoints = (float)Math.Ceiling(largest * 1.35);
            }
        }

        /// <summary>
        /// Gives every cell of the range the workbook style that differs from its own as the change says.
        /// </summary>
        internal void Restyle(Func<CellStyleKey, CellStyleKey> change)
        {
            var book = this.worksheet.Workbook;
            foreach (var cell in this.Cells())
            {
                var key = CellStyleKey.Of(cell, book.Book);
                cell.CellStyle = book.StyleFor(change(key));
            }
        }

        private IEnumerable<ICell> Cells()
        {
            for (int r = this.address.FirstRow; r <= this.address.LastRow; r++)
            {
                for (int c = this.address.FirstColumn; c <= this.address.LastColumn; c++)
                {
                    yield return this.Cell(r, c);
                }
            }
        }

        private ICell Cell(int rowIndex, int columnIndex)
        {
            var row = this.worksheet.Sheet.GetRow(rowIndex) ?? this.worksheet.Sheet.CreateRow(rowIndex);
            return row.GetCell(columnIndex) ?? row.CreateCell(columnIndex);
        }

        private bool IsInMergedRegion(int rowIndex, int columnIndex)
        {
            return this.worksheet.Sheet.MergedRegions.Any(m => m.IsInRange(rowIndex, columnIndex));
        }
    }

    /// <summary>
    /// The looks of the cells of a range.
    /// </summary>
    public class CellStyle
    {
        internal CellStyle(CellRange range)
        {
            this.Font = new ExcelFont(range);
        }

        public ExcelFont Font { get; }
    }

    /// <summary>
    /// The font of the cells of a range; setting a property sets it on each cell.
    /// </summary>
    public class ExcelFont
    {
        private readonly CellRange range;

        internal ExcelFont(CellRange range)
        {
            this.range = range;
        }

        public string FontName
        {
            set { this.range.Restyle(key => key.With(fontName: value)); }
        }

        public double Size
        {
            set { this.range.Restyle(key => key.With(size: value)); }
        }

        public bool IsBold
        {
            set { this.range.Restyle(key => key.With(isBold: value)); }
        }

        public System.Drawing.Color Color
        {
            set { this.range.Restyle(key => key.With(argb: value.ToArgb() & 0xFFFFFF)); }
        }
    }

    /// <summary>
    /// What a cell style looks like: font, size, weight, colour and alignment.
    /// </summary>
    internal struct CellStyleKey : IEquatable<CellStyleKey>
    {
        public string FontName;
        public double Size;
        public bool IsBold;
        public int? Argb;
        public NPOI.SS.UserModel.HorizontalAlignment Alignment;

        public static CellStyleKey Of(ICell cell, XSSFWorkbook book)
        {
            var style = cell.CellStyle;
            var font = (XSSFFont)style.GetFont(book);
            var rgb = font.GetXSSFColor()?.RGB;
            return new CellStyleKey
            {
                FontName = font.FontName,
                Size = font.FontHeightInPoints,
                IsBold = font.IsBold,
                Argb = rgb != null && rgb.Length >= 3 ? (rgb[0] << 16) | (rgb[1] << 8) | rgb[2] : (int?)null,
                Alignment = style.Alignment,
            };
        }

        public CellStyleKey With(string fontName = null, double? size = null, bool? isBold = null, int? argb = null, NPOI.SS.UserModel.HorizontalAlignment? alignment = null)
        {
            var key = this;
            key.FontName = fontName ?? key.FontName;
            key.Size = size ?? key.Size;
            key.IsBold = isBold ?? key.IsBold;
            key.Argb = argb ?? key.Argb;
            key.Alignment = alignment ?? key.Alignment;
            return key;
        }

        public bool Equals(CellStyleKey other)
        {
            return this.FontName == other.FontName && this.Size == other.Size && this.IsBold == other.IsBold
                && this.Argb == other.Argb && this.Alignment == other.Alignment;
        }

        public override bool Equals(object obj)
        {
            return obj is CellStyleKey other && this.Equals(other);
        }

        public override int GetHashCode()
        {
            return (this.FontName ?? string.Empty).GetHashCode() ^ this.Size.GetHashCode() ^ this.IsBold.GetHashCode()
                ^ this.Argb.GetHashCode() ^ this.Alignment.GetHashCode();
        }
    }
}
