// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFuncrksecuL_4_7DTO
    {
        public ReqFuncrksecuL_4_7DTO(object commonDTO) { }
        public dynamic asset_acco_no { get; set; }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public int order_dir { get; set; }
        public double order_price { get; set; }
        public double order_qty { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic stock_code { get; set; }
        public int trig_stage_type { get; set; }
    }
}
