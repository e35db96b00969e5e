using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The held groups' stock positions (StockTradingDataCenter.StockGroupPositionLoader). No code
    /// states this function's id: tdsecuL.2.54 is chosen here, beside the groups held (tdsecuL.2.53).
    /// </summary>
    public class ReqFunctdsecuL_2_54DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_2_54DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
