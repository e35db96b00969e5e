using System;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Data.Request
{
    /// <summary>
    /// The signed-in operator's settings template of one section (SetupTemplateHelper.LoadFromServer):
    /// rows FuncpubL_5_225Model. Function id picked here (see ReqFuncpubL_5_223DTO).
    /// </summary>
    public class ReqFuncpubL_5_225DTO : ReqBaseDTO
    {
        public ReqFuncpubL_5_225DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public string config_type { get; set; }
    }
}
