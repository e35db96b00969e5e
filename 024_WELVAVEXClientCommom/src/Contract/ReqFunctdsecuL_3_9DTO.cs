using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// Marks a command read (the command execution summaries' 标记已读: StockCommandInfo.DoRead,
    /// read_flag 1). No code names this function id: tdsecuL.3.9 is chosen here.
    /// </summary>
    public partial class ReqFunctdsecuL_3_9DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_3_9DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong comm_id { get; set; }
        public int read_flag { get; set; }
    }
}
