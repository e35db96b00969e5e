/*
 * Declares fifteen settable properties: five dynamic values typed only at run time, three ints,
 * four longs, a string, a double and a ulong row_id.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FuncpubL_19_412Model
    {
        /// <summary>
        /// futu_offset_change is dynamic while spot_offset_change is a double, so only the latter
        /// has a type fixed when compiled.
        /// </summary>
        public dynamic futu_offset_change { get; set; }
        public int futu_price_type { get; set; }
        public long futu_qty { get; set; }
        public long hedg_plan_no { get; set; }
        public dynamic hedge_type { get; set; }
        public int order_batch_no { get; set; }
        public dynamic order_count { get; set; }
        /// <summary>
        /// order_no_str and trade_cost_str carry text (the latter dynamic); this class does not
        /// parse them.
        /// </summary>
        public string order_no_str { get; set; }
        public long order_qty { get; set; }
        public dynamic remark_info { get; set; }
        public ulong row_id { get; set; }
        public double spot_offset_change { get; set; }
        public int spot_price_type { get; set; }
        public long spot_qty { get; set; }
        public dynamic trade_cost_str { get; set; }
    }
}
