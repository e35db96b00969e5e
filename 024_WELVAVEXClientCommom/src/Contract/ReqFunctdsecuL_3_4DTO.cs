using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// Pauses a command (the command grids' 暂停; with is_withdraw 1 also withdraws its orders,
    /// 暂停并撤单). No code names this function id: tdsecuL.3.4 is chosen here, beside the
    /// command's cancel (3.2) and modify (3.3).
    /// </summary>
    public partial class ReqFunctdsecuL_3_4DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_3_4DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong comm_id { get; set; }
        public int exch_no { get; set; }
        public int is_withdraw { get; set; }
    }
}
