using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.WinAPIs
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_16_16DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_16_16DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public dynamic ask_exec_qty { get; set; }
        public int begin_time { get; set; }
        public dynamic comm_begin_date { get; set; }
        public dynamic comm_end_date { get; set; }
        public ulong comm_id { get; set; }
        public int comm_limit_price { get; set; }
        public dynamic end_time { get; set; }
        public int exch_no { get; set; }
        public int order_dir { get; set; }
        public string stock_code { get; set; }
    }
}
