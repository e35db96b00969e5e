// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFuncpubL_19_407DTO
    {
        public ReqFuncpubL_19_407DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public ulong row_id { get; set; }
    }
}
