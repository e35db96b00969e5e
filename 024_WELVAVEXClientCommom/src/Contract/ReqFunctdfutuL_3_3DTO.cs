using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdfutuL_3_3DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdfutuL_3_3DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public ulong comm_id { get; set; }
        public double comm_limit_price { get; set; }
        public double comm_qty { get; set; }
    }
}
