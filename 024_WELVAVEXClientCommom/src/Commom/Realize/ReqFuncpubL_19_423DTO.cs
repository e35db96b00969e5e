// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Realize
{
    public partial class ReqFuncpubL_19_423DTO
    {
        public ReqFuncpubL_19_423DTO(object commonDTO) { }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public int futu_offset_change { get; set; }
        public int futu_price_type { get; set; }
        public int hedge_type { get; set; }
        public int order_qty { get; set; }
        public string remark_info { get; set; }
        public int task_no { get; set; }
    }
}
