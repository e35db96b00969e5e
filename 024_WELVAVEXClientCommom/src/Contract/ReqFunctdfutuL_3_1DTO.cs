/*
 * The request body for a futures command holds product, asset account and exchange group numbers,
 * and the contract code, name and direction. It also holds the command's direction, quantity and
 * limit price, its begin and end dates and times, its executor, operating way and a remark.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdfutuL_3_1DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdfutuL_3_1DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int asset_acco_no { get; set; }
        public int co_no { get; set; }
        public int comm_batch_no { get; set; }
        /// <summary>
        /// Dates and times are plain ints; this class checks neither their form nor that the end
        /// follows the begin.
        /// </summary>
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_dir { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public int comm_executor { get; set; }
        public double comm_limit_price { get; set; }
        public string comm_oper_way { get; set; }
        public double comm_qty { get; set; }
        public string contrc_code { get; set; }
        public int contrc_dir { get; set; }
        public string contrc_name { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int hedge_type { get; set; }
        /// <summary>
        /// limit_actual_price is dynamic here, unlike the double in ReqFunctdsecuL_3_3DTO. Its
        /// run-time type is whatever the caller assigns.
        /// </summary>
        public dynamic limit_actual_price { get; set; }
        public int pd_no { get; set; }
        public string remark_info { get; set; }
    }
}
