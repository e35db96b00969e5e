// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFuncpubL_19_409DTO
    {
        public ReqFuncpubL_19_409DTO(object commonDTO) { }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public int futu_offset_change { get; set; }
        public int futu_price_type { get; set; }
        public int futu_qty { get; set; }
        public int hedg_plan_no { get; set; }
        public int hedge_type { get; set; }
        public int order_batch_no { get; set; }
        public long order_qty { get; set; }
        public int spot_offset_change { get; set; }
        public int spot_price_type { get; set; }
        public int spot_qty { get; set; }
    }
}
