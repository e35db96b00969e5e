/*
 * A flat row of settable snake_case properties with no logic of its own: comm_id,
 * document_comm_id, order_id and strategy_id are ulong, while the batch, date, time and number
 * fields are int.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Http
{
    public partial class FunctdsecuL_3_85Model
    {
        public int asset_acco_no { get; set; }
        public int comm_appr_oper { get; set; }
        public string comm_appr_status { get; set; }
        public int comm_batch_no { get; set; }
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_date { get; set; }
        public int comm_dir { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public int comm_executor { get; set; }
        /// <summary>
        /// ulong cannot be negative and may exceed long.MaxValue, so a checked cast to long can
        /// overflow.
        /// </summary>
        public ulong comm_id { get; set; }
        public double comm_limit_price { get; set; }
        public string comm_oper_way { get; set; }
        public int comm_opor { get; set; }
        /// <summary>
        /// comm_qty is a double and may carry a fractional part, so turning it into a whole count
        /// needs an explicit cast or rounding.
        /// </summary>
        public double comm_qty { get; set; }
        public string comm_status { get; set; }
        public int document_comm_batch_no { get; set; }
        public ulong document_comm_id { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int is_strategy_pre { get; set; }
        /// <summary>
        /// A double here, while RequesttdsecuL_3_83 holds limit_actual_price as dynamic.
        /// </summary>
        public double limit_actual_price { get; set; }
        public int order_batch_no { get; set; }
        public ulong order_id { get; set; }
        public int pd_no { get; set; }
        public int plan_time { get; set; }
        public int price_type { get; set; }
        public string remark_info { get; set; }
        public string risk_rule_action { get; set; }
        public string rsp_info { get; set; }
        public string stock_code { get; set; }
        public int strategy_batch_no { get; set; }
        public string strategy_exec_broker { get; set; }
        public ulong strategy_id { get; set; }
        public string target_strategy_param { get; set; }
        public string target_strategy_type { get; set; }
    }
}
