// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class LDStockOrderHintViewModel : global::WELVAVEX.Client.TradingInfo.BaseOrderHintViewModel
    {
        public void ShowOrderInfos(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> sendList, int successCount, int failCount, object arg3) { }
        public void ShowOrderInfos(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.OrderInfo> sendList, int successCount, int failCount) { }
    }
}
