// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdsecuL_4_131DTO
    {
        public ReqFunctdsecuL_4_131DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public dynamic order_date { get; set; }
        public dynamic order_id { get; set; }
        public dynamic StrTag { get; set; }
    }
}
