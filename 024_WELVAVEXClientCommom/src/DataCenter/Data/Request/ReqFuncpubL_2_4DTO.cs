using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The exchange groups (ExchGroupInfoDatasCenter): rows ExchGroupInfoDatasModel. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_2_4DTO : ReqBaseDTO
    {
        public ReqFuncpubL_2_4DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
