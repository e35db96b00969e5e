// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    public partial class ReqFuncpubL_19_418DTO
    {
        public ReqFuncpubL_19_418DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public ulong row_id { get; set; }
    }
}
