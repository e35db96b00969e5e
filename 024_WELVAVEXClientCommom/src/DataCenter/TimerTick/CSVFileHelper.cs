// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    public partial class CSVFileHelper
    {
        public static global::System.Data.DataTable ExcelToDataTableByNPOI(string fullName) { return default; }
    }
}
