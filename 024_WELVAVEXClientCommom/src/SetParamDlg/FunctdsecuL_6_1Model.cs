/*
 * Maps each reply row field to a typed property: integer keys for operator, product, account,
 * exchange group, exchange, stock code and two flags, and double quantities for source stock and
 * trade and strike captures and releases.
 */
using System;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// A row of the trading server's reply to tdsecuL.6.1, as Connection.MessageMapping.Parse reads it.
    /// </summary>
    public class FunctdsecuL_6_1Model
    {
        /// <summary>
        /// Unsigned 64-bit, so row identifiers above long's maximum still fit.
        /// </summary>
        public ulong row_id { get; set; }

        public int opor_no { get; set; }

        public int pd_no { get; set; }

        public int asset_acco_no { get; set; }

        public int exch_group_no { get; set; }

        public int exch_no { get; set; }

        public int stock_code_no { get; set; }

        public int t0_buy_type { get; set; }

        public int is_hide { get; set; }

        public double source_stock_qty { get; set; }

        public double trade_capt_qty { get; set; }

        public double trade_releas_qty { get; set; }

        public double strike_capt_qty { get; set; }

        public double strike_releas_qty { get; set; }
    }
}
