// Stand-in for Spire.Xls (not available here): only the members that TelreVik calls, written from its callers; NPOI does the reading and writing.
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Spire.Xls
{
    /// <summary>
    /// The file format a workbook is saved in.
    /// </summary>
    public enum ExcelVersion
    {
        /// <summary>
        /// Office Open XML (.xlsx).
        /// </summary>
        Version2010,
    }

    /// <summary>
    /// An Excel workbook; a new one has three sheets, "Sheet1" to "Sheet3".
    /// </summary>
    public class Workbook
    {
        private readonly Dictionary<CellStyleKey, ICellStyle> styles = new Dictionary<CellStyleKey, ICellStyle>();

        public Workbook()
        {
            this.Book = new XSSFWorkbook();
            this.Worksheets = new WorksheetsCollection(this);
            for (int i = 1; i <= 3; i++)
            {
                this.Worksheets.Add("Sheet" + i);
            }
        }

        public WorksheetsCollection Worksheets { get; }

        internal XSSFWorkbook Book { get; }

        public void SaveToFile(string fileName, ExcelVersion version)
        {
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                this.Book.Write(stream, true);
            }
        }

        /// <summary>
        /// The workbook's one cell style with these looks, made on first use.
        /// </summary>
        internal ICellStyle StyleFor(CellStyleKey key)
        {
            ICellStyle style;
            if (this.styles.TryGetValue(key, out style))
            {
                return style;
            }
            var font = (XSSFFont)this.Book.CreateFont();
            font.FontName = key.FontName;
            font.FontHeightInPoints = key.Size;
            font.IsBold = key.IsBold;
            if (key.Argb.HasValue)
            {
                int argb = key.Argb.Value;
                font.SetColor(new XSSFColor(new[] { (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb }));
            }
            style = this.Book.CreateCellStyle();
            style.SetFont(font);
            style.Alignment = key.Alignment;
            this.styles.Add(key, style);
            return style;
        }
    }

    /// <summary>
    /// The sheets of a workbook, in order.
    /// </summary>
    public class WorksheetsCollection
    {
        private readonly Workbook workbook;
        private readonly List<Worksheet> sheets = new List<Worksheet>();

        internal WorksheetsCollection(Workbook workbook)
        {
            this.workbook = workbook;
        }

        public Worksheet this[int index]
        {
            get { return this.sheets[index]; }
        }

        public Worksheet Add(string name)
        {
            var sheet = new Worksheet(this.workbook, this.workbook.Book.CreateSheet(name));
            this.sheets.Add(sheet);
            return sheet;
        }

        public void RemoveAt(int index)
        {
            this.workbook.Book.RemoveSheetAt(index);
            this.sheets.RemoveAt(index);
        }
    }
}
