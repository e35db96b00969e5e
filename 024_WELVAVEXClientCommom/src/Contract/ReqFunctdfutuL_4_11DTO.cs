/*
 * An order request body on ReqBaseDTO, built with the shared CommonDTO and then filled in; the
 * numeric members start at 0 and the three strings at null until the caller sets them.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdfutuL_4_11DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        /// <summary>
        /// The CommonDTO goes to ReqBaseDTO unchanged and nothing else is set, so every body member
        /// must be assigned after construction.
        /// </summary>
        public ReqFunctdfutuL_4_11DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int asset_acco_no { get; set; }
        public ulong comm_id { get; set; }
        public string contrc_code { get; set; }
        public int contrc_dir { get; set; }
        public string contrc_name { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int hedge_type { get; set; }
        public int order_batch_no { get; set; }
        public int order_dir { get; set; }
        public string order_oper_way { get; set; }
        public double order_price { get; set; }
        public double order_qty { get; set; }
    }
}
