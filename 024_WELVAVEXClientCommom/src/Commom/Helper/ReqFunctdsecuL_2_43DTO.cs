// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class ReqFunctdsecuL_2_43DTO
    {
        public ReqFunctdsecuL_2_43DTO(object commonDTO) { }
        public dynamic asset_acco_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic pd_no { get; set; }
    }
}
