using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The products the operator may trade (ProductInfoDataCenter): rows FuncpubL_2_2Model. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_2_2DTO : ReqBaseDTO
    {
        public ReqFuncpubL_2_2DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
