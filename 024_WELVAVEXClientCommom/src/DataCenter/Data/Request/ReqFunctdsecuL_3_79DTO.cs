using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The product switch commands (ProductSwitchCommandDC). No code states this function's id:
    /// tdsecuL.3.79 is chosen here, beside the switch commands' issue (tdsecuL.3.77, 3.78).
    /// </summary>
    public class ReqFunctdsecuL_3_79DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_3_79DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
