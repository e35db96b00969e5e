// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdsecuL_3_3DTO
    {
        public ReqFunctdsecuL_3_3DTO(dynamic commonDTO) { }
        public dynamic comm_amt { get; set; }
        public dynamic comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_dir { get; set; }
        public dynamic comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public ulong comm_id { get; set; }
        public dynamic comm_limit_price { get; set; }
        public dynamic comm_qty { get; set; }
        public string comm_remark_info { get; set; }
        public dynamic CommonDTO { get; set; }
        public string StrTag { get; set; }
    }
}
