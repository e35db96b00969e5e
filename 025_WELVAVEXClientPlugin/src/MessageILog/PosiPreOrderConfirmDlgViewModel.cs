// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin.MessageILog
{
    public partial class PosiPreOrderConfirmDlgViewModel
    {
        public dynamic PreOrderList { get; set; }
        public void LoaderPreOrderInfos(global::System.Collections.Generic.List<global::WELVAVEX.Client.TradingInfo.PreOrderInfo> list, global::WELVAVEX.Client.DataCenter.SetupTemplateModel setupTemplate, double lastPrice, bool arg3, bool isOTC, bool isBond) { }
    }
}
