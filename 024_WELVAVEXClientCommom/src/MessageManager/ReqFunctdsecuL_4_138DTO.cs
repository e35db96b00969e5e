/*
 * Request type for one order. Its order_dir, price_type, order_price, order_qty, comm_id and
 * order_oper_way have the same names and types as in ReqFunctdsecuL_4_42DTO. It adds combo_code,
 * acco_concat_info and order_batch_no, and has no pd_no.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_4_138DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_4_138DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public string acco_concat_info { get; set; }
        public int asset_acco_no { get; set; }
        public string combo_code { get; set; }
        /// <summary>
        /// comm_id is a ulong, like the comm_id that the pre-order request copies from its row.
        /// </summary>
        public ulong comm_id { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int order_batch_no { get; set; }
        public int order_dir { get; set; }
        public string order_oper_way { get; set; }
        public double order_price { get; set; }
        public double order_qty { get; set; }
        public int price_type { get; set; }
        public string stock_code { get; set; }
    }
}
