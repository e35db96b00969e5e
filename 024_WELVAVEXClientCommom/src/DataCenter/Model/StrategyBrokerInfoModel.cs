// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class StrategyBrokerInfoModel
    {
        public StrategyBrokerInfoModel(global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_305Model item) { }
        public StrategyBrokerInfoModel(global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_305Model item, global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.Commom.Data.FuncpubL_3_323Model> allowInfo) { }
        public StrategyBrokerInfoModel() { }
        public dynamic allow_types { get; set; }
        public string strategy_co_name { get; set; }
        public int strategy_co_no { get; set; }
        public string strategy_exec_broker { get; set; }
        public object strategy_exec_kind { get; set; }
        public string strategy_name { get; set; }
    }
}
