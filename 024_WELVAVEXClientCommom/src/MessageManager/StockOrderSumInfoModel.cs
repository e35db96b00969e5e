/*
 * Plain data row with no logic, so every value is whatever the code that fills it sets. It holds
 * product, exchange group and asset account numbers with their names, plus batch, operator,
 * direction, and order, execution, cancel and waste figures.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.MessageManager
{
    public partial class StockOrderSumInfoModel
    {
        /// <summary>
        /// Lower-case, unlike the other members, so any bindings or lookups by name must use this
        /// exact casing.
        /// </summary>
        public int asset_acco_no { get; set; }
        public string Asset_account_name { get; set; }
        public int Batch_no { get; set; }
        public double Cancel_qty { get; set; }
        public string Exch_group_name { get; set; }
        public int Exch_group_No { get; set; }
        public double Execution_amt { get; set; }
        public double Execution_qty { get; set; }
        public string Oper_kind { get; set; }
        public int Operator_no { get; set; }
        public int Order_dir { get; set; }
        public double Order_qty { get; set; }
        public string Product_Name { get; set; }
        public int Product_No { get; set; }
        public double Waste_qty { get; set; }
    }
}
