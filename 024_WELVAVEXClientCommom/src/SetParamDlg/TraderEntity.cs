// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class TraderEntity
    {
        public string TraderAccount { get; set; }
        public dynamic TraderId { get; set; }
    }
}
