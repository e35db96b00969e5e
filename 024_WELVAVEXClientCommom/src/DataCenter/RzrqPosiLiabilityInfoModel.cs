// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class RzrqPosiLiabilityInfoModel
    {
        public dynamic curr_debt_qty { get; set; }
        public dynamic debt_loan_sell_strike_qty { get; set; }
        public dynamic debt_return_qty { get; set; }
        public int debt_type { get; set; }
        public int loan_return_strike_qty { get; set; }
    }
}
