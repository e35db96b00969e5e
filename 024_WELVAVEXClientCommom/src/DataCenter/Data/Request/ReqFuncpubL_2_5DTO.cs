using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The accounts' capital (AccountDataCenterManager): rows AccountModel. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_2_5DTO : ReqBaseDTO
    {
        public ReqFuncpubL_2_5DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
