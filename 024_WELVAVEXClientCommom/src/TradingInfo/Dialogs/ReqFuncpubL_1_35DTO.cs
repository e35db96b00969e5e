// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo.Dialogs
{
    public partial class ReqFuncpubL_1_35DTO
    {
        public ReqFuncpubL_1_35DTO(object commonDTO) { }
        public dynamic CommonDTO { get; set; }
    }
}
