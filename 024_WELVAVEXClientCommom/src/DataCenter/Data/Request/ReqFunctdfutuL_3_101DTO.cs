using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The futures desk's commands of the day (CommandDC.Futu), as tdfutuL.4.101 asks for its
    /// orders. The operator context is the whole request.
    /// </summary>
    public class ReqFunctdfutuL_3_101DTO : ReqBaseDTO
    {
        public ReqFunctdfutuL_3_101DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
