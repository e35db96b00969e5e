// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    public partial class StrategyOppositeViewModel
    {
        public StrategyOppositeViewModel(int ishk) { }
        public StrategyOppositeViewModel(int ishk, bool arg1) { }
        public string Header { get; set; }
        public dynamic GetNewOrderInfo() { return default; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> operateList) { }
    }
}
