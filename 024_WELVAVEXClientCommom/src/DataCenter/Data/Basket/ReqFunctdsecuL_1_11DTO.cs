// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    public partial class ReqFunctdsecuL_1_11DTO
    {
        public ReqFunctdsecuL_1_11DTO(object commonDTO) { }
        public string basket_name { get; set; }
        public string basket_status { get; set; }
        public double cash_replace_amt { get; set; }
        public dynamic co_no { get; set; }
        public int is_public { get; set; }
        public int weight_type { get; set; }
    }
}
