using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The groups held (StockTradingDataCenter.StockGroupInComeLoader). No code states this function's
    /// id: tdsecuL.2.53 is chosen here, beside the group position changes (tdsecuL.2.51, 2.52).
    /// </summary>
    public class ReqFunctdsecuL_2_53DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_2_53DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
