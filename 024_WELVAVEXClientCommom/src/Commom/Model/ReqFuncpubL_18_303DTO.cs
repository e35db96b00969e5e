// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class ReqFuncpubL_18_303DTO
    {
        public ReqFuncpubL_18_303DTO(object commonDTO) { }
        public dynamic asset_acco_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic contrc_code_no { get; set; }
        public int contrc_dir { get; set; }
        public dynamic contrc_type { get; set; }
        public string ErrorInfo { get; set; }
        public dynamic exch_no { get; set; }
        public int hedge_type { get; set; }
        public bool IsSuccess { get; set; }
        public int order_dir { get; set; }
        public string StrTag { get; set; }
    }
}
