/*
 * Holds the body of a request answered by ResponsetdsecuL_3_78 from the Commom.Command namespace;
 * like RequesttdsecuL_3_77 it passes CommonDTO to ReqBaseDTO and carries most values as strings,
 * adding asset_acco_no_str, exch_group_no_str and switch_comm_executor_str.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequesttdsecuL_3_78 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Commom.Command.ResponsetdsecuL_3_78>
    {
        public RequesttdsecuL_3_78(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public string acco_concat_info { get; set; }
        public string asset_acco_no_str { get; set; }
        public string comm_amt_str { get; set; }
        /// <summary>
        /// The non-string members default to 0 unless set.
        /// </summary>
        public int comm_batch_no { get; set; }
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public string comm_dir_str { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public int comm_model { get; set; }
        public string comm_oper_way { get; set; }
        public string comm_qty_str { get; set; }
        /// <summary>
        /// comm_remark_info is a string here, whereas RequesttdsecuL_3_77 declares it dynamic, so
        /// only strings can be assigned.
        /// </summary>
        public string comm_remark_info { get; set; }
        /// <summary>
        /// disp_opor is an int here, where RequesttdsecuL_3_77 sends disp_opor_str, so the two
        /// requests cannot be filled by copying members one to one.
        /// </summary>
        public int disp_opor { get; set; }
        public string distribute_qty_str { get; set; }
        public string exch_group_no_str { get; set; }
        public string exch_no_str { get; set; }
        public string limit_actual_price_str { get; set; }
        public string limit_price_str { get; set; }
        public string pd_no_str { get; set; }
        public string remark_info { get; set; }
        public string stock_code_str { get; set; }
        public string switch_comm_executor_str { get; set; }
        public string switch_comm_no_str { get; set; }
    }
}
