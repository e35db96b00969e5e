/*
 * Declares ten settable properties: four ints, three dynamic values typed at run time, a string, a
 * ulong row_id and a long order_qty, whereas ordered_qty is an int.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FuncpubL_19_424Model
    {
        public int far_strike_qty { get; set; }
        public dynamic futu_offset_change { get; set; }
        public dynamic futu_price_type { get; set; }
        public dynamic hedge_type { get; set; }
        public int near_strike_qty { get; set; }
        public string order_batch_no_str { get; set; }
        public long order_qty { get; set; }
        public int ordered_qty { get; set; }
        public ulong row_id { get; set; }
        public int task_no { get; set; }
    }
}
