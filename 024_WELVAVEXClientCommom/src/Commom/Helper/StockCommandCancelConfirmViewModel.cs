// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class StockCommandCancelConfirmViewModel
    {
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.StockCommandInfoRsp> commandCancelInfoReps, int arg1) { }
    }
}
