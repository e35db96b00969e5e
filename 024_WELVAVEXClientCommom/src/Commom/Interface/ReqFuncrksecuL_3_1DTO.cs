// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFuncrksecuL_3_1DTO
    {
        public ReqFuncrksecuL_3_1DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
    }
}
