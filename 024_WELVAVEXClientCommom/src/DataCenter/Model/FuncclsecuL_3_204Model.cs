// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncclsecuL_3_204Model
    {
        public dynamic avail_pla_qty { get; set; }
        public dynamic curr_qty { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic placement_price { get; set; }
        public string reg_date { get; set; }
        public double rights_issue_qty { get; set; }
        public dynamic stock_code_no { get; set; }
    }
}
