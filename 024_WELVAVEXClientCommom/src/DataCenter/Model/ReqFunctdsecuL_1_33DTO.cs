// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFunctdsecuL_1_33DTO
    {
        public ReqFunctdsecuL_1_33DTO(object commonDTO) { }
        public dynamic combo_id { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic StrTag { get; set; }
    }
}
