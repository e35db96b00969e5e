// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class ReqFunctdsecuL_3_6DTO
    {
        public ReqFunctdsecuL_3_6DTO(object commonDTO) { }
        public dynamic asset_acco_no { get; set; }
        public ulong basket_id { get; set; }
        public dynamic co_no { get; set; }
        public string comm_amt_str { get; set; }
        public int comm_batch_no { get; set; }
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public string comm_dir_str { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public dynamic comm_executor { get; set; }
        public string comm_oper_way { get; set; }
        public string comm_qty_str { get; set; }
        public string comm_remark { get; set; }
        public int ctrl_type { get; set; }
        public dynamic exch_group_no { get; set; }
        public string exch_no_str { get; set; }
        public ulong external_no { get; set; }
        public string limit_price_str { get; set; }
        public dynamic pd_no { get; set; }
        public int price_kind { get; set; }
        public string stock_code_str { get; set; }
    }
}
