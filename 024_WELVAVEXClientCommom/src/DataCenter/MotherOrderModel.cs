using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class MotherOrderModel
    {
        public dynamic Acco_concat_info { get; set; }
        public dynamic asset_acco_no { get; set; }
        public dynamic comm_opor { get; set; }
        public dynamic exch_group_no { get; set; }
        public int exch_no { get; set; }
        public dynamic Exchange_name { get; set; }
        public int long_curr_qty { get; set; }
        public int OperatorID { get; set; }
        public int opor_no { get; set; }
        public dynamic order_batch_no { get; set; }
        public string OrderMsg { get; set; }
        public int orig_strategy_id { get; set; }
        public int over_night_qty { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic remark_info { get; set; }
        public bool ReturnFlag { get; set; }
        public dynamic SendId { get; set; }
        public int short_curr_qty { get; set; }
        public dynamic stock_code { get; set; }
        public dynamic stock_code_no { get; set; }
        public dynamic strategy_amt { get; set; }
        public dynamic strategy_date { get; set; }
        public int strategy_dir { get; set; }
        public string strategy_exec_broker { get; set; }
        public dynamic strategy_fail_qty { get; set; }
        public ulong strategy_id { get; set; }
        public string strategy_oper_way { get; set; }
        public int strategy_qty { get; set; }
        public string strategy_status { get; set; }
        public int strategy_valid_type { get; set; }
        public dynamic strategy_wtdraw_qty { get; set; }
        public int StrategyBatchNo { get; set; }
        public string StrategyId { get; set; }
        public dynamic StrategySumStatus { get; set; }
        public dynamic T0_strategy_dir { get; set; }
        public string target_strategy_param { get; set; }
        public string target_strategy_type { get; set; }
        public dynamic TargetStrategyParam { get; set; }
        public void Copy(global::WELVAVEX.Client.DataCenter.MotherOrderModel item) { }

        /// <summary>Fills a new row from a strategy query row (every member under the same name).</summary>
        public void Create(global::WELVAVEX.Client.DataCenter.CommunicationCenter.FunctdsecuL_11_107Model row)
        {
            global::WELVAVEX.Client.Contract.ReplyRowCopy.Copy(row, this);
        }

        public void SetPosiNav() { }
    }
}
