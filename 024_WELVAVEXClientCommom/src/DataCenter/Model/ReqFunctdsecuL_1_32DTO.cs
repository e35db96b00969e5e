// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFunctdsecuL_1_32DTO
    {
        public ReqFunctdsecuL_1_32DTO(object commonDTO) { }
        public dynamic comb_name { get; set; }
        public dynamic combo_code { get; set; }
        public dynamic combo_id { get; set; }
        public int is_public { get; set; }
    }
}
