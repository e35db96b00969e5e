// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncpdsecuL_3_649Model
    {
        public dynamic asset_acco_no { get; set; }
        public dynamic curr_qty { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic posi_qty_check_diff { get; set; }
        public dynamic pre_settle_qty { get; set; }
        public dynamic stock_code_no { get; set; }
    }
}
