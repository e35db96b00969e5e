/*
 * Ties a strategy_exec_broker to a company, product and asset account. Every member is dynamic, so
 * the compiler checks none of them.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncpubL_3_309Model
    {
        public dynamic asset_acco_no { get; set; }
        public dynamic co_no { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic strategy_exec_broker { get; set; }
    }
}
