using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdfutuL_5_122DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdfutuL_5_122DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public dynamic co_no { get; set; }
        public int row_count { get; set; }
    }
}
