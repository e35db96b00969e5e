// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    public partial class ReqFuncpubL_19_72DTO
    {
        public ReqFuncpubL_19_72DTO(object commonDTO) { }
        public dynamic group_no { get; set; }
        public dynamic StrTag { get; set; }
    }
}
