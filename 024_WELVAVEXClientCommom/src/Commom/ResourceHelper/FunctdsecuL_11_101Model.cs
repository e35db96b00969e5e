/*
 * Carries the fields of one FunctdsecuL_11_101 record: the account, exchange group, exchange,
 * product and stock code, an int opor_no and the strategy status text. Most are typed dynamic, so
 * any value type fits.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    public partial class FunctdsecuL_11_101Model
    {
        public dynamic asset_acco_no { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public int opor_no { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic stock_code { get; set; }
        public string strategy_status { get; set; }
    }
}
