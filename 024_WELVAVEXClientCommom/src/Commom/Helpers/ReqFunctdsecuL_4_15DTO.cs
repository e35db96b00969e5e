/*
 * Carries one request body as settable properties on a ReqBaseDTO: the caller builds it with a
 * CommonDTO, fills the members and passes it on for sending.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Helpers
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_4_15DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_4_15DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        /// <summary>
        /// Declared dynamic, like the other dynamic members, so the compiler accepts any assigned
        /// value, and member access on it is checked only at run time.
        /// </summary>
        public dynamic asset_acco_no { get; set; }
        public string comm_id_str { get; set; }
        public dynamic comm_opor { get; set; }
        public dynamic exch_group_no { get; set; }
        public string exch_no_str { get; set; }
        public int external_no { get; set; }
        public int order_batch_no { get; set; }
        public string order_dir_str { get; set; }
        public string order_oper_way { get; set; }
        public string order_price_str { get; set; }
        public string order_qty_str { get; set; }
        public string price_type_str { get; set; }
        public string stock_code_str { get; set; }
    }
}
