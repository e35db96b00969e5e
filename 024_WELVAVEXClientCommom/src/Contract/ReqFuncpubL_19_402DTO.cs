using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_19_402DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_19_402DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public double basket_qty { get; set; }
        public double down_value_ratio { get; set; }
        public double futu_price_offset { get; set; }
        public double futu_qty { get; set; }
        public double hedging_pankou { get; set; }
        public double price_offset { get; set; }
        public ulong row_id { get; set; }
        public double stop_value_ratio { get; set; }
        public double target_base_diff { get; set; }
        public double template_base_diff { get; set; }
        public double up_value_ratio { get; set; }
    }
}
