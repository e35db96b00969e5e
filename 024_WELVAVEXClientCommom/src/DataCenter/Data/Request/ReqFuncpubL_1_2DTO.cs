using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The stock codes (ContractCodeCenter): rows StockCodeInfo. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_1_2DTO : ReqBaseDTO
    {
        public ReqFuncpubL_1_2DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
