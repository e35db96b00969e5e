// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFuncrksecuL_3_2DTO
    {
        public ReqFuncrksecuL_3_2DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
    }
}
