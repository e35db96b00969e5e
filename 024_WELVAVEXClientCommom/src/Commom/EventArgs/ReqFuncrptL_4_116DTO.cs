// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.EventArgs
{
    public partial class ReqFuncrptL_4_116DTO
    {
        public ReqFuncrptL_4_116DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
    }
}
