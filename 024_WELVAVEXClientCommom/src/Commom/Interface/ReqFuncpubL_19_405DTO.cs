// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFuncpubL_19_405DTO
    {
        public ReqFuncpubL_19_405DTO(object commonDTO) { }
        public int auth_time { get; set; }
        public dynamic basket_no { get; set; }
        public dynamic co_no { get; set; }
        public dynamic CommonDTO { get; set; }
        public dynamic contrc_code_no { get; set; }
        public int effe_date { get; set; }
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
