/*
 * Holds the body of a request answered by ResponsetdsecuL_3_8, whose class sits in the Mock
 * namespace; the constructor passes CommonDTO to ReqBaseDTO and the caller fills the members.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequesttdsecuL_3_8 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.Mock.ResponsetdsecuL_3_8>
    {
        public RequesttdsecuL_3_8(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int asset_acco_no { get; set; }
        /// <summary>
        /// basket_id and external_no are ulong, so they take values above long's range but no
        /// negative ones.
        /// </summary>
        public ulong basket_id { get; set; }
        public int co_no { get; set; }
        /// <summary>
        /// combo_code is object and pd_no is dynamic, while co_no is an int, unlike the dynamic
        /// co_no of RequesttdsecuL_3_70.
        /// </summary>
        public object combo_code { get; set; }
        /// <summary>
        /// Amounts, directions, quantities, exchanges, prices and codes are strings here, and
        /// comm_frozen_amt is the only double.
        /// </summary>
        public string comm_amt_str { get; set; }
        public int comm_batch_no { get; set; }
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public string comm_dir_str { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public int comm_executor { get; set; }
        public double comm_frozen_amt { get; set; }
        public string comm_oper_way { get; set; }
        public string comm_qty_str { get; set; }
        public string comm_remark { get; set; }
        public string comm_remark_info { get; set; }
        public int ctrl_type { get; set; }
        public int exch_group_no { get; set; }
        public string exch_no_str { get; set; }
        public ulong external_no { get; set; }
        public string limit_price_str { get; set; }
        public dynamic pd_no { get; set; }
        public int price_kind { get; set; }
        public string remark_info { get; set; }
        public string stock_code_str { get; set; }
    }
}
