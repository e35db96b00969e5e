// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class ReqFuncpubL_19_425DTO
    {
        public ReqFuncpubL_19_425DTO(object commonDTO) { }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public int one_qty { get; set; }
        public int order_batch_no { get; set; }
        public dynamic row_id { get; set; }
        public int task_no { get; set; }
    }
}
