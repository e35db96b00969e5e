// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ContractCode
{
    public partial class ReqFuncpubL_1_84DTO
    {
        public ReqFuncpubL_1_84DTO(object commonDTO) { }
        public dynamic exch_no_str { get; set; }
        public int row_count { get; set; }
        public dynamic stock_code { get; set; }
    }
}
