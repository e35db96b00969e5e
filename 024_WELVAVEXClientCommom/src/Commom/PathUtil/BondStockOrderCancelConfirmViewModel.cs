// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.PathUtil
{
    public partial class BondStockOrderCancelConfirmViewModel
    {
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> orderCancelInfoReps, int count) { }
    }
}
