using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The asset accounts' pass numbers (AvailableMarginHelper): rows FuncprodL_1_74Model. The operator context is the whole request.
    /// </summary>
    public class ReqFuncprodL_1_74DTO : ReqBaseDTO
    {
        public ReqFuncprodL_1_74DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
