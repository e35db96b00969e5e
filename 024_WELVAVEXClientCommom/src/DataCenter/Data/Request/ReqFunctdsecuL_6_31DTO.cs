using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The signed-in operator's T0 thresholds (T0QueryOporTsholdSetDataCenter): one row
    /// FunctdsecuL_6_31Model. The operator context is the whole request.
    /// </summary>
    public class ReqFunctdsecuL_6_31DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_6_31DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
