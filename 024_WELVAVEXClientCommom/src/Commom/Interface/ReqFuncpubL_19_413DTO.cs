using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_19_413DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_19_413DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public long futu_qty { get; set; }
        public dynamic remark_info { get; set; }
        public ulong row_id { get; set; }
        public long spot_qty { get; set; }
    }
}
