// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdsecuL_3_67DTO
    {
        public ReqFunctdsecuL_3_67DTO(object commonDTO) { }
        public dynamic comm_id { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic exch_no { get; set; }
        public int is_withdraw { get; set; }
        public dynamic StrTag { get; set; }
    }
}
