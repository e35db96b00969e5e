// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdsecuL_3_2DTO
    {
        public ReqFunctdsecuL_3_2DTO(dynamic commonDTO) { }
        public string cancel_info { get; set; }
        public ulong comm_id { get; set; }
        public dynamic CommonDTO { get; set; }
        public int exch_no { get; set; }
        public int is_withdraw { get; set; }
    }
}
