using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The Hong Kong price steps (HKMinimumPriceDataCenter): rows HKMinimumPriceModel. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_1_4DTO : ReqBaseDTO
    {
        public ReqFuncpubL_1_4DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
