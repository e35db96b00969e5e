// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFunctdsecuL_3_70DTO
    {
        public ReqFunctdsecuL_3_70DTO(object commonDTO) { }
        public dynamic asset_acco_no { get; set; }
        public dynamic co_no { get; set; }
        public dynamic combo_code { get; set; }
        public double comm_amt { get; set; }
        public dynamic comm_batch_no { get; set; }
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_dir { get; set; }
        public dynamic comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public dynamic comm_executor { get; set; }
        public double comm_limit_price { get; set; }
        public string comm_oper_way { get; set; }
        public double comm_qty { get; set; }
        public dynamic comm_remark_info { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic limit_actual_price { get; set; }
        public dynamic pd_no { get; set; }
        public string remark_info { get; set; }
        public string stock_code { get; set; }
    }
}
