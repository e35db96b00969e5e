using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.EventArgs
{
    /// <summary>The T0 operating capital of an account (a row of tdsecuL.6.33): its available amount.</summary>
    public partial class FunctdsecuL_6_33Model
    {
        public int pd_no { get; set; }
        public int exch_group_no { get; set; }
        public int asset_acco_no { get; set; }
        public double avail_amt { get; set; }
    }
}
