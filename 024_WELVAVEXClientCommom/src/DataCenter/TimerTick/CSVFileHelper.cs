using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using WELVAVEX.Client.Commom.Helper;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    public partial class CSVFileHelper
    {
        /// <summary>The first sheet of an Excel file as a table, its columns named after the first row (ExcelHelper).</summary>
        public static global::System.Data.DataTable ExcelToDataTableByNPOI(string fullName)
        {
            string sheetName;
            using (var stream = new FileStream(fullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                sheetName = WorkbookFactory.Create(stream).GetSheetAt(0).SheetName;
            }
            return new ExcelHelper(fullName).ExcelToDataTable(sheetName, true);
        }
    }
}
