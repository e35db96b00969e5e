using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The pending orders (PendOrderLoads): rows FunctdsecuL_4_111Model, the function id the
    /// pend-order grid's row names. The operator context is the whole request.
    /// </summary>
    public class ReqFunctdsecuL_4_111DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_4_111DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
