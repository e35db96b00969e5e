/*
 * Holds one reply row as plain settable properties with no logic, so each value is exactly what
 * was read in. Ids are ulong, dates, times, numbers and codes are int or string, and prices,
 * quantities, amounts and fees are double.
 */
using System;

namespace WELVAVEX.Client.Commom.EventArgs
{
    /// <summary>
    /// A row of the trading server's reply to tdfutuL.5.122, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FunctdfutuL_5_122Model
    {
        public ulong row_id { get; set; }

        public ulong comm_id { get; set; }

        public int exch_group_no { get; set; }

        public int exch_no { get; set; }

        public int update_times { get; set; }

        public int asset_acco_no { get; set; }

        public int pd_no { get; set; }

        public int query_opor_no { get; set; }

        public string contrc_code { get; set; }

        public int contrc_code_no { get; set; }

        public int strike_date { get; set; }

        public int strike_time { get; set; }

        public int report_date { get; set; }

        /// <summary>
        /// A ulong like row_id and comm_id; copying it into an int elsewhere would overflow for
        /// large ids.
        /// </summary>
        public ulong order_id { get; set; }

        public string report_no { get; set; }

        public string strike_no { get; set; }

        public int hedge_type { get; set; }

        public int contrc_dir { get; set; }

        public int order_dir { get; set; }

        public double strike_price { get; set; }

        public double strike_qty { get; set; }

        /// <summary>
        /// Stored as received rather than derived, so it need not equal strike_price times
        /// strike_qty.
        /// </summary>
        public double strike_amt { get; set; }

        public double strike_fee { get; set; }
    }
}
