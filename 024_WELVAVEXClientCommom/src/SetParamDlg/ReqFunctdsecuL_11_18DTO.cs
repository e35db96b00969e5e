using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_11_18DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_11_18DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public string remark_info { get; set; }
        public dynamic strategy_amt { get; set; }
        public ulong strategy_id { get; set; }
        public int strategy_qty { get; set; }
        public int strategy_valid_type { get; set; }
        public string target_strategy_param { get; set; }
    }
}
