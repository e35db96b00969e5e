using System;
using System.Collections.Generic;
using WELVAVEX.Client.DataCenter.Data;

namespace WELVAVEX.Client.Commom.Controls.MultiComboBox
{
    /// <summary>
    /// One option target (an underlying contract of one expiry): its code, number, exchange, expiry
    /// year and month, and the option codes written on it (CodeList).
    /// </summary>
    public partial class OptionTargetData
    {
        public string ContrcCode { get; set; }
        public int ContrcCodeNo { get; set; }
        public int ExchNo { get; set; }
        public int DeliYear { get; set; }
        public int DeliMonth { get; set; }
        public List<CodeData> CodeList { get; set; } = new List<CodeData>();
    }
}
