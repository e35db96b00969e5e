// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class DlgCancelPreFutuOrderConfirmViewModel
    {
        public string ConfirmMsg { get; set; }
        public string Header { get; set; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.Dialogs.PreFutuOrderInfo> arg0, int arg1) { }
    }
}
