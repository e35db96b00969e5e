using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helper
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_2_43DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_2_43DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public double asset_acco_no { get; set; }
        public int exch_group_no { get; set; }
        public int pd_no { get; set; }
    }
}
