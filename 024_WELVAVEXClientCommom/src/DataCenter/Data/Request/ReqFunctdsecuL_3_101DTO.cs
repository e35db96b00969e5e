using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The securities desk's commands of the day (CommandDC.Secu), as tdsecuL.4.101 asks for its
    /// orders. The operator context is the whole request.
    /// </summary>
    public class ReqFunctdsecuL_3_101DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_3_101DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
