// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    public partial class RequestrksecuL_4_7
    {
        public RequestrksecuL_4_7(object commonDTO) { }
        public object asset_acco_no { get; set; }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public object exch_group_no { get; set; }
        public int exch_no { get; set; }
        public dynamic order_dir { get; set; }
        public double order_price { get; set; }
        public long order_qty { get; set; }
        public string pd_no { get; set; }
        public string stock_code { get; set; }
        public int trig_stage_type { get; set; }
    }
}
