using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.ResourceHelper
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_1_74DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_1_74DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int exch_no { get; set; }
        public string stock_code { get; set; }
    }
}
