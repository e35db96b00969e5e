// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class ReqFunctdsecuL_4_138DTO
    {
        public ReqFunctdsecuL_4_138DTO(object commonDTO) { }
        public dynamic acco_concat_info { get; set; }
        public int asset_acco_no { get; set; }
        public dynamic combo_code { get; set; }
        public dynamic CommonDTO { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public object HintViewModel { get; set; }
        public dynamic IntTag { get; set; }
        public int order_batch_no { get; set; }
        public int order_dir { get; set; }
        public string order_oper_way { get; set; }
        public double order_price { get; set; }
        public long order_qty { get; set; }
        public int price_type { get; set; }
        public string stock_code { get; set; }
        public string StrTag { get; set; }
    }
}
