/*
 * The request body pairs a basket and its quantity with a futures contract number and quantity. It
 * also carries price offsets for both legs, up, down and stop value ratios, and base-diff targets.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Contract
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFuncpubL_19_401DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        /// <summary>
        /// A null context gives a fresh CommonDTO, as ReqBaseDTO's constructor shows.
        /// </summary>
        public ReqFuncpubL_19_401DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        public ulong basket_id { get; set; }
        public double basket_qty { get; set; }
        public int co_no { get; set; }
        public int comm_trd_type { get; set; }
        public int contrc_code_no { get; set; }
        /// <summary>
        /// The ratios and offsets are plain doubles; this class applies no range or sign check to
        /// them.
        /// </summary>
        public double down_value_ratio { get; set; }
        public double futu_price_offset { get; set; }
        public double futu_qty { get; set; }
        public ulong hedg_no { get; set; }
        public double hedging_pankou { get; set; }
        public int plan_type { get; set; }
        public double price_offset { get; set; }
        public double stop_value_ratio { get; set; }
        public double target_base_diff { get; set; }
        public double template_base_diff { get; set; }
        public double up_value_ratio { get; set; }
    }
}
