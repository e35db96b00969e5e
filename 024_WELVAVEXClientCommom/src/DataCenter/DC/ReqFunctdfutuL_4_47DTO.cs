/*
 * Holds one request's body as settable properties that travel with the CommonDTO handed to the
 * base class. Several members are dynamic, so any value type can be assigned to them and their
 * type is checked only at run time. The other members are typed numbers and strings.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdfutuL_4_47DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        /// <summary>
        /// The common DTO is passed unchanged to ReqBaseDTO and nothing else is set here, so every
        /// body member keeps its default (0 or null) until the caller assigns it.
        /// </summary>
        public ReqFunctdfutuL_4_47DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        /// <summary>
        /// A dynamic member takes whatever is assigned to it.
        /// </summary>
        public dynamic asset_acco_no { get; set; }
        public int co_no { get; set; }
        public ulong comm_id { get; set; }
        public dynamic comm_opor { get; set; }
        public dynamic contrc_code { get; set; }
        public int contrc_dir { get; set; }
        public dynamic contrc_name { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic hedge_type { get; set; }
        public int order_dir { get; set; }
        public string order_oper_way { get; set; }
        public double order_price { get; set; }
        public double order_qty { get; set; }
        public dynamic pd_no { get; set; }
        public ulong pre_batch_no { get; set; }
        public int pre_begin_date { get; set; }
        public int pre_begin_time { get; set; }
        public int pre_end_date { get; set; }
        public int pre_end_time { get; set; }
        public string pre_order_multi_param { get; set; }
        public int pre_order_type { get; set; }
        public int pre_price_type { get; set; }
        public double price_offset { get; set; }
    }
}
