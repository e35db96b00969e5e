// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    public partial class ReqFunctdsecuL_11_101DTO
    {
        public ReqFunctdsecuL_11_101DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public bool IsSuccess { get; set; }
        public int strategy_deal_kind { get; set; }
        public string strategy_oper_way { get; set; }
    }
}
