/*
 * Declares twelve settable properties, six ints and six doubles; FuncrptL_4_4Model declares the
 * same members plus an int init_date.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FuncrptL_4_1Model
    {
        public double all_fee { get; set; }
        public int asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int opor_no { get; set; }
        public int pd_no { get; set; }
        public double posi_qty { get; set; }
        public double realize_pandl { get; set; }
        public int stock_code_no { get; set; }
        public double sum_realize_pandl { get; set; }
        public double trade_qty { get; set; }
        public double yield_rate { get; set; }
    }
}
