using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The Hong Kong connect limits (HKLimitDataCenter): rows HKLimitModel. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_1_5DTO : ReqBaseDTO
    {
        public ReqFuncpubL_1_5DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
