using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The products' workflows (ProductInfoDataCenter, after the products): rows FuncpubL_2_7Model.
    /// No code names the function: pubL.2.7 is chosen here. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_2_7DTO : ReqBaseDTO
    {
        public ReqFuncpubL_2_7DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
