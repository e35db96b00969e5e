// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    public partial class ReqFuncpubL_1_74DTO
    {
        public ReqFuncpubL_1_74DTO(object commonDTO) { }
        public dynamic ErrorMessage { get; set; }
        public int exch_no { get; set; }
        public string stock_code { get; set; }
    }
}
