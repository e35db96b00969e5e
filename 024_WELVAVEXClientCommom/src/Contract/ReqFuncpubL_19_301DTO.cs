using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_19_301DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_19_301DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int co_no { get; set; }
        public int comm_trd_type { get; set; }
        public int futu_asset_acco_no { get; set; }
        public int futu_exch_group_no { get; set; }
        public int futu_order_pd_no { get; set; }
        public string hedg_name { get; set; }
        public int secu_asset_acco_no { get; set; }
        public int secu_exch_group_no { get; set; }
        public int secu_order_pd_no { get; set; }
    }
}
