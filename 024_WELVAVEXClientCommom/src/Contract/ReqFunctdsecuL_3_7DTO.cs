using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// Writes a command's remark (the command grids' remark dialog: StockCommandInfo.DoModifyRemark,
    /// StockCommandSumInfo.DoModify). No code names this function id: tdsecuL.3.7 is chosen here,
    /// beside the command's modify (3.3), which would also write its quantity, price and times.
    /// </summary>
    public partial class ReqFunctdsecuL_3_7DTO : ReqBaseDTO
    {
        public ReqFunctdsecuL_3_7DTO(CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong comm_id { get; set; }
        public string remark_info { get; set; }
    }
}
