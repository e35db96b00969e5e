/*
 * Builds a stock source row from a reply row and keeps its market value as source_stock_qty times
 * Last_price. The reply constructor fills it through ReplyRowCopy, then sets op_no and the code's
 * details itself. Later records refresh the quantities through UpdateInfo, and quotes refresh the
 * price through GetQuotUpdateMarketValue or GetSourceMarketValue. Each path recomputes the value
 * with the other's last figure, and until a quote is taken Last_price is 0, so the value is 0.
 */
using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Contract;
using WELVAVEX.Client.DataCenter;

namespace WELVAVEX.Client.SetParamDlg
{
    /// <summary>
    /// A T0 stock source row (tdsecuL.6.1): the held stock an operator may trade back and forth
    /// today, with its market value at the last price.
    /// </summary>
    public partial class T0SourceModel
    {
        /// <summary>
        /// Leaves every member at its default, with Last_price at 0 and the dynamic members null.
        /// </summary>
        public T0SourceModel() { }
        /// <summary>A row from a tdsecuL.6.1 reply row: same-named values, the operator, and the code's details.</summary>
        public T0SourceModel(object i)
        {
            // This runs before the assignments below, so op_no, when set, and the code's details,
            // when found, override whatever was copied.
            ReplyRowCopy.Copy(i, this);
            // opor_no is named differently from op_no, so it is taken by hand; for any other type
            // of i, row is null and op_no keeps what the copy left.
            var row = i as FunctdsecuL_6_1Model;
            if (row != null)
            {
                op_no = row.opor_no;
            }
            // The lookup relies on stock_code_no having been filled by the copy; with no match,
            // StockInfo is null and StockCode, StockName and Stock_type keep their copied values.
            StockInfo = DataToNoMap.Instance.GetStockCodeByNo(stock_code_no);
            if (StockInfo != null)
            {
                StockCode = StockInfo.StockCode;
                StockName = StockInfo.StockName;
                Stock_type = StockInfo.StockType;
            }
        }
        public int asset_acco_no { get; set; }
        public string Asset_account_name { get; set; }
        public double buy_avail_qty { get; set; }
        public bool DefFinaBuy { get; set; }
        public bool DefFinaSell { get; set; }
        public long DefOrderQty { get; set; }
        public double DefQtyUnit { get; set; }
        public dynamic diff_qty { get; set; }
        public string Exch_group_name { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public double FinaMarginLevel { get; set; }
        public int is_hide { get; set; }
        public bool IsCanOrder { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsSelect { get; set; }
        public double Last_price { get; set; }
        public double long_curr_qty { get; set; }
        public dynamic margin_buy_avail { get; set; }
        public double margin_buy_avail_qty { get; set; }
        public dynamic op_no { get; set; }
        public double openinterest_qty { get; set; }
        public dynamic over_night_sumstk_sell_qty { get; set; }
        public dynamic over_night_sumtrd_sell_qty { get; set; }
        public int pd_no { get; set; }
        public string Product_Name { get; set; }
        public string row_id { get; set; }
        public double sell_avail_qty { get; set; }
        public double short_curr_qty { get; set; }
        public string ShortKey { get; set; }
        public double source_stock_qty { get; set; }
        /// <summary>
        /// This holds null until it is copied or computed, and afterwards the double product from
        /// the methods below.
        /// </summary>
        public dynamic SourceMarketValue { get; set; }
        public int stock_code_no { get; set; }
        public dynamic Stock_gains { get; set; }
        public int Stock_type { get; set; }
        public string StockCode { get; set; }
        public global::WELVAVEX.Client.DataCenter.StockCodeInfo StockInfo { get; set; }
        public string StockName { get; set; }
        public double strike_capt_qty { get; set; }
        public double strike_releas_qty { get; set; }
        public int t0_buy_type { get; set; }
        public double trade_capt_qty { get; set; }
        public double trade_releas_qty { get; set; }
        public string WithOutDeal { get; set; }
        /// <summary>
        /// Unlike UpdateInfo, which takes a fixed list, this overwrites whatever members
        /// ReplyRowCopy matches between the two rows.
        /// </summary>
        public void Copy(global::WELVAVEX.Client.SetParamDlg.T0SourceModel obj)
        {
            ReplyRowCopy.Copy(obj, this);
        }
        /// <summary>Takes the last quote of the row's code, if one came, for the market value.</summary>
        public void GetQuotUpdateMarketValue()
        {
            // The lookup uses the code number, the exchange and the code text; with no quote or no
            // stockData, the price and value stay as they were.
            QuotationData quote = QuotationDataCenter.Instance.GetLastQuotation(stock_code_no, exch_no, StockCode);
            if (quote != null && quote.stockData != null)
            {
                GetSourceMarketValue(quote.stockData);
            }
        }
        /// <summary>The last price of the quote, and the source's quantity at that price.</summary>
        public void GetSourceMarketValue(global::LDsdkDefineEx.StockLevelRealTimeData obj)
        {
            if (obj == null)
            {
                return;
            }
            Last_price = obj.Get_Last_price();
            // For example, a quantity of 1,000 at a last price of 12.5 gives 12,500.
            SourceMarketValue = source_stock_qty * Last_price;
        }
        /// <summary>A changed record of the row: its quantities (the screen's own choices stay), and the market value at the price already known.</summary>
        public void UpdateInfo(global::WELVAVEX.Client.SetParamDlg.T0SourceModel obj)
        {
            if (obj == null)
            {
                return;
            }
            // Only quantity and flag members are taken, and the row's identity (stock_code_no,
            // exch_no, row_id) and Last_price stay, so obj should describe the same row.
            t0_buy_type = obj.t0_buy_type;
            is_hide = obj.is_hide;
            source_stock_qty = obj.source_stock_qty;
            trade_capt_qty = obj.trade_capt_qty;
            trade_releas_qty = obj.trade_releas_qty;
            strike_capt_qty = obj.strike_capt_qty;
            strike_releas_qty = obj.strike_releas_qty;
            buy_avail_qty = obj.buy_avail_qty;
            sell_avail_qty = obj.sell_avail_qty;
            long_curr_qty = obj.long_curr_qty;
            short_curr_qty = obj.short_curr_qty;
            openinterest_qty = obj.openinterest_qty;
            diff_qty = obj.diff_qty;
            UpdateSUMInfo(obj);
            // This uses the price already held: a quantity falling from 1,000 to 800 at 12.5 takes
            // the value from 12,500 to 10,000.
            SourceMarketValue = source_stock_qty * Last_price;
        }
        /// <summary>The exchange group's over-night sell sums.</summary>
        public void UpdateSUMInfo(global::WELVAVEX.Client.SetParamDlg.T0SourceModel obj)
        {
            if (obj == null)
            {
                return;
            }
            // Both sums are dynamic and are taken as they are, null included.
            over_night_sumtrd_sell_qty = obj.over_night_sumtrd_sell_qty;
            over_night_sumstk_sell_qty = obj.over_night_sumstk_sell_qty;
        }
    }
}
