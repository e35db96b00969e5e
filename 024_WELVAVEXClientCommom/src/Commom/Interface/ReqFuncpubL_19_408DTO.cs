// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFuncpubL_19_408DTO
    {
        public ReqFuncpubL_19_408DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int query_opor_no { get; set; }
    }
}
