/*
 * A futures command's summary row: operator and executor with their names, product, asset account
 * and exchange group, contract and direction, command, order, cancel and strike quantities and
 * amount, approval, status and strike status, and start and end dates and times.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class FutuCommandSumInfoModel
    {
        public int asset_acco_no { get; set; }
        public string Asset_account_name { get; set; }
        public double comm_await_cancel_qty { get; set; }
        public int comm_batch_no { get; set; }
        public double comm_cancel_qty { get; set; }
        /// <summary>
        /// Dates and times are plain ints.
        /// </summary>
        public int comm_date { get; set; }
        public int comm_dir { get; set; }
        public int comm_end_date { get; set; }
        public int comm_end_time { get; set; }
        /// <summary>
        /// comm_executor and comm_opor are numbers; the matching Command_executor_name and
        /// Command_operator_name are separate strings and are not derived here.
        /// </summary>
        public int comm_executor { get; set; }
        public string comm_oper_way { get; set; }
        public int comm_opor { get; set; }
        public double comm_qty { get; set; }
        public string comm_sum_approve_status { get; set; }
        public string comm_sum_status { get; set; }
        public int comm_time { get; set; }
        public string Command_executor_name { get; set; }
        public string Command_operator_name { get; set; }
        public string contrc_code { get; set; }
        public int contrc_code_no { get; set; }
        public int contrc_dir { get; set; }
        public string Exch_group_name { get; set; }
        public int exch_group_no { get; set; }
        public int hedge_type { get; set; }
        public double order_qty { get; set; }
        public int pd_no { get; set; }
        public string Product_Name { get; set; }
        public double strike_amt { get; set; }
        public double strike_qty { get; set; }
        public string strike_status { get; set; }
    }
}
