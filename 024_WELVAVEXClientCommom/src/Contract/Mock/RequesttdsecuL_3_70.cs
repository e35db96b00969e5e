/*
 * Carries the body of a request whose reply type is ResponsetdsecuL_3_70: the constructor hands
 * the shared CommonDTO to ReqBaseDTO, and the caller then fills the properties before sending.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.Mock
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequesttdsecuL_3_70 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.Mock.ResponsetdsecuL_3_70>
    {
        public RequesttdsecuL_3_70(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int asset_acco_no { get; set; }
        /// <summary>
        /// co_no, combo_code and comm_remark_info are dynamic, so any value type is accepted and is
        /// checked only at run time.
        /// </summary>
        public dynamic co_no { get; set; }
        public dynamic combo_code { get; set; }
        public double comm_amt { get; set; }
        public int comm_batch_no { get; set; }
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_dir { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public int comm_executor { get; set; }
        public double comm_limit_price { get; set; }
        public string comm_oper_way { get; set; }
        public double comm_qty { get; set; }
        public dynamic comm_remark_info { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        /// <summary>
        /// OrigAttachObj is typed as this same request class, so one request can carry another; it
        /// stays null unless set.
        /// </summary>
        public global::WELVAVEX.Client.Contract.Mock.RequesttdsecuL_3_70 OrigAttachObj { get; set; }
        public int pd_no { get; set; }
        public string remark_info { get; set; }
        public string stock_code { get; set; }
    }
}
