using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The futures desk's orders of the day (OrderDC.Futu), as tdsecuL.4.101 asks for the
    /// securities desk's. The operator context is the whole request.
    /// </summary>
    public class ReqFunctdfutuL_4_101DTO : ReqBaseDTO
    {
        public ReqFunctdfutuL_4_101DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
