// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewResponse
{
    public partial class RequestpubL_1_78
    {
        public RequestpubL_1_78(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int stock_code_no { get; set; }
    }
}
