// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    public partial class ReqFuncpdsecuL_3_39DTO
    {
        public ReqFuncpdsecuL_3_39DTO(object commonDTO) { }
        public dynamic asset_acco_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic pd_no { get; set; }
    }
}
