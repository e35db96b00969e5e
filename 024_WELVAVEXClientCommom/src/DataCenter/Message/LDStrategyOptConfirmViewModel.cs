// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    public partial class LDStrategyOptConfirmViewModel
    {
        public LDStrategyOptConfirmViewModel(bool arg0) { }
        public string HeadText { get; set; }
        public dynamic SelectedStockOrderHints { get; set; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.StrategyInfo> operateList) { }
    }
}
