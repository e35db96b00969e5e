// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class RequestpubL_18_303
    {
        public RequestpubL_18_303(object commonDTO) { }
        public dynamic asset_acco_no { get; set; }
        public dynamic contrc_code_no { get; set; }
        public int contrc_dir { get; set; }
        public dynamic contrc_type { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic hedge_type { get; set; }
        public dynamic order_dir { get; set; }
    }
}
