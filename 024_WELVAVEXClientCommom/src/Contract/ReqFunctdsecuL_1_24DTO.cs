// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdsecuL_1_24DTO
    {
        public ReqFunctdsecuL_1_24DTO(object commonDTO) { }
        public ulong basket_id { get; set; }
        public dynamic CommonDTO { get; set; }
        public int row_count { get; set; }
    }
}
