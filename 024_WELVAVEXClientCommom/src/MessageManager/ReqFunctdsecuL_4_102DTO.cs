// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class ReqFunctdsecuL_4_102DTO
    {
        public ReqFunctdsecuL_4_102DTO(object commonDTO) { }
        public int begin_date { get; set; }
        public dynamic busi_opor_no { get; set; }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public int end_date { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no_str { get; set; }
        public dynamic IntTag { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic ReqCount { get; set; }
        public int row_count { get; set; }
        public int row_id { get; set; }
        public int stock_code_no { get; set; }
    }
}
