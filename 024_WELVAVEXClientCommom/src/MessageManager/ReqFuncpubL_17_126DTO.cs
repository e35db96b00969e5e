using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_17_126DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_17_126DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int comm_trd_type { get; set; }
        public int record_batch_no { get; set; }
        public int row_count { get; set; }
    }
}
