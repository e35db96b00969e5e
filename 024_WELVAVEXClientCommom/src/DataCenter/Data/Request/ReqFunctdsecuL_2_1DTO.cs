using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The securities desk's positions (TraderDataCenterManager): rows StockPositionInfoModel.
    /// The operator context is the whole request.
    /// </summary>
    public class ReqFunctdsecuL_2_1DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_2_1DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
