// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFunctdsecuL_2_7DTO
    {
        public ReqFunctdsecuL_2_7DTO(object commonDTO) { }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public string exch_no_str { get; set; }
        public string stock_code_no_str { get; set; }
    }
}
