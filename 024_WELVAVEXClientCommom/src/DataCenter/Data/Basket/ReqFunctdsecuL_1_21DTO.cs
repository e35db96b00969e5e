using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_1_21DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_1_21DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong basket_id { get; set; }
        public dynamic compos_qty { get; set; }
        public dynamic compos_ratio { get; set; }
        public int exch_no { get; set; }
        public dynamic repl_qty { get; set; }
        public dynamic repl_stock_code_no { get; set; }
        public int stock_code_no { get; set; }
    }
}
