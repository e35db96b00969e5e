// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.TimerTick
{
    public partial class ReqFuncpubL_3_305DTO
    {
        public ReqFuncpubL_3_305DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
        public string strategy_exec_broker { get; set; }
    }
}
