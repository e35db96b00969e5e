/*
 * A row of strategy fields. Most members are dynamic and take whatever type is assigned, checked
 * only at run time. opor_no, orig_strategy_id and strategy_batch_no are int, and strategy_id is
 * ulong.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.CommunicationCenter
{
    public partial class FunctdsecuL_11_107Model
    {
        public dynamic asset_acco_no { get; set; }
        public dynamic exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public int opor_no { get; set; }
        public int orig_strategy_id { get; set; }
        public dynamic pd_no { get; set; }
        public dynamic stock_code { get; set; }
        public dynamic stock_code_no { get; set; }
        public int strategy_batch_no { get; set; }
        public dynamic strategy_date { get; set; }
        /// <summary>
        /// strategy_id is ulong while orig_strategy_id is int, so copying one into the other needs
        /// a cast.
        /// </summary>
        public ulong strategy_id { get; set; }
        public dynamic strategy_qty { get; set; }
        public dynamic strategy_time { get; set; }
        public dynamic strike_qty { get; set; }
    }
}
