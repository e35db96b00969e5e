using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The operator's system parameters (OperSysParamsDataCenter): rows FuncpubL_3_2Model. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_3_2DTO : ReqBaseDTO
    {
        public ReqFuncpubL_3_2DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
