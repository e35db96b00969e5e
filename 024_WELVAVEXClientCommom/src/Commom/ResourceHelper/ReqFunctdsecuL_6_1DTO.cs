// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    public partial class ReqFunctdsecuL_6_1DTO
    {
        public ReqFunctdsecuL_6_1DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
    }
}
