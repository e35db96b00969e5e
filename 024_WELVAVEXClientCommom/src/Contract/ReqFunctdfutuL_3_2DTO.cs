// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdfutuL_3_2DTO
    {
        public ReqFunctdfutuL_3_2DTO(object commonDTO) { }
        public ulong comm_id { get; set; }
        public dynamic CommonDTO { get; set; }
        public int exch_no { get; set; }
        public int is_withdraw { get; set; }
        public string StrTag { get; set; }
    }
}
