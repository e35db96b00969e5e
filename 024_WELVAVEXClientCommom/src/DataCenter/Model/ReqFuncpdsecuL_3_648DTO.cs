// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncpdsecuL_3_648DTO
    {
        public ReqFuncpdsecuL_3_648DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int init_date { get; set; }
    }
}
