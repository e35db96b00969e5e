// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncpdsecuL_3_649DTO
    {
        public ReqFuncpdsecuL_3_649DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public string exch_no_str { get; set; }
        public string stock_code_no_str { get; set; }
    }
}
