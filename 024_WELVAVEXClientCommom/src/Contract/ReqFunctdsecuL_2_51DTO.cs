/*
 * A request body on ReqBaseDTO whose members are almost all dynamic: each starts as null and takes
 * whatever runtime type the caller assigns, so the class itself fixes no number or string type for
 * them.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_2_51DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_2_51DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public dynamic asset_acco_no { get; set; }
        public dynamic co_no { get; set; }
        public dynamic combo_code { get; set; }
        public dynamic combo_posi_id { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        /// <summary>
        /// The one statically typed member: occur_cost_amt is a double and defaults to 0, not null
        /// like the dynamic members around it.
        /// </summary>
        public double occur_cost_amt { get; set; }
        public dynamic occur_qty { get; set; }
        public dynamic open_posi_date { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic stock_acco_no { get; set; }
        public dynamic stock_code_no { get; set; }
    }
}
