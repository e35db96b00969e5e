/*
 * Declares nine settable properties, all dynamic: each holds whatever type is assigned, and
 * arithmetic or member access on them is bound only at run time, so a wrong type fails there, not
 * when compiled.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FunctdsecuL_2_37Model
    {
        public dynamic asset_acco_no { get; set; }
        public dynamic co_no { get; set; }
        public dynamic comm_reback_avail_qty { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic stock_acco_no { get; set; }
        public dynamic stock_code_no { get; set; }
        public dynamic trade_reback_avail_qty { get; set; }
    }
}
