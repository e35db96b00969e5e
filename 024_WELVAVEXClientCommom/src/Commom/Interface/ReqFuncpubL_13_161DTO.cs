using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_13_161DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_13_161DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public dynamic contrc_code { get; set; }
        public int contrc_type { get; set; }
        public int exch_no { get; set; }
        public int row_count { get; set; }
        public int row_id { get; set; }
    }
}
