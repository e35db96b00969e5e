/*
 * Holds one command summary row as plain auto-properties, with quantities as doubles and numbers,
 * dates and times as ints. Only OperatorID is derived, so the row has no logic of its own.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class StockCommandSumInfoModel
    {
        public double Cancel_qty { get; set; }
        public double Command_qty { get; set; }
        public double Execution_qty { get; set; }
        public double Order_qty { get; set; }
        public int AssetAccoNo { get; set; }
        public string Asset_account_name { get; set; }
        public int Command_dir { get; set; }
        public int Exch_group_No { get; set; }
        public string Exch_group_name { get; set; }
        public double Execution_amt { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public int Command_date { get; set; }
        public int Command_end_date { get; set; }
        public int Command_end_time { get; set; }
        public int Command_time { get; set; }
        public int Command_executor { get; set; }
        public string Command_executor_name { get; set; }
        public string Command_operator_name { get; set; }
        /// <summary>
        /// Unsigned 64-bit, as is Row_id, so they hold values beyond long's range but no negative
        /// ones.
        /// </summary>
        public ulong BasketId { get; set; }
        public int Batch_no { get; set; }
        public string Command_oper_way { get; set; }
        public int Command_operator { get; set; }
        /// <summary>
        /// Read-only and computed on each read from Command_executor, not from Command_operator;
        /// setting Command_executor changes it, and there is no setter.
        /// </summary>
        public int OperatorID { get { return Command_executor; } }
        public int ExterCommFlag { get; set; }
        public string Command_sum_status { get; set; }
        public string Execution_status { get; set; }
        public string Comm_sum_approve_status { get; set; }
        public ulong Row_id { get; set; }
        public int StockCodeNo { get; set; }
    }
}
