// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.SetParamDlg
{
    public partial class T0SourceModel
    {
        public T0SourceModel() { }
        public T0SourceModel(object i) { }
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
        public void Copy(global::WELVAVEX.Client.SetParamDlg.T0SourceModel obj) { }
        public void GetQuotUpdateMarketValue() { }
        public void GetSourceMarketValue(global::LDsdkDefineEx.StockLevelRealTimeData obj) { }
        public void UpdateInfo(global::WELVAVEX.Client.SetParamDlg.T0SourceModel obj) { }
        public void UpdateSUMInfo(global::WELVAVEX.Client.SetParamDlg.T0SourceModel obj) { }
    }
}
