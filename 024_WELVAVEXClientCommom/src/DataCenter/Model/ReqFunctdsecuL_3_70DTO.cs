/*
 * A command request. It holds the product, asset account, exchange group, exchange, combo and
 * stock code, plus the direction, quantity, amount and limit prices. It also holds begin and end
 * dates and times as ints, the executor, batch number, comm_oper_way and remarks.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// A request to the trading server (function id from the class name); its members are the body.
    /// </summary>
    public partial class ReqFunctdsecuL_3_70DTO : global::WELVAVEX.Client.Contract.ReqBaseDTO
    {
        public ReqFunctdsecuL_3_70DTO(global::WELVAVEX.Client.Contract.CommonDTO commonDTO)
            : base(commonDTO)
        {
        }

        /// <summary>
        /// Typed as a double here, while other requests carry asset_acco_no as an int or dynamic.
        /// </summary>
        public double asset_acco_no { get; set; }
        public int co_no { get; set; }
        public string combo_code { get; set; }
        public double comm_amt { get; set; }
        public int comm_batch_no { get; set; }
        public int comm_begin_date { get; set; }
        public int comm_begin_time { get; set; }
        public int comm_dir { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        public int comm_executor { get; set; }
        public double comm_limit_price { get; set; }
        /// <summary>
        /// This is a string, so an enum value must be turned into its number text first. For
        /// example, PositionOperwayType.FlowDown.ToString() gives "FlowDown", while
        /// ((int)PositionOperwayType.FlowDown).ToString() gives "76".
        /// </summary>
        public string comm_oper_way { get; set; }
        public double comm_qty { get; set; }
        public string comm_remark_info { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public double limit_actual_price { get; set; }
        public int pd_no { get; set; }
        public string remark_info { get; set; }
        public string stock_code { get; set; }
    }
}
