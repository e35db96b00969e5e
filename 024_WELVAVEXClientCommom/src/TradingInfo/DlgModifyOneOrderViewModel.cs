// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class DlgModifyOneOrderViewModel
    {
        public DlgModifyOneOrderViewModel(global::WELVAVEX.Client.TradingInfo.ModifyOrderInfo arg0) { }
        public global::WELVAVEX.Client.TradingInfo.ModifyOrderInfo GetReOrderInfo() { return default; }
    }
}
