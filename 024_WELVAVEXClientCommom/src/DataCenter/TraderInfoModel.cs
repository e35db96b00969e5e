/*
 * A flat trade record that combines command, order and execution fields: ids, product, account and
 * exchange group numbers and names, the instrument, and the price, quantity, amount, fee and
 * dates. Members typed dynamic keep whatever value is assigned, and operations on them are bound
 * at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class TraderInfoModel
    {
        public int CombHedgeFlag { get; set; }
        public int Direction { get; set; }
        public string Strike_No { get; set; }
        public string Asset_account_name { get; set; }
        public dynamic AssetAccoNo { get; set; }
        public int CombOffsetFlag { get; set; }
        public int Command_batch_no { get; set; }
        /// <summary>
        /// Command_id and Order_no are ulong, so ids beyond the int range fit.
        /// </summary>
        public ulong Command_id { get; set; }
        public string Exch_group_name { get; set; }
        public dynamic Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        /// <summary>
        /// Execution_amt is dynamic while Execution_price and Execution_qty are double, so
        /// arithmetic that mixes them is resolved at run time.
        /// </summary>
        public dynamic Execution_amt { get; set; }
        public dynamic Execution_date { get; set; }
        public double Execution_price { get; set; }
        public double Execution_qty { get; set; }
        public int Execution_time { get; set; }
        public string InstrumentId { get; set; }
        public int Operator_no { get; set; }
        public int OperatorID { get; set; }
        public string OperKind { get; set; }
        public ulong Order_no { get; set; }
        public string Product_Name { get; set; }
        public dynamic Product_No { get; set; }
        public int Record_valid_flag { get; set; }
        public dynamic Report_date { get; set; }
        public dynamic Report_no { get; set; }
        public string StockCode { get; set; }
        public dynamic StockCodeNo { get; set; }
        public string StockName { get; set; }
        public double Strike_fare { get; set; }
        public dynamic Strike_ID { get; set; }
        public dynamic Update_times { get; set; }
    }
}
