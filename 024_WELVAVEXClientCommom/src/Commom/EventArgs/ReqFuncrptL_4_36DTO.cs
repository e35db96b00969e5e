// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ReqFuncrptL_4_36DTO
    {
        public ReqFuncrptL_4_36DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
    }
}
