using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The lending underlying stock codes (AvailableMarginHelper): rows StockCodeInfo. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_29_22DTO : ReqBaseDTO
    {
        public ReqFuncpubL_29_22DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
