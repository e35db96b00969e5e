/*
 * Holds the fields of one request sent under ReqBaseDTO; the constructor only hands the caller's
 * CommonDTO to the base, and the IRequest<ResponsetdsecuL_11_11> marker names the reply type a
 * sender gets back.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Data
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequesttdsecuL_11_11 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Commom.Data.ResponsetdsecuL_11_11>
    {
        /// <summary>
        /// There is no parameterless constructor, so each instance is built from a caller's
        /// CommonDTO, which goes straight to ReqBaseDTO.
        /// </summary>
        public RequesttdsecuL_11_11(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int asset_acco_no { get; set; }
        public double cash_strategy_qty { get; set; }
        public int co_no { get; set; }
        public string combo_code { get; set; }
        public int comm_opor { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        /// <summary>
        /// external_no is ulong, so it holds values above long's range but no negatives.
        /// </summary>
        public ulong external_no { get; set; }
        public string inve_remark_info { get; set; }
        public int margin_trade_type { get; set; }
        public double min_strategy_order_amt { get; set; }
        public int order_batch_no { get; set; }
        public string pd_code { get; set; }
        public int price_type { get; set; }
        public string remark_info { get; set; }
        public string stock_code { get; set; }
        public double strategy_amt { get; set; }
        public int strategy_batch_no { get; set; }
        public int strategy_dir { get; set; }
        public string strategy_exec_broker { get; set; }
        public string strategy_exec_comm_str { get; set; }
        public int strategy_exec_kind { get; set; }
        public string strategy_oper_way { get; set; }
        public double strategy_price { get; set; }
        /// <summary>
        /// strategy_qty alone is nullable: left unset it stays null, distinct from 0, whereas
        /// strategy_amt and the other numbers default to 0.
        /// </summary>
        public double? strategy_qty { get; set; }
        public string strategy_rule_way { get; set; }
        public int strategy_valid_type { get; set; }
        public string target_strategy_param { get; set; }
        public string target_strategy_type { get; set; }
    }
}
