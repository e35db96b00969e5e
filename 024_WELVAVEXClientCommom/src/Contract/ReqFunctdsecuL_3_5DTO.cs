using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// Starts a paused command again (the command grids' 启用, shown as 重启). No code names this
    /// function id: tdsecuL.3.5 is chosen here, beside the pause (3.4).
    /// </summary>
    public partial class ReqFunctdsecuL_3_5DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_3_5DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong comm_id { get; set; }
        public int exch_no { get; set; }
    }
}
