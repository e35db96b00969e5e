using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The margin ratios by pass, exchange and code (AvailableMarginHelper): rows FuncpubL_29_23Model. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_29_23DTO : ReqBaseDTO
    {
        public ReqFuncpubL_29_23DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
