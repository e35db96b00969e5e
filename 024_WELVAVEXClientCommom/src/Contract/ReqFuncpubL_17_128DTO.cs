using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_17_128DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFuncpubL_17_128DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public double basket_copies { get; set; }
        public int co_no { get; set; }
        public int init_date { get; set; }
        public int record_batch_no { get; set; }
    }
}
