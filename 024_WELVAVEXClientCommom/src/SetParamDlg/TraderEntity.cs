using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>A trader in a screen's trader list: id, short name, external id and account.</summary>
    public partial class TraderEntity
    {
        public string ExId { get; set; }
        public string TraderAbbr { get; set; }
        public string TraderAccount { get; set; }
        public int TraderId { get; set; }
    }
}
