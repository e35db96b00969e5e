// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdfutuL_3_3DTO
    {
        public ReqFunctdfutuL_3_3DTO(object commonDTO) { }
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public ulong comm_id { get; set; }
        public double comm_limit_price { get; set; }
        public double comm_qty { get; set; }
        public dynamic CommonDTO { get; set; }
        public string StrTag { get; set; }
    }
}
