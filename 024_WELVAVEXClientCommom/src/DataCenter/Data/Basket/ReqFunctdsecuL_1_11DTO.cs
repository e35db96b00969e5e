using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data.Basket
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_1_11DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_1_11DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public string basket_name { get; set; }
        public string basket_status { get; set; }
        public double cash_replace_amt { get; set; }
        public int co_no { get; set; }
        public int is_public { get; set; }
        public int weight_type { get; set; }
    }
}
