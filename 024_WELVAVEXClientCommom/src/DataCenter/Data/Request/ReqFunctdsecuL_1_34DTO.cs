using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The group units (StockTradingDataCenter.StockGroupUnitLoader). No code states this function's
    /// id: tdsecuL.1.34 is chosen here, beside the units' add, modify and delete (tdsecuL.1.31–1.33).
    /// </summary>
    public class ReqFunctdsecuL_1_34DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_1_34DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
