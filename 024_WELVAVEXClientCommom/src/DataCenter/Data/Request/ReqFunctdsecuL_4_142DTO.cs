using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The securities pre-orders (PendOrderLoads, PreOrderDC), the ones tdsecuL.4.42 sends. The
    /// function id is chosen here (4.42's query, as 4.101 is the orders'): no code names one.
    /// The operator context is the whole request.
    /// </summary>
    public class ReqFunctdsecuL_4_142DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_4_142DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
