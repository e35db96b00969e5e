using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_1_12DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_1_12DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong basket_id { get; set; }
        public string basket_name { get; set; }
        public string basket_status { get; set; }
        public double cash_replace_amt { get; set; }
        public int compos_count { get; set; }
        public int is_public { get; set; }
        public int weight_type { get; set; }
    }
}
