/*
 * A request body whose fields mirror a FuncpubL_19_408Model row without its reply-only fields,
 * plus co_no. It is built with a CommonDTO that is handed to the ReqBaseDTO constructor.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_19_405DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        /// <summary>
        /// The CommonDTO goes to the base unchanged, and this class adds no logic of its own.
        /// </summary>
        public ReqFuncpubL_19_405DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int auth_time { get; set; }
        public int basket_no { get; set; }
        public int co_no { get; set; }
        public int contrc_code_no { get; set; }
        public int effe_date { get; set; }
        /// <summary>
        /// A ulong, matching the reply row's hedg_no, so a value read from FuncpubL_19_408Model can
        /// be copied in without conversion.
        /// </summary>
        public ulong hedg_no { get; set; }
        public string hedg_plan_name { get; set; }
        public double hedg_ratio { get; set; }
        public int hedg_type { get; set; }
        public double hedg_value { get; set; }
        public int is_trace { get; set; }
        public int plan_type { get; set; }
        public double premium_discount_control_value { get; set; }
        public double premium_discount_max_value { get; set; }
        public double premium_discount_min_value { get; set; }
        public string remark_info { get; set; }
        public double trace_price_offset { get; set; }
        public int trace_price_type { get; set; }
        public int trace_times { get; set; }
        public int trig_time_intrv { get; set; }
    }
}
