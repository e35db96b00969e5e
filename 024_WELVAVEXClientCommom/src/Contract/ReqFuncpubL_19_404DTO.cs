// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFuncpubL_19_404DTO
    {
        public ReqFuncpubL_19_404DTO(object commonDTO) { }
        public int comm_trd_type { get; set; }
        public dynamic CommonDTO { get; set; }
        public int query_opor_no { get; set; }
    }
}
