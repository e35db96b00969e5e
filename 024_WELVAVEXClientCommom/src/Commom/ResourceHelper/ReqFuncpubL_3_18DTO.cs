// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    public partial class ReqFuncpubL_3_18DTO
    {
        public ReqFuncpubL_3_18DTO(object commonDTO) { }
        public dynamic co_no { get; set; }
        public string co_status { get; set; }
        public dynamic CommonDTO { get; set; }
        public int row_count { get; set; }
    }
}
