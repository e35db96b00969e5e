// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.PathUtil
{
    public partial class ReqFuncpubL_17_8DTO
    {
        public ReqFuncpubL_17_8DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
    }
}
