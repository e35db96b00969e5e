/*
 * A plain data row of a position's margin debt totals. Most members are dynamic, so their runtime
 * types are whatever the assigning code puts in, and every use of them is bound at run time.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class RzrqPosiLiabilityInfoModel
    {
        /// <summary>
        /// Because this is dynamic, arithmetic and comparisons on it compile without checks and
        /// fail only at run time if the stored value lacks the operator.
        /// </summary>
        public dynamic curr_debt_qty { get; set; }
        public dynamic debt_loan_sell_strike_qty { get; set; }
        public dynamic debt_return_qty { get; set; }
        /// <summary>
        /// Uses the raw codes of RzrqDebtType: 1 is FinaBuyDebt and 2 is LoanSellDebt.
        /// </summary>
        public int debt_type { get; set; }
        /// <summary>
        /// This is an int, unlike its dynamic and double neighbours, so it can't hold a fractional
        /// quantity.
        /// </summary>
        public int loan_return_strike_qty { get; set; }
        public int asset_acco_no { get; set; }
        public dynamic curr_debt_amt { get; set; }
        public dynamic debt_fina_buy_strike_amt { get; set; }
        public dynamic debt_interest { get; set; }
        public dynamic debt_interest_amt { get; set; }
        public dynamic debt_return_amt { get; set; }
        public int exch_group_no { get; set; }
        public dynamic exch_no { get; set; }
        public int fina_return_strike_amt { get; set; }
        public dynamic loan_comm_can_return { get; set; }
        public dynamic loan_order_can_return { get; set; }
        public int pd_no { get; set; }
        public dynamic pre_return_interest_amt { get; set; }
        public dynamic return_interest_amt { get; set; }
        public dynamic stock_code { get; set; }
        public dynamic stock_code_no { get; set; }
        /// <summary>
        /// These four members are plain doubles, so they stay statically typed.
        /// </summary>
        public double fina_comm_can_return { get; set; }
        public double fina_order_can_return { get; set; }
        public double loan_return_comm_qty { get; set; }
        public double loan_return_order_qty { get; set; }
    }
}
