// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class DlgPreFutuOrderHintViewModel
    {
        public string Header { get; set; }
        public void ShowOrderMonitorInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.Dialogs.PreFutuOrderInfo> arg0, int count) { }
    }
}
