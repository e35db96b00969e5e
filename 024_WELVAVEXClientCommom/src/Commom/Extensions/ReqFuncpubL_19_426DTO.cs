using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Extensions
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_19_426DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_19_426DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public int far_strike_qty { get; set; }
        public int near_strike_qty { get; set; }
        public int order_batch_no { get; set; }
        public double strike_amt { get; set; }
        public int task_no { get; set; }
    }
}
