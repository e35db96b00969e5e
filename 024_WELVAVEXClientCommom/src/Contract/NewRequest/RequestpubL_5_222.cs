// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    public partial class RequestpubL_5_222
    {
        public RequestpubL_5_222(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int exch_no { get; set; }
        public int order_dir { get; set; }
        public string stock_code { get; set; }
    }
}
