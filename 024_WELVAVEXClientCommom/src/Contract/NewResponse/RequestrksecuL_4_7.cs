// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class RequestrksecuL_4_7
    {
        public RequestrksecuL_4_7(object commonDTO) { }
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
