// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class ReqFuncpubL_19_426DTO
    {
        public ReqFuncpubL_19_426DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int far_strike_qty { get; set; }
        public int near_strike_qty { get; set; }
        public dynamic order_batch_no { get; set; }
        public dynamic strike_amt { get; set; }
        public string task_no { get; set; }
    }
}
