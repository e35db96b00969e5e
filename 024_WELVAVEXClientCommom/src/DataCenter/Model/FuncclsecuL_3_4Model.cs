// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class FuncclsecuL_3_4Model
    {
        public double divi_amt { get; set; }
        public int divi_cacl_num { get; set; }
        public double divi_qty { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic reg_date { get; set; }
        public dynamic stock_code_no { get; set; }
    }
}
