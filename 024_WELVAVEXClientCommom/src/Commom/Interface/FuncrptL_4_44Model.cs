/*
 * One position row for contrc_code_no within a product, group and account, with its long/short
 * type, quantities, margin, value and marked profit.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class FuncrptL_4_44Model
    {
        public int asset_acco_no { get; set; }
        public int contrc_code_no { get; set; }
        public double curr_qty { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public double hedge_type { get; set; }
        public int init_date { get; set; }
        /// <summary>
        /// An int: compare it with (int)LongShortType values, where 1 is long and 2 is short.
        /// </summary>
        public int lngsht_type { get; set; }
        public double marked_pandl { get; set; }
        public int pd_no { get; set; }
        public double posi_market_value { get; set; }
        public double rece_margin { get; set; }
        public ulong row_id { get; set; }
        public dynamic strike_releas_qty { get; set; }
        public double today_strike_capt_qty { get; set; }
    }
}
