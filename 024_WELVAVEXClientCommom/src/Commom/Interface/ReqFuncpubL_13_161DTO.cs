// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFuncpubL_13_161DTO
    {
        public ReqFuncpubL_13_161DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public dynamic contrc_code { get; set; }
        public dynamic contrc_type { get; set; }
        public dynamic exch_no { get; set; }
        public int row_count { get; set; }
        public int row_id { get; set; }
    }
}
