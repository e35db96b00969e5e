using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Realize
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_19_423DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_19_423DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int co_no { get; set; }
        public int futu_offset_change { get; set; }
        public int futu_price_type { get; set; }
        public int hedge_type { get; set; }
        public int order_qty { get; set; }
        public string remark_info { get; set; }
        public int task_no { get; set; }
    }
}
