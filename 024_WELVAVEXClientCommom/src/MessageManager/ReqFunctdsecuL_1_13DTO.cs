// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class ReqFunctdsecuL_1_13DTO
    {
        public ReqFunctdsecuL_1_13DTO(object commonDTO) { }
        public dynamic basket_id { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic StrTag { get; set; }
    }
}
