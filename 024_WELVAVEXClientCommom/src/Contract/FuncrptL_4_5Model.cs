/*
 * Declares sixteen settable properties, six ints and ten doubles, the same members and types as
 * FuncrptL_4_2Model; neither class derives from the other, so the two match only while both are
 * edited together.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FuncrptL_4_5Model
    {
        public double all_fee { get; set; }
        public int asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int init_date { get; set; }
        public double over_night_pandl { get; set; }
        public int pd_no { get; set; }
        public double source_stock_qty { get; set; }
        public int stock_code_no { get; set; }
        public double sum_realize_pandl { get; set; }
        public double total_long_close_posi_value { get; set; }
        public double total_long_open_posi_value { get; set; }
        public double total_realize_pandl { get; set; }
        public double total_short_close_posi_value { get; set; }
        public double total_short_open_posi_value { get; set; }
        /// <summary>
        /// yield_rate is a plain double; nothing here computes it from the other members.
        /// </summary>
        public double yield_rate { get; set; }
    }
}
