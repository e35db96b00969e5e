// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFunctdfutuL_4_102DTO
    {
        public ReqFunctdfutuL_4_102DTO(object commonDTO) { }
        public int begin_date { get; set; }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public int end_date { get; set; }
        public dynamic ReqCount { get; set; }
        public int row_count { get; set; }
        public int row_id { get; set; }
    }
}
