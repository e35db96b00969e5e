// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.DC
{
    public partial class ReqFunctdfutuL_4_47DTO
    {
        public ReqFunctdfutuL_4_47DTO(object commonDTO) { }
        public dynamic asset_acco_no { get; set; }
        public dynamic co_no { get; set; }
        public dynamic comm_id { get; set; }
        public dynamic comm_opor { get; set; }
        public dynamic contrc_code { get; set; }
        public dynamic contrc_dir { get; set; }
        public dynamic contrc_name { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic hedge_type { get; set; }
        public dynamic order_dir { get; set; }
        public dynamic order_oper_way { get; set; }
        public dynamic order_price { get; set; }
        public double order_qty { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic pre_batch_no { get; set; }
        public int pre_begin_date { get; set; }
        public int pre_begin_time { get; set; }
        public int pre_end_date { get; set; }
        public int pre_end_time { get; set; }
        public string pre_order_multi_param { get; set; }
        public int pre_order_type { get; set; }
        public dynamic pre_price_type { get; set; }
        public dynamic price_offset { get; set; }
        public dynamic StrTag { get; set; }
    }
}
