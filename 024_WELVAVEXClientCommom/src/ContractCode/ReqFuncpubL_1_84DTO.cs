using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.ContractCode
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_1_84DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_1_84DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public string exch_no_str { get; set; }
        public int row_count { get; set; }
        public string stock_code { get; set; }
    }
}
