// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public partial class ReqFunctdsecuL_1_23DTO
    {
        public ReqFunctdsecuL_1_23DTO(object commonDTO) { }
        public dynamic basket_id { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic row_id { get; set; }
        public dynamic stock_code_no { get; set; }
    }
}
