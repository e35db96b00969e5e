/*
 * Holds one stock command's fields in settable properties: its period, accounts, operators,
 * quantities, prices and execution state. It has no logic, so each value is whatever the code that
 * fills it set.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StockCommandInfoModel
    {
        /// <summary>
        /// The period is four ints, with the begin and end date and time each kept apart; nothing
        /// here checks their order.
        /// </summary>
        public int Command_begin_date { get; set; }
        public int Command_begin_time { get; set; }
        public int Command_end_date { get; set; }
        public int Command_end_time { get; set; }
        /// <summary>
        /// This member is dynamic, like several account, group, product and operator members below,
        /// so its type is checked only at run time.
        /// </summary>
        public dynamic AssetAccoNo { get; set; }
        public long Batch_no { get; set; }
        public ulong BasketId { get; set; }
        public long Cancel_qty { get; set; }
        public string Comm_appr_status { get; set; }
        public int Command_approver { get; set; }
        public int Command_dir { get; set; }
        public int Command_executor { get; set; }
        public ulong Command_id { get; set; }
        public string Command_oper_way { get; set; }
        public dynamic Command_operator { get; set; }
        /// <summary>
        /// Command_qty and CommandQty are separate members; setting one leaves the other unchanged.
        /// </summary>
        public long Command_qty { get; set; }
        public string Asset_account_name { get; set; }
        public int MinUnit { get; set; }
        public string Command_status { get; set; }
        public long CommandQty { get; set; }
        public dynamic Exch_group_name { get; set; }
        public dynamic Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        public double Execution_amt { get; set; }
        public long Execution_qty { get; set; }
        public string Execution_status { get; set; }
        public int Exter_comm_flag { get; set; }
        public double Limit_price { get; set; }
        public double LimitActualPrice { get; set; }
        public dynamic MarginCancel_qty { get; set; }
        public dynamic MarginCommand_qty { get; set; }
        public dynamic MarginOrder_qty { get; set; }
        public dynamic OperatorID { get; set; }
        public long Order_qty { get; set; }
        public double Par_value { get; set; }
        public dynamic Product_Name { get; set; }
        public dynamic Product_No { get; set; }
        /// <summary>
        /// The remaining quantity is stored, not computed from the other quantities.
        /// </summary>
        public long Remain_Qty { get; set; }
        public dynamic StockAccount { get; set; }
        public string StockCode { get; set; }
        public int StockCodeNo { get; set; }
        public string StockName { get; set; }
        public long Strategy_capt_qty { get; set; }
        public long Strategy_order_qty { get; set; }
    }
}
