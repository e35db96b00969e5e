/*
 * Holds the body of a request answered by ResponsetdsecuL_4_156; the constructor passes CommonDTO
 * to ReqBaseDTO and the caller sets each member.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequesttdsecuL_4_156 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.NewResponse.ResponsetdsecuL_4_156>
    {
        public RequesttdsecuL_4_156(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int asset_acco_no { get; set; }
        /// <summary>
        /// avail_cash is the only double; the other numbers are ints and stay 0 when not set.
        /// </summary>
        public double avail_cash { get; set; }
        public int co_no { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public int exec_time { get; set; }
        public int mul_acco_trd_qty { get; set; }
        public string opera_type { get; set; }
        public int order_dir { get; set; }
        public int order_no { get; set; }
        public int pd_no { get; set; }
        /// <summary>
        /// stock_code (string) and stock_code_no (int) are separate members; opera_type and
        /// task_status are also strings.
        /// </summary>
        public string stock_code { get; set; }
        public int stock_code_no { get; set; }
        public string task_status { get; set; }
    }
}
