// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncclsecuL_3_4DTO
    {
        public ReqFuncclsecuL_3_4DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int ex_date { get; set; }
        public int reg_date { get; set; }
    }
}
