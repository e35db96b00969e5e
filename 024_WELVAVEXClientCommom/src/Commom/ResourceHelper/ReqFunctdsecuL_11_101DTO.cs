using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_11_101DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_11_101DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int strategy_deal_kind { get; set; }
        public string strategy_oper_way { get; set; }
    }
}
