/*
 * Declares sixteen settable properties: four ints (asset_acco_no, exch_group_no, init_date, pd_no)
 * and twelve doubles for the quantity, value, fee and rate members.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FuncrptL_4_14Model
    {
        public double all_fee { get; set; }
        public int asset_acco_no { get; set; }
        public double close_posi_market_value { get; set; }
        /// <summary>
        /// Quantities are doubles, so sums of them can carry binary rounding; compare them with a
        /// tolerance rather than ==.
        /// </summary>
        public double close_posi_qty { get; set; }
        public double curr_qty { get; set; }
        public int exch_group_no { get; set; }
        public int init_date { get; set; }
        public double open_posi_value { get; set; }
        public double over_night_pandl { get; set; }
        public int pd_no { get; set; }
        public double posi_qty { get; set; }
        public double realize_pandl { get; set; }
        public double sum_realize_pandl { get; set; }
        public double trade_amt { get; set; }
        public double trade_qty { get; set; }
        public double yield_rate { get; set; }
    }
}
