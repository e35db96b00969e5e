/*
 * Declares four settable properties: three ints and pd_no, which is dynamic and so typed only at
 * run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FuncpubL_19_72Model
    {
        public int group_no { get; set; }
        public dynamic pd_no { get; set; }
        public int exch_group_no { get; set; }
        public int asset_acco_no { get; set; }
    }
}
