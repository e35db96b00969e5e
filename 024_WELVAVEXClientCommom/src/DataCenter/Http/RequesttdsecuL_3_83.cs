/*
 * The request's fields are settable snake_case properties, and the IRequest type argument ties
 * this request to ResponsetdsecuL_3_83 as its reply type.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Http
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequesttdsecuL_3_83 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.DataCenter.Http.ResponsetdsecuL_3_83>
    {
        /// <summary>
        /// The CommonDTO goes to the ReqBaseDTO base, and no body field is set here, so each one
        /// keeps its default (0 or null) until the caller assigns it.
        /// </summary>
        public RequesttdsecuL_3_83(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public string acco_concat_info { get; set; }
        public int asset_acco_no { get; set; }
        public int co_no { get; set; }
        public int comm_appr_oper { get; set; }
        public string comm_appr_status { get; set; }
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_date { get; set; }
        public int comm_dir { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public int comm_executor { get; set; }
        /// <summary>
        /// comm_limit_price and comm_qty are doubles, so fractional values pass through unchanged.
        /// </summary>
        public double comm_limit_price { get; set; }
        public string comm_oper_way { get; set; }
        public int comm_opor { get; set; }
        public double comm_qty { get; set; }
        public string comm_remark_info { get; set; }
        public int comm_time { get; set; }
        public int document_comm_batch_no { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int is_strategy_pre { get; set; }
        /// <summary>
        /// Unlike the double fields, limit_actual_price is dynamic: whatever is assigned keeps its
        /// run-time type, and it stays null if never set.
        /// </summary>
        public dynamic limit_actual_price { get; set; }
        public int pd_no { get; set; }
        public int plan_time { get; set; }
        public int price_type { get; set; }
        public string remark_info { get; set; }
        public string stock_code { get; set; }
        public string strategy_exec_broker { get; set; }
        public string target_strategy_param { get; set; }
        public string target_strategy_type { get; set; }
    }
}
