// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdsecuL_1_14DTO
    {
        public ReqFunctdsecuL_1_14DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int row_count { get; set; }
    }
}
