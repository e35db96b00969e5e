/*
 * Request type whose members are all concretely typed. They hold account, exchange, company and
 * product identifiers, a stock code, and strategy settings: direction, quantity, amount, batch,
 * validity type, broker, operation way and a parameter string.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_11_11DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_11_11DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int asset_acco_no { get; set; }
        public int co_no { get; set; }
        public int comm_opor { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int order_batch_no { get; set; }
        public int over_night_qty { get; set; }
        public string pd_code { get; set; }
        /// <summary>
        /// SendID is the only member that is not lower-case, so any code reading members by name
        /// must use this exact casing.
        /// </summary>
        public int SendID { get; set; }
        public string stock_code { get; set; }
        public double strategy_amt { get; set; }
        public int strategy_batch_no { get; set; }
        public int strategy_dir { get; set; }
        public string strategy_exec_broker { get; set; }
        public string strategy_oper_way { get; set; }
        /// <summary>
        /// strategy_qty is a double while over_night_qty is an int, so only the strategy quantity
        /// can hold fractions.
        /// </summary>
        public double strategy_qty { get; set; }
        public int strategy_valid_type { get; set; }
        public string target_strategy_param { get; set; }
    }
}
