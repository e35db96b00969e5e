// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ReqFunctdfutuL_5_122DTO
    {
        public ReqFunctdfutuL_5_122DTO(object commonDTO) { }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public int row_count { get; set; }
    }
}
