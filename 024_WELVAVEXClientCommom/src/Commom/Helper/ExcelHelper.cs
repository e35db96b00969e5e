// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class ExcelHelper
    {
        public ExcelHelper(string path) { }
        public static string CancelResult { get; set; }
        public static string FailedResult { get; set; }
        public string CreateExcelTemplet(string text, int num) { return default; }
        public int DataTableToExcel(global::System.Data.DataTable dt, string arg1, bool arg2) { return default; }
        public global::System.Data.DataTable ExcelToDataTable(string arg0, bool blnFirstColumn) { return default; }
    }
}
