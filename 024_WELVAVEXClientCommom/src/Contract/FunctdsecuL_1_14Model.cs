using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class FunctdsecuL_1_14Model
    {
        public ulong basket_id { get; set; }
        public dynamic basket_name { get; set; }
        public string basket_status { get; set; }
        public dynamic cash_replace_amt { get; set; }
        public dynamic compos_count { get; set; }
        public int is_public { get; set; }
        public dynamic opor_no { get; set; }
        public int weight_type { get; set; }
    }
}
