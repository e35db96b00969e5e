using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_1_31DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_1_31DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int co_no { get; set; }
        public string comb_name { get; set; }
        public string combo_code { get; set; }
        public int is_public { get; set; }
    }
}
