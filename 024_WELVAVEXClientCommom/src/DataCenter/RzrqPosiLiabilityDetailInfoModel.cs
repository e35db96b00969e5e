/*
 * A plain data row of one margin debt record: its order, its strike, what has been repaid, and the
 * fees and interest owed, all as settable properties with no logic.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class RzrqPosiLiabilityDetailInfoModel
    {
        public string asset_acco_name { get; set; }
        public int asset_acco_no { get; set; }
        public double debt_amt { get; set; }
        public double debt_fee { get; set; }
        public double debt_interest { get; set; }
        public int debt_order_no { get; set; }
        public double debt_qty { get; set; }
        public double debt_return_amt { get; set; }
        public double debt_return_qty { get; set; }
        public int debt_status { get; set; }
        /// <summary>
        /// The RzrqDebtType value as a raw int: 1 is FinaBuyDebt and 2 is LoanSellDebt. Any other
        /// value has no member in that enum.
        /// </summary>
        public int debt_type { get; set; }
        public string exch_group_name { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public double intrst_base_amt { get; set; }
        public int order_date { get; set; }
        public int order_dir { get; set; }
        public double order_price { get; set; }
        public double order_qty { get; set; }
        public int order_time { get; set; }
        public string pd_name { get; set; }
        public int pd_no { get; set; }
        public string remark_info { get; set; }
        public string report_no { get; set; }
        public double return_interest_amt { get; set; }
        /// <summary>
        /// Unsigned 64-bit, unlike the int numbers in the rest of the row, so values above the int
        /// range would be lost if it were narrowed to int.
        /// </summary>
        public ulong row_id { get; set; }
        public string stock_code { get; set; }
        public int stock_code_no { get; set; }
        public string stock_name { get; set; }
        public double strike_amt { get; set; }
        public double strike_fee { get; set; }
        public double strike_qty { get; set; }
    }
}
