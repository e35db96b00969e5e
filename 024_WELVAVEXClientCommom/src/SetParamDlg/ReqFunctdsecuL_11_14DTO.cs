// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class ReqFunctdsecuL_11_14DTO
    {
        public ReqFunctdsecuL_11_14DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public dynamic remark_info { get; set; }
        public dynamic strategy_id { get; set; }
        public dynamic StrTag { get; set; }
        public dynamic target_strategy_param { get; set; }
        public dynamic target_strategy_type { get; set; }
    }
}
