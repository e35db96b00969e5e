/*
 * Declares eight settable properties; basket_name is dynamic and basket_status a string, while
 * is_public is an int rather than a bool, so any number can be stored.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FunctdsecuL_1_14Model
    {
        public ulong basket_id { get; set; }
        public dynamic basket_name { get; set; }
        public string basket_status { get; set; }
        public double cash_replace_amt { get; set; }
        public int compos_count { get; set; }
        public int is_public { get; set; }
        public int opor_no { get; set; }
        public int weight_type { get; set; }
    }
}
