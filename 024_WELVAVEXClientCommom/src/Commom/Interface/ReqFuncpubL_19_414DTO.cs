// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFuncpubL_19_414DTO
    {
        public ReqFuncpubL_19_414DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int order_no { get; set; }
        public dynamic remark_info { get; set; }
        public dynamic row_id { get; set; }
        public double trade_cost { get; set; }
    }
}
