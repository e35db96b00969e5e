// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Message
{
    public partial class StrategyModifyViewModel
    {
        public StrategyModifyViewModel(int ishk, bool arg1) { }
        public string Header { get; set; }
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> Infos { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel>();
        public global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> SelectedItems { get; set; } = new global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel>();
        public dynamic GetNewOrderInfo() { return default; }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> operateList, bool arg1, bool arg2, bool arg3) { }
        public void ShowOrderInfoRsps(global::System.Collections.Generic.List<global::WELVAVEX.Client.DataCenter.Data.ModifyStrategyModel> sendStrategyOptInfos, bool arg1, bool isHis) { }
    }
}
