using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The data dictionary (DataDictionaryCenter): rows DataDictionaryModel. The operator context is the whole request.
    /// </summary>
    public class ReqFuncpubL_3_3DTO : ReqBaseDTO
    {
        public ReqFuncpubL_3_3DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }
    }
}
