using System;
using System.Collections.Generic;
using WELVAVEX.Client.Commom.Extensions;
using WELVAVEX.Client.Contract;

namespace WELVAVEX.Client.DataCenter.Model
{
    /// <summary>
    /// A stock of a combo on the combo profit screens: the combo position record, valued at the
    /// last quote (market value, float profit); the screens sum the rows per combo.
    /// </summary>
    public partial class ComboPositionProfitInfoModel
    {
        public ComboPositionProfitInfoModel() { }
        public ComboPositionProfitInfoModel(global::WELVAVEX.Client.Commom.Interface.ComboPositionInfoModel obj)
        {
            Update(obj);
        }
        public dynamic achieving_profit { get; set; }
        public string asset_acco_name { get; set; }
        public int asset_acco_no { get; set; }
        public dynamic available_qty { get; set; }
        public dynamic buy_posi_market_value { get; set; }
        public dynamic Children { get; set; }
        public string combo_code { get; set; }
        public dynamic combo_name { get; set; }
        public double cost_amt { get; set; }
        public dynamic cost_price { get; set; }
        public int curr_qty { get; set; }
        public string exch_group_name { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public dynamic floating_profit { get; set; }
        public dynamic futu_market_value { get; set; }
        public double hold_nav_ratio { get; set; }
        public int hold_qty { get; set; }
        public dynamic last_price { get; set; }
        public string pd_name { get; set; }
        public int pd_no { get; set; }
        public dynamic posi_market_value { get; set; }
        public int pre_posi_market_value { get; set; }
        public dynamic realize_pandl { get; set; }
        public dynamic row_id { get; set; }
        public dynamic sell_posi_market_value { get; set; }
        public dynamic stock_code { get; set; }
        public dynamic stock_code_no { get; set; }
        public dynamic stock_market_value { get; set; }
        public dynamic stock_name { get; set; }
        public dynamic stock_type { get; set; }
        public dynamic sum_realize_pandl { get; set; }
        public dynamic volatility_rate { get; set; }
        public dynamic yields { get; set; }
        /// <summary>The holding's share of its product's NAV (market value over the kept product's NAV; 0 without one).</summary>
        public void CalcNAVRatio()
        {
            var product = global::WELVAVEX.Client.DataCenter.DC.AccountDC.Ins.FindProduct(pd_no);
            double nav = product == null ? 0 : product.NavAsset;
            hold_nav_ratio = nav == 0 || posi_market_value == null ? 0 : (double)posi_market_value / nav;
        }
        /// <summary>A changed position record: its quantities, then the values at the price already known.</summary>
        public void Update(global::WELVAVEX.Client.Commom.Interface.ComboPositionInfoModel obj)
        {
            ReplyRowCopy.Copy(obj, this);
            CalcMarketValue();
        }
        /// <summary>A quote of the stock (QuotationData): its last price, then the market value and float profit.</summary>
        public void UpdateQuot(object q)
        {
            var quote = q as QuotationData;
            if (quote == null || quote.stockData == null)
            {
                return;
            }
            last_price = quote.stockData.Get_Last_price();
            CalcMarketValue();
        }
        private void CalcMarketValue()
        {
            if (last_price == null)
            {
                return;
            }
            double value = curr_qty * (double)last_price;
            posi_market_value = value;
            stock_market_value = value;
            floating_profit = value - cost_amt;
        }
    }
}
