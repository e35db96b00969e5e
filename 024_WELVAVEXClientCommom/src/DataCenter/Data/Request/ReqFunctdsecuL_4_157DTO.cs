using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The condition orders (ConditionOrderCenter), the ones the repayment screens send
    /// (RequesttdsecuL_4_156). The function id is chosen here: no code names one. The operator
    /// context is the whole request.
    /// </summary>
    public class ReqFunctdsecuL_4_157DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_4_157DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
