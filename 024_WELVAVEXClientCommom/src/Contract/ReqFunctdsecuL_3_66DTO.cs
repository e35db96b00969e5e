// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdsecuL_3_66DTO
    {
        public ReqFunctdsecuL_3_66DTO(dynamic commonDTO) { }
        public int asset_acco_no { get; set; }
        public dynamic co_no { get; set; }
        public double comm_amt { get; set; }
        public int comm_batch_no { get; set; }
        public int comm_dir { get; set; }
        public dynamic comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public int comm_executor { get; set; }
        public int comm_limit_price { get; set; }
        public string comm_oper_way { get; set; }
        public double comm_qty { get; set; }
        public dynamic comm_remark_info { get; set; }
        public dynamic CommonDTO { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public dynamic remark_info { get; set; }
        public string stock_code { get; set; }
        public string StrTag { get; set; }
    }
}
