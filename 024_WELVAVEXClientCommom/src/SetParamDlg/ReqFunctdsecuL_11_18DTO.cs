// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class ReqFunctdsecuL_11_18DTO
    {
        public ReqFunctdsecuL_11_18DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public string remark_info { get; set; }
        public dynamic strategy_amt { get; set; }
        public dynamic strategy_id { get; set; }
        public dynamic strategy_qty { get; set; }
        public dynamic strategy_valid_type { get; set; }
        public dynamic StrTag { get; set; }
        public dynamic target_strategy_param { get; set; }
    }
}
