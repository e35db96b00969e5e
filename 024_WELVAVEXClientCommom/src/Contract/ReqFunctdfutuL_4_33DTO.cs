using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdfutuL_4_33DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdfutuL_4_33DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int modi_batch_no { get; set; }
        public double modi_order_price { get; set; }
        public double modi_order_qty { get; set; }
        public int order_date { get; set; }
        public ulong order_id { get; set; }
    }
}
