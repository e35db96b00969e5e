/*
 * Position figures with pd_no, asset_acco_no, exch_group_no and init_date: quantity, cost, market
 * value, floating profit, net asset values and a rate, plus an IsGroupByStockCode flag.
 */
using System;
using System.Collections.Generic;

namespace WELVAVEX.Client.DataCenter
{
    public partial class UnitPositionQueryObject
    {
        public double all_nav_asset { get; set; }
        public dynamic asset_acco_no { get; set; }
        public double cost_amt { get; set; }
        public double curr_qty { get; set; }
        public dynamic exch_group_no { get; set; }
        public double float_pandl { get; set; }
        public dynamic init_date { get; set; }
        public bool IsGroupByStockCode { get; set; }
        public double nav_asset { get; set; }
        public dynamic pd_no { get; set; }
        public double posi_market_value { get; set; }
        public double rate { get; set; }
    }
}
