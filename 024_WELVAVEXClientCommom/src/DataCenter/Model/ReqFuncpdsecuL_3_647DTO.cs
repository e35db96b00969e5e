// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncpdsecuL_3_647DTO
    {
        public ReqFuncpdsecuL_3_647DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
    }
}
