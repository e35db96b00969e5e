// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    public partial class ReqFuncpubL_1_77DTO
    {
        public ReqFuncpubL_1_77DTO(object commonDTO) { }
        public dynamic ErrorMessage { get; set; }
        public string stock_code_no_str { get; set; }
    }
}
