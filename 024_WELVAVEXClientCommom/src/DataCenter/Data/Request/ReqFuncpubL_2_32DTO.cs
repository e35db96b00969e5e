using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The asset accounts' securities trading fees (TradingFeeDC). No code states this function's
    /// id: pubL.2.32 is chosen here, beside the asset accounts' query (pubL.2.3).
    /// </summary>
    public class ReqFuncpubL_2_32DTO : ReqBaseDTO
    {
        public ReqFuncpubL_2_32DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
