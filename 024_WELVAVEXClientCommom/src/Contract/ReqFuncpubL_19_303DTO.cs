// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    public partial class ReqFuncpubL_19_303DTO
    {
        public ReqFuncpubL_19_303DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public ulong row_id { get; set; }
    }
}
