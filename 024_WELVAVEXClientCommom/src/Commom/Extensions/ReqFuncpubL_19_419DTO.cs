// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class ReqFuncpubL_19_419DTO
    {
        public ReqFuncpubL_19_419DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int query_opor_no { get; set; }
    }
}
