/*
 * Carries the body of one request to the trading server: a command's account, code, direction,
 * quantity, price, time window, executor and strategy fields, one property each, sent with the
 * CommonDTO context given to the constructor.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_3_66DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        /// <summary>
        /// Hands the shared CommonDTO to the ReqBaseDTO constructor and adds no setup of its own.
        /// </summary>
        public ReqFunctdsecuL_3_66DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int asset_acco_no { get; set; }
        /// <summary>
        /// Members typed dynamic accept a value of any runtime type, checked only when used, while
        /// the int, double and string members fix their type at compile time.
        /// </summary>
        public dynamic co_no { get; set; }
        public double comm_amt { get; set; }
        public int comm_batch_no { get; set; }
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_dir { get; set; }
        public dynamic comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public int comm_executor { get; set; }
        public double comm_limit_price { get; set; }
        public string comm_oper_way { get; set; }
        public double comm_qty { get; set; }
        public dynamic comm_remark_info { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public double limit_actual_price { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic remark_info { get; set; }
        public string stock_code { get; set; }
        public dynamic strategy_exec_broker { get; set; }
        public dynamic target_strategy_param { get; set; }
        public dynamic target_strategy_type { get; set; }
    }
}
