using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_11_14DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_11_14DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public dynamic remark_info { get; set; }
        public ulong strategy_id { get; set; }
        public string target_strategy_param { get; set; }
        public string target_strategy_type { get; set; }
    }
}
