// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public partial class ReqFunctdsecuL_1_21DTO
    {
        public ReqFunctdsecuL_1_21DTO(object commonDTO) { }
        public ulong basket_id { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic compos_qty { get; set; }
        public dynamic compos_ratio { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic repl_qty { get; set; }
        public dynamic repl_stock_code_no { get; set; }
        public dynamic stock_code_no { get; set; }
    }
}
