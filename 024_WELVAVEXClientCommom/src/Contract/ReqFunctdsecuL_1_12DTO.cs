// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdsecuL_1_12DTO
    {
        public ReqFunctdsecuL_1_12DTO(object commonDTO) { }
        public ulong basket_id { get; set; }
        public string basket_name { get; set; }
        public string basket_status { get; set; }
        public double cash_replace_amt { get; set; }
        public int compos_count { get; set; }
        public int is_public { get; set; }
        public int weight_type { get; set; }
    }
}
