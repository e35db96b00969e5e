// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class ReqFuncpubL_19_424DTO
    {
        public ReqFuncpubL_19_424DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public dynamic OnReceviedCallBack { get; set; }
        public int query_opor_no { get; set; }
    }
}
