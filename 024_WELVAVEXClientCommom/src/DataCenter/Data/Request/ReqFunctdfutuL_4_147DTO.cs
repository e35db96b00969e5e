using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The futures pre-orders (PendOrderLoads, PreFutuOrderDC), the ones tdfutuL.4.47 sends. The
    /// function id is chosen here: no code names one. The operator context is the whole request.
    /// </summary>
    public class ReqFunctdfutuL_4_147DTO : ReqBaseDTO
    {
        public ReqFunctdfutuL_4_147DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
