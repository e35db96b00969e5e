using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class StrategyBrokerInfoModel
    {
        /// <summary>An algorithm broker of the strategy codes (pubL.3.305; members of the same name).</summary>
        public StrategyBrokerInfoModel(global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_305Model item)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(item, this);
        }

        /// <summary>As StrategyBrokerInfoModel(item); the broker's allowed types (pubL.3.323) carry no security types to add to allow_types.</summary>
        public StrategyBrokerInfoModel(global::WELVAVEX.Client.DataCenter.Model.FuncpubL_3_305Model item, global::System.Collections.ObjectModel.ObservableCollection<global::WELVAVEX.Client.Commom.Data.FuncpubL_3_323Model> allowInfo)
            : this(item)
        {
        }
        public StrategyBrokerInfoModel() { }
        /// <summary>Per exchange number, the security types the broker's strategy takes.</summary>
        public global::System.Collections.Generic.List<global::System.Collections.Generic.Dictionary<int, string>> allow_types { get; set; } = new global::System.Collections.Generic.List<global::System.Collections.Generic.Dictionary<int, string>>();
        public string logo_path { get; set; }
        public string strategy_co_name { get; set; }
        public int strategy_co_no { get; set; }
        public string strategy_exec_broker { get; set; }
        public int strategy_exec_kind { get; set; }
        public string strategy_name { get; set; }
    }
}
