// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ReqFuncclsecuL_3_204DTO
    {
        public ReqFuncclsecuL_3_204DTO(object commonDTO) { }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public int IntTag { get; set; }
        public string placement_status { get; set; }
    }
}
