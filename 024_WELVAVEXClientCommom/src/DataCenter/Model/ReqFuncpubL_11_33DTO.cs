// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncpubL_11_33DTO
    {
        public ReqFuncpubL_11_33DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public int IntTag { get; set; }
        public dynamic row_id { get; set; }
    }
}
