/*
 * One position row with quantities, cost and prices, market value and float_pandl, plus
 * posi_nav_ratio shown next to the nav_asset it relates to.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.Commom.Interface
{
    public partial class FuncrptL_4_38Model
    {
        public int asset_acco_no { get; set; }
        public double cost_amt { get; set; }
        public double cost_price { get; set; }
        /// <summary>
        /// The quantities here are doubles, unlike the int quantities of ComboPositionInfoModel, so
        /// comparisons between the two need a conversion.
        /// </summary>
        public double curr_qty { get; set; }
        public int exch_group_no { get; set; }
        public int exch_no { get; set; }
        public double float_pandl { get; set; }
        public dynamic init_date { get; set; }
        public double last_price { get; set; }
        public double nav_asset { get; set; }
        public dynamic pd_no { get; set; }
        public double posi_market_value { get; set; }
        public double posi_nav_ratio { get; set; }
        /// <summary>
        /// Dynamic, while last_price is a double, so mixing the two in arithmetic resolves at run
        /// time.
        /// </summary>
        public dynamic pre_close_price { get; set; }
        public dynamic row_id { get; set; }
        public int stock_code_no { get; set; }
        public int stock_type { get; set; }
        public double trade_avail_qty { get; set; }
    }
}
