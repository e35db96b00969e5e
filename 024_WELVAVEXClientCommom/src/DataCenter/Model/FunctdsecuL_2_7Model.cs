// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FunctdsecuL_2_7Model
    {
        public dynamic asset_acco_no { get; set; }
        public dynamic curr_qty { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic stock_code_no { get; set; }
        public dynamic strike_capt_qty { get; set; }
        public dynamic strike_releas_qty { get; set; }
    }
}
