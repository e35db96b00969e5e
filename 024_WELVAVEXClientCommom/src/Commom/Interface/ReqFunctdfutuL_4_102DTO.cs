using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdfutuL_4_102DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdfutuL_4_102DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int begin_date { get; set; }
        public dynamic co_no { get; set; }
        public int end_date { get; set; }
        public int row_count { get; set; }
        public ulong row_id { get; set; }
    }
}
