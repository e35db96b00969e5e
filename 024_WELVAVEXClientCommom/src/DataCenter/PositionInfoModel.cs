/*
 * A plain position record with no logic: product, asset account, exchange group and contract
 * identifiers with their names, begin, current and captured quantities, prices, profit and loss,
 * and margins.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class PositionInfoModel
    {
        public string Asset_account_name { get; set; }
        public int AssetAccoNo { get; set; }
        public long Begin_qty { get; set; }
        /// <summary>
        /// Members typed dynamic are bound at runtime, so a value of an unexpected type fails only
        /// where it is used; the quantity members also mix long and double.
        /// </summary>
        public dynamic Close_pandl { get; set; }
        public double Command_available_qty { get; set; }
        public string Contract_code { get; set; }
        public int Contract_code_no { get; set; }
        public dynamic ContractUnit { get; set; }
        public dynamic Cur_command_capture_qty { get; set; }
        public long Cur_execution_capture_qty { get; set; }
        public dynamic Cur_order_capture_qty { get; set; }
        public dynamic Cur_receivable_margin { get; set; }
        public long Current_qty { get; set; }
        public string Exch_group_name { get; set; }
        public int Exch_group_No { get; set; }
        public int Exchange_no { get; set; }
        public long Execution_release_qty { get; set; }
        public double HedgeFlag { get; set; }
        public double Last_price { get; set; }
        public int Longshort_type { get; set; }
        public dynamic OldClosePandl { get; set; }
        public double Open_amount { get; set; }
        public double Order_available_qty { get; set; }
        public dynamic Pre_command_capture_qty { get; set; }
        public long Pre_execution_capture_qty { get; set; }
        public double Pre_order_capture_qty { get; set; }
        public dynamic Pre_receivable_margin { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public string StockCode { get; set; }
    }
}
