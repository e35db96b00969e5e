// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.ClientPlugin
{
    public partial class ReqFunctdsecuL_3_3DTO
    {
        public ReqFunctdsecuL_3_3DTO(object commonDTO) { }
        public dynamic comm_amt { get; set; }
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_dir { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public ulong comm_id { get; set; }
        public double comm_limit_price { get; set; }
        public double comm_qty { get; set; }
        public dynamic comm_remark_info { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic limit_actual_price { get; set; }
        public dynamic OperatorID { get; set; }
        public string StrTag { get; set; }
    }
}
