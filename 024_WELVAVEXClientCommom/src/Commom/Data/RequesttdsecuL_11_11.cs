// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Data
{
    public partial class RequesttdsecuL_11_11
    {
        public RequesttdsecuL_11_11(object commonDTO) { }
        public dynamic asset_acco_no { get; set; }
        public double cash_strategy_qty { get; set; }
        public dynamic co_no { get; set; }
        public dynamic combo_code { get; set; }
        public dynamic comm_opor { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public ulong external_no { get; set; }
        public string inve_remark_info { get; set; }
        public int margin_trade_type { get; set; }
        public double min_strategy_order_amt { get; set; }
        public int order_batch_no { get; set; }
        public dynamic pd_code { get; set; }
        public dynamic price_type { get; set; }
        public string remark_info { get; set; }
        public string stock_code { get; set; }
        public dynamic strategy_amt { get; set; }
        public int strategy_batch_no { get; set; }
        public int strategy_dir { get; set; }
        public string strategy_exec_broker { get; set; }
        public string strategy_exec_comm_str { get; set; }
        public int strategy_exec_kind { get; set; }
        public string strategy_oper_way { get; set; }
        public double strategy_price { get; set; }
        public double? strategy_qty { get; set; }
        public string strategy_rule_way { get; set; }
        public int strategy_valid_type { get; set; }
        public string target_strategy_param { get; set; }
        public string target_strategy_type { get; set; }
    }
}
