// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class StockModifyConfirmViewModel
    {
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.ModifyOrderInfo> GetNewOrderInfo() { return default; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> orderModifyInfoReps, int arg1) { }
    }
}
