using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The futures contracts (ContractCodeCenter, after the stock codes): rows ContractCodeInfo.
    /// No code names the function: pubL.1.6 is chosen here. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_1_6DTO : ReqBaseDTO
    {
        public ReqFuncpubL_1_6DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
