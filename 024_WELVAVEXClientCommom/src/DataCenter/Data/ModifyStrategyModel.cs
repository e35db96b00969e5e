// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class ModifyStrategyModel
    {
        public ModifyStrategyModel(object item, object arg1) { }
        public ModifyStrategyModel(global::WELVAVEX.Client.DataCenter.CommunicationCenter.FunctdsecuL_11_107Model item) { }
        public dynamic Acco_concat_info { get; set; }
        public dynamic asset_acco_no { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public bool IsEnableChangeRate { get; set; }
        public bool IsPriceTypeEnable { get; set; }
        public bool IsShowBANDE { get; set; }
        public bool IsTimeTypeEnable { get; set; }
        public string OrderMsg { get; set; }
        public dynamic pd_no { get; set; }
        public int price_type { get; set; }
        public global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo PriceType { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> PriceTypes { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo>();
        public dynamic stock_code { get; set; }
        public dynamic strategy_exec_broker { get; set; }
        public dynamic StrategyBatchNo { get; set; }
        public ulong StrategyId { get; set; }
        public dynamic StrategyQty { get; set; }
        public dynamic StrategyType { get; set; }
        public dynamic strike_qty { get; set; }
        public string target_strategy_type { get; set; }
        public global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo TimeTypeInfo { get; set; }
        public global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo> TimeTypeInfos { get; set; } = new global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.DataCenter.OrderQtyTypeInfo>();
    }
}
