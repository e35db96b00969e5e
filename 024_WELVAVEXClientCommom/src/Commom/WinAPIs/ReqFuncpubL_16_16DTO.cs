// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.WinAPIs
{
    public partial class ReqFuncpubL_16_16DTO
    {
        public ReqFuncpubL_16_16DTO(object commonDTO) { }
        public dynamic ask_exec_qty { get; set; }
        public int begin_time { get; set; }
        public dynamic comm_begin_date { get; set; }
        public dynamic comm_end_date { get; set; }
        public ulong comm_id { get; set; }
        public int comm_limit_price { get; set; }
        public dynamic end_time { get; set; }
        public dynamic exch_no { get; set; }
        public dynamic IntTag { get; set; }
        public int order_dir { get; set; }
        public dynamic stock_code { get; set; }
        public dynamic StrTag { get; set; }
    }
}
