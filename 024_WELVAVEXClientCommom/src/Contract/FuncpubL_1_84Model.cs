/*
 * Declares thirteen settable properties: one double, five ints and seven dynamic values whose
 * types are fixed only when assigned.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FuncpubL_1_84Model
    {
        public double bond_accr_intrst { get; set; }
        public dynamic bond_limit { get; set; }
        public int bond_rate_type { get; set; }
        public int end_date { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic impawn_ratio { get; set; }
        /// <summary>
        /// intrst_ratio is an int, so a fractional value would be cut; bond_accr_intrst is the only
        /// double here.
        /// </summary>
        public int intrst_ratio { get; set; }
        public dynamic issue_price { get; set; }
        public int net_price_flag { get; set; }
        public int next_value_date { get; set; }
        public dynamic pay_inteval { get; set; }
        public dynamic stock_code { get; set; }
        public dynamic stock_name { get; set; }
    }
}
