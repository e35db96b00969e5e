// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdsecuL_4_14DTO
    {
        public ReqFunctdsecuL_4_14DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int modi_batch_no { get; set; }
        public double modi_order_price { get; set; }
        public double modi_order_qty { get; set; }
        public dynamic modi_price_type { get; set; }
        public dynamic OperatorID { get; set; }
        public int order_date { get; set; }
        public ulong order_id { get; set; }
        public string StrTag { get; set; }
    }
}
