// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ReqFunctdsecuL_5_52DTO
    {
        public ReqFunctdsecuL_5_52DTO(object commonDTO) { }
        public dynamic asset_acco_no { get; set; }
        public int comm_comple_flag { get; set; }
        public dynamic comm_id { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic order_dir { get; set; }
        public dynamic stock_acco { get; set; }
        public dynamic stock_code { get; set; }
        public double strike_amt { get; set; }
        public double strike_price { get; set; }
        public double strike_qty { get; set; }
    }
}
