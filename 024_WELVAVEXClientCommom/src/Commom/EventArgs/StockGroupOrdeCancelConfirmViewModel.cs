// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class StockGroupOrdeCancelConfirmViewModel
    {
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.OrderInfoRsp> orderCancelInfoReps, int arg1) { }
    }
}
