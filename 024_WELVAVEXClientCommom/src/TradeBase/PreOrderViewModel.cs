// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradeBase
{
    public partial class PreOrderViewModel
    {
        public bool DoFutuPreOrderOK(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.PreOrderInfo> errs, global::WELVAVEX.Client.DataCenter.SetupTemplateModel st, double price) { return default; }
        public bool DoFutuSPSLOK(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.PreOrderInfo> errs, global::WELVAVEX.Client.DataCenter.SetupTemplateModel st, double price) { return default; }
    }
}
