/*
 * Holds one position's debt figures as settable properties, with no logic of their own: amounts,
 * quantities, the struck amounts and quantities, order debt, the code number and the AccountData
 * the position belongs to.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Data
{
    public partial class RzrqPosiData
    {
        public int DebtAmt { get; set; }
        public int DebtQty { get; set; }
        public int DebtType { get; set; }
        public int FinaReturnStrikeAmt { get; set; }
        public int LoanReturnStrikeQty { get; set; }
        /// <summary>
        /// These four interest values are dynamic, so their type is whatever was last assigned, and
        /// any arithmetic or member access on them is bound only at run time.
        /// </summary>
        public dynamic PreInterestAmt { get; set; }
        public dynamic PreRetInterest { get; set; }
        public dynamic TodayInterestAmt { get; set; }
        public dynamic TodayRetInterest { get; set; }
        public double OrderDebtQty { get; set; }
        public double OrderDebtAmt { get; set; }
        public int codeNo { get; set; }
        public global::WELVAVEX.Client.DataCenter.Data.AccountData Account { get; set; }
    }
}
