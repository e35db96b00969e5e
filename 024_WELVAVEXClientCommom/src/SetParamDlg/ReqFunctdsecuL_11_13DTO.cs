// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class ReqFunctdsecuL_11_13DTO
    {
        public ReqFunctdsecuL_11_13DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public string strategy_contr_comm { get; set; }
        public dynamic strategy_id { get; set; }
        public dynamic StrTag { get; set; }
        public dynamic target_strategy_param { get; set; }
        public dynamic target_strategy_type { get; set; }
    }
}
