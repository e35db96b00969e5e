/*
 * A reply row with no logic. Its fields mostly match the ReqFuncpubL_19_405DTO body, but it has no
 * co_no and adds create_date, order_batch_no_str, row_id and trade_cost.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class FuncpubL_19_408Model
    {
        public int auth_time { get; set; }
        public int basket_no { get; set; }
        public int contrc_code_no { get; set; }
        public int create_date { get; set; }
        public int effe_date { get; set; }
        public ulong hedg_no { get; set; }
        public string hedg_plan_name { get; set; }
        public double hedg_ratio { get; set; }
        public int hedg_type { get; set; }
        public double hedg_value { get; set; }
        public int is_trace { get; set; }
        public string order_batch_no_str { get; set; }
        public int plan_type { get; set; }
        public double premium_discount_control_value { get; set; }
        public double premium_discount_max_value { get; set; }
        public double premium_discount_min_value { get; set; }
        public string remark_info { get; set; }
        /// <summary>
        /// A ulong, the same type the 406, 407, 413, 414 and 415 requests use for row_id, so a
        /// value read here can be passed to them without conversion.
        /// </summary>
        public ulong row_id { get; set; }
        public double trace_price_offset { get; set; }
        public int trace_price_type { get; set; }
        public int trace_times { get; set; }
        public double trade_cost { get; set; }
        public int trig_time_intrv { get; set; }
    }
}
