using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncrksecuL_3_2DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncrksecuL_3_2DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
