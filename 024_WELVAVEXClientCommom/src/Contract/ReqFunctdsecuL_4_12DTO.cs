// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFunctdsecuL_4_12DTO
    {
        public ReqFunctdsecuL_4_12DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public dynamic OperatorID { get; set; }
        public int order_date { get; set; }
        public ulong order_id { get; set; }
        public string StrTag { get; set; }
    }
}
