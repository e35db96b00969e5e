using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The futures desk's positions (PosiDC.FutuPosi, FutuTradingDataCenter), as tdsecuL.2.1 asks
    /// for the securities desk's: rows PositionInfoModel. The operator context is the whole request.
    /// </summary>
    public class ReqFunctdfutuL_2_1DTO : ReqBaseDTO
    {
        public ReqFunctdfutuL_2_1DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
