using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The operator's menu functions (SystemFunctionCenter): rows FuncpubL_3_1Model. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_3_1DTO : ReqBaseDTO
    {
        public ReqFuncpubL_3_1DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
