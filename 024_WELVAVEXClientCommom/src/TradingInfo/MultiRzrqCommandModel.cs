/*
 * Holds one command row's fields as auto-properties: product, exchange group, asset account,
 * command id and batch, direction, quantity, limit prices, dates and times, messages, send flags
 * and a change callback. Each setter only stores its value, so setting a new price or
 * IsChangeOthers starts nothing by itself.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.TradingInfo
{
    public partial class MultiRzrqCommandModel
    {
        public dynamic After_Hold_nav_ratio { get; set; }
        public string Asset_Acco_name { get; set; }
        public int AssetAccoNo { get; set; }
        public int Batch_no { get; set; }
        /// <summary>
        /// Takes a row of this type; the property only stores the delegate, and whoever sets it
        /// decides when it runs.
        /// </summary>
        public global::System.Action<global::WELVAVEX.Client.TradingInfo.MultiRzrqCommandModel> ChangeAction { get; set; }
        public dynamic Comm_Remark_info { get; set; }
        public double Command_amt { get; set; }
        public dynamic Command_begin_date { get; set; }
        public dynamic Command_begin_time { get; set; }
        public int Command_dir { get; set; }
        public dynamic Command_end_date { get; set; }
        public int Command_end_time { get; set; }
        /// <summary>
        /// Unsigned 64-bit, the same width as the command ids CommandOperateSender sends as
        /// comm_id.
        /// </summary>
        public ulong Command_Id { get; set; }
        public double Command_qty { get; set; }
        public string CommandMsg { get; set; }
        public string Exch_group_name { get; set; }
        public int Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        public bool IsChangeOthers { get; set; }
        public double Limit_price { get; set; }
        public double LimitActualPrice { get; set; }
        public double MaxQty { get; set; }
        public bool NeedSend { get; set; }
        public bool NeedSendRiskComm { get; set; }
        /// <summary>
        /// The new price and quantity are dynamic, unlike the double Limit_price and Command_qty,
        /// so arithmetic or comparison with them binds at run time and fails there on null or a
        /// non-numeric value.
        /// </summary>
        public dynamic NewCommand_price { get; set; }
        public dynamic NewCommand_qty { get; set; }
        public int OperatorID { get; set; }
        public int OperatorNo { get; set; }
        public string OrderMsg { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public dynamic Remark_info { get; set; }
        public bool ReturnFlag { get; set; }
        public string risk_tips { get; set; }
        public int SendId { get; set; }
        public string StockCode { get; set; }
        public dynamic StockName { get; set; }
        public dynamic strategy_exec_broker { get; set; }
        public dynamic target_strategy_param { get; set; }
        public dynamic target_strategy_type { get; set; }
        public dynamic TradeRemark { get; set; }
    }
}
