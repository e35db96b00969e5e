// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFuncpubL_19_415DTO
    {
        public ReqFuncpubL_19_415DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int order_count { get; set; }
        public dynamic row_id { get; set; }
    }
}
