using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The group units' stocks (StockTradingDataCenter.StockGroupDetailLoader). No code states this
    /// function's id: tdsecuL.1.35 is chosen here, beside the units' (tdsecuL.1.34).
    /// </summary>
    public class ReqFunctdsecuL_1_35DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_1_35DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
