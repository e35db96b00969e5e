using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The accounts' T0 operating capital (T0QueryOporTsholdSetDataCenter): rows
    /// FunctdsecuL_6_33Model. The operator context is the whole request.
    /// </summary>
    public class ReqFunctdsecuL_6_33DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_6_33DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
