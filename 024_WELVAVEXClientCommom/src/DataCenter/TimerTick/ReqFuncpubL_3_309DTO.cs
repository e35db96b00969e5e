// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    public partial class ReqFuncpubL_3_309DTO
    {
        public ReqFuncpubL_3_309DTO(object commonDTO) { }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public string strategy_exec_broker { get; set; }
        public int strategy_exec_kind { get; set; }
    }
}
