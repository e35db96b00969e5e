/*
 * The request body describes a basket together with spot and futures quantities, three base-diff
 * figures, a cash replacement amount and a batch number.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_17_125DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        /// <summary>
        /// A null context gives a fresh CommonDTO, as ReqBaseDTO's constructor shows.
        /// </summary>
        public ReqFuncpubL_17_125DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public double basket_base_diff { get; set; }
        public double basket_copies { get; set; }
        /// <summary>
        /// basket_id is a ulong while co_no and record_batch_no are ints, so ids must fit those
        /// widths.
        /// </summary>
        public ulong basket_id { get; set; }
        public string basket_name { get; set; }
        public double cash_replace_amt { get; set; }
        public int co_no { get; set; }
        public int comm_trd_type { get; set; }
        public double futu_qty { get; set; }
        public double hedging_pankou { get; set; }
        public double name_base_diff { get; set; }
        public int record_batch_no { get; set; }
        public double spot_qty { get; set; }
        public double track_base_diff { get; set; }
    }
}
