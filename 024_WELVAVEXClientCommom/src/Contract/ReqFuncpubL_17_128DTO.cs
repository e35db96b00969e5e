// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFuncpubL_17_128DTO
    {
        public ReqFuncpubL_17_128DTO(object commonDTO) { }
        public double basket_copies { get; set; }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic init_date { get; set; }
        public int record_batch_no { get; set; }
    }
}
