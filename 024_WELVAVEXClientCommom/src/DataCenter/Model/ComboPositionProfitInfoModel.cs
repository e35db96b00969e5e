// <generated-skeleton/>
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter.Model
{
    public partial class ComboPositionProfitInfoModel
    {
        public ComboPositionProfitInfoModel() { }
        public ComboPositionProfitInfoModel(global::WELVAVEX.Client.Commom.Interface.ComboPositionInfoModel obj) { }
        public dynamic achieving_profit { get; set; }
        public string asset_acco_name { get; set; }
        public int asset_acco_no { get; set; }
        public dynamic available_qty { get; set; }
        public dynamic buy_posi_market_value { get; set; }
        public dynamic Children { get; set; }
        public string combo_code { get; set; }
        public dynamic combo_name { get; set; }
        public int cost_amt { get; set; }
        public dynamic cost_price { get; set; }
        public int curr_qty { get; set; }
        public string exch_group_name { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public dynamic floating_profit { get; set; }
        public dynamic futu_market_value { get; set; }
        public int hold_nav_ratio { get; set; }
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
        public void CalcNAVRatio() { }
        public void Update(global::WELVAVEX.Client.Commom.Interface.ComboPositionInfoModel obj) { }
        public void UpdateQuot(object q) { }
    }
}
