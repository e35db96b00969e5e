using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Model
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_18_303DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_18_303DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public double asset_acco_no { get; set; }
        public int contrc_code_no { get; set; }
        public int contrc_dir { get; set; }
        public int contrc_type { get; set; }
        public int exch_no { get; set; }
        public int hedge_type { get; set; }
        public int order_dir { get; set; }
    }
}
