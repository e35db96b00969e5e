/*
 * Holds the body of a request answered by ResponsetdsecuL_3_86; the constructor passes CommonDTO
 * to ReqBaseDTO.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract.NewRequest
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class RequesttdsecuL_3_86 : global::WELVAVEX.Client.Contract.ReqBaseDTO, global::WELVAVEX.Client.Commom.Data.IRequest<global::WELVAVEX.Client.Contract.NewResponse.ResponsetdsecuL_3_86>
    {
        public RequesttdsecuL_3_86(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int comm_appr_date { get; set; }
        /// <summary>
        /// comm_appr_status, comm_status and risk_rule_action are strings, while the dates and
        /// times are ints.
        /// </summary>
        public string comm_appr_status { get; set; }
        public int comm_appr_time { get; set; }
        /// <summary>
        /// Each ulong id travels beside an int batch number: comm_id with comm_batch_no,
        /// document_comm_id with document_comm_batch_no, order_id with order_batch_no, and
        /// strategy_id with strategy_batch_no.
        /// </summary>
        public int comm_batch_no { get; set; }
        public ulong comm_id { get; set; }
        public string comm_status { get; set; }
        public int document_comm_batch_no { get; set; }
        public ulong document_comm_id { get; set; }
        public int order_batch_no { get; set; }
        public ulong order_id { get; set; }
        public string remark_info { get; set; }
        public string risk_rule_action { get; set; }
        public string rsp_info { get; set; }
        public int strategy_batch_no { get; set; }
        public ulong strategy_id { get; set; }
    }
}
