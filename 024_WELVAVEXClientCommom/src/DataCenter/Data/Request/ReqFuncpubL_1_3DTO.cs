using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The Hong Kong connect reference rates (HKExchangeRateDataCenter): one row FuncpubL_1_3Model. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_1_3DTO : ReqBaseDTO
    {
        public ReqFuncpubL_1_3DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
