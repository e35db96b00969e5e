// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFunctdsecuL_1_31DTO
    {
        public ReqFunctdsecuL_1_31DTO(object commonDTO) { }
        public dynamic co_no { get; set; }
        public dynamic comb_name { get; set; }
        public dynamic combo_code { get; set; }
        public int is_public { get; set; }
    }
}
