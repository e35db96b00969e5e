// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    public partial class RequestpubL_5_221
    {
        public RequestpubL_5_221(object commonDTO) { }
        public int asset_acco_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public string config_value { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int order_dir { get; set; }
        public int pd_no { get; set; }
        public string stock_code { get; set; }
    }
}
