// Stand-in for Spire.Xls (not available here): only the members that TelreVik calls, written from its callers; NPOI does the reading and writing.
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Spire.Xls
{
    /// <summary>
    /// One sheet of a workbook.
    /// </summary>
    public class Worksheet
    {
        internal Worksheet(Workbook workbook, ISheet sheet)
        {
            this.Workbook = workbook;
            this.Sheet = sheet;
        }

        public string Name
        {
            get { return this.Sheet.SheetName; }
            set { this.Workbook.Book.SetSheetName(this.Workbook.Book.GetSheetIndex(this.Sheet), value); }
        }

        /// <summary>
        /// The whole sheet; its indexer takes a cell or a range by address ("A1", "A1:K1").
        /// </summary>
        public CellRange Range
        {
            get
            {
                var limits = NPOI.SS.SpreadsheetVersion.EXCEL2007;
                return new CellRange(this, new CellRangeAddress(0, limits.LastRowIndex, 0, limits.LastColumnIndex));
            }
        }

        /// <summary>
        /// The part of the sheet that has cells; its indexer takes any range of the sheet by address.
        /// </summary>
        public CellRange AllocatedRange
        {
            get
            {
                int firstRow = this.Sheet.FirstRowNum;
                int lastRow = this.Sheet.LastRowNum;
                int lastColumn = 0;
                for (int r = firstRow; r <= lastRow; r++)
                {
                    var row = this.Sheet.GetRow(r);
                    if (row != null && row.LastCellNum > lastColumn)
                    {
                        lastColumn = row.LastCellNum;
                    }
                }
                return new CellRange(this, new CellRangeAddress(firstRow, lastRow, 0, lastColumn > 0 ? lastColumn - 1 : 0));
            }
        }

        internal Workbook Workbook { get; }

        internal ISheet Sheet { get; }
    }
}
