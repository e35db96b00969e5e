// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    public partial class RequestpubL_18_303
    {
        public RequestpubL_18_303(object commonDTO) { }
        public int asset_acco_no { get; set; }
        public int contrc_code_no { get; set; }
        public int contrc_dir { get; set; }
        public int contrc_type { get; set; }
        public int exch_no { get; set; }
        public int hedge_type { get; set; }
        public int order_dir { get; set; }
    }
}
