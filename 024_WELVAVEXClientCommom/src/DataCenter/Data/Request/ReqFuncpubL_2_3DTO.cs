using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The products' asset accounts (AssetInfoDatasCenter): rows FuncpubL_2_3Model. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_2_3DTO : ReqBaseDTO
    {
        public ReqFuncpubL_2_3DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
