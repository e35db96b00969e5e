// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class StrategyOptConfirmViewModel
    {
        public StrategyOptConfirmViewModel(bool arg0) { }
        public string HeadText { get; set; }
        public dynamic SelectedStockOrderHints { get; set; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.MotherOrderModel> strategyOptInfos) { }
    }
}
