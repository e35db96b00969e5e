/*
 * Declares sixteen settable properties: three ids as unsigned 64-bit integers (basket_id, hedg_no,
 * row_id), two ints, and eleven doubles; unset, each reads as zero.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FuncpubL_19_404Model
    {
        public ulong basket_id { get; set; }
        public double basket_qty { get; set; }
        public double cash_replace_amt { get; set; }
        public int contrc_code_no { get; set; }
        /// <summary>
        /// down_value_ratio, stop_value_ratio and up_value_ratio are plain doubles, and nothing
        /// here checks their order or range.
        /// </summary>
        public double down_value_ratio { get; set; }
        public double futu_price_offset { get; set; }
        public double futu_qty { get; set; }
        public ulong hedg_no { get; set; }
        public double hedging_pankou { get; set; }
        public int plan_type { get; set; }
        public double price_offset { get; set; }
        public ulong row_id { get; set; }
        public double stop_value_ratio { get; set; }
        public double target_base_diff { get; set; }
        public double template_base_diff { get; set; }
        public double up_value_ratio { get; set; }
    }
}
