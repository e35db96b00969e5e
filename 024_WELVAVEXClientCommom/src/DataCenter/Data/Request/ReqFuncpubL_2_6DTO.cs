using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The exchange groups' operators (ExchGroupInfoDatasCenter.InitAfterLogin): rows FuncpubL_2_6Model.
    /// No code names the function: pubL.2.6 is chosen here. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_2_6DTO : ReqBaseDTO
    {
        public ReqFuncpubL_2_6DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
