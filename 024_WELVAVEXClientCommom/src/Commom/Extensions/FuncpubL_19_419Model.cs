/*
 * A flat row of ints, doubles and strings with snake_case names and no logic of its own. It pairs
 * near and far figures (contract code numbers, strike quantities, batch strings), the way
 * ReqFuncpubL_19_426DTO pairs near_strike_qty with far_strike_qty.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class FuncpubL_19_419Model
    {
        public int auto_order { get; set; }
        public int far_contrc_code_no { get; set; }
        public string far_strike_order_batch_no_str { get; set; }
        public int far_strike_qty { get; set; }
        public int futu_asset_acco_no { get; set; }
        public int futu_exch_group_no { get; set; }
        public int futu_offset_change { get; set; }
        public int futu_order_pd_no { get; set; }
        public int futu_price_type { get; set; }
        public int hedge_type { get; set; }
        public int is_trace { get; set; }
        public int near_contrc_code_no { get; set; }
        public string near_strike_order_batch_no_str { get; set; }
        public int near_strike_qty { get; set; }
        public int one_qty { get; set; }
        /// <summary>
        /// Batch numbers here are strings, while the 422, 425 and 426 requests carry order_batch_no
        /// as an int.
        /// </summary>
        public string order_batch_no_str { get; set; }
        public int ordered_qty { get; set; }
        /// <summary>
        /// row_id is an int here but a ulong in ReqFuncpubL_19_418DTO and ReqFuncpubL_19_425DTO, so
        /// passing it between them needs a cast, and a ulong above int.MaxValue won't fit back.
        /// </summary>
        public int row_id { get; set; }
        public double spread_control_value { get; set; }
        public double spread_max_value { get; set; }
        public double spread_min_value { get; set; }
        public int target_qty { get; set; }
        public double trace_price_offset { get; set; }
        public int trace_price_type { get; set; }
        public int trace_times { get; set; }
        public double trade_cost { get; set; }
        public int trig_time_intrv { get; set; }
    }
}
